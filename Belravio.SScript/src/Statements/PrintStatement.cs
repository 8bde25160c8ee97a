/*
 * Evaluates a list of expressions from left to right and hands the resulting values to the
 * environment's OnPrint, together with the line flag. The first non-normal result stops evaluation
 * and is returned before anything is printed. A non-null object from OnPrint becomes an Error
 * result.
 */
namespace Belravio.SScript.Statements
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using Belravio.SScript.Expressions;
    using Belravio.SScript.Objects;

    /// <summary>出力文を表します。</summary>
    [Serializable]
    internal sealed class PrintStatement : Statement
    {
        #region フィールド

        /// <summary>式のリストを格納するフィールドです。</summary>
        private readonly IList<Expression> expressions;
        private readonly bool printLine;
        #endregion

        #region プロパティ

        /// <summary>一つの文として論理的に一つに格納されている式のリストを取得します。</summary>
        public IList<Expression> Expressions
        {
            get { return this.expressions; }
        }

        public bool PrintLine
        {
            get { return this.printLine; }
        }
        #endregion

        #region コンストラクタ

        /// <summary><see cref="PrintStatement"/> の新しいインスタンスを初期化します。</summary>
        internal PrintStatement(IList<Expression> expressions, bool printLine)
        {
            // A null list becomes Expression.EmptyList, so Execute and ToString can read Count
            // without null checks. A non-null list is wrapped read-only, not copied.
            this.expressions = expressions != null ? new ReadOnlyCollection<Expression>(expressions) :
                Expression.EmptyList;
            this.printLine = printLine;
        }
        #endregion

        #region メソッド

        /// <summary>文の内容を実行します。</summary>
        /// <returns>文の実行結果。出力例外のエラーを返す場合があります。</returns>
        internal override Result Execute(ExecutionContext context)
        {
            // With no expressions, this array is empty and OnPrint is still called with it.
            ScriptObject[] data = new ScriptObject[this.expressions.Count];
            for (int i = 0; i < this.expressions.Count; i++)
            {
                // Values are dereferenced, so OnPrint receives plain values rather than
                // references.
                Result r = this.expressions[i].Evaluate(context).GetReferenceValue(context);
                // Returning here skips OnPrint entirely, but side effects of the expressions
                // already evaluated remain.
                if (r.Type != ResultType.Normal) return r;
                data[i] = (ScriptObject)r.Value;
            }
            var err = context.BaseContext.Environment.OnPrint(data, this.printLine, context);
            // A null return from OnPrint is treated as success.
            if (err == null)
                return new Result(ResultType.Normal, VoidObject.Void);
            return new Result(ResultType.Error, err);
        }

        /// <summary>この文のコードを文字列で返します。</summary>
        /// <returns>
        /// このオブジェクトの文字列。
        /// "<c>@print <see cref="Expressions"/>;</c>" (式のリスト格納後に <c>";"</c>) を
        /// 付けたもので、<see cref="PrintLine"/> が <c>true</c> の場合は "<c>@printline</c>" です。
        /// </returns>
        public override string ToString()
        {
            // Only the keyword depends on PrintLine; the joined expression list and the trailing
            // semicolon are the same in both forms.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                this.PrintLine ? "@printline {0};" : "@print {0};", ExpressionFormatter.Join(this.Expressions));
        }
        #endregion
    }
}
