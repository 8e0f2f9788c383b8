/*
 * Parses text such as "(a & b) | c" into a tree of TOperationBoolean nodes. Tokens splits the text
 * into parentheses, "&", "|" and runs of letters or digits. ReadCalculus and ReadExpression then
 * build the tree, consuming the token list from the front as they go. "&" and "|" have equal
 * precedence and group to the right, so "a & b | c" becomes a & (b | c). Each name must be
 * accepted by the caller's isTokenOKFunc, and errors come back as text through out parameters.
 */
using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    public class TOperationBooleanParser : TSuper
    {
        /// <summary>
        /// Returns one token plus the remaining text, with "" meaning the end and null meaning an
        /// unknown character, in which case error is set. The remainder after each token is
        /// trimmed, so spaces between tokens are skipped.
        /// </summary>
        string ReadToken(string expression, out string remainingExpression, out string error)
        {
            if (expression == "")
            {
                error = null;
                remainingExpression = expression;
                return "";
            }

            if (expression[0] == '(')
            {
                remainingExpression = expression.Substring(1).Trim();
                error = null;
                return "(";
            }

            if (expression[0] == ')')
            {
                remainingExpression = expression.Substring(1).Trim();
                error = null;
                return ")";
            }

            if (expression[0] == '|')
            {
                remainingExpression = expression.Substring(1).Trim();
                error = null;
                return "|";
            }

            if (expression[0] == '&')
            {
                remainingExpression = expression.Substring(1).Trim();
                error = null;
                return "&";
            }

            // Gathers consecutive letters and digits into one name token; for example, "id42&b"
            // yields "id42" and leaves "&b".
            if (char.IsLetterOrDigit(expression, 0))
            {
                string val = "";

                while (expression != "")
                {
                    if (char.IsLetterOrDigit(expression, 0))
                    {
                        val = val + expression[0];
                        expression = expression.Substring(1).Trim();
                        continue;
                    }
                    break;
                }
                remainingExpression = expression;
                error = null;

                return val;
            }

            error = "Unknown caracter '" + expression[0] + "'";
            remainingExpression = expression;
            return null;
        }

        /// <summary>
        /// Reads an operand, which is a parenthesised group or a name, then optionally one operator
        /// and, recursively, the rest as the right operand. A ")" is left unconsumed so the
        /// enclosing ReadExpression can match it. Example: the tokens a &amp; ( b | c ) give And(a,
        /// Or(b, c)).
        /// </summary>
        TOperationBoolean ReadCalculus(TList<string> tokens, Func<string, bool> isTokenOKFunc, out string error)
        {
            // A name is checked with isTokenOKFunc before use; an operator or ")" in operand
            // position also fails here unless the callback accepts it.
            if (tokens[0] != "(" && (isTokenOKFunc(tokens[0]) == false))
            {
                error = "Bad token '" + tokens[0] + "'";
                return null;
            }

            TOperationBoolean leftOperation;

            if (tokens[0] == "(")
            {
                leftOperation = ReadExpression(tokens, isTokenOKFunc, out error);
                if (leftOperation == null)
                {
                    return null;
                }
            }
            else
            {
                leftOperation = new TOperationBooleanVariable(tokens[0]);
                tokens.RemoveAt(0);
            }

            // The end of the tokens or a closing parenthesis ends this operand chain.
            if (tokens.Count == 0)
            {
                error = null;
                return leftOperation;
            }

            if (tokens[0] == ")")
            {
                error = null;
                return leftOperation;
            }

            bool isAnd;
            if (tokens[0] == "&")
            {
                isAnd = true;
            }
            else if (tokens[0] == "|")
            {
                isAnd = false;
            }
            else
            {
                error = "Parse error";
                return null;
            }
            tokens.RemoveAt(0);

            // An operator with nothing after it, as in "a &", is a parse error.
            if (tokens.Count == 0)
            {
                error = "Parse error";
                return null;
            }

            TOperationBoolean rightOperation = ReadCalculus(tokens, isTokenOKFunc, out error);
            if (rightOperation == null)
            {
                return null;
            }

            if (isAnd)
            {
                return new TOperationBooleanAnd(leftOperation, rightOperation);
            }
            else
            {
                return new TOperationBooleanOr(leftOperation, rightOperation);
            }
        }

        /// <summary>
        /// For a group, drops "(", reads the inside with ReadCalculus, then requires and drops the
        /// matching ")". Without a leading "(" it defers to ReadCalculus.
        /// </summary>
        TOperationBoolean ReadExpression(TList<string> tokens, Func<string, bool> isTokenOKFunc, out string error)
        {
            if (tokens[0] == "(")
            {
                // On lit jusqu'à la parenthèse fermante.

                if (tokens.Count < 3)
                {
                    // Ca ne peut pas être bon. Déjà il faut au moins (a) par exemple.
                    error = "Parse error";
                    return null;
                }

                tokens.RemoveAt(0);

                TOperationBoolean operation = ReadCalculus(tokens, isTokenOKFunc, out error);
                if (operation == null)
                {
                    return null;
                }

                if (tokens.Count == 0)
                {
                    return null;
                }

                if (tokens[0] == ")")
                {
                    // ça va avec la parenthèse ouvrante
                    tokens.RemoveAt(0);
                    return operation;
                }

                // il manque la parenthèse fermante
                return null;
            }

            TOperationBoolean result = ReadCalculus(tokens, isTokenOKFunc, out error);
            return result;
        }

        /// <summary>
        /// Keeps only the success flag; null or blank text counts as parsed.
        /// </summary>
        public bool IsParseOk(string expression, Func<string, bool> isTokenOKFunc)
        {
            TOperationBoolean operationBoolean;
            string error;
            bool ok = Parse(expression, isTokenOKFunc, out operationBoolean, out error);
            return ok;
        }

        /// <summary>
        /// Null or blank text succeeds with a null tree, so callers must accept a null
        /// operationBoolean. Otherwise every token must be consumed; for example, "a)" leaves ")"
        /// behind and fails with "Bad end of string".
        /// </summary>
        public bool Parse(string expression, Func<string, bool> isTokenOKFunc, out TOperationBoolean operationBoolean, out string error)
        {
            if (expression == null || expression.Trim() == "")
            {
                operationBoolean = null;
                error = null;
                return true;
            }

            TList<string> tokens = Tokens(expression, isTokenOKFunc, out error);
            // On a tokenising failure, error has already been set by ReadToken.
            if (tokens == null || tokens.Count == 0)
            {
                operationBoolean = null;
                return false;
            }

            operationBoolean = ReadCalculus(tokens, isTokenOKFunc, out error);

            if (operationBoolean != null)
            {
                if (tokens.Count == 0)
                {
                    return true;
                }
                else
                {
                    error = "Bad end of string";
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Calls ReadToken until it returns "" for the end or null for an error; on an error the
        /// partial list is dropped and null is returned.
        /// </summary>
        public TList<string> Tokens(string expression, Func<string, bool> isTokenOKFunc, out string error)
        {
            TList<string> list = new TList<string>();
            for (; ; )
            {
                string remaining;
                string readTokenVal;
                readTokenVal = ReadToken(expression, out remaining, out error);
                expression = remaining;
                if (readTokenVal == null)
                {
                    // Error !
                    return null;
                }
                if (readTokenVal == "")
                {
                    // Finit !
                    return list;
                }

                list.Add(readTokenVal);
            }
        }

        /// <summary>
        /// True only for text that int.TryParse accepts with a value of zero or more, so "-1" and
        /// "abc" give false; its signature fits an isTokenOKFunc.
        /// </summary>
        public static bool IsInt(string s)
        {
            int unusedVal;
            if (int.TryParse(s, out unusedVal))
            {
                if (unusedVal >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
