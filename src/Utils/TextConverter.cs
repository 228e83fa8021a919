/*
 * Converts strings between text forms by reinterpreting their bytes. ConvertA2U and ConvertW2U
 * encode the string as UTF-8 and decode those bytes with code page 1252, so each UTF-8 byte
 * becomes one character; for example, "é" becomes two characters. ConvertU2A and ConvertU2W
 * reverse that step, and ConvertA2W and ConvertW2A return the input unchanged.
 */
namespace Vector.Conversions.Utils
{
  using System.Text;

  public static class TextConverter
  {
    public static string ConvertA2W(string input)
    {
      return input;
    }

    public static string ConvertW2A(string input)
    {
      return input;
    }

    public static string ConvertA2U(string input)
    {
      byte[] dataA = Encoding.UTF8.GetBytes(input);
      return Encoding.GetEncoding(1252).GetString(dataA);
    }

    public static string ConvertU2A(string input)
    {
      byte[] dataU = Encoding.GetEncoding(1252).GetBytes(input);
      return Encoding.UTF8.GetString(dataU);
    }

    public static string ConvertW2U(string input)
    {
      byte[] dataW = Encoding.UTF8.GetBytes(input);
      return Encoding.GetEncoding(1252).GetString(dataW);
    }

    public static string ConvertU2W(string input)
    {
      byte[] dataU8 = Encoding.GetEncoding(1252).GetBytes(input);
      return Encoding.UTF8.GetString(dataU8);
    }
  }
}
