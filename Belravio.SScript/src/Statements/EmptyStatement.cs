/*
 * Represents a statement that does nothing: executing it yields a normal result holding Void, and
 * it prints as a lone semicolon.
 */
namespace Belravio.SScript.Statements
{
    using System;
    using Belravio.SScript.Expressions;
    using Belravio.SScript.Objects;

    /// <summary>空文を表します。</summary>
    [Serializable]
    internal sealed class EmptyStatement : Statement
    {
        #region コンストラクタ

        /// <summary><see cref="EmptyStatement"/> の新しいインスタンスを初期化します。</summary>
        internal EmptyStatement()
        {
        }
        #endregion

        #region メソッド

        /// <summary>文の内容を実行します。</summary>
        /// <returns>文の実行結果。常に正常終了です。</returns>
        internal override Result Execute(ExecutionContext context)
        {
            // A Normal result lets the statements around it carry on, so an empty statement never
            // stops or redirects execution.
            return new Result(ResultType.Normal, VoidObject.Void);
        }

        /// <summary>この文のコードを文字列で返します。</summary>
        /// <returns>このオブジェクトの文字列。「<c>;</c>」です。</returns>
        public override string ToString()
        {
            return ";";
        }
        #endregion
    }
}
