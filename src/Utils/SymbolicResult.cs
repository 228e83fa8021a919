namespace Vector.Conversions.Utils
{
  using Intervals;
  using Conversions;

  /// <summary>
  /// This class represents the result structure after symbolic computation.
  /// The symbolic computation has the following result parts:
  ///   - Symbolic Value, string
  ///   - The Validity Interval
  ///   - Optional the ConvResult if an error occured during ::GetSymbolic
  /// </summary>
  public class SymbolicResult
  {
    /// <summary>
    /// SymbolicValue is fixed at construction; Interval and ConvResult may be set later.
    /// </summary>
    public SymbolicResult(string symbolicValue)
    {
      SymbolicValue = symbolicValue;
    }

    /// <summary>
    /// Symbolic value retrieved as string (could be timestamp, valuetable, ...)
    /// </summary>
    public string SymbolicValue { get; private set; }

    /// <summary>
    /// The validity interval.
    /// </summary>
    public IInterval Interval { get; set; }

    /// <summary>
    /// The convresult in case of ::GetSymbolic
    /// </summary>
    public ConvResult ConvResult { get; set; }
  }
}
