/*
 * Parses a formula string into an expression tree and evaluates it for an input value x.
 * ExpressionFactory scans the text, loads the tokens into a TokenPolishNotationStack and builds
 * nodes by popping that stack. Each node type's Create consumes its own tokens, and the factory
 * recurses for operands and function parameters. Calc then walks the tree, handing the same x to
 * every node. Formula wraps the root and is produced only when the whole stack is consumed with
 * SyntaxStatus.Success.
 */
using System.Collections.Generic;

namespace Vector.Conversions.Formula
{
    /// <summary>
    /// Base of every tree node. Create must leave the stack untouched and return SyntaxError when
    /// the top token is not its kind, because ExpressionFactory relies on that to try the next node
    /// type.
    /// </summary>
    internal abstract class Expression
    {
        /// <summary>
        /// Consumes this node's tokens from the stack and reports whether they formed a valid node.
        /// </summary>
        internal abstract SyntaxStatus Create(TokenPolishNotationStack tokenStack);

        /// <summary>
        /// Evaluates the node, with x as the formula's input value.
        /// </summary>
        internal abstract double Calc(double x);
    }

    /// <summary>
    /// Binary or unary operator node; the operator's token is on top of the stack and is followed
    /// by its right operand, then its left one.
    /// </summary>
    internal class ComplexExpression : Expression
    {
        private Expression mLeftHandOperand;
        private Expression mRightHandOperand;
        private Operator mOperator;

        /// <summary>
        /// Builds the operator, then the right operand, then the left operand, in the order the
        /// stack yields them; any failing step returns its status unchanged.
        /// </summary>
        internal override SyntaxStatus Create(TokenPolishNotationStack tokenStack)
        {
            // Peeking only, so a non-operator leaves the stack intact for the factory's next
            // attempt.
            var token = tokenStack.Count > 0 ? tokenStack.Peek() : null;
            if (token == null || !token.IsOperator)
            {
                return SyntaxStatus.SyntaxError;
            }
            SyntaxStatus exprStatus;
            var expressionFactory = new ExpressionFactory();

            // create operator
            mOperator = new Operator();
            exprStatus = mOperator.Create(tokenStack);
            if (exprStatus != SyntaxStatus.Success)
            {
                return exprStatus;
            }

            // create right hand operand
            mRightHandOperand = expressionFactory.Create(tokenStack);
            // LastStatus carries the reason the operand failed, e.g. OperandMissing from a nested
            // node.
            if (mRightHandOperand == null)
            {
                return expressionFactory.LastStatus;
            }

            // create left hand operand
            mLeftHandOperand = expressionFactory.Create(tokenStack);
            // A missing left operand is accepted only for an additive operator; mLeftHandOperand
            // then stays null, which is how Calc recognises the unary form.
            if (mLeftHandOperand == null)
            {
                if (token.Symbol != Symbol.OperatorAdditive) return SyntaxStatus.OperandMissing;
                // unary operand -> left hand operand missing
                return SyntaxStatus.Success;
            }

            return SyntaxStatus.Success;
        }

        /// <summary>
        /// Recursively evaluates both operands with the same x and combines them through the
        /// operator.
        /// </summary>
        internal override double Calc(double x)
        {
            // The unary form passes 0.0 as the left value, so an additive operator on x is
            // computed as if applied to 0 and x.
            if (mLeftHandOperand == null)
            {
                // unary operation required
                return mOperator.Calc(0.0, mRightHandOperand.Calc(x));
            }

            return mOperator.Calc(mLeftHandOperand.Calc(x), mRightHandOperand.Calc(x));
        }
    }

    /// <summary>
    /// Leaf holding a numeric literal or a named constant; its value does not depend on x.
    /// </summary>
    internal class Constant : Expression
    {
        private double mConstant;

        internal override SyntaxStatus Create(TokenPolishNotationStack tokenStack)
        {
            var token = tokenStack.Count > 0 ? tokenStack.Peek() : null;
            if (token == null || !token.IsConstant)
            {
                return SyntaxStatus.SyntaxError;
            }

            // Computed once at build time, so Calc only returns the stored number.
            mConstant = GetValue(tokenStack.Peek());
            tokenStack.Pop();

            return SyntaxStatus.Success;
        }

        internal override double Calc(double x)
        {
            return mConstant;
        }

        /// <summary>
        /// Strips the prefix for the constant's base and converts the rest with StrToDbl; the
        /// success flag is ignored, so a malformed literal becomes 0.0.
        /// </summary>
        internal static double GetValue(Token token)
        {
            var sVal = token.Lexem;
            switch (token.Symbol)
            {
                case Symbol.ConstantHex:
                    {
                        string sValHex;
                        // Hex literals carry either a one-character '$' prefix or a two-character
                        // prefix, which is dropped before conversion.
                        if (sVal[0] == '$') sValHex = sVal.Substring(1, sVal.Length - 1);
                        else sValHex = sVal.Substring(2, sVal.Length - 2);
                        bool success;
                        return StrToDbl(sValHex, 16, out success);
                    }
                case Symbol.ConstantDec:
                    {
                        bool success;
                        return StrToDbl(sVal, 10, out success);
                    }
                case Symbol.ConstantOct:
                    {
                        bool success;
                        return StrToDbl(sVal, 8, out success);
                    }
                case Symbol.ConstantBin:
                    {
                        // Binary literals carry a one-character prefix; octal literals are passed
                        // whole.
                        var sValBin = sVal.Substring(1, sVal.Length - 1);
                        bool success;
                        return StrToDbl(sValBin, 2, out success);
                    }
                // Named constants: "e" gives Exp(1) and "pi" gives Acos(-1); any other name falls
                // through to 0.0.
                case Symbol.Constant:
                    if (sVal.Equals("e")) return System.Math.Exp(1.0);
                    if (sVal.Equals("pi")) return System.Math.Acos(-1.0);
                    break;
            }

            return 0.0;
        }

        /// <summary>
        /// Converts a number in base srcBase with an optional fraction part by reading digits from
        /// right to left. For "12.5" in base 10 the dot is removed to give "125" and the multiplier
        /// starts at 10^-(3-2)=0.1, so 5*0.1 + 2*1 + 1*10 = 12.5. Any error returns 0.0 with
        /// success false; an empty string returns 0.0 with success true.
        /// </summary>
        internal static double StrToDbl(string srcString, uint srcBase, out bool success)
        {
            double outNumeral = 0;
            var outLoss = false;

            // convert [-]nnnn.mmmm to [-]nnnnmmmm
            var hoString = srcString;
            // Bases of 0 or 1 are rejected outright.
            if (srcBase > 1)
            {
                // test for a single '.' character only
                int iOfPnt = hoString.IndexOf('.');

                // Equal first and last indices mean there is at most one dot; two or more dots
                // fail.
                if (iOfPnt == hoString.LastIndexOf('.'))
                {
                    double multiplicator;

                    // a single '.' character
                    if (iOfPnt != -1)
                    {
                        // get base ^ -(number of digits after '.')
                        hoString = hoString.Remove(iOfPnt, 1);
                        // After the dot is removed, Length - iOfPnt is the number of fraction
                        // digits, so the first (rightmost) digit is weighted by base^-digits.
                        multiplicator = System.Math.Pow(srcBase, -(hoString.Length - iOfPnt));
                    }
                    else
                    {
                        // no dot found, multiplicator is 1
                        multiplicator = 1.0;
                    }

                    // copy clean srcString to srcString
                    srcString = hoString;

                    // convert string
                    for (var i = srcString.Length - 1; i >= 0; i--)
                    {
                        // Clearing bit 0x20 on non-digit, non-sign characters turns ASCII
                        // lowercase letters into uppercase, so 'f' and 'F' both become digit 15 in
                        // hex.
                        int ch = srcString[i];
                        var isDigit = (ch >= '0') && (ch <= '9');
                        var isSign = (ch == '-') || (ch == '+');
                        if ((!isDigit) && (!isSign)) ch &= ~0x20;

                        if (isDigit || ((ch >= 'A') && (ch <= 'Z')))
                        {
                            var ln = isDigit ? ch - '0' : ch - 'A' + 10;
                            if (ln < srcBase)
                            {
                                outNumeral += multiplicator * ln;
                                multiplicator *= srcBase;
                            }
                            else
                            {
                                outLoss = true;
                                break;
                            }
                        }
                        else if (isSign)
                        {
                            // A sign is valid only as the first character and only in base 10;
                            // since it is read last, it simply negates the total already built.
                            if (i == 0 && srcBase == 10)
                            {
                                // Sign have to be at the beginning of srcString
                                if (ch == '-') outNumeral = -outNumeral;
                            }
                            else
                            {
                                outLoss = true;
                                break;
                            }
                        }
                        else
                        {
                            outLoss = true;
                            break;
                        }
                    }
                }
                else
                {
                    outLoss = true;
                }
            }
            else
            {
                // wrong srcBase is used
                outLoss = true;
            }

            // Partial results are discarded, so a failed conversion always yields 0.0.
            if (outLoss) outNumeral = 0.0;
            success = !outLoss;

            return outNumeral;
        }
    }

    /// <summary>
    /// Builds expression trees and records the status of its most recent attempt in LastStatus,
    /// which callers read after a null result.
    /// </summary>
    internal class ExpressionFactory
    {
        /// <summary>
        /// Written directly as an out argument by each TryCreate call, so it always holds the
        /// status of the last node type tried.
        /// </summary>
        private SyntaxStatus mLastStatus;

        internal SyntaxStatus LastStatus
        {
            get { return mLastStatus; }
            private set { mLastStatus = value; }
        }

        /// <summary>
        /// Runs scanning, stack building and tree building in turn, stopping at the first
        /// non-success status; tokens left on the stack after a complete tree make the whole string
        /// a SyntaxError.
        /// </summary>
        internal Expression Create(string parsable)
        {
            var scanner = new Scanner();
            var tokenList = scanner.Scan(parsable);

            LastStatus = scanner.ScanStatus;
            if (LastStatus != SyntaxStatus.Success) return null;

            var tokenStack = new TokenPolishNotationStack();
            LastStatus = tokenStack.SetFrom(tokenList);
            if (LastStatus != SyntaxStatus.Success) return null;

            var expression = Create(tokenStack);
            if (tokenStack.Count > 0)
            {
                LastStatus = SyntaxStatus.SyntaxError;
                return null;
            }

            return expression;
        }

        /// <summary>
        /// Tries the node types in a fixed order: complex expression, variable, constant, function.
        /// Only SyntaxError, meaning the top token was not that type's, moves on to the next type;
        /// any other status means the type matched but its contents were invalid, so the search
        /// stops.
        /// </summary>
        internal Expression Create(TokenPolishNotationStack tokenStack)
        {
            // try create complex expression
            Expression expression = TryCreate_ComplexExpression(tokenStack, out mLastStatus);
            if (expression != null) return expression;
            if (LastStatus != SyntaxStatus.SyntaxError) return null;

            // try create variable
            expression = TryCreate_Variable(tokenStack, out mLastStatus);
            if (expression != null) return expression;
            if (LastStatus != SyntaxStatus.SyntaxError) return null;

            // try create constant
            expression = TryCreate_Constant(tokenStack, out mLastStatus);
            if (expression != null) return expression;
            if (LastStatus != SyntaxStatus.SyntaxError) return null;

            // try create function
            expression = TryCreate_FunctionExpression(tokenStack, out mLastStatus);
            if (expression != null) return expression;

            return null;
        }

        /// <summary>
        /// Each TryCreate helper builds one candidate node and returns it only on Success, handing
        /// back the status either way.
        /// </summary>
        private static Expression TryCreate_ComplexExpression(TokenPolishNotationStack tokenStack, out SyntaxStatus status)
        {
            var expression = new ComplexExpression();
            status = expression.Create(tokenStack);
            return status == SyntaxStatus.Success ? expression : null;
        }

        private static Expression TryCreate_Variable(TokenPolishNotationStack tokenStack, out SyntaxStatus status)
        {
            var expression = new Variable();
            status = expression.Create(tokenStack);
            return status == SyntaxStatus.Success ? expression : null;
        }

        private static Expression TryCreate_Constant(TokenPolishNotationStack tokenStack, out SyntaxStatus status)
        {
            var expression = new Constant();
            status = expression.Create(tokenStack);
            return status == SyntaxStatus.Success ? expression : null;
        }

        private static Expression TryCreate_FunctionExpression(TokenPolishNotationStack tokenStack, out SyntaxStatus status)
        {
            var expression = new FunctionExpression();
            status = expression.Create(tokenStack);
            return status == SyntaxStatus.Success ? expression : null;
        }
    }

    /// <summary>
    /// Public wrapper around a finished expression tree.
    /// </summary>
    internal class Formula : IFormula
    {
        private Expression mExpression;
        internal Formula(Expression expression)
        {
            mExpression = expression;
        }

        /// <summary>
        /// A null tree evaluates to 0.0 instead of throwing.
        /// </summary>
        public double Calc(double x)
        {
            if (mExpression == null) return 0.0;

            return mExpression.Calc(x);
        }

        /// <summary>
        /// Returns null when the string cannot be parsed completely; the caller loses the reason,
        /// which the overload below exposes.
        /// </summary>
        internal static IFormula CreateFormula(string formulaStr)
        {
            var formulaFactory = new ExpressionFactory();
            var formulaExpression = formulaFactory.Create(formulaStr);
            var formulaSyntaxStatus = formulaFactory.LastStatus;

            if (formulaExpression != null && formulaSyntaxStatus == SyntaxStatus.Success)
            {
                return new Formula(formulaExpression);
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, but also returns the factory's final syntax status so the
        /// caller can report why parsing failed.
        /// </summary>
        internal static IFormula CreateFormula(string formulaStr, out SyntaxStatus syntaxStatus)
        {
            var formulaFactory = new ExpressionFactory();
            var formulaExpression = formulaFactory.Create(formulaStr);
            syntaxStatus = formulaFactory.LastStatus;

            if (formulaExpression != null && syntaxStatus == SyntaxStatus.Success)
            {
                return new Formula(formulaExpression);
            }

            return null;
        }
    }

    /// <summary>
    /// Node for a named function call; its parameter expressions are stored in the order they are
    /// popped from the stack.
    /// </summary>
    internal class FunctionExpression : Expression
    {
        private enum Type
        {
            Unknown,
            Sin,
            Cos,
            Tan,
            Asin,
            Acos,
            Atan,
            Sinh,
            Cosh,
            Tanh,
            Pow,
            Exp,
            Log,
            Log10,
            Max,
            Min,
            Sqrt,
            Abs,
            Switch
        }

        private Type mType;
        private List<Expression> mParameterList;

        /// <summary>
        /// An unknown name returns SyntaxError before anything is popped. Any failure while reading
        /// the parameters is reported as SyntaxError, and a wrong parameter count as
        /// InvalidParameterCountForFunction.
        /// </summary>
        internal override SyntaxStatus Create(TokenPolishNotationStack tokenStack)
        {
            var token = tokenStack.Count > 0 ? tokenStack.Peek() : null;
            if (token == null || !token.IsFunction)
            {
                return SyntaxStatus.SyntaxError;
            }

            mType = IdentifyFunction(token);
            if (mType == Type.Unknown)
            {
                return SyntaxStatus.SyntaxError;
            }
            tokenStack.Pop();

            mParameterList = new List<Expression>();
            SyntaxStatus status = DoCreate(tokenStack, mParameterList);
            if (status != SyntaxStatus.Success)
            {
                return SyntaxStatus.SyntaxError;
            }

            if (!TestParameter())
            {
                return SyntaxStatus.InvalidParameterCountForFunction;
            }

            return SyntaxStatus.Success;
        }

        /// <summary>
        /// Reading mParameterList[0] up front is possible because TestParameter requires at least
        /// one parameter for every accepted function.
        /// </summary>
        internal override double Calc(double x)
        {
            Expression x1 = mParameterList[0];

            switch (mType)
            {
                case Type.Unknown: return 0.0;
                case Type.Sin: return System.Math.Sin(x1.Calc(x));
                case Type.Cos: return System.Math.Cos(x1.Calc(x));
                case Type.Tan: return System.Math.Tan(x1.Calc(x));
                case Type.Asin: return System.Math.Asin(x1.Calc(x));
                case Type.Acos: return System.Math.Acos(x1.Calc(x));
                case Type.Atan: return System.Math.Atan(x1.Calc(x));
                case Type.Sinh: return System.Math.Sinh(x1.Calc(x));
                case Type.Cosh: return System.Math.Cosh(x1.Calc(x));
                case Type.Tanh: return System.Math.Tanh(x1.Calc(x));
                case Type.Exp: return System.Math.Exp(x1.Calc(x));
                case Type.Pow: { Expression x2 = mParameterList[1]; return System.Math.Pow(x1.Calc(x), x2.Calc(x)); }
                case Type.Log: return System.Math.Log(x1.Calc(x));
                case Type.Log10: return System.Math.Log10(x1.Calc(x));
                case Type.Min: { Expression x2 = mParameterList[1]; return System.Math.Min(x1.Calc(x), x2.Calc(x)); }
                case Type.Max: { Expression x2 = mParameterList[1]; return System.Math.Max(x1.Calc(x), x2.Calc(x)); }
                case Type.Abs: return System.Math.Abs(x1.Calc(x));
                case Type.Sqrt: return System.Math.Sqrt(x1.Calc(x));
                // Switch takes a selector as parameter 0, a default as parameter 1, then (match,
                // result) pairs. With parameters [v, d, 1, 10, 2, 20] and v evaluating to 2, the
                // result is 20; with v = 3 it is d.
                case Type.Switch:
                    {
                        var val = x1.Calc(x);
                        x1 = mParameterList[1];
                        var result = x1.Calc(x);

                        // Matches use a tolerance of 1e-10 rather than exact equality; the first
                        // matching pair wins, and the even count checked in TestParameter keeps i
                        // + 1 in range.
                        for (var i = 2; i < mParameterList.Count; i += 2)
                        {
                            if (System.Math.Abs(mParameterList[i].Calc(x) - val) < 0.0000000001)
                            {
                                return mParameterList[i + 1].Calc(x);
                            }
                        }
                        return result;
                    }
            }
            return 0.0;
        }

        /// <summary>
        /// Reads a parameter list off the stack: the closing bracket comes first, then parameter
        /// expressions separated by list separators, until the opening bracket, which is popped as
        /// well.
        /// </summary>
        internal static SyntaxStatus DoCreate(TokenPolishNotationStack tokenStack, List<Expression> parameterList)
        {
            // empty string
            if (tokenStack.Count == 0) return SyntaxStatus.SyntaxError;

            // check if parameter list begins with close brecket
            var token = tokenStack.Peek();
            // Returns a distinct status here, although Create reports every DoCreate failure as
            // SyntaxError.
            if (token.Symbol != Symbol.BrackedClose)
            {
                return SyntaxStatus.MissingBrackedCloseForParameterList;
            }
            tokenStack.Pop();

            var expressionFactory = new ExpressionFactory();
            // Each loop pass builds one complete parameter expression with a shared factory, whose
            // LastStatus explains a failed parameter.
            while (tokenStack.Peek().Symbol != Symbol.BrackedOpen)
            {
                Expression parameterExpr = expressionFactory.Create(tokenStack);
                if (parameterExpr == null)
                {
                    return expressionFactory.LastStatus;
                }
                parameterList.Add(parameterExpr);

                // check if parameter list ended correctly
                if (tokenStack.Peek().Symbol == Symbol.ListItemSeparator)
                {
                    // The separator after a parameter is optional here, so the loop ends only when
                    // the opening bracket is on top.
                    tokenStack.Pop();
                }
            }
            tokenStack.Pop();

            return SyntaxStatus.Success;
        }

        /// <summary>
        /// Lets other code decide whether a token names a supported function, using the same lookup
        /// Create uses.
        /// </summary>
        internal static bool IsKnownFunction(Token token)
        {
            return IdentifyFunction(token) != Type.Unknown;
        }

        /// <summary>
        /// Matches the lexeme exactly against the lowercase names, so the comparison is
        /// case-sensitive.
        /// </summary>
        private static Type IdentifyFunction(Token token)
        {
            var id = token.Lexem;

            if (id.Equals("sin")) return Type.Sin;
            if (id.Equals("cos")) return Type.Cos;
            if (id.Equals("tan")) return Type.Tan;
            if (id.Equals("asin")) return Type.Asin;
            if (id.Equals("acos")) return Type.Acos;
            if (id.Equals("atan")) return Type.Atan;
            if (id.Equals("sinh")) return Type.Sinh;
            if (id.Equals("cosh")) return Type.Cosh;
            if (id.Equals("tanh")) return Type.Tanh;
            if (id.Equals("abs")) return Type.Abs;
            if (id.Equals("pow")) return Type.Pow;
            if (id.Equals("exp")) return Type.Exp;
            if (id.Equals("log")) return Type.Log;
            if (id.Equals("log10")) return Type.Log10;
            if (id.Equals("min")) return Type.Min;
            if (id.Equals("max")) return Type.Max;
            if (id.Equals("sqrt")) return Type.Sqrt;
            if (id.Equals("switch")) return Type.Switch;

            return Type.Unknown;
        }

        /// <summary>
        /// Checks the parameter count per function: one for single-argument functions, two for pow,
        /// min and max.
        /// </summary>
        private bool TestParameter()
        {
            switch (mType)
            {
                case Type.Unknown: return false;
                case Type.Sin:
                case Type.Cos:
                case Type.Tan:
                case Type.Asin:
                case Type.Acos:
                case Type.Atan:
                case Type.Sinh:
                case Type.Cosh:
                case Type.Tanh:
                case Type.Exp:
                case Type.Log:
                case Type.Log10:
                case Type.Sqrt:
                case Type.Abs:
                    return mParameterList.Count == 1;
                case Type.Pow:
                case Type.Max:
                case Type.Min:
                    return mParameterList.Count == 2;
                case Type.Switch:
                    // Switch needs a selector and a default plus whole (match, result) pairs, so
                    // the count must be even and at least 2.
                    return (mParameterList.Count >= 2 && mParameterList.Count % 2 == 0);
            }

            return false;
        }
    }

    /// <summary>
    /// Abstract contract for any element built from the token stack, with the same Create signature
    /// as Expression.
    /// </summary>
    internal abstract class SyntaxElement
    {
        internal abstract SyntaxStatus Create(TokenPolishNotationStack tokenStack);
    }
}
