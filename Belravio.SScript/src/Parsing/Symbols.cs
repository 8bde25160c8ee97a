namespace Belravio.SScript.Parsing
{
	/// <summary>
	/// 字句の記号を表す定数を提供します。
	/// </summary>
	public static class Symbols
	{
		/// <summary>
		/// 丸括弧の左側。
		/// </summary>
		public const string LeftParen = "(";
		/// <summary>
		/// 丸括弧の右側。
		/// </summary>
		public const string RightParen = ")";
		
		/// <summary>
		/// 角括弧の左側。
		/// </summary>
		public const string LeftSquareBracket = "[";
		/// <summary>
		/// 角括弧の左側 (2つ重ねたもの)。
		/// </summary>
		public const string LeftSquareBracket2 = "[[";
		/// <summary>
		/// 角括弧の右側。
		/// </summary>
		public const string RightSquareBracket = "]";
		/// <summary>
		/// 角括弧の右側 (2つ重ねたもの)。
		/// </summary>
		public const string RightSquareBracket2 = "]]";

		/// <summary>
		/// 波括弧の左側。
		/// </summary>
		public const string LeftBrace = "{";
		/// <summary>
		/// 波括弧の右側。
		/// </summary>
		public const string RightBrace = "}";

		/// <summary>
		/// 感嘆符。
		/// </summary>
		public const string Bang = "!";
		/// <summary>
		/// 感嘆符 (2つ重ねたもの)。
		/// </summary>
		public const string BangBang = "!!";
		/// <summary>
		/// 感嘆符と等号。
		/// </summary>
		public const string BangEqual = "!=";
		/// <summary>
		/// 感嘆符と等号を重ねたもの(3つ)。
		/// </summary>
		public const string BangEqualEqual = "!==";
		/// <summary>
		/// 記号 @。
		/// </summary>
		public const string At = "@";
		/// <summary>
		/// 記号 #。
		/// </summary>
		public const string Hash = "#";
		/// <summary>
		/// 記号 .。
		/// </summary>
		public const string Dot = ".";
		/// <summary>
		/// カンマ。
		/// </summary>
		public const string Comma = ",";
		/// <summary>
		/// コロン。
		/// </summary>
		public const string Colon = ":";
		/// <summary>
		/// セミコロン。
		/// </summary>
		public const string Semicolon = ";";
		/// <summary>
		/// 記号 ^。
		/// </summary>
		public const string Caret = "^";
		/// <summary>
		/// 記号 ^ と等号。
		/// </summary>
		public const string CaretEqual = "^=";
		/// <summary>
		/// 記号 ~。
		/// </summary>
		public const string Tilde = "~";
		/// <summary>
		/// 記号 ?。
		/// </summary>
		public const string Query = "?";

		/// <summary>
		/// 符号または加減算演算子。
		/// </summary>
		public const string Plus = "+";
		/// <summary>
		/// 符号 + (2つ重ねたもの)。
		/// </summary>
		public const string PlusPlus = "++";
		/// <summary>
		/// 記号 + と等号。
		/// </summary>
		public const string PlusEqual = "+=";
		/// <summary>
		/// 符号または減算演算子。
		/// </summary>
		public const string Minus = "-";
		/// <summary>
		/// 符号 - (2つ重ねたもの)。
		/// </summary>
		public const string MinusMinus = "--";
		/// <summary>
		/// 記号 - と等号。
		/// </summary>
		public const string MinusEqual = "-=";
		/// <summary>
		/// 乗算演算子。
		/// </summary>
		public const string Star = "*";
		/// <summary>
		/// 記号 * と等号。
		/// </summary>
		public const string StarEqual = "*=";
		/// <summary>
		/// 記号 * (2つ重ねたもの)。
		/// </summary>
		public const string StarStar = "**";
		/// <summary>
		/// 記号 * (2つ重ねたもの) と等号。
		/// </summary>
		public const string StarStarEqual = "**=";
		/// <summary>
		/// 記号 /。
		/// </summary>
		public const string Slash = "/";
		/// <summary>
		/// 記号 / と等号。
		/// </summary>
		public const string SlashEqual = "/=";
		/// <summary>
		/// 記号 \。
		/// </summary>
		public const string Backslash = "\\";
		/// <summary>
		/// 記号 \ と等号。
		/// </summary>
		public const string BackslashEqual = "\\=";
		/// <summary>
		/// 記号 %。
		/// </summary>
		public const string Percent = "%";
		/// <summary>
		/// 記号 % と等号。
		/// </summary>
		public const string PercentEqual = "%=";
		
		/// <summary>
		/// 記号 &amp;。
		/// </summary>
		public const string And = "&";
		/// <summary>
		/// 記号 &amp; (2つ重ねたもの)。
		/// </summary>
		public const string AndAnd = "&&";
		/// <summary>
		/// 記号 &amp; (2つ重ねたもの) と等号。
		/// </summary>
		public const string AndAndEqual = "&&=";

		/// <summary>
		/// 記号 |。
		/// </summary>
		public const string Pipe = "|";
		/// <summary>
		/// 記号 | (2つ重ねたもの)。
		/// </summary>
		public const string PipePipe = "||";
		/// <summary>
		/// 記号 | (2つ重ねたもの) と等号。
		/// </summary>
		public const string PipePipeEqual = "||=";

		/// <summary>
		/// 不等号(小なり)。
		/// </summary>
		public const string Less = "<";
		/// <summary>
		/// 不等号(小なり…イコール)。
		/// </summary>
		public const string LessEqual = "<=";
		/// <summary>
		/// 不等号(大なり)。
		/// </summary>
		public const string Greater = ">";
		/// <summary>
		/// 不等号(大なり…イコール)。
		/// </summary>
		public const string GreaterEqual = ">=";
		/// <summary>
		/// 等号。
		/// </summary>
		public const string Equal = "=";
		/// <summary>
		/// 等号 (2つ重ねたもの)。
		/// </summary>
		public const string EqualEqual = "==";
		/// <summary>
		/// 等号 (3つ重ねたもの)。
		/// </summary>
		public const string EqualEqualEqual = "===";
	}
}
