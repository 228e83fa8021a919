namespace Vector.Conversions.Formula
{
    /// <summary>
    /// Node for the variable x; Calc returns the input unchanged.
    /// </summary>
    internal class Variable : Expression
    {
        internal override SyntaxStatus Create(TokenPolishNotationStack tokenStack)
        {
            var token = tokenStack.Count > 0 ? tokenStack.Peek() : null;
            if (token == null || !token.IsVariable)
            {
                return SyntaxStatus.SyntaxError;
            }
            tokenStack.Pop();

            return SyntaxStatus.Success;
        }

        internal override double Calc(double x)
        {
            return x;
        }
    }
}
