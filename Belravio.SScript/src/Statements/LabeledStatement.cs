/*
 * Attaches a name to a statement and runs it in a loop that catches break and continue results
 * carrying that name. A matching break ends the statement normally with Void. A matching continue
 * reruns the statement after an environment check. Every other result is passed up unchanged.
 */
namespace Belravio.SScript.Statements
{
    using System;
    using Belravio.SScript.Expressions;
    using Belravio.SScript.Objects;

    /// <summary>ラベル付き文を表します。</summary>
    [Serializable]
    internal sealed class LabeledStatement : Statement
    {
        #region フィールド

        /// <summary>ラベルの識別記号を格納するフィールドです。</summary>
        private readonly string label;

        /// <summary>ラベルを付けた文を格納するフィールドです。</summary>
        private readonly Statement statement;
        #endregion

        #region プロパティ

        /// <summary>ラベルの識別記号を取得します。</summary>
        public string Label
        {
            get { return this.label; }
        }

        /// <summary>ラベルを付けた文を取得します。</summary>
        public Statement Statement
        {
            get { return this.statement; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// 指定するラベルと文を与えて <see cref="LabeledStatement"/> の新しいインスタンスを
        /// 初期化します。
        /// </summary>
        /// <param name="label">ラベルを識別する文字列を格納する値</param>
        /// <param name="statement">ラベルを付ける文。</param>
        internal LabeledStatement(string label, Statement statement)
        {
            this.label = label;
            this.statement = statement;
            // When the labelled statement is an iteration statement, the same label is also stored
            // on it. That lets the loop itself see results aimed at this label.
            IterationStatement iterToken = statement as IterationStatement;
            if (iterToken != null)
                iterToken.Label = label;
        }
        #endregion

        #region メソッド

        /// <summary>文の内容を実行します。</summary>
        /// <returns>文の実行結果。</returns>
        internal override Result Execute(ExecutionContext context)
        {
            // The only path that goes round again is a continue whose label matches; every other
            // case returns.
            for (;;)
            {
                Result r = this.statement.Execute(context);
                StringObject brkLabel;
                switch (r.Type)
                {
                    case ResultType.Break:
                        // A break's value is expected to be a StringObject or null. A null value
                        // means an unlabelled break, which is returned to the caller unchanged.
                        brkLabel = (StringObject)r.Value;
                        if (brkLabel != null && brkLabel.Value == this.label)
                            return new Result(ResultType.Normal, VoidObject.Void);
                        return r;
                    case ResultType.Continue:
                        brkLabel = (StringObject)r.Value;
                        // This break leaves only the switch, not the for loop. Execution then
                        // reaches CheckCondition and runs the statement again. For example, if the
                        // statement returns Continue "L" twice and then Normal, it runs three
                        // times and the Normal result is returned.
                        if (brkLabel != null && brkLabel.Value == this.label)
                            break;
                        return r;
                    default:
                        return r;
                }
                // Called once before each rerun triggered by a matching continue.
                context.BaseContext.Environment.CheckCondition();
            }
        }

        /// <summary>この文のコードを文字列で返します。</summary>
        /// <returns>
        /// このオブジェクトの文字列。「<c>@label <see cref="Label"/> : <see cref="Statement"/></c>」
        /// </returns>
        public override string ToString()
        {
            // For example, the label "outer" on an empty statement gives "@label outer: ;".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "@label {0}: {1}",
                this.Label, this.Statement);
        }
        #endregion
    }
}
