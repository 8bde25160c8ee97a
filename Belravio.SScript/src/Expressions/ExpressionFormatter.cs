/*
 * Holds the fixed tables and helpers that expressions use to print themselves as source text. A
 * static constructor fills three dictionaries keyed by internal operation names such as $add: one
 * gives the printed symbol, one an arity code and one a Priority. GetOperator, GetArity and
 * GetPriority read those tables. FormatLT and FormatLE put parentheses around an operand by
 * comparing Priority values, Join prints comma-separated lists, and Escape turns a string into a
 * double-quoted literal. All state is read-only once the static constructor has run.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Belravio.SScript.Expressions
{
    /// <summary>
    /// 式を文字列化する規則を定義するクラスです。
    /// </summary>
    sealed internal class ExpressionFormatter
    {
        /// <summary>
        /// Printed symbol for each operation name. $add and $plus share "+", and $divide and
        /// $reciprocal share "/", so the symbol alone does not identify the operation.
        /// </summary>
        static readonly Dictionary<string, string> operators;
        /// <summary>
        /// Arity code for each operation name: 0 for the prefix, increment and decrement entries,
        /// and 1 for the binary ones.
        /// </summary>
        static readonly Dictionary<string, int> arities;
        /// <summary>
        /// Priority for each operation name. $increment and $decrement have no entry here.
        /// </summary>
        static readonly Dictionary<string, Priority> priorities;

        #region コンストラクタ
        static ExpressionFormatter()
        {
            operators = new Dictionary<string, string>();
            arities = new Dictionary<string, int>();
            priorities = new Dictionary<string, Priority>();

            operators["$plus"] = "+";
            operators["$minus"] = "-";
            operators["$reciprocal"] = "/";
            operators["$increment"] = "++";
            operators["$decrement"] = "--";
            operators["$add"] = "+";
            operators["$subtract"] = "-";
            operators["$multiply"] = "*";
            operators["$divide"] = "/";
            operators["$quotient"] = "\\";
            operators["$mod"] = "%";
            operators["$power"] = "^";
            operators["$equal"] = "==";
            operators["$unequal"] = "!=";
            operators["$less"] = "<";
            operators["$lessEqual"] = "<=";
            operators["$greater"] = ">";
            operators["$greaterEqual"] = ">=";
            // Juxtaposition prints with an empty symbol, which GetOperator returns as String.Empty
            // rather than null.
            operators["$juxtapose"] = String.Empty;

            arities["$plus"] = 0;
            arities["$minus"] = 0;
            arities["$reciprocal"] = 0;
            arities["$increment"] = 0;
            arities["$decrement"] = 0;
            arities["$add"] = 1;
            arities["$subtract"] = 1;
            arities["$multiply"] = 1;
            arities["$divide"] = 1;
            arities["$quotient"] = 1;
            arities["$mod"] = 1;
            arities["$power"] = 1;
            arities["$equal"] = 1;
            arities["$unequal"] = 1;
            arities["$less"] = 1;
            arities["$lessEqual"] = 1;
            arities["$greater"] = 1;
            arities["$greaterEqual"] = 1;
            arities["$juxtapose"] = 1;

            priorities["$plus"] = Priority.Prefix;
            priorities["$minus"] = Priority.Prefix;
            priorities["$reciprocal"] = Priority.Prefix;
            priorities["$add"] = Priority.Addition;
            priorities["$subtract"] = Priority.Addition;
            priorities["$multiply"] = Priority.Multiplication;
            priorities["$divide"] = Priority.Multiplication;
            priorities["$quotient"] = Priority.Multiplication;
            priorities["$mod"] = Priority.Multiplication;
            priorities["$power"] = Priority.Power;
            priorities["$equal"] = Priority.ChainableRelation;
            priorities["$unequal"] = Priority.ChainableRelation;
            priorities["$less"] = Priority.ChainableRelation;
            priorities["$lessEqual"] = Priority.ChainableRelation;
            priorities["$greater"] = Priority.ChainableRelation;
            priorities["$greaterEqual"] = Priority.ChainableRelation;
            priorities["$juxtapose"] = Priority.Juxtaposition;
        }
        #endregion

        /// <summary>
        /// Returns null for an unknown name, because TryGetValue leaves result at its default.
        /// Callers can tell that apart from the empty symbol of $juxtapose.
        /// </summary>
        internal static string GetOperator(string operation)
        {
            string result;
            operators.TryGetValue(operation, out result);
            return result;
        }
        internal static int GetArity(string operation)
        {
            int result;
            if (arities.TryGetValue(operation, out result)) {
                return result;
            } else {
                // -1 marks a name with no arity entry.
                return -1;
            }
        }
        internal static Priority GetPriority(string operation)
        {
            // The dictionary indexer throws KeyNotFoundException for any name without a priority,
            // including $increment and $decrement.
            return priorities[operation];
        }

        /// <summary>
        /// 指定された式が持つ優先順位が、指定されたインスタンスの持つ優先順位よりも
        /// 小さい場合にだけ括弧で囲んで取得します。それ以外の場合はカッコで囲まれません。
        /// </summary>
        /// <param name="exp">優先順位を比較する式。</param>
        /// <param name="priority">比較する Priority 値。</param>
        internal static string FormatLT(Expression exp, Priority priority)
        {
            string expAsString = exp.ToString();
            // Only a strictly lower priority gets parentheses. An operand whose priority equals
            // the limit prints bare, unlike in FormatLE.
            if (exp.Priority < priority)
                return '(' + expAsString + ')';
            else
                return expAsString;
        }
        /// <summary>
        /// 指定された式が持つ優先順位が、指定されたインスタンスの持つ優先順位以下の
        /// 場合にだけ括弧で囲んで取得します。
        /// </summary>
        /// <param name="exp">優先順位を比較する式。</param>
        /// <param name="priority">比較する Priority 値。</param>
        internal static string FormatLE(Expression exp, Priority priority)
        {
            string expAsString = exp.ToString();
            // Equal priority is parenthesized too. With the limit Assignment, an operand of
            // priority Assignment prints as "(...)" here but bare from FormatLT.
            if (exp.Priority <= priority)
                return '(' + expAsString + ')';
            else
                return expAsString;
        }

        /// <summary>
        /// 式を、カンマ区切りで文字列化します。
        /// </summary>
        /// <typeparam name="T">式の型。</typeparam>
        internal static string Join<T>(params T[] exps)
        {
            // Null input and an empty array both print as the empty string.
            if (exps == null || exps.Length == 0) {
                return String.Empty;
            }
            // Each element goes through its own ToString, so nested expressions print recursively.
            string[] strings = Array.ConvertAll<T, string>(
                    exps, e => e.ToString());
            return string.Join(", ", strings);
        }
        internal static string Join<T>(IList<T> exps)
        {
            if (exps == null || exps.Count == 0) {
                return String.Empty;
            }
            // The copy is a T[], so the call below binds to the params T[] overload as the exact
            // match rather than to IList<T>. That keeps this method from calling itself.
            T[] array = new T[exps.Count];
            exps.CopyTo(array, 0);
            return Join<T>(array);
        }

        #region 文字列のエスケープ
        /// <summary>
        /// The pattern matches every control character, the double quote and the backslash. Other
        /// characters are left unchanged.
        /// </summary>
        static readonly Regex escapeRegex = new Regex(@"\p{Cc}|""|\\",
                RegexOptions.CultureInvariant);
        /// <summary>
        /// Wraps the escaped text in double quotes. Example: the characters a, ", b and a newline
        /// become the literal "a\"b\n", quotes included. A null str makes Regex.Replace throw
        /// ArgumentNullException.
        /// </summary>
        internal static string Escape(string str)
        {
            string escaped = escapeRegex.Replace(str, (match) =>
            {
                // Every match is a single character, so its first char alone decides the
                // replacement.
                switch (match.Value[0])
                {
                    case '\0':
                        return @"\0";
                    case '\a':
                        return @"\a";
                    case '\b':
                        return @"\b";
                    case '\f':
                        return @"\f";
                    case '\n':
                        return @"\n";
                    case '\r':
                        return @"\r";
                    case '\t':
                        return @"\t";
                    case '\v':
                        return @"\v";
                    case '\"':
                        return "\\\"";
                    case '\\':
                        return @"\\";
                    default:
                        return String.Format(@"\u{0:X4}", (int)(match.Value[0]));
                }
            });
            return '"' + escaped + '"';
        }
        #endregion
    }
}
