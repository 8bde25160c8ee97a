using System;
using Belravio.SScript.Expressions;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// "this" として与えられる値が持つメソッドを、その値を第 1 引数に加えて
    /// 呼出す関数を表します。
    /// </summary>
    [Serializable]
    public class DynamicUnshiftingFunctionObject : NormalObject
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
        /// <c>DynamicUnshiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="methodName">呼出すメソッドの名前。</param>
        public DynamicUnshiftingFunctionObject(ScriptObject prototype, string methodName) : base(prototype)
        {
            if (methodName == null)
                throw new ArgumentNullException("methodName");
            this.methodName = methodName;
        }
        /// <summary>
        /// <c>DynamicUnshiftingFunctionObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="methodName">呼出すメソッドの名前。</param>
        /// <param name="arity">引数の個数。</param>
        public DynamicUnshiftingFunctionObject(ScriptObject prototype, string methodName, int arity) :
                this(prototype, methodName)
        {
            this[FunctionObject.MemberNameArity] = IntegerObject.GetInstance(arity);
        }

        /// <summary>
        /// このオブジェクトを関数とみなして呼び出します。
        /// </summary>
        /// <param name="context">実行環境。</param>
        /// <param name="thisValue">this に代入される値。</param>
        /// <param name="args">引数として与えられるオブジェクトの配列。</param>
        /// <returns>評価された値。</returns>
        /// <remarks>
        /// <paramref name="thisValue"/> から <c>MethodName</c> の名前を持つプロパティを取得し、
        /// <paramref name="thisValue"/> を this として呼び出します。
        /// その際、<paramref name="args"/> の前に <paramref name="thisValue"/> を挿入します。
        /// </remarks>
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            if (thisValue == null)
                throw new ArgumentNullException("thisValue");
            // The method is looked up on this at call time, and a lookup error is returned as is.
            Result r = new MemberReference(thisValue, methodName).GetReferenceValue(context);
            if (r.Type != ResultType.Normal)
                return r;   // Exception
            ScriptObject f = (ScriptObject)r.Value;
            if (f.IsCallable == false) {
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype,
                        string.Format(Resources.SftFuncErrAsFuncNotCallable, methodName));
            }
            // this is inserted in front of the arguments and also passed as this. For example,
            // this = t with (a) calls method(t, a).
            ScriptObject[] withThis = new ScriptObject[args.Length + 1];
            withThis[0] = thisValue;
            Array.Copy(args, 0, withThis, 1, args.Length);
            return f.CallAsFunction(context, thisValue, withThis);
        }
    }
}
