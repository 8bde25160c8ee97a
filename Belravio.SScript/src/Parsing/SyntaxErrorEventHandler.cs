using System;

namespace Belravio.SScript.Parsing
{
	/// <summary>
	/// 構文エラーが発生する直前に発生するイベントのイベントハンドラ型。
	/// </summary>
	/// <param name="p">文法解析クラス</param>
	/// <param name="args">文法エラー発生時のイベント</param>
	[Serializable]
	public delegate void SyntaxErrorEventHandler(Parser p, SyntaxErrorEventArgs args);
}
