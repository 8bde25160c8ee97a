/*
 * Gathers the callable object kinds of the script runtime and the built-in function helpers.
 * InternalCallableObject wraps a FunctionBody delegate. NormalFunctionObject evaluates a
 * user-defined body in a fresh scope built on the context captured when it was defined.
 * FunctionBinderObject fixes the this value of another function. InternalCallableObject and
 * NormalFunctionObject both check the environment's condition and count nesting through the shared
 * RecursionLimiter, undoing the count in a finally block. The static FunctionObject class adds
 * composition, juxtaposition, identity, string forms and the cached code property, whose
 * signatures match the FunctionBody delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belravio.SScript.Objects;
using Belravio.SScript.Expressions;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// 関数オブジェクトを扱うためのメソッドやフィールドを提供します。
    /// </summary>
    public static class FunctionObject
    {
        /// <summary>
        /// "Function" を表します。
        /// </summary>
        public const string TypeNameFunction = "Function";
        /// <summary>
        /// "arity" を表します。
        /// </summary>
        public const string MemberNameArity = "arity";
        /// <summary>
        /// "id" を表します。
        /// </summary>
        public const string MemberNameId = "id";
        /// <summary>
        /// "compose" を表します。
        /// </summary>
        public const string MemberNameCompose = "compose";
        /// <summary>
        /// "code" を表します。
        /// </summary>
        public const string MemberNameCode = "code";

        #region 本体
        static internal Result ThrowUnsupportedOperationError(
                ExecutionContext context, ScriptObject thisValue, params ScriptObject[] args)
        {
            // Matches the FunctionBody signature so it can be installed as a method body. It
            // ignores its arguments and always raises an UnsupportedOperationError.
            return ErrorObject.ThrowNew(context.BaseContext.UnsupportedOperationErrorPrototype);
        }
        #endregion

        /// <summary>
        /// Function オブジェクトか調べます。
        /// </summary>
        /// <param name="obj">調べるオブジェクト。</param>
        /// <returns>Function オブジェクトの場合は <c>true</c>、
        /// そうでない場合は <c>false</c>。</returns>
        public static bool IsFunctionObject(ScriptObject obj, ExecutionContext context)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (context == null)
                throw new ArgumentNullException("context");
            // The object must also pass IsQuasiPrototypeOf against the Function prototype, so
            // being callable is not enough on its own.
            return obj.IsCallable &&
                    context.BaseContext.FunctionPrototype.IsQuasiPrototypeOf(obj, context);
        }

        /// <summary>
        /// 指定されたオブジェクトを合成関数として返します。
        /// </summary>
        /// <remarks>
        /// <para>合成する関数が 1 つも指定されなかった場合は、恒等関数を
        /// 返します。</para>
        /// </remarks>
        /// <param name="context">実行環境。<c>null</c> にすることはできません。</param>
        /// <param name="this">無視されます。</param>
        /// <param name="funcs">合成する関数。呼び出し可能でないオブジェクトが含まれる場合は
        /// <c>@NotCallableError</c> が発生します。</param>
        /// <returns>生成された合成関数。<paramref name="funcs"/> の後方に配置された
        /// ものほど先に実行されます。</returns>
        public static Result Compose(ExecutionContext context, ScriptObject @this,
                params ScriptObject[] funcs)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // With nothing to compose, a fresh identity function of arity 1 is returned.
            if (funcs == null || funcs.Length == 0) {
                return new Result(ResultType.Normal, new InternalCallableObject(
                    context.BaseContext.FunctionPrototype,
                    new FunctionBody(Identity), 1));
            }
            // Every element must be callable before anything is built, and a single non-callable
            // one fails the whole call.
            if (Array.Exists(funcs, so => { return so.IsCallable == false; }))
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);

            // ConvertAll returns a new array, so the closure below keeps its own list even if the
            // caller's params array is changed later.
            funcs = Array.ConvertAll<ScriptObject, ScriptObject>(funcs, so => so);   // 防衛的プログラミングなのだ
            // The composed function takes the innermost function as its prototype and gets no
            // arity member.
            return new Result(ResultType.Normal,
                    new InternalCallableObject(funcs[funcs.Length - 1],
                    new FunctionBody((ExecutionContext ctx, ScriptObject func1, ScriptObject[] args) =>
                    {
                        // The last function runs first, with the original this and arguments.
                        // Example: Compose(f, g, h) called with x computes f(g(h(x))).
                        Result r = funcs[funcs.Length - 1].CallAsFunction(ctx, func1, args);
                        for (Int32 i = funcs.Length - 2; i >= 0; i--) {
                            // Each intermediate result is dereferenced before it is passed on. A
                            // non-normal result stops the chain and is returned as is.
                            r = r.GetReferenceValue(context);
                            if (r.Type != ResultType.Normal)
                                return r;
                            // Each outer function receives exactly one argument, the previous
                            // value, and the same this as the first call.
                            r = funcs[i].CallAsFunction(ctx, func1, (ScriptObject)r.Value);
                        }
                        // The outermost call's Result is returned without a final
                        // GetReferenceValue.
                        return r;
                    })));
        }

        /// <summary>
        /// 空白文字による合成、すなわち juxtaposition を行います。
        /// </summary>
        /// <param name="thisValue">左関数です。
        /// Function オブジェクトでなかった場合は <c>@TypeError</c> が発生します。</param>
        /// <param name="args">右関数として単一の Function オブジェクトを指定した場合のみ合成処理を行い、
        /// それ以外の場合はすべての引数を単に左関数に渡します。</param>
        static internal Result Juxtapose(ExecutionContext context, ScriptObject thisValue,
                params ScriptObject[] args)
        {
            // The left side must be a Function object; anything else gives a TypeError.
            if (IsFunctionObject(thisValue, context) == false)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            // Only a single function argument triggers composition. "f g" yields f composed with
            // g, while "f 3" or "f g h" calls f with all its arguments and @void as this.
            if (args.Length == 1) {
                ScriptObject righthandSide = args[0];
                if (IsFunctionObject(righthandSide, context)) {
                    return Compose(context, VoidObject.Void, thisValue, righthandSide);
                }
            }
            return thisValue.CallAsFunction(context, VoidObject.Void, args);
        }

        /// <summary>
        /// 第 1 引数をそのまま返す恒等関数を取得します。
        /// </summary>
        /// <param name="this">無視されます。</param>
        /// <param name="args">第 1 引数をそのまま返します。
        /// 1 つも指定されなかったり @null だった場合は @void オブジェクトを返します。</param>
        public static Result Identity(ExecutionContext context, ScriptObject @this,
                params ScriptObject[] args)
        {
            // The first argument comes back unchanged whatever it is. Only a null or empty
            // argument array yields @void.
            return new Result(ResultType.Normal,
                    args != null && args.Length > 0 ? args[0] : VoidObject.Void);
        }


        /// <summary>
        /// 文字列表現を提供します。
        /// </summary>
        static internal Result ToString(ExecutionContext context, ScriptObject thisValue,
            params ScriptObject[] args)
        {
            NormalFunctionObject functionValue = thisValue as NormalFunctionObject;

            // User-defined functions print with their own parameter list and body.
            if (functionValue != null) {
                return new Result(ResultType.Normal, new StringObject(functionValue.ToString()));
            }
            // Anything that is not a Function object falls back to its own ToString text.
            if (IsFunctionObject(thisValue, context) == false) {
                return new Result(ResultType.Normal, new StringObject(thisValue.ToString()));
            }

            StringBuilder sb = new StringBuilder(Resources.FuncToStr);

            // arity
            Result rarity = thisValue.GetProperty(MemberNameArity, context);
            // An error while reading arity is passed through in place of a string.
            if (rarity.Type != ResultType.Normal) {
                return rarity;     // Exception
            }
            if (rarity.Value != null) {
                // Doubled braces print literally, so arity 2 appends "{arity = 2}" after the
                // FuncToStr text.
                sb.AppendFormat("{{arity = {0}}}", rarity.Value);
            }

            return new Result(ResultType.Normal, new StringObject(sb.ToString()));
        }

        /// <summary>
        /// ユーザー定義関数のみに存在する「code」プロパティを提供します。
        /// プロパティが存在しない場合はプロパティを初期化します。
        /// </summary>
        /// <param name="args">引数を与えないでください。</param>
        static internal Result GetCode(ExecutionContext context, ScriptObject thisValue,
                params ScriptObject[] args)
        {
            NormalFunctionObject function = thisValue as NormalFunctionObject;
            // Only user-defined functions have code; every other receiver gets @null.
            if (function == null)
                return new Result(ResultType.Normal, NullObject.Null);
            ScriptObject result = function[MemberNameCode];
            // The text is built on the first request and stored under "code". Later calls return
            // whatever that member holds.
            if (result == null) {
                String value = function.FunctionBody.ToString();
                // Both ends are checked so that a body already printed inside braces is not
                // wrapped twice. Example: "x + 1" becomes "{ x + 1 }".
                if (value.StartsWith("{ ") == false || value.EndsWith(" }") == false)
                    value = "{ " + value + " }";
                result = new StringObject(value);
                function[MemberNameCode] = result;
            }
            return new Result(ResultType.Normal, result);
        }
    }

    /// <summary>
    /// 評価器に組み込まれている関数を表します。
    /// </summary>
    [Serializable]
    public class InternalCallableObject : NormalObject
    {
        readonly FunctionBody body;

        /// <summary>
        /// 呼び出し可能かどうかを表す値を取得します。
        /// このクラスでは常に <c>true</c> です。
        /// </summary>
        public sealed override bool IsCallable { get { return true; } }
        /// <summary>
        /// このオブジェクトの処理内容を取得します。
        /// </summary>
        public FunctionBody FunctionBody { get { return this.body; } }

        /// <summary>
        /// <c>InternalCallableObject</c> クラスのインスタンスを初期化します。
        /// <c>"arity"</c> プロパティが <c>null</c> になります。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        public InternalCallableObject(ScriptObject prototype, FunctionBody body) : base(prototype)
        {
            // This constructor leaves the arity member unset; only the three-argument form stores
            // it.
            if (body == null)
                throw new ArgumentNullException("body");
            this.body = body;
        }
        /// <summary>
        /// <c>InternalCallableObject</c> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="prototype">プロトタイプ。</param>
        /// <param name="body">処理内容。</param>
        /// <param name="arity">引数の個数。</param>
        public InternalCallableObject(ScriptObject prototype, FunctionBody body, Int32 arity) :
                this(prototype, body)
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
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            Environment env = context.BaseContext.Environment;
            // Each call runs the environment's condition check before entering the body.
            env.CheckCondition();
            //関数のネストを上げる
            RecursionLimiter rl = env.RecursionLimiter;
            // The nesting count rises before the body and falls in the finally block, so it stays
            // balanced even when the body throws.
            rl.IncreaseCount();
            try {
                return this.body(context, thisValue, args);
            }
            finally {
                rl.DecreaseCount();
            }
        }
    }

    /// <summary>
    /// ユーザーが定義した Function オブジェクトです。
    /// コンテキスト、引数定義、および評価対象のオブジェクトを持っています。
    /// このクラスではコンストラクタを公開していません。
    /// </summary>
    [Serializable]
    public class NormalFunctionObject : NormalObject
    {
        readonly IList<String> @params;
        readonly IEvaluatable body;
        /// <summary>
        /// The context captured when the function was created. Calls evaluate the body on top of
        /// it, not on the caller's context.
        /// </summary>
        readonly ExecutionContext context;

        #region プロパティ
        /// <summary>
        /// このオブジェクトは関数であるため、必ず <c>true</c> を返します。
        /// </summary>
        public override bool IsCallable
        {
            get { return true; }
        }
        /// <summary>
        /// パラメータ名のリストを取得します。
        /// </summary>
        public IList<String> Params { get { return this.@params; } }
        /// <summary>
        /// 関数本体の評価対象オブジェクトを取得します。
        /// </summary>
        public IEvaluatable FunctionBody { get { return this.body; } }
        /// <summary>
        /// この関数が作成され、スコープ定義時点での実行環境を取得します。
        /// </summary>
        public ExecutionContext ExecutionContext { get { return this.context; } }
        #endregion

        /// <summary>
        /// <c>NormalFunctionObject</c> クラスの新しいインスタンスを初期化します。
        /// </summary>
        internal NormalFunctionObject(IList<String> @params, IEvaluatable body, ExecutionContext context) :
                base(context.BaseContext.FunctionPrototype)
        {
            this.@params = @params;
            this.body = body;
            this.context = context;

            // Arity is the declared parameter count, however many arguments later calls supply.
            this[FunctionObject.MemberNameArity] = IntegerObject.GetInstance(@params.Count);

        }

        /// <summary>
        /// このオブジェクトを関数とみなして呼び出します。
        /// </summary>
        /// <param name="context">呼び出し元スコープの実行環境。</param>
        /// <param name="thisValue">this に代入される値。</param>
        /// <param name="args">実引数として与えられるオブジェクトの配列。</param>
        /// <returns>コンテキストを作成後、このオブジェクトが持つ値を評価した結果。</returns>
        /// <exception cref="ArgumentException">評価器が現在の実行ブロックと異なります。</exception>
        public override Result CallAsFunction(ExecutionContext context,
                ScriptObject thisValue, params ScriptObject[] args)
        {
            BaseExecutionContext bec = context.BaseContext;
            // A function may only be called from the same base context that created it; any other
            // base context throws ArgumentException.
            if (bec != this.context.BaseContext) {
                throw new ArgumentException(Resources.FuncErrAsFuncBec);
            }
            bec.Environment.CheckCondition();

            // Each call gets a new scope object, so the locals of one call never leak into
            // another.
            NormalObject scope = new NormalObject();
            ExecutionContext evaluationContext = new ExecutionContext(
                    this.context, scope, thisValue);
            // $callee and $args are set before the parameters, so a parameter with either name
            // overwrites them.
            scope[MemberNameCallee] = this;
            ListObject argsValue = new ListObject(context.BaseContext.ListPrototype);
            argsValue.AddRange(args);
            // $args holds every argument, including any beyond the declared parameters.
            scope[MemberNameArgs] = argsValue;

            for (Int32 i = 0; i < this.@params.Count; i++) {
                // Missing arguments become @void. Example: parameters [x, y] called with (1) bind
                // x = 1 and y = @void. Called with (1, 2, 3), the 3 is reachable only through
                // $args.
                scope[this.@params[i]] = i < args.Length ? args[i] : VoidObject.Void;
            }

            RecursionLimiter rl = bec.Environment.RecursionLimiter;
            rl.IncreaseCount();
            try {
                Result functionResult = this.FunctionBody.Evaluate(evaluationContext);
                switch (functionResult.Type)
                {
                    case ResultType.Normal:
                    case ResultType.Error:
                        return functionResult;
                    // A break or continue that escaped the body has no loop to end, so it becomes
                    // a SyntaxError.
                    case ResultType.Break:
                    case ResultType.Continue:
                        return ErrorObject.ThrowNew(context.BaseContext.SyntaxErrorPrototype);
                    // A return statement ends the function normally with its value.
                    case ResultType.Return:
                        return new Result(ResultType.Normal, functionResult.Value);
                    default:
                        // Any other result type is unexpected and raises a CLR exception.
                        throw new Exception(string.Format("r.Type = {0}", functionResult.Type));
                }
            }
            finally {
                rl.DecreaseCount();
            }
        }

        /// <summary>
        /// 文字列表現を取得します。返却値は <c>String</c> です。
        /// </summary>
        /// <returns>
        /// <para>デバッグ用の文字列表現を取得します。以下のような文字列を取得できます。</para>
        /// <para>"@function[x, y, z]"</para>
        /// <para>「[」と「]」の間に定義されているパラメータ名がコンマ区切りで表示されます。</para>
        /// </returns>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: parameters x and y with body x + y print as the FuncToStr text followed by
            // "[x, y] { x + y }".
            sb.Append(Resources.FuncToStr).Append("[");
            Boolean first = true;
            foreach (string p in this.Params) {
                if (first == false)
                    sb.Append(", ");
                first = false;
                sb.Append(p);
            }
            sb.Append("]");
            Expression bodyAsExpression = this.FunctionBody as Expression;
            if (bodyAsExpression != null) {
                sb.Append(" { ").Append(bodyAsExpression).Append(" }");
            } else {
                // A body that is neither an Expression nor an ExpressionStatement prints with the
                // parameter list only.
                Statements.ExpressionStatement bodyAsExpressionStatement =
                        this.FunctionBody as Statements.ExpressionStatement;
                if (bodyAsExpressionStatement != null) {
                    sb.Append(" { ").Append(bodyAsExpressionStatement.Expression).Append(" }");
                }
            }
            return sb.ToString();
        }

        #region $callee、$args
        /// <summary>
        /// "$callee" を表します。
        /// </summary>
        public const String MemberNameCallee = "$callee";
        /// <summary>
        /// "$args" を表します。
        /// </summary>
        public const String MemberNameArgs = "$args";
        #endregion
    }

    /// <summary>
    /// <c>FunctionObject.bind</c> メソッドにより生成される関数を表します。
    /// </summary>
    [Serializable]
    public class FunctionBinderObject : NormalObject
    {
        ScriptObject target;
        ScriptObject function;

        public ScriptObject Target
        {
            get { return this.target; }
        }
        public ScriptObject Function
        {
            get { return this.function; }
        }
        public override bool IsCallable
        {
            get { return true; }
        }

        /// <summary>
        /// The bound function is used as the prototype, so its members are visible through the
        /// binder.
        /// </summary>
        internal FunctionBinderObject(ScriptObject target, ScriptObject function) :
                base(function)
        {
            this.target = target;
            this.function = function;
        }

        /// <summary>Calls the bound function with the bound target as this.</summary>
        public override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments)
        {
            // The thisValue given by the caller is ignored; the stored target always becomes this.
            return this.function.CallAsFunction(context, this.target, arguments);
        }
    }
}
