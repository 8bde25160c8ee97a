using System;

namespace Belravio.SScript.Expressions
{
	/// <summary>
	/// 演算子の優先順位.
	/// </summary>
    [Serializable]
	enum Priority
	{
		/// <summary>
		/// 式全体.
		/// </summary>
		Expression,

		/// <summary>
		/// 代入演算子、演算付き代入演算子.
		/// </summary>
		Assignment,

		/// <summary>
		/// 条件演算子.
		/// </summary>
		Condition,

		/// <summary>
		/// 論理和演算子.
		/// </summary>
		ConditionalOr,

		/// <summary>
		/// 論理積演算子.
		/// </summary>
		ConditionalAnd,

		/// <summary>
		/// Non-chained relational operators bind tighter than logical AND and looser than chained
		/// range comparisons. Members run from loosest to tightest binding with implicit values, so
		/// inserting or reordering one changes precedence and the numbers of every later member.
		/// </summary>
		BinaryRelation,

		/// <summary>
		/// 連鎖的範囲指定比較演算式.
		/// </summary>
		ChainableRelation,
		/// <summary>
		/// 範囲指定演算子.
		/// </summary>
		Interval,

		/// <summary>
		/// 加減算演算子.
		/// </summary>
		Addition,

		/// <summary>
		/// 乗除算演算子.
		/// </summary>
		Multiplication,

		/// <summary>
		/// 演算を含まない式を記述した並び.
		/// </summary>
		Juxtaposition,

		/// <summary>
		/// 接頭演算子.
		/// </summary>
		Prefix,

		/// <summary>
		/// 指数演算子.
		/// </summary>
		Power,

		/// <summary>
		/// 接尾演算式.
		/// </summary>
		Postfix,

		/// <summary>
		/// 代入式の左辺.
		/// </summary>
		LeftHandSide,

		/// <summary>
		/// 基本式.
		/// </summary>
		Primary,
	}
}
