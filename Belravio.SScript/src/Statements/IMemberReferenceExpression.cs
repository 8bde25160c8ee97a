using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
	/// <summary>
	/// メンバの参照に変換可能な式を表すインターフェイスです。
	/// </summary>
	interface IMemberReferenceExpression
	{
		/// <summary>
		/// 式を評価して、式の表すメンバの参照を求めます。
		/// </summary>
		/// <param name="context">実行文脈</param>
		/// <returns>評価の結果得られたメンバの参照</returns>
		MemberReference Evaluate(ExecutionContext context);
	}
}
