using System;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// 第 1 引数を "this" として関数を呼び出す関数を表します。
    /// </summary>
    [Serializable]
    public class StaticShiftingFunctionObject : InternalCallableObject
    {
        /// <summary>
        /// <c>StaticShiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        public StaticShiftingFunctionObject(ScriptObject prototype, FunctionBody body) :
                base(prototype, body)
        {
        }
        /// <summary>
        /// <c>StaticShiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        /// <param name="arity">引数の個数。</param>
        public StaticShiftingFunctionObject(ScriptObject prototype, FunctionBody body, Int32 arity) :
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
        /// <para><paramref name="args"/> の第 1 要素は、"this" として呼び出される関数に
        /// 渡され、<paramref name="args"/> の第 2 要素以降は引数として渡されます。</para>
        /// <para><paramref name="args"/> が 0 個の場合は <c>@NumberOfArgumentsError</c> が発生します。</para>
        /// </remarks>
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            // At least one argument is required, because the first one becomes this.
            if (args.Length == 0) {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
                        Resources.SftFuncErrAsFuncNoArgs);
            }
            // The remaining arguments keep their order. For example, (a, b, c) becomes this = a
            // with arguments (b, c).
            ScriptObject[] rest = new ScriptObject[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return base.CallAsFunction(context, args[0], rest);
        }
    }
}
