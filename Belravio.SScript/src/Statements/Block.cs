/*
 * Holds a fixed sequence of statements and runs it as one statement by handing the whole list to
 * the execution context. ToString renders the block back as source-like text between braces.
 */
namespace Belravio.SScript.Statements
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using Belravio.SScript.Expressions;

    /// <summary>実行ブロックを表します。</summary>
    [Serializable]
    internal sealed class Block : Statement
    {
        #region フィールド

        /// <summary>実行ブロックに入れる論理的に 1 つの文のリストを格納するフィールドです。</summary>
        private readonly IList<Statement> statements;
        #endregion

        #region プロパティ

        /// <summary>実行ブロックに入れる論理的に 1 つの文のリストを取得します。</summary>
        public IList<Statement> Statements
        {
            get { return this.statements; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// 指定する論理的に一つの文のリストを論理的に一つの文として格納する
        /// <see cref="Block"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="statements">
        /// 論理的に一つの文として格納するリスト型のオブジェクト
        /// </param>
        internal Block(IList<Statement> statements)
        {
            // ReadOnlyCollection wraps the given list rather than copying it, so Statements cannot
            // be changed through this block. An array passed to the params constructor is wrapped
            // the same way, because arrays implement IList<Statement>.
            this.statements = new ReadOnlyCollection<Statement>(statements);
        }

        /// <summary>
        /// 指定する配列の要素のリストを論理的に一つの式として格納する
        /// <see cref="Block"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="statements">
        /// 要素のリストを論理的に一つの式として格納するリスト型のオブジェクト
        /// </param>
        internal Block(params Statement[] statements) : this((IList<Statement>)statements) { }
        #endregion

        #region メソッド

        /// <summary>文の内容を実行します。</summary>
        /// <returns>文の実行結果。</returns>
        internal override Result Execute(ExecutionContext context)
        {
            // The context's Execute decides how the statements run in turn and which result the
            // block returns; this method passes the list along unchanged.
            return context.Execute(this.statements);
        }

        /// <summary>この文のコードを文字列で返します。</summary>
        /// <returns>このオブジェクトの文字列</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("{");
            // Each statement is preceded by one space. For example, the statements "a;" and ";"
            // give "{ a; ; }", and an empty block gives "{ }".
            foreach (Statement stat in this.Statements)
                builder.Append(" ").Append(stat);
            return builder.Append(" }").ToString();
        }
        #endregion
    }
}
