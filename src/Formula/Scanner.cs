/*
 * Turns formula text into a flat token list in one left-to-right pass. Each pass picks a branch
 * from the first character at the cursor: a name, a prefixed hex or binary number, a decimal or
 * octal number, or a sign. The branch advances the cursor and records the lexem with its symbol.
 * The first unknown name or malformed number or sign stops the scan, sets ScanStatus and returns
 * null. Callers should check ScanStatus or a null result before using the list.
 */
using System.Collections.Generic;

namespace Vector.Conversions.Formula
{
    /// <summary>
    /// Splits a formula into tokens. Numbers are decimal with an optional fraction ("12.5"),
    /// octal with a leading 0 ("017"), hex with the prefix 0x or $ ("0x1F", "$1F") or binary with
    /// the prefix % ("%101"). Names are the variable x, the functions that FunctionExpression
    /// knows and the constants e and pi.
    /// </summary>
    internal class Scanner
    {
        internal SyntaxStatus ScanStatus { get; private set; }

        /// <summary>
        /// Returns the tokens in the order of the text, or null if ScanStatus is not Success.
        /// </summary>
        internal List<Token> Scan(string formula)
        {
            var tokens = new List<Token>();
            // Reset on each call, so a failure from an earlier formula does not carry over. An
            // empty or all-blank formula returns an empty list with Success.
            ScanStatus = SyntaxStatus.Success;
            var pos = 0;
            while (pos < formula.Length)
            {
                var ch = formula[pos];
                if (char.IsWhiteSpace(ch))
                {
                    pos++;
                    continue;
                }

                var start = pos;
                Symbol symbol;
                if (char.IsLetter(ch) || ch == '_')
                {
                    while (pos < formula.Length && (char.IsLetterOrDigit(formula[pos]) || formula[pos] == '_')) pos++;
                    // A name must be x, e, pi or a known function; any other identifier ends the
                    // scan with UnknownIdentifier.
                    symbol = IdentifyName(formula.Substring(start, pos - start));
                    if (symbol == Symbol.Unknown)
                    {
                        return Fail(SyntaxStatus.UnknownIdentifier);
                    }
                }
                else if (ch == '$' || (ch == '0' && pos + 1 < formula.Length && (formula[pos + 1] == 'x' || formula[pos + 1] == 'X')))
                {
                    // Skips the one-character "$" or two-character "0x" prefix. The lexem still
                    // includes the prefix, for example "0x1F" or "$1F".
                    pos += ch == '$' ? 1 : 2;
                    symbol = Symbol.ConstantHex;
                    // A bare prefix such as "0x" or "$" with no hex digit after it is a syntax
                    // error.
                    if (SkipDigits(formula, ref pos, 16) == 0) return Fail(SyntaxStatus.SyntaxError);
                }
                else if (ch == '%')
                {
                    pos++;
                    symbol = Symbol.ConstantBin;
                    if (SkipDigits(formula, ref pos, 2) == 0) return Fail(SyntaxStatus.SyntaxError);
                }
                else if (char.IsDigit(ch))
                {
                    // This branch is never reached for "0x…", because that case is taken above.
                    SkipDigits(formula, ref pos, 10);
                    symbol = Symbol.ConstantDec;
                    // A fraction point may be followed by no digits, so "12." is accepted as a
                    // decimal constant.
                    if (pos < formula.Length && formula[pos] == '.')
                    {
                        pos++;
                        SkipDigits(formula, ref pos, 10);
                    }
                    else if (ch == '0' && pos - start > 1 && formula.Substring(start, pos - start).IndexOfAny(new[] { '8', '9' }) < 0)
                    {
                        // The leading 0 marks octal only when more digits follow, none is 8 or 9,
                        // and there is no fraction. "017" is octal, while "0", "09" and "0.5" stay
                        // decimal.
                        symbol = Symbol.ConstantOct;
                    }
                }
                else
                {
                    // Every other character must be an operator, a bracket or ",". IdentifySign
                    // has already moved the cursor past it.
                    symbol = IdentifySign(formula, ref pos);
                    if (symbol == Symbol.Unknown)
                    {
                        return Fail(SyntaxStatus.SyntaxError);
                    }
                }

                // The lexem is the exact text from start to the cursor, with prefixes kept and
                // whitespace excluded.
                tokens.Add(new Token(formula.Substring(start, pos - start), symbol));
            }

            return tokens;
        }

        private List<Token> Fail(SyntaxStatus status)
        {
            ScanStatus = status;
            return null;
        }

        private static Symbol IdentifyName(string name)
        {
            if (name.Equals("x")) return Symbol.Variable;
            if (name.Equals("e") || name.Equals("pi")) return Symbol.Constant;
            if (FunctionExpression.IsKnownFunction(new Token(name, Symbol.Function))) return Symbol.Function;

            return Symbol.Unknown;
        }

        /// <summary>
        /// Advances over the digits of the given base and returns their count.
        /// </summary>
        private static int SkipDigits(string formula, ref int pos, int digitBase)
        {
            var start = pos;
            while (pos < formula.Length)
            {
                // Case is ignored, so "0XAB" and "$ab" read the same. Any character whose index is
                // not below the base ends the run, for example '2' in a binary number.
                var digit = "0123456789abcdef".IndexOf(char.ToLowerInvariant(formula[pos]));
                if (digit < 0 || digit >= digitBase) break;
                pos++;
            }

            return pos - start;
        }

        /// <summary>
        /// Operators, brackets and the list separator; advances past the sign that was found.
        /// </summary>
        private static Symbol IdentifySign(string formula, ref int pos)
        {
            // The cursor moves past the first character here, so a second character is consumed
            // only in the shift case below.
            var ch = formula[pos++];
            switch (ch)
            {
                case '(': return Symbol.BrackedOpen;
                case ')': return Symbol.BrackedClose;
                case ',': return Symbol.ListItemSeparator;
                case '+':
                case '-': return Symbol.OperatorAdditive;
                case '*':
                case '/': return Symbol.OperatorMultiplicative;
                case '&':
                case '|':
                case '^': return Symbol.OperatorBinary;
                case '<':
                case '>':
                    // Shifts need the character doubled, as in "<<" or ">>". A single "<" or ">"
                    // falls through to Unknown.
                    if (pos < formula.Length && formula[pos] == ch)
                    {
                        pos++;
                        return Symbol.OperatorShift;
                    }
                    break;
            }

            return Symbol.Unknown;
        }
    }
}
