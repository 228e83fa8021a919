using System.Collections.Generic;

namespace Vector.Conversions.Formula
{
    /// <summary>
    /// The tokens of a formula in the order the Create methods read them from the top: an
    /// operator, then its right operand, then its left operand; a function, then ")", then its
    /// parameters from the first, separated by ",", then "(". Grouping brackets only decide the
    /// order and are not kept. A unary "+" or "-" at the start of the formula or of a parameter
    /// has no left operand; anywhere else it gets the left operand 0.
    /// </summary>
    internal class TokenPolishNotationStack
    {
        private readonly Stack<Token> mTokens = new Stack<Token>();
        private List<Token> mTokenList;
        private int mPos;

        internal int Count
        {
            get { return mTokens.Count; }
        }

        internal Token Peek()
        {
            return mTokens.Peek();
        }

        internal Token Pop()
        {
            return mTokens.Pop();
        }

        /// <summary>
        /// Lays out the tokens of a scanned formula; on any status but Success the stack stays
        /// empty.
        /// </summary>
        internal SyntaxStatus SetFrom(List<Token> tokenList)
        {
            mTokens.Clear();
            mTokenList = tokenList;
            mPos = 0;
            var output = new List<Token>();
            var status = ParseExpression(output, 0);
            if (status == SyntaxStatus.Success && mPos < mTokenList.Count)
            {
                // a close bracket here has no open one, anything else has no operator before it
                status = Current.Symbol == Symbol.BrackedClose ? SyntaxStatus.BrackedCloseWithoutOpen : SyntaxStatus.SyntaxError;
            }
            if (status != SyntaxStatus.Success) return status;

            foreach (var token in output)
            {
                mTokens.Push(token);
            }

            return SyntaxStatus.Success;
        }

        /// <summary>
        /// The binary operator kinds from the lowest precedence to the highest.
        /// </summary>
        private static readonly Symbol[] sPrecedence =
        {
            Symbol.OperatorBinary, Symbol.OperatorShift, Symbol.OperatorAdditive, Symbol.OperatorMultiplicative
        };

        private Token Current
        {
            get { return mPos < mTokenList.Count ? mTokenList[mPos] : null; }
        }

        /// <summary>
        /// Writes the operands of one precedence level in push order, each operator after its
        /// two operands; operators of the same level group from the left.
        /// </summary>
        private SyntaxStatus ParseExpression(List<Token> output, int level)
        {
            if (level == sPrecedence.Length) return ParseUnary(output);

            var status = ParseExpression(output, level + 1);
            while (status == SyntaxStatus.Success && Current != null && Current.Symbol == sPrecedence[level])
            {
                var op = Current;
                mPos++;
                status = ParseExpression(output, level + 1);
                output.Add(op);
            }

            return status;
        }

        private SyntaxStatus ParseUnary(List<Token> output)
        {
            if (Current == null || Current.Symbol != Symbol.OperatorAdditive) return ParseOperand(output);

            var op = Current;
            mPos++;
            if (output.Count > 0)
            {
                // "-" inside an expression: the token below would be taken as its left operand
                output.Add(new Token("0", Symbol.ConstantDec));
            }
            var status = ParseUnary(output);
            output.Add(op);

            return status;
        }

        private SyntaxStatus ParseOperand(List<Token> output)
        {
            var token = Current;
            if (token == null || token.IsOperator || token.Symbol == Symbol.BrackedClose || token.Symbol == Symbol.ListItemSeparator)
            {
                return SyntaxStatus.OperandMissing;
            }
            mPos++;

            if (token.Symbol == Symbol.BrackedOpen)
            {
                var status = ParseExpression(output, 0);
                if (status != SyntaxStatus.Success) return status;
                // a bracket left open
                if (Current == null) return SyntaxStatus.MissingBracketOpen;
                if (Current.Symbol != Symbol.BrackedClose) return SyntaxStatus.SyntaxError;
                mPos++;

                return SyntaxStatus.Success;
            }

            if (token.IsFunction) return ParseParameterList(output, token);

            output.Add(token);
            return SyntaxStatus.Success;
        }

        private SyntaxStatus ParseParameterList(List<Token> output, Token function)
        {
            if (Current == null || Current.Symbol != Symbol.BrackedOpen) return SyntaxStatus.MissingBrackedOpenForParameterList;
            var open = Current;
            mPos++;

            // each parameter in its own list, so a unary sign at its start sees no operand below
            var parameters = new List<List<Token>>();
            Token separator = null;
            while (Current == null || Current.Symbol != Symbol.BrackedClose)
            {
                if (Current == null) return SyntaxStatus.MissingBrackedCloseForParameterList;
                if (parameters.Count > 0)
                {
                    if (Current.Symbol != Symbol.ListItemSeparator) return SyntaxStatus.SyntaxError;
                    separator = Current;
                    mPos++;
                    if (Current == null) return SyntaxStatus.MissingBrackedCloseForParameterList;
                }
                if (Current.Symbol == Symbol.ListItemSeparator || Current.Symbol == Symbol.BrackedClose) return SyntaxStatus.ParameterError;

                var parameter = new List<Token>();
                var status = ParseExpression(parameter, 0);
                if (status != SyntaxStatus.Success) return status;
                parameters.Add(parameter);
            }
            var close = Current;
            mPos++;

            output.Add(open);
            for (var i = parameters.Count - 1; i >= 0; i--)
            {
                output.AddRange(parameters[i]);
                if (i > 0) output.Add(separator);
            }
            output.Add(close);
            output.Add(function);

            return SyntaxStatus.Success;
        }
    }
}
