using System;
using Belravio.SScript.Expressions;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// 第 1 引数が持つメソッドを、第 1 引数を "this" とし、
    /// 残りの引数を渡して呼び出す関数を表します。
    /// </summary>
    [Serializable]
    public class DynamicShiftingFunctionObject : NormalObject
    {
        readonly String methodName;

        /// <summary>
        /// この関数から呼出すべきメソッドの名前を取得します。
        /// </summary>
        public String MethodName
        {
            get { return this.methodName; }
        }
        /// <summary>
        /// 呼出可能かどうかを表す値を取得します。
        /// このクラスでは常に <c>true</c> です。
        /// </summary>
        public override bool IsCallable
        {
            get { return true; }
        }

        /// <summary>
        /// <c>DynamicShiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="methodName">呼出すメソッドの名前。</param>
        public DynamicShiftingFunctionObject(ScriptObject prototype, string methodName) : base(prototype)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");
            this.methodName = methodName;
        }
        /// <summary>
        /// <c>DynamicShiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="methodName">呼出すメソッドの名前。</param>
        /// <param name="arity">引数の個数。</param>
        public DynamicShiftingFunctionObject(ScriptObject prototype, string methodName, int arity) :
                this(prototype, methodName)
        {
            this[FunctionObject.MemberNameArity] = IntegerObject.GetInstance(arity);
        }

        /// <summary>
        /// このオブジェクトを関数とみなして呼び出します。
        /// </summary>
        /// <param name="context">実行環境。</param>
        /// <param name="thisValue">無視されます。</param>
        /// <param name="args">引数として与えられるオブジェクトの配列。</param>
        /// <returns>評価された値。</returns>
        /// <remarks>
        /// <para><paramref name="args"/> の第 1 要素から <c>MethodName</c> の名前を持つ
        /// プロパティを取得し、第 1 要素を this として、第 2 要素以降を引数として
        /// 呼び出します。</para>
        /// <para><paramref name="args"/> が 0 個の場合は <c>@NumberOfArgumentsError</c> が発生します。
        /// 取得したプロパティが呼出可能なオブジェクトでない場合は <c>@NotCallableError</c> が発生します。</para>
        /// </remarks>
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            // At least one argument is required, because the method is looked up on the first one.
            if (args.Length == 0) {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
                        Resources.SftFuncErrAsFuncNoArgs);
            }
            // The method is looked up on args[0] at every call, so the same object can dispatch
            // differently depending on the receiver.
            Result r = new MemberReference(args[0], methodName).GetReferenceValue(context);
            // A lookup error is returned as is.
            if (r.Type != ResultType.Normal)
                return r;   // Exception
            ScriptObject f = (ScriptObject)r.Value;
            if (f.IsCallable == false) {
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype,
                        string.Format(Resources.SftFuncErrAsFuncNotCallable, methodName));
            }
            // args[0] becomes this and the remaining arguments follow in their original order.
            ScriptObject[] rest = new ScriptObject[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return f.CallAsFunction(context, args[0], rest);
        }
    }
}
