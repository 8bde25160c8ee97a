using System;
using System.Collections.Generic;
using Belravio.SScript.Objects;
using Belravio.SScript.Properties;
using Belravio.SScript.Expressions;

namespace Belravio.SScript
{
	/// <summary>
	/// S-Scriptのプログラム要素が実行される際に共通して使用される情報を保持します。
	/// </summary>
	[Serializable]
	public class ExecutionContext
	{
		/// <summary>
		/// S-Script の見積もり誤差の制御時の精度の 既定値 の最大値 <c>100000000</c> を現します。
		/// このフィールドは定数です。
		/// </summary>
		public const double MaxDefaultPrecision = 1e+8;

		private double defaultPrecision = 15.0;

		/// <summary>
		/// 変数を格納しているプロパティのコレクションを表す <see cref="ScriptObject"/> オブジェクトを取得します。
		/// </summary>
		/// <returns><see cref="ScriptObject"/> 型で現された変数を格納しているプロパティのコレクション。</returns>
		public ScriptObject VariableDomain
		{
			get { return variableDomain; }
		}

		/// <summary>
		/// 現在の関数内記述区間を取り囲む関数の <see cref="ExecutionContext"/> を取得します。
		/// </summary>
		/// <returns>現在の関数内記述区間を取り囲む関数の <see cref="ExecutionContext"/>。</returns>
		public ExecutionContext ParentContext
		{
			get { return parent; }
		}

		/// <summary>
		/// S-Script における 基底実行コンテキスト を表す <see cref="BaseExecutionContext"/> オブジェクトを初期化せずに取得します。
		/// </summary>
		/// <returns>S-Script における 基底実行コンテキスト を表す <see cref="BaseExecutionContext"/> オブジェクト。</returns>
		public BaseExecutionContext BaseContext
		{
			get { return @base; }
		}

		/// <summary>
		/// 変数 <c>this</c> の参照先である <see cref="ScriptObject"/> オブジェクトを取得します。
		/// </summary>
		/// <returns><see cref="ScriptObject"/> 型で現された変数 <c>this</c> の参照先オブジェクト。</returns>
		public ScriptObject ThisValue
		{
			get { return @this; }
		}

		/// <summary>
		/// S-Script の誤差を推定する際に用いる精度の既定値を取得または設定します。
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// 演算精度の値が <c>0 &lt; value &lt;= 100000000 (MaxDefaultPrecision)</c> の範囲になかったとき。
		/// </exception>
		public double DefaultPrecision
		{
			get { return defaultPrecision; }
			set
			{
				// The comparison is negated rather than written as value <= 0 || value > Max so
				// that NaN also falls into the throwing branch.
				if (!(0.0 < value && value <= MaxDefaultPrecision))
					throw new ArgumentOutOfRangeException("value", value, Resources.ExecCtxtErrDefaultPrecOutOfRange);

				defaultPrecision = value;
			}
		}

		private readonly ScriptObject variableDomain;
		private readonly ExecutionContext parent;
		private readonly BaseExecutionContext @base;
		private readonly ScriptObject @this;

		/// <summary>
		/// 指定した変数領域、包む文脈、変数 <c>this</c> の参照先を保持する <see cref="ExecutionContext"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="parent">
		/// 包む文脈。
		/// </param>
		/// <param name="variableDomain">
		/// 変数領域を表す <see cref="ScriptObject"/> 。
		/// </param>
		/// <param name="thisValue">
		/// 変数 <c>this</c> の参照先を表す <see cref="ScriptObject"/> 。
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// いずれかの実引数に null 参照が渡されたとき。
		/// </exception>
		public ExecutionContext(
			ExecutionContext parent,
			ScriptObject variableDomain, ScriptObject thisValue)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			if (variableDomain == null) throw new ArgumentNullException("variableDomain");
			if (thisValue == null) throw new ArgumentNullException("thisValue");

			this.parent = parent;
			this.variableDomain = variableDomain;
			// A child context starts with the parent's precision value at construction time. Later
			// changes to the parent's precision do not flow down, and changes here do not flow up.
			this.defaultPrecision = parent.DefaultPrecision;
			this.@this = thisValue;
			// Every context in a chain shares the one base context of its root.
			this.@base = parent.BaseContext;
		}

		/// <summary>
		/// Used only when building the root. The root has no parent, and its base context is
		/// itself, which requires this instance to actually be a BaseExecutionContext or the cast
		/// throws.
		/// </summary>
		internal ExecutionContext(ScriptObject variableDomain, ScriptObject thisValue)
		{
			this.parent = null;
			this.variableDomain = variableDomain;
			this.@this = thisValue;
			this.@base = (BaseExecutionContext)this;
		}

		/// <summary>
		/// Each call counts one level on the environment's recursion limiter. The finally block
		/// releases that level on every exit path, including early non-normal returns and
		/// exceptions.
		/// </summary>
		internal Result Execute<T>(IEnumerable<T> list)
			where T : IEvaluatable
		{
			var limiter = this.BaseContext.Environment.RecursionLimiter;
			limiter.IncreaseCount();
			try
			{
				Result result = new Result();
				foreach (T item in list)
				{
					// The environment check runs before every item, so a long list still checks
					// its conditions between statements.
					BaseContext.Environment.CheckCondition();
					result = item.Evaluate(this);
					if (result.Type != ResultType.Normal)
						return result;
				}
				// プログラムが空だったとき
				if (result.Value == null)
					result = new Result(ResultType.Normal, VoidObject.Void);
				return result;
			}
			finally
			{
				limiter.DecreaseCount();
			}
		}
	}
}
