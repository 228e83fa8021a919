/*
 * A scanned lexem paired with its Symbol, plus predicates that group the symbols into operators,
 * constants, functions and the variable.
 */
namespace Vector.Conversions.Formula
{
    /// <summary>
    /// One lexem of a formula together with its kind.
    /// </summary>
    internal class Token
    {
        internal Token(string lexem, Symbol symbol)
        {
            Lexem = lexem;
            Symbol = symbol;
        }

        internal string Lexem { get; private set; }

        internal Symbol Symbol { get; private set; }

        internal bool IsOperator
        {
            get
            {
                // Covers all four operator kinds that Operator.Create accepts. Brackets and ","
                // belong to none of these groups.
                return Symbol == Symbol.OperatorBinary || Symbol == Symbol.OperatorShift
                    || Symbol == Symbol.OperatorAdditive || Symbol == Symbol.OperatorMultiplicative;
            }
        }

        internal bool IsConstant
        {
            get
            {
                // Includes Symbol.Constant, which the scanner gives the named constants e and pi,
                // alongside the four numeric literal kinds.
                return Symbol == Symbol.ConstantHex || Symbol == Symbol.ConstantDec
                    || Symbol == Symbol.ConstantOct || Symbol == Symbol.ConstantBin || Symbol == Symbol.Constant;
            }
        }

        internal bool IsFunction
        {
            get { return Symbol == Symbol.Function; }
        }

        internal bool IsVariable
        {
            get { return Symbol == Symbol.Variable; }
        }
    }
}
