using System;

using Belravio.SScript.Objects;

namespace Belravio.SScript
{
	/// <summary>値と実行結果の型を表します。</summary>
	[Serializable]
	public struct Result
	{
		private readonly ResultType type;
		private readonly ScriptData value;

		/// <summary>この結果の実行状況を取得します。</summary>
		public ResultType Type { get { return this.type; } }
		/// <summary>この結果の値を取得します。</summary>
		public ScriptData Value { get { return this.value; } }

		/// <summary>指定した値で <see cref="Result"/> 値を初期化します。</summary>
		/// <param name="type"><see cref="Type"/> に返す値。</param>
		/// <param name="value"><see cref="Value"/> に返す値。</param>
		public Result(ResultType type, ScriptData value)
		{
			this.type = type;
			this.value = value;
		}

		/// <summary>この <see cref="Result"/> のコード文字列を取得します。</summary>
		public override string ToString()
		{
			// Braces are doubled so the output looks like {Normal: value}.
			return string.Format("{{{0}: {1}}}", this.type, this.value);
		}

		/// <summary>この<see cref="Result"/>値の参照値を取得します。</summary>
		/// <remarks>
		/// 例えば <c>x.y.z</c> のような文字列を実行した場合、予め <c>x.y</c> までの評価結果
		/// （つまり、<c>x.y</c> のオブジェクト）を取得し一時的に変数に保存しておくと、
		/// 次のステートメント <c>.z</c> で、変数を <c>.z</c> を実行するべきローカルプロパティの
		/// オブジェクトに素早く差し替えることができる。この場合順番が逆になるがパフォーマンスの
		/// ため、<c>.z</c> の実行時に、一時変数に保存された結果から参照値を取得する必要がある。
		/// <see cref="Result"/> 値から参照値を取得するには、この <see cref="GetReferenceValue"/> メソッドを使う。
		/// </remarks>
		public Result GetReferenceValue(ExecutionContext context)
		{
			// Results that are not Normal, and Normal results with a null value, are returned
			// unchanged, so they are never resolved to a reference value.
			if (this.type != ResultType.Normal || this.value == null)
				return this;
			else
				return this.value.GetReferenceValue(context);
		}

	}
}
