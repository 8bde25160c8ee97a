using System;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// "this" として与えられる値を第 1 引数とする関数を表します。
    /// </summary>
    [Serializable]
    public class StaticUnshiftingFunctionObject : InternalCallableObject
    {
        /// <summary>
        /// <c>StaticUnshiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        public StaticUnshiftingFunctionObject(ScriptObject prototype, FunctionBody body) :
                base(prototype, body)
        {
        }
        /// <summary>
        /// <c>StaticUnshiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        /// <param name="arity">引数の個数。</param>
        public StaticUnshiftingFunctionObject(ScriptObject prototype, FunctionBody body, Int32 arity) :
                base(prototype, body, arity)
        {
        }

        /// <summary>
        /// このオブジェクトを関数とみなして呼び出します。
        /// </summary>
        /// <param name="context">実行環境。</param>
        /// <param name="thisValue">this に代入される値。</param>
        /// <param name="args">引数として与えられるオブジェクトの配列。</param>
        /// <returns>評価された値。</returns>
        /// <remarks>
        /// <paramref name="args"/> の前に <paramref name="thisValue"/> を挿入します。
        /// </remarks>
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            // The incoming this becomes the first argument and is also passed as this. For
            // example, this = t with (a, b) calls the body with (t, a, b).
            ScriptObject[] withThis = new ScriptObject[args.Length + 1];
            withThis[0] = thisValue;
            Array.Copy(args, 0, withThis, 1, args.Length);
            return base.CallAsFunction(context, thisValue, withThis);
        }
    }
}
