/*
 * Evaluates another expression with a check of the script environment first and one level of
 * recursion depth counted around it. Evaluate takes the environment from the context's base
 * context, calls CheckCondition, then raises the shared RecursionLimiter count, which throws
 * TooManyRecursionException once the count reaches its limit. The finally block lowers the count
 * again whether the operand returns or throws. Priority and ToString pass straight through to the
 * operand, so the wrapper does not show when printed.
 */
using System;
using Belravio;
using Belravio.SScript;
using Belravio.SScript.Properties;
using Belravio.SScript.Values;

namespace Belravio.SScript.Expressions
{

    /// <summary>
    /// 実行状態を確認し、再帰回数を数えながらオペランドを評価する式です。
    /// </summary>
    [Serializable]
    internal sealed class ErrorBarrierExpression : UnaryExpression
    {

        #region 内部プロパティ

        /// <summary>
        /// オペランドの優先順位を返します。
        /// </summary>
        /// <value><see cref="Operand">の優先順位</see></value>
        /// <remarks>
        /// 式は括弧で囲まれた方が評価のタイミングが明確になるので、外側の括弧を省略するにはオペランドの優先順位と同レベルにする必要があります。
        /// </remarks>
        internal override Priority Priority
        {
            get
            {
                return Operand.Priority;
            }
        }

        #endregion

        #region 内部コンストラクタ

        /// <summary>
        /// 指定されたオペランドで <see cref="ErrorBarrierExpression">クラスの新しいインスタンスを初期化します。</see>
        /// </summary>
        /// <param name="target"><see cref="Operand">プロパティ</see>の初期値</param>
        /// <seealso cref="UnaryExpression.UnaryExpression(Expression)" />
        internal ErrorBarrierExpression(Expression target)
            : base(target)
        {
        }

        #endregion

        #region 内部メソッド

        /// <summary>
        /// <paramref name="context">の環境の再帰回数を +1 して</see>
        /// <see cref="UnaryExpression.Operand">を評価し、結果を返します。</see>
        /// </summary>
        /// <param name="context">スクリプト実行時の情報を持つコンテキスト</param>
        /// <returns><see cref="UnaryExpression.Operand">の評価結果</see></returns>
        /// <seealso cref="SScript.Environment.RecursionLimiter">Environment.RecursionLimiter</seealso>
        internal override Result Evaluate(ExecutionContext context)
        {
            Environment environment = context.BaseContext.Environment;
            environment.CheckCondition();
            RecursionLimiter recursionLimit = environment.RecursionLimiter;
            // This stays outside the try on purpose: if it throws, the count was not raised, so no
            // DecreaseCount must run.
            recursionLimit.IncreaseCount();
            try
            {
                return Operand.Evaluate(context);
            }
            finally
            {
                // This keeps the depth balanced after exceptions too; with a limit of 1000, the
                // 1001st nested barrier throws.
                recursionLimit.DecreaseCount();
            }
        }

        #endregion

        #region 一般メソッド

        /// <summary>
        /// オペランドの文字列表現を返します。
        /// </summary>
        /// <returns>オペランドと全く同じ文字列です。</returns>
        public override string ToString()
        {
            return Operand.ToString();
        }

        #endregion

    }
    
}
