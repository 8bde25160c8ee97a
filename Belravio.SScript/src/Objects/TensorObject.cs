namespace Belravio.SScript.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using Belravio.SMath;
    using Belravio.SScript.Expressions;
    using Properties;

    /// <summary><b>Tensor</b> オブジェクトを表します</summary>
    [SuppressMessage("Microsoft.Performance", "CA1812",
        Justification = "This class will be used from the serialization engine.")]
    [Serializable]
    public abstract class TensorObject : NormalObject, IEnumerable<ScriptObject>, ICloneable
    {
        #region 定数

        /// <summary><b>Tensor</b> オブジェクトの型名を表す文字列です。<c>"Tensor"</c></summary>
        public const string TypeNameTensor = "Tensor";

        /// <summary>テンソルの要素数のプロパティ名を表す文字列です。<c>"count"</c></summary>
        public const string MemberNameCount = "count";

        /// <summary>テンソルの次数ごとの要素数を表す文字列です。<c>"dims"</c></summary>
        public const string MemberNameDims = "dims";

        /// <summary>テンソルの読み取り専用属性を指定します。<c>"isReadOnly"</c></summary>
        public const string MemberNameIsReadOnly = "isReadOnly";

        /// <summary>テンソルのアダマール積を計算します。<c>"map"</c></summary>
        public const string MemberNameMap = "map";

        /// <summary>テンソルの縮約を計算します。<c>"contractWith"</c></summary>
        public const string MemberNameContractWith = "contractWith";

        /// <summary>テンソルのコピーを作成します。<c>"copy"</c></summary>
        public const string MemberNameCopy = "copy";

        #endregion

        #region フィールド

        /// <summary>
        /// テンソルの要素の読み取り専用属性を格納します。
        /// このフィールドは書き換えてもかまいませんが、
        /// 派生クラスで要素の値の書き込みをしない場合は書けません。
        /// </summary>
        private bool isReadOnly;

        /// <summary>テンソルの次数ごとの要素数のリストをキャッシュするフィールドです。</summary>
        private ListObject dimensions;

        /// <summary>
        /// Caches the element count built by GetBigCount on first use; it is never cleared, so it
        /// relies on the shape not changing after the first read of count.
        /// </summary>
        private IntegerObject countCache;

        #endregion

        #region プロパティ

        /// <summary>テンソルの要素数を取得します。</summary>
        public abstract int Count { get; }

        /// <summary>テンソルの要素数を <see cref="System.Int64"/> 型で取得します。</summary>
        public abstract long LongCount { get; }

        /// <summary>テンソルの次数を取得します。</summary>
        public abstract int Rank { get; }

        /// <summary>指定する添え字の要素を取得または設定します。</summary>
        /// <param name="indices">各次元ごとの添え字</param>
        /// <returns>指定する添え字の要素</returns>
        public abstract ScriptObject this[params int[] indices] { get; set; }

        /// <summary>指定する添え字の要素を取得または設定します。</summary>
        /// <param name="indices">各次元ごとの添え字</param>
        /// <returns>指定する添え字の要素</returns>
        public abstract ScriptObject this[params long[] indices] { get; set; }

        /// <summary>テンソルの指定する次数の要素数を取得します。</summary>
        /// <returns>テンソルの指定する次数の要素数</returns>
        public abstract int GetCount(int dimension);

        /// <summary>テンソルの指定する次数の要素数を <see cref="System.Int64"/>型で取得します。</summary>
        /// <returns>テンソルの指定する次数の要素数</returns>
        public abstract long GetLongCount(int dimension);

        /// <summary>テンソルの要素の読み取り専用属性を取得または設定します。</summary>
        public bool IsReadOnly
        {
            // Scripts can only turn this on: SetIsReadOnly refuses to clear it once set, while
            // internal code may still assign either value through the setter.
            get { return this.isReadOnly; }
            internal set { this.isReadOnly = value; }
        }

        /// <summary>
        /// テンソルの次数ごとの要素数のリストをキャッシュするフィールドの値を取得または設定します。
        /// 通常テンソルは読み取り専用属性で要素が変更されないので、
        /// それを利用してこのフィールドは再取得時に高速化のためキャッシュします。
        /// </summary>
        private ListObject Dimensions
        {
            // Filled lazily by GetDims and never reset, so the same read-only list object is
            // returned for every later read of dims.
            get { return this.dimensions; }
            set { this.dimensions = value; }
        }

        /// <summary>常に戻り値は <c>true</c> です。</summary>
        public sealed override bool IsCallable
        {
            // Always true so a tensor value can be invoked as a function by scripts.
            get { return true; }
        }

        /// <summary>一次元ごとに 1 から始まる整数の添え字で指定する要素への参照を返します。</summary>
        public sealed override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments)
        {
            if (arguments.Length != this.Rank)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.TensorErrIndicesRank);
            var indices = new int[arguments.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                var index = arguments[i] as IntegerObject;
                if (index == null)
                    return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.TensorErrIndicesType);
                indices[i] = NormalizeIndex(index.Value);
            }
            return new Result(ResultType.Normal, this.MakeReference(indices));
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 派生クラスから <see cref="TensorObject"/> の新しいインスタンスを
        /// 指定する連想プロトタイプで初期化するために呼び出されます。
        /// </summary>
        /// <param name="prototype">新しいインスタンスの親オブジェクト</param>
        protected TensorObject(ScriptObject prototype) : base(prototype)
        {
        }

        #endregion

        #region メソッド

        #region Clone, GetEnumerator

        /// <summary>テンソルがクローンを作成します。</summary>
        /// <returns>新しくクローンを作成したテンソル</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>要素に対する反復子を返します。</summary>
        /// <returns>
        /// 要素に対する <see cref="IEnumerator{T}"/> で、T は <see cref="ScriptObject"/> です
        /// </returns>
        IEnumerator<ScriptObject> IEnumerable<ScriptObject>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>要素に対する反復子を返します。</summary>
        /// <returns>要素に対する <see cref="IEnumerator"/></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>テンソルの要素に対する反復子を返します。</summary>
        /// <returns>テンソルの要素に対する反復子</returns>
        public abstract IEnumerator<ScriptObject> GetEnumerator();

        /// <summary>
        /// 要素が <paramref name="indices"/> の長さで<paramref name="indices"/>の各要素が各次数の要素数に
        /// 収まっているかどうかを調べます
        /// </summary>
        /// <param name="indices">要素の添え字</param>
        /// <returns>
        /// 要素が <paramref name="indices"/> の長さで<paramref name="indices"/>の各要素が各次数の要素数に
        /// 収まっている場合は <c>true</c>; それ以外の場合は <c>false</c>
        /// </returns>
        public abstract bool IsValidIndices(params int[] indices);

        /// <summary>指定する添え字の要素への参照を作成します。</summary>
        /// <param name="indices">各次元ごとの添え字</param>
        /// <returns>指定する添え字の要素への参照</returns>
        public abstract TensorObject.ElementReference MakeReference(params int[] indices);

        /// <summary>新しくクローンを作成したテンソルを取得します。</summary>
        /// <returns>
        /// 新しくクローンを作成した <see cref="NormalObject"/> で、この要素と同じ参照
        /// または値を格納します
        /// </returns>
        /// <remarks>
        /// <note type="caller">
        /// クローン作成の意味 - <see cref="Clone"/> メソッドで作成したクローンは
        /// すべてのフィールドに対し「浅いコピー (shallow copy)」を行います。
        /// 同時に「不変変数への参照」は不変変数を格納したまま変更できない場合は、
        /// 戻り値の派生クラスで値を持つ上位の派生クラスないし
        /// <see cref="NormalObject"/> で「値のディープ コピー(deep copy)」を行います。
        /// このメソッドで 浅いコピー(書き込み可能だった不変変数への参照)、
        /// それ以外からの値のディープ コピー(不変変数への参照や可変値オブジェクト)
        /// を作成できます。
        /// </note>
        /// </remarks>
        public new abstract TensorObject Clone();

        /// <summary>新しくクローンを作成したテンソルを取得します。</summary>
        /// <returns>新しくクローンを作成したテンソルで、この要素と同じ参照または値を格納します</returns>
        /// <remarks>
        /// <note type="implementnotes">
        /// クローン作成の意味 - <see cref="Copy"/> メソッドで作成したクローンは
        /// 不変変数を読み取り専用属性を付けないまま参照します。
        /// このメソッドで テンソルの要素の値を変更する操作が可能な「浅いコピー(shallow copy)」を作成できます。
        /// また、テンソルは常に要素の参照を保存する参照型オブジェクトです。
        /// (テンソル自体は不変変数列挙型オブジェクトでも値型オブジェクトでもありません。要素が不変変数なだけです。)
        /// </note>
        /// </remarks>
        public abstract TensorObject Copy();
        #endregion
        #region NewInstance

        /// <summary>
        /// 指定する<c>Prototype</c>プロパティ値を持ち、
        /// 多重配列の次数ごとの要素数を指定するテンソルオブジェクトを作成します。
        /// </summary>
        /// <param name="prototype">新しいインスタンスの親オブジェクト</param>
        /// <param name="dimensions">多重配列の次数ごとの要素数の配列</param>
        /// <returns>
        /// 新しく作成した、指定する<c>Prototype</c>プロパティ値を持った
        /// <see cref="TensorObject"/>のインスタンス
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dimensions"/> が <c>null</c> です。
        /// </exception>
        public static TensorObject NewInstance(ScriptObject prototype, params int[] dimensions)
        {
            // Rejects null at once; an empty array is passed on, and what rank 0 means is left to
            // HighRankTensorObject.
            if (dimensions == null)
                throw new ArgumentNullException("dimensions");
            // Every tensor built here is a HighRankTensorObject, whatever the rank.
            return new HighRankTensorObject(prototype, dimensions);
        }

        /// <summary>
        /// 指定する<c>Prototype</c>プロパティ値を持ち、
        /// 要素を指定する多重配列テンソルオブジェクトを作成します。
        /// </summary>
        /// <param name="prototype">新しいインスタンスの親オブジェクト。</param>
        /// <param name="elements">多重配列テンソルオブジェクトの要素</param>
        /// <returns>
        /// 新しく作成した、指定する<c>Prototype</c>プロパティ値を持ち、
        /// <paramref name="elements"/> を複製した要素から成る <see cref="TensorObject"/> の新しいインスタンス
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="elements"/> が <c>null</c> です。
        /// </exception>
        public static TensorObject NewInstance(ScriptObject prototype, Array elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            // The elements array is handed on as given; its rank and lengths define the new
            // tensor's shape.
            return new HighRankTensorObject(prototype, elements);
        }
        #endregion

        #region NormalizeIndex
        /// <summary>
        /// 多重配列の添え字を正規化し、要素の配列上の添え字を取得します。
        /// </summary>
        /// <param name="index">
        /// 多重配列の添え字を格納する値。<c>null</c> は添え字がありません。
        /// </param>
        /// <returns>
        /// 要素の配列上の添え字。
        /// 添え字の値が正しくない場合、他の整数の添え字に
        /// 格納できないほどの添え字の値の場合は <c>-1</c>
        /// </returns>
        public static int NormalizeIndex(BigInt index)
        {
            // Script indices are 1-based. Zero, negative, null and values above int.MaxValue all
            // map to -1, so callers only need one failure check. For example, 1 becomes 0, 5
            // becomes 4, and 0 becomes -1.
            if ((object)index == null || index <= 0 || index > int.MaxValue)
                return -1;
            // The cast is safe because the range was checked on the line above. The largest result
            // is int.MaxValue - 1.
            return (int)index - 1;
        }
        #endregion

        #region GetBigCount
        /// <summary>テンソルの要素数を<c>IntegerObject</c>値で返します。必要に応じてキャッシュを更新します。</summary>
        /// <returns>テンソルの要素数</returns>
        private IntegerObject GetBigCount()
        {//キャッシュ
            // Computed once per instance. It uses a small cached IntegerObject when the count fits
            // in an int, and a BigInt-backed one otherwise. For example, 3 x 4 gives 12 through
            // GetInstance(12).
            if (this.countCache == null)
            {
                long count = this.LongCount;
                if (count <= int.MaxValue)
                    this.countCache = IntegerObject.GetInstance((int)count);
                else
                    this.countCache = new IntegerObject((BigInt)count);
            }
            return this.countCache;
        }
        #endregion

        #region GetDimensions
        /// <summary>テンソルの次数ごとの要素数の配列を新しく作成して取得します。</summary>
        /// <returns>テンソルの次数ごとの要素数の配列</returns>
        public int[] GetDimensions()
        {
            int[] a = new int[this.Rank];
            int i = a.Length;
            // Fills from the last dimension down to 0. A rank-0 tensor gives an empty array.
            while (--i >= 0)
                a[i] = this.GetCount(i);
            return a;
        }
        #endregion

        #region createTensor
        /// <summary>
        /// 引数の値で要素を初期化された、各次数ごとの要素数分の次数のテンソルを作成します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">使用しません。</param>
        /// <param name="args">必須引数。<c>Number</c> 型の多重配列の次数ごとの要素数。</param>
        /// <returns>
        /// 多重配列の各次数の要素数を持つ <see cref="TensorObject"/>:
        /// 要素は <see cref="VoidObject.Void"/>で初期化されます。
        /// 引数がない場合はエラーが発生します。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result CreateNewTensor(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            //このメソッドは TensorPrototype プロパティの createTensor メソッドとして呼び出されます。
            if (context == null)
                throw new ArgumentNullException("context");
            // A tensor needs at least one dimension, so a call with no arguments is an
            // argument-count error rather than a scalar.
            if (args == null || args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
                    Resources.TensorErrNew0Rank);

            int[] dimensions = new int[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Each size must be a RealObject. Any other type jumps to the shared type error at
                // err.
                RealObject numberObj = args[i] as RealObject;
                if (numberObj == null)
                    goto err;
                // RealToInt yields null for non-integral values such as 2.5, which are rejected as
                // out of range.
                BigInt n = numberObj.RealToInt();
                if ((object)n == null)
                    return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype,
                        Resources.TensorErrDimsNotInt);
                // A size of 0 is allowed and gives a tensor with no elements. Only negative sizes
                // fail.
                if (n.IsNegative)
                    return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype,
                        Resources.TensorErrDimsNeg);
                // Sizes are stored as int, so anything above int.MaxValue is reported as an
                // overflow rather than truncated.
                if (n > int.MaxValue)
                    return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
                dimensions[i] = (int)n;
            }
            return new Result(ResultType.Normal,
                new HighRankTensorObject(context.BaseContext.TensorPrototype, dimensions));

        // Reached only from the type check in the loop. Range and overflow failures return earlier
        // with their own error kinds.
        err:
            return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.TensorErrDimsType);
        }
        #endregion

        #region getCount
        /// <summary><c>count</c> プロパティ値に関して)値を取得します</summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">取得先のオブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns><c>count</c> プロパティ値に関して指定したオブジェクトから取得した値。</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result GetCount(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {//このメソッドは TensorPrototype プロパティの count アクセサー getter として呼び出されます。
            if (context == null) throw new ArgumentNullException("context");
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            // Goes through GetBigCount so sizes beyond int are reported exactly, since LongCount
            // is long.
            return new Result(ResultType.Normal, receiver.GetBigCount());
        }
        #endregion

        #region getDims
        /// <summary><c>dims</c> プロパティ値に関して値を取得します</summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">取得先のオブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns><c>dims</c> プロパティ値に関して指定したオブジェクトから取得した値。</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result GetDims(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {//このメソッドは TensorPrototype プロパティの dims アクセサー getter として呼び出されます。
            if (context == null) throw new ArgumentNullException("context");
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            // The cached list is shared by all callers. It is made read-only so scripts cannot
            // alter the reported shape.
            ListObject dims = receiver.Dimensions;
            if (dims == null)
            {
                dims = new ListObject(context.BaseContext.ListPrototype);
                int i = receiver.Rank;
                // Fills from the highest index down. Each size is taken from GetLongCount and
                // wrapped as a BigInt-valued IntegerObject.
                while (--i >= 0)
                    dims[i] = IntegerObject.GetInstance((BigInt)receiver.GetLongCount(i));
                dims.IsReadOnly = true;
                receiver.Dimensions = dims;
            }
            return new Result(ResultType.Normal, dims);
        }
        #endregion

        #region getIsReadOnly
        /// <summary><c>isReadOnly</c> プロパティ値に関して値を取得します</summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">取得先のオブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns><c>isReadOnly</c> プロパティ値に関して指定したオブジェクトから取得した値。</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result GetIsReadOnly(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {//このメソッドは TensorPrototype プロパティの isReadOnly アクセサー getter として呼び出されます。
            if (context == null) throw new ArgumentNullException("context");
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            return new Result(ResultType.Normal, BooleanObject.GetInstance(receiver.IsReadOnly));
        }
        #endregion

        #region setIsReadOnly
        /// <summary><c>isReadOnly</c> プロパティ値に関して値を設定します</summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">代入先のオブジェクト。</param>
        /// <param name="args">
        /// 任意引数。
        /// <c>Boolean</c> 型のテンソル読み取り専用属性。
        /// 引数がない場合は <c>False</c> に設定します。
        /// </param>
        /// <returns>
        /// 代入した値か、エラーオブジェクト。<br/>
        /// 引数が <c>Boolean</c> 型でない場合や、読み取り専用のテンソルに <c>False</c> を設定する場合は
        /// エラーが発生します。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result SetIsReadOnly(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {//このメソッドは TensorPrototype プロパティの isReadOnly アクセサー setter として呼び出されます。
            if (context == null) throw new ArgumentNullException("context");
            // Unlike the other accessors, a null args array throws here instead of being treated
            // as zero arguments.
            if (args == null) throw new ArgumentNullException("args");
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            if (args.Length > 1)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            BooleanObject isReadOnly;
            // With no argument the setter asks for false. That only succeeds when the tensor is
            // not already read-only.
            if (args.Length == 0)
                isReadOnly = BooleanObject.False;
            else
            {
                isReadOnly = args[0] as BooleanObject;
                if (isReadOnly == null)
                    return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype,
                        Resources.TensorErrIsroType);
            }
            // Setting true always succeeds. Setting false is a no-op on a writable tensor and an
            // error on a read-only one, so the flag can never be cleared by a script.
            if (isReadOnly.Value)
                receiver.IsReadOnly = true;
            else if (receiver.IsReadOnly)
                return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype,
                    Resources.TensorErrIsroReadOnly);
            // Returns the requested value, not the tensor, to act as the value of the assignment.
            return new Result(ResultType.Normal, isReadOnly);
        }
        #endregion

        #region Map
        /// <summary>
        /// 指定するテンソル型の引数を渡して関数を呼び出し、
        /// テンソル型の引数の位置を戻り値に変えてアダマール積を計算します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="f">関数を呼び出す式。<c>null</c> を指定できません。</param>
        /// <param name="args">
        /// 各引数。<paramref name="f"/> に対して呼び出される順に指定し、少なくとも 1 つ指定します。
        /// 各テンソルの各次数の要素数は等しくなければエラーが発生します。
        /// </param>
        /// <returns>
        /// 式の引数にテンソル型オブジェクトを要素の各位置と等しい添え字で取り出された要素を要素を計算した結果。<br/>
        /// 関数呼び出しでエラーが発生した場合、その結果を伝達します。
        /// </returns>
        public static Result Map(
            ExecutionContext context, FunctionBody f, params ScriptObject[] args)
        {
            Debug.Assert(context != null,
                "begin: public static Result map(ScriptExecutionContext, FunctionBody, params ScriptObject[])");
            Debug.Assert(f != null,
                "begin: public static Result map(ScriptExecutionContext, FunctionBody, params ScriptObject[])");
            Debug.Assert(args != null && args.Length > 0,
                "begin: public static Result map(ScriptExecutionContext, FunctionBody, params ScriptObject[])");
            int i;

            // Non-tensor arguments are broadcast: the same value is passed for every element
            // position.
            int xc = args.Length; //テンソル演算対象のオペランドの数
            int[] dims = null; //テンソル演算オペランドのテンソルの次数ごとの要素数
            int rank = 0; //テンソルの多重配列の階数
            TensorObject[] tensors = new TensorObject[xc];
            for (i = 0; i < xc; i++)// ループインデックス i は tensors と args のインデックスになる。
            {
                // tensors[i] stays null for non-tensor arguments, and that null is what later
                // selects args[i] as-is.
                TensorObject arg = tensors[i] = args[i] as TensorObject;
                if (arg == null) continue;
                // The first tensor found fixes the shape. Every later tensor must match it in rank
                // and in each dimension size, otherwise a dimension error results.
                if (dims == null)
                {
                    dims = arg.GetDimensions();
                    rank = dims.Length;
                }
                else if (arg.Rank != rank)
                {
                    goto dimErr;
                }
                else
                {//次数の要素数が違い有る場合次元エラー
                    int j = rank;
                    while (--j >= 0)
                        if (arg.GetCount(j) != dims[j])
                            goto dimErr;
                }
            }
            // With no tensor among the arguments, f is applied once to the plain values and its
            // result is returned unwrapped.
            if (dims == null)
                return f.Invoke(context, VoidObject.Void, args);

            int[] indices = new int[rank];
            ScriptObject[] mappedArgs = new ScriptObject[xc];
            TensorObject result = TensorObject.NewInstance(context.BaseContext.TensorPrototype, dims);
            // When any dimension is 0 the loop is skipped and an empty tensor of the same shape is
            // returned without calling f.
            if (result.LongCount != 0)
                do
                {
                    for (i = 0; i < xc; i++)
                    {
                        TensorObject tensor = tensors[i];
                        // Unset elements read as null and are passed to f as Void.
                        mappedArgs[i] = tensor == null ? args[i] : tensor[indices] ?? VoidObject.Void;
                    }
                    Result r = f.Invoke(context, VoidObject.Void, mappedArgs);
                    // Reference results are resolved before the check, so errors from reading a
                    // reference propagate too.
                    r = r.GetReferenceValue(context);
                    // The first non-normal result (error, break and the like) aborts the whole
                    // map; the partly filled result tensor is discarded.
                    if (r.Type != ResultType.Normal) return r;
                    result[indices] = (ScriptObject)r.Value;
                    // Odometer increment with the last index fastest. When every index wraps back
                    // to 0, i ends at -1 and the outer loop stops. For example, with dims {2,2}
                    // the order is 00, 01, 10, 11.
                    i = indices.Length;
                    while (--i >= 0)
                    {
                        if (++indices[i] < dims[i])
                            break;
                        indices[i] = 0;
                    }
                } while (i >= 0);
            return new Result(ResultType.Normal, result);
        dimErr:
            return ErrorObject.ThrowNew(context.BaseContext.DimensionErrorPrototype);
        }

        /// <summary>
        /// 指定するテンソル型を 1 つ渡して関数を呼び出し、
        /// テンソル型の引数の位置を戻り値に変えてアダマール積を計算します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 2 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。最初の要素が <paramref name="this"/> と共に渡す関数を呼び出す式。<c>null</c> の要素を含められません。
        /// その次に各要素の各次数の要素数が <paramref name="this"/>
        /// の各次数の要素数と等しくないといけない式の引数値として指定する 0 個以上の要素。
        /// </param>
        /// <returns>
        /// 式の引数にテンソル型オブジェクトを、
        /// 要素の各位置と等しい添え字で取り出された要素を要素を計算した結果。<br/>
        /// 関数呼び出しでエラーが発生した場合、その結果を伝達します。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result Map(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null || args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            ScriptObject f = args[0];
            // f is read before the null check on @this. A non-callable first argument is therefore
            // reported before a non-tensor receiver.
            if (!f.IsCallable)
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
            TensorObject arg1 = @this as TensorObject;
            if (arg1 == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            // Overwrites the caller's args array in place, replacing the function with the
            // receiver tensor so it becomes f's first operand.
            args[0] = arg1;
            return TensorObject.Map(context, new FunctionBody(f.CallAsFunction), args);
        }
        #endregion

        #region ContractWith
        /// <summary>
        /// 引数の値にテンソルが格納された式や変数から値を取り出した式を渡して
        /// 関数 (引数指定がないと和演算子を使用)を呼び出し、
        /// <see cref="TensorObject"/>を第 1 引数に格納する要素の最後、
        /// テンソルが格納された引数の値の式が
        /// 第 2 引数に格納する値の最初の要素で縮約した結果を求めます。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 必須引数。<paramref name="this"/> から取り出した値の式に渡すテンソル型オブジェクト。
        /// 任意引数 1。<paramref name="this"/> から取り出した値の式と、
        /// 引数から取り出した値の式を渡す関数。
        /// <c>null</c> の場合は和演算子が使用されます。
        /// 任意引数 2。任意引数 1 と共に関数を呼び出す、
        /// 引数から取り出した値を 1 つ以上になる引数の要素を計算する関数。<c>null</c> を指定できません。
        /// </param>
        /// <returns>
        /// 関数呼び出しの結果。要素を 1 つも命令しない場合は
        /// 引数の値が <c>0</c> の<c>Tensor</c>、
        /// 1 つ以上指定する場合で関数呼び出しで例外が発生した場合はその結果。
        /// 1 つ以上指定していた場合はそれらを要素とする 2 階テンソル型オブジェクト。
        /// また、要素を<paramref name="this"/>または
        /// 任意引数 1 の値にテンソルが格納された式または変数の要素が取り出し式以外から正しく作られておらず
        /// 1 つも取り出せない場合、縮約した結果をスカラーで表現せず 0 階テンソルで表現します。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result ContractWith(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null || args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            TensorObject arg1 = @this as TensorObject;
            TensorObject arg2 = args[0] as TensorObject;
            if (arg1 == null || arg2 == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            ScriptObject f1;
            // An optional second argument replaces the element-wise product. When it is absent,
            // each pair is combined with the "$juxtapose" operator.
            if (args.Length >= 2)
            {
                f1 = args[1];
                if (!f1.IsCallable)
                    return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
            }
            else f1 = null;
            FunctionBody f;
            // An optional third argument replaces the reduction over the products. When it is
            // absent, OperatorFunction.Sum is used.
            if (args.Length >= 3)
            {
                ScriptObject o = args[2];
                if (!o.IsCallable)
                    return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
                f = new FunctionBody(o.CallAsFunction);
            }
            else f = new FunctionBody(OperatorFunction.Sum);
            // The result rank drops the two contracted axes. For example, a 2x3 tensor with a 3x4
            // tensor gives rank 2+2-2 = 2 and shape {2,4}.
            int rank = arg1.Rank + arg2.Rank - 2;
            int argxi = arg1.Rank - 1; //最後の次数 (X.Rank)-1
            int count = arg1.GetCount(argxi);
            // The last axis of the receiver must have the same length as the first axis of the
            // argument.
            if (count != arg2.GetCount(0)) // [arg1.Rank-1]と[0]の要素数が違う
                return ErrorObject.ThrowNew(context.BaseContext.DimensionErrorPrototype,
                    Resources.TensorErrContractDimX);
            // A zero-length contracted axis is rejected rather than reducing over no terms.
            if (count == 0)
                return ErrorObject.ThrowNew(context.BaseContext.DimensionErrorPrototype,
                    Resources.TensorErrContractDim0);

            if (rank != 0) //1 階以上の場合
            {
                int i;
                int[] dims = new int[rank];
                // Result axes are the leading axes of arg1 followed by the trailing axes of arg2.
                // For example, shapes {2,3} and {3,4} give dims {2,4}.
                for (i = 0; i < argxi; i++) dims[i] = arg1.GetCount(i);
                for (; i < rank; i++) dims[i] = arg2.GetCount(i - argxi + 1);

                ScriptObject[] actArgs = new ScriptObject[2];
                ScriptObject[] innerRules = new ScriptObject[count];
                TensorObject result = TensorObject.NewInstance(context.BaseContext.TensorPrototype, dims);
                int[] arg1idx = new int[arg1.Rank];
                int[] arg2idx = new int[arg2.Rank];
                int[] indices = new int[rank];
                // A result with no elements skips all calls and returns the empty tensor.
                if (result.LongCount != 0)
                    do
                    {
                        for (i = 0; i < count; i++)
                        {
                            // Only the contracted position varies inside this loop. The other
                            // positions of arg1idx and arg2idx follow the outer odometer.
                            arg1idx[argxi] = arg2idx[0] = i;
                            actArgs[0] = arg1[arg1idx] ?? VoidObject.Void;
                            actArgs[1] = arg2[arg2idx] ?? VoidObject.Void;
                            Result r;
                            if (f1 != null)
                                r = f1.CallAsFunction(context, VoidObject.Void, actArgs);
                            else
                                r = FunctionCallExpression.EvaluateOperator(
                                    new Result(ResultType.Normal, actArgs[0]), actArgs[1],
                                    "$juxtapose", context);
                            r = r.GetReferenceValue(context);
                            if (r.Type != ResultType.Normal) return r;
                            innerRules[i] = (ScriptObject)r.Value;
                        }
                        // innerRules is reused for each output element, so f must not keep the
                        // array it receives.
                        Result rr = f.Invoke(context, VoidObject.Void, innerRules);
                        rr = rr.GetReferenceValue(context);
                        if (rr.Type != ResultType.Normal) return rr;
                        result[indices] = (ScriptObject)rr.Value;
                        i = indices.Length;
                        while (--i >= 0)
                        {
                            // Advances the result index and the matching source index together.
                            // Positions below argxi belong to arg1, and the rest map to arg2 at
                            // offset i - argxi + 1.
                            if (++indices[i] < dims[i])
                            {
                                if (i < argxi)
                                    arg1idx[i]++;
                                else
                                    arg2idx[i - argxi + 1]++;
                                break;
                            }
                            // On wrap-around the source index for that axis is reset along with
                            // the result index, keeping both in step.
                            if (i < argxi)
                                arg1idx[i] = 0;
                            else
                                arg2idx[i - argxi + 1] = 0;
                            indices[i] = 0;
                        }
                    } while (i >= 0);
                return new Result(ResultType.Normal, result);
            }
            else //0 階の場合
            {
                // Rank 0 here means both inputs are vectors. The single shared index walks both,
                // and the reduction's value is returned directly instead of being wrapped in a
                // tensor.
                int[] idx = new int[1];
                ScriptObject[] actArgs = new ScriptObject[2];
                ScriptObject[] innerRules = new ScriptObject[count];
                for (int i = 0; i < count; i++)
                {
                    idx[0] = i;
                    actArgs[0] = arg1[idx] ?? VoidObject.Void;
                    actArgs[1] = arg2[idx] ?? VoidObject.Void;
                    Result r;
                    if (f1 != null)
                        r = f1.CallAsFunction(context, VoidObject.Void, actArgs);
                    else
                        r = FunctionCallExpression.EvaluateOperator(
                            new Result(ResultType.Normal, actArgs[0]), actArgs[1],
                            "$juxtapose", context);
                    r = r.GetReferenceValue(context);
                    if (r.Type != ResultType.Normal) return r;
                    innerRules[i] = (ScriptObject)r.Value;
                }
                // The reduction result is returned as-is, without resolving references or checking
                // its type as the higher-rank branch does.
                return f.Invoke(context, VoidObject.Void, innerRules);
            }
        }
        #endregion

        #region Plus
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を 1 つだけ渡して、
        /// 組み込み演算子の式の評価と同じように <c>tensor$plus</c> 関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>呼び出した関数の戻り値が <c>Normal</c> 値の場合はテンソル型のオブジェクト。
        /// それ以外の場合はそのまま戻り値を呼び出し側に伝播します。</returns>
        public static Result Plus(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Plus),
                new ScriptObject[] { @this });
        }
        #endregion

        #region Add
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目の引数以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$add</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み加算演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$add</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$add</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Add(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            // Prepends the receiver so the operator sees it as its first operand. Any extra
            // tensors must match its shape in Map.
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Sum), newArgs);
        }
        #endregion

        #region Increment
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を 1 つだけ渡して、
        /// 組み込み演算子の式の評価と同じように <c>tensor$increment</c> 関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>
        /// 第 1 引数に <paramref name="this"/>を 1 つだけ渡して 
        /// <c>tensor$increment</c> 関数の関数呼び出しを評価した値。
        /// </returns>
        public static Result Increment(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Increment),
                new ScriptObject[] { @this });
        }
        #endregion

        #region Minus
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を 1 つだけ渡して、
        /// 組み込み演算子の式の評価と同じように
        /// <c>tensor$minus</c> 関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>呼び出した関数の戻り値が <c>Normal</c> 値の場合はテンソル型のオブジェクト。
        /// それ以外の場合はそのまま戻り値を呼び出し側に伝播します。</returns>
        public static Result Minus(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Minus),
                new ScriptObject[] { @this });
        }
        #endregion

        #region Subtract
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 1 つの引数に対し
        /// 2 個目以降の値をそれぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$sub</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み減算演算子の 2 値の場合は<paramref name="this"/>と共に引数を 1 つしか渡さず
        /// 3 値以上の場合はそこから
        /// 2 項目以降の値から減算する値で、3 値以上の場合は残りの値を
        /// 組み込み減算演算子の 1 項目の値と同じように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$sub</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$sub</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Subtract(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Subtract), newArgs);
        }
        #endregion

        #region Decrement
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を 1 つだけ渡して、
        /// 組み込み演算子の式の評価と同じように <c>tensor$decrement</c> 関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>
        /// 第 1 引数に <paramref name="this"/>を 1 つだけ渡して 
        /// <c>tensor$decrement</c> 関数の関数呼び出しを評価した値。
        /// </returns>
        public static Result Decrement(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Decrement),
                new ScriptObject[] { @this });
        }
        #endregion

        #region Multiply
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$mul</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み乗算演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$mul</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$mul</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Multiply(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Prod), newArgs);
        }
        #endregion

        #region Reciprocal
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を 1 つだけ渡して、
        /// 組み込み演算子の式の評価と同じように <c>tensor$reciprocal</c> 関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>
        /// 第 1 引数に <paramref name="this"/>を 1 つだけ渡して 
        /// <c>tensor$reciprocal</c> 関数の関数呼び出しを評価した値。
        /// </returns>
        public static Result Reciprocal(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Reciprocal),
                new ScriptObject[] { @this });
        }
        #endregion

        #region Divide
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$div</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み除算演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$div</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$div</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Divide(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Divide), newArgs);
        }
        #endregion

        #region Quotient
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$quotient</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$quotient</c>関数の関数呼び出しを
        /// 評価した値。
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$quotient</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Quotient(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Quotient), newArgs);
        }
        #endregion

        #region Mod
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$mod</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み剰余演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$mod</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$mod</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Mod(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Mod), newArgs);
        }
        #endregion

        #region Power
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$pow</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込みべき乗演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$pow</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$pow</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Power(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Power), newArgs);
        }
        #endregion


        #region Less
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$less</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み比較演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$less</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$less</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Less(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Less), newArgs);
        }
        #endregion

        #region Greater
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$greater</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み比較演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$greater</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$greater</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result Greater(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.Greater), newArgs);
        }
        #endregion

        #region LessEqual
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$lessEqual</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み比較演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$lessEqual</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$lessEqual</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result LessEqual(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.LessEqual), newArgs);
        }
        #endregion

        #region GreaterEqual
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して、
        /// 三項以上の組み込み演算子の式の評価と同じように<c>tensor$greaterEqual</c>関数呼び出しを評価します
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">
        /// 任意引数。呼び出す関数に渡す値。1 つ以上指定する場合、
        /// 組み込み比較演算子の 2 項目以降の値のように計算します。
        /// </param>
        /// <returns>
        /// <br/>
        /// <paramref name="args"/> を 0 個指定した場合、
        /// つまり呼び出した関数に引数を 1 つしか渡さず第 1 引数に
        /// <paramref name="this"/> に渡した値を計算する場合、
        /// 第 1 引数に 2 個目以降の値を 1 つずつ渡して<c>tensor$greaterEqual</c>関数の関数呼び出しを
        /// 評価した値。<br/>
        /// <paramref name="args"/> を 1 つ以上指定した場合、
        /// 第 2 引数までに<paramref name="this"/>に渡した値、
        /// それ以降に <paramref name="args"/> の m 番目の値を渡して <c>tensor$greaterEqual</c>関数の
        /// 関数呼び出しを (m - 2) 番目から順に評価して、
        /// 最後に評価した関数の戻り値を返します。
        /// </returns>
        public static Result GreaterEqual(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            ScriptObject[] newArgs = new ScriptObject[args.Length + 1];
            newArgs[0] = @this;
            Array.Copy(args, 0, newArgs, 1, args.Length);
            return Map(context, new FunctionBody(OperatorFunction.GreaterEqual), newArgs);
        }
        #endregion

        #region Equal
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を渡して、第 2 引数に 2 個目以降の値を
        /// それぞれ 1 つずつ渡して<c>tensor$equal</c>関数呼び出しを評価し、
        /// すべての要素が等しいかどうかを調べます
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">必須引数。比較する値。</param>
        /// <returns>
        /// すべての要素が等しい場合は <c>True</c>、それ以外の場合は <c>False</c>。<br/>
        /// 各次数の要素数が異なるテンソルを比較した場合は <c>False</c>。<br/>
        /// 関数呼び出しでエラーが発生した場合、その結果を伝達します。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result Equal(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null || args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            TensorObject t1 = @this as TensorObject;
            if (t1 == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            TensorObject t2 = args[0] as TensorObject;
            if (t2 != null)
            {
                // Tensors of different shapes compare as false without an error, unlike Map, which
                // would raise a dimension error.
                if (t1.Rank != t2.Rank)
                    goto notEqual;
                int i = t1.Rank;
                while (--i >= 0)
                    if (t1.GetCount(i) != t2.GetCount(i))
                        goto notEqual;
            }
            // Every argument is compared element-wise, and only the first one is shape-checked
            // beforehand. A mismatched later tensor reaches Map and yields its dimension error.
            ScriptObject[] arrayargs = new ScriptObject[args.Length + 1];
            arrayargs[0] = @this;
            Array.Copy(args, 0, arrayargs, 1, args.Length);
            Result result = TensorObject.Map(context, new FunctionBody(OperatorFunction.Equal), arrayargs);
            if (result.Type != ResultType.Normal) return result;
            // The cast holds because the receiver is a tensor, so Map always builds a tensor
            // result here.
            t2 = (TensorObject)result.Value;
            // True only when every element comparison converts to true. An empty tensor therefore
            // compares equal.
            foreach (ScriptObject z in t2)
                if (!BooleanObject.ToBoolean(z))
                    return new Result(ResultType.Normal, BooleanObject.False);
            return new Result(ResultType.Normal, BooleanObject.True);
        notEqual:
            return new Result(ResultType.Normal, BooleanObject.False);
        }
        #endregion

        #region Juxtapose
        /// <summary>
        /// 第 1 引数に <paramref name="this"/> を、第 2 引数に最初の引数の値を渡して、
        /// 二項以下の組み込み演算子の式の評価と同じように<c>tensor$juxtapose</c>関数呼び出しを評価します。
        /// 最初の引数がテンソルの場合は縮約を計算します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">式の第 1 引数に渡すテンソル型オブジェクト。</param>
        /// <param name="args">必須引数。第 2 引数に渡す値。</param>
        /// <returns>
        /// 最初の引数がテンソルの場合は <see cref="ContractWith"/> の結果、
        /// それ以外の場合は各要素と最初の引数の値で<c>tensor$juxtapose</c>関数の関数呼び出しを
        /// 評価した値。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result Juxtapose(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null || args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            // A tensor operand means contraction. Any other value is combined with each element
            // through the juxtapose operator.
            if (args[0] is TensorObject)
                return ContractWith(context, @this, args);
            return TensorObject.Map(context, new FunctionBody(OperatorFunction.Juxtapose),
                new ScriptObject[] { @this, args[0] });
        }
        #endregion

        #region Copy
        /// <summary>
        /// テンソルのコピーを作成します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">クローン作成の操作を実行するテンソル型オブジェクト。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>クローン作成の操作を実行するテンソル型オブジェクトのコピー</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> が <c>null</c> です。
        /// </exception>
        public static Result Copy(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
            return new Result(ResultType.Normal, receiver.Copy());
        }
        #endregion

        #region toString
        /// <summary>
        /// テンソル型オブジェクトを文字列に変換します。
        /// </summary>
        /// <param name="context">実行する実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <param name="this">文字列に変換する <see cref="TensorObject"/>。</param>
        /// <param name="args">使用しません。</param>
        /// <returns>
        /// 指定した <see cref="TensorObject"/> の文字列を格納した <see cref="StringObject"/>。
        /// 形式は <c>'T[次数の要素数...] {要素, ...; ...}'</c> で、
        /// 次数の区切りには <c>;</c> を使用します。
        /// <paramref name="this"/>が再帰参照される場合は <c>'#1'</c> などを格納した文字列、
        /// 再帰参照されるオブジェクトの文字列には <c>'#1:'</c> などを先頭に付け足します。
        /// <paramref name="this"/>がテンソルでない場合は標準の文字列変換の結果。
        /// </returns>
        public static Result ToString(
            ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            TensorObject receiver = @this as TensorObject;
            if (receiver == null)
                return ScriptObject.ToStringDirect(context, @this, args);
            int rrN;
            // A non-zero value means this tensor is already being printed higher up the stack.
            // Only the "#n" marker is emitted, to stop infinite recursion.
            if ((rrN = context.BaseContext.EnterRecursion(
                @this)) != 0)
                return new Result(ResultType.Normal, new StringObject(
                    string.Format(CultureInfo.CurrentCulture, "#{0}", rrN)));
            StringBuilder builder;
            try
            {
                builder = new StringBuilder("T[");
                int[] indices = new int[receiver.Rank];
                int[] dimensions = receiver.GetDimensions();
                builder.Append(ExpressionFormatter.Join(dimensions));
                builder.Append("]");
                // An empty tensor prints only its shape, such as "T[0 3]". The braces are omitted.
                if (receiver.LongCount > 0) //左の値の配列に値が入っていたら
                {
                    builder.Append(" {");
                    int j;
                    do
                    {
                        ScriptObject data = receiver[indices];
                        // A comma is added unless the last index is 0, that is, at the start of
                        // each innermost row.
                        if (indices[indices.Length - 1] != 0)
                            builder.Append(", ");
                        if (data == null)
                            builder.Append(VoidObject.Void.ToString());
                        else
                        {
                            Result r = data.ToString(context);
                            if (r.Type != ResultType.Normal) return r;
                            builder.Append(r.Value);
                        }

                        j = indices.Length;
                        // Each axis that wraps appends one ";". Rows end with ";" and higher-level
                        // blocks with ";;" and so on.
                        while (--j >= 0)
                        {
                            if (++indices[j] < dimensions[j])
                                break;
                            indices[j] = 0;
                            builder.Append(";");
                        }
                        // A space follows any row break, so rows read as "1, 2; 3, 4".
                        if (j + 1 != indices.Length)
                            builder.Append(" ");
                    } while (j >= 0);
                    // After the final element every axis has wrapped, leaving rank semicolons and
                    // one space. That is exactly rank+1 characters, which are removed here.
                    builder.Remove(builder.Length - (indices.Length + 1), indices.Length + 1);
                    builder.Append("}");
                }
            }
            finally
            {
                // Runs even on early error returns, so the recursion mark is always cleared. The
                // non-zero result means this tensor was referenced from within itself.
                rrN = context.BaseContext.LeaveRecursion(@this);
            }
            // A self-referencing tensor is tagged "#n:" so inner "#n" markers can be matched to
            // it.
            if (rrN != 0)
                builder.Insert(0,
                    string.Format(CultureInfo.CurrentCulture, "#{0}:", rrN));
            return new Result(ResultType.Normal, new StringObject(builder.ToString()));
        }
        #endregion

        #endregion

        #region Reference

        /// <summary>
        /// <see cref="TensorObject"/>の添え字に書き込みが可能な要素への参照を表す、
        /// 式などで使用する値を格納する <see cref="Reference"/> の抽象実装です。
        /// </summary>
        [Serializable]
        public abstract class ElementReference : Reference
        {
            /// <summary>参照先のテンソルを取得します。</summary>
            public abstract TensorObject Referent { get; }

            /// <summary>指定する次数に関する添え字を取得します。</summary>
            /// <param name="dimension">値が格納されているテンソルの次数。</param>
            /// <returns><c>Int32</c> 値。指定する次数に関する添え字。</returns>
            public abstract int this[int dimension] { get; }
        }
        #endregion
    }
}
