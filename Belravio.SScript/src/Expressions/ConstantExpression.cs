using System;
using Belravio;
using Belravio.SScript;
using Belravio.SScript.Objects;
using Belravio.SScript.Values;

namespace Belravio.SScript.Expressions
{

	/// <summary>
	/// <See cref="Expression.Result">で指定された結果を返すだけのクラスです。</see>
	/// </summary>
	[Serializable]
	public sealed class ConstantExpression : Expression
	{

		#region フィールド

		/// <summary>
		/// <see cref="Result">プロパティの値です。</see>
		/// </summary>
		private Result result;

		#endregion

		#region プロパティ

		/// <summary>
		/// 定数を取得します。
		/// </summary>
		public Result Result
		{
			get
			{
				return result;
			}
		}

		#endregion

		#region 内部プロパティ

		/// <summary>
		/// <see cref="Expression.Priority">の値です。常に最優先項です。</see>
		/// </summary>
		internal override Priority Priority
		{
			get
			{
				// A constant never needs parentheses around it, so it reports the highest
				// priority.
				return Priority.Primary;
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// <see cref="Result">プロパティの値を指定して</see> Constant クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="result">内容が設定された Result 型構造体</param>
		public ConstantExpression(Result result)
		{
			// Result is stored as given; the ScriptObject overload wraps its value with
			// ResultType.Normal.
			this.result = result;
		}

		/// <summary>
		/// 生値の <see cref="Belravio.SScript.Objects.ScriptObject">を指定して</see> Constant
		/// クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="value"><see cref="Result.Value">の値</see></param>
		public ConstantExpression(ScriptObject value)
			: this(new Result(ResultType.Normal, value))
		{
		}

		#endregion

		#region 内部メソッド

		/// <summary>
		/// 定数を返します。
		/// </summary>
		/// <param name="context">スクリプト実行時の情報です。現在使われていません。</param>
		/// <returns><see cref="Expression.Result">で指定された <see cref="Belravio.SScript.Values.Result">構造体</see></returns>
		internal override Result Evaluate(ExecutionContext context)
		{
			// The context is ignored, so the same stored Result is returned on every evaluation,
			// whatever the run state.
			return Result;
		}

		#endregion

		#region 一般メソッド

		/// <summary>
		/// 現在のインスタンスの簡易文字列表現を返します。
		/// </summary>
		/// <returns>
		/// 必要のない丸括弧で囲まれた <see cref="Result">プロパティの値</see>。
		/// </returns>
		public override string ToString()
		{
			// The doubled parentheses only mark a constant in printed output; they are not needed
			// for parsing.
			return "((" + Result.ToString() + "))";
		}

		#endregion

	}

}
