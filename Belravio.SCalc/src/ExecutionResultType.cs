using System;

namespace Belravio.SCalc
{
	[Serializable]
	enum ExecutionResultType
	{
		/// <summary>
		/// 正常に終了した
		/// </summary>
		Completed,
		/// <summary>
		/// 何かエラーが起きた
		/// </summary>
		SyntaxError,
		/// <summary>
		/// 中断した
		/// </summary>
		Aborted,
		/// <summary>
		/// Not handled in scriptThread_ExecutionFinished; reaching there with it throws.
		/// </summary>
		Exit,
	}
}
