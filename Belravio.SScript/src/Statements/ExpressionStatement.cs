/*
 * Wraps one expression so it can stand as a statement. Executing it evaluates the expression and
 * resolves any reference in the result. Printing it appends a semicolon.
 */
namespace Belravio.SScript.Statements
{
    using System;
    using System.Globalization;
    using Belravio.SScript.Expressions;
    using Belravio.SScript.Objects;

    /// <summary>式文を表します。</summary>
    [Serializable]
    internal sealed class ExpressionStatement : Statement
    {
        #region フィールド

        /// <summary>論理的に一つの式を格納する <see cref="Expression"/> 型オブジェクトへの参照を
        /// 格納するフィールドです</summary>
        private readonly Expression expression;
        #endregion

        #region プロパティ

        /// <summary>
        /// 論理的に一つの式を格納する <see cref="Expression"/> 型オブジェクトへの参照を取得します。
        /// </summary>
        public Expression Expression
        {
            get { return this.expression; }
        }
        #endregion

        #region コンストラクタ

        /// <summary><see cref="ExpressionStatement"/> の新しいインスタンスを初期化します。</summary>
        internal ExpressionStatement(Expression expression)
        {
            // No null check is made here; Execute calls the expression directly.
            this.expression = expression;
        }
        #endregion

        #region メソッド

        /// <summary>文の内容を実行します。</summary>
        /// <returns>文の実行結果。式の戻り値を返します。</returns>
        internal override Result Execute(ExecutionContext context)
        {
            // GetReferenceValue turns a reference result, such as a tensor element reference, into
            // the value it points to. As a result, the statement yields a value rather than a
            // Reference object.
            return expression.Evaluate(context).GetReferenceValue(context);
        }

        /// <summary>この文のコードを文字列で返します。</summary>
        /// <returns>
        /// このオブジェクトの文字列。
        /// 「<c><see cref="Expression"/>;</c>」(式の終端に「;」(セミコロン))を付けたものです。
        /// </returns>
        public override string ToString()
        {
            // InvariantCulture keeps the text independent of the current culture. For example, an
            // expression printing as "x + 1" gives "x + 1;".
            return string.Format(CultureInfo.InvariantCulture, "{0};", this.Expression);
        }
        #endregion
    }
}
