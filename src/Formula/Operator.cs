/*
 * Holds one binary operator taken from the token stack and applies it to two already computed
 * operand values.
 */
namespace Vector.Conversions.Formula
{
    /// <summary>
    /// A binary, shift, additive or multiplicative operator. Binary and shift operators work on
    /// the integer parts of their operands.
    /// </summary>
    internal class Operator : SyntaxElement
    {
        private string mLexem;

        internal override SyntaxStatus Create(TokenPolishNotationStack tokenStack)
        {
            // Reads the operator from the top of the stack and pops it only when it really is one;
            // otherwise the stack is left untouched for the caller.
            var token = tokenStack.Count > 0 ? tokenStack.Peek() : null;
            if (token == null || !token.IsOperator)
            {
                return SyntaxStatus.SyntaxError;
            }

            mLexem = token.Lexem;
            tokenStack.Pop();

            return SyntaxStatus.Success;
        }

        internal double Calc(double left, double right)
        {
            switch (mLexem)
            {
                case "+": return left + right;
                case "-": return left - right;
                case "*": return left * right;
                case "/": return left / right;
                // The operands are truncated toward zero before these integer operations. For
                // example, 5.7 & 3 gives 5 & 3 = 1, and C# uses only the low 6 bits of a long
                // shift count.
                case "<<": return (long)left << (int)right;
                case ">>": return (long)left >> (int)right;
                case "&": return (long)left & (long)right;
                case "|": return (long)left | (long)right;
                case "^": return (long)left ^ (long)right;
            }

            // A lexem outside this list yields 0.0 rather than an error.
            return 0.0;
        }
    }
}
