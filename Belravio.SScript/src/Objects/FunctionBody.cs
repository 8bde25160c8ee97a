using System;

namespace Belravio.SScript.Objects
{
	/// <summary>
	/// 何らかの仕事を行う関数本文のデリゲートです。
	/// </summary>
	/// <param name="context">式の実行文脈</param>
	/// <param name="thisValue">呼出時の thisValue</param>
	/// <param name="args">関数の引数の配列</param>
	/// <returns>実行の結果</returns>
    [Serializable]
	public delegate Result FunctionBody(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] args);
}
