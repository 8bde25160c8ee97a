/*
 * A recursive-descent parser that turns SScript source text into trees of expressions, statements
 * or top-level commands. The three public entry points reset the shared per-parse fields (source,
 * index, error flag, nest counter, caches) and skip leading whitespace and comments. Each then
 * runs its top production, demands end of input, and releases the source. Every private Parse
 * method reads source at index and advances index only when it takes something; whatever consumes
 * a token then calls ParseD, so the next method starts on a token. Callers tell "nothing here"
 * from "malformed here" by comparing index before and after a call, since both return null. Errors
 * go through the Error event and set a flag, parsing continues so further errors are reported, and
 * the nest counter bounds recursion depth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Belravio.SMath;
using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using Belravio.SScript.Statements;

namespace Belravio.SScript.Parsing
{
	/// <summary>
	/// Performs syntactic analysis on SScript code.
	/// </summary>
	/// <remarks>
	/// <para>This class is not thread-safe.</para>
	/// <para>Instances of this class is reusable,
	/// so multiple code strings can be parsed using the same instance.</para>
	/// </remarks>
	public sealed class Parser
	{
		/// <summary>
		/// ExplicitCapture keeps only named groups, so unnamed parentheses cost nothing.
		/// IgnorePatternWhitespace lets the patterns below be spread over several lines. Singleline
		/// makes '.' cross line breaks, which the block-comment pattern needs to span lines.
		/// </summary>
		const RegexOptions ParserRegexOption = RegexOptions.ExplicitCapture
			| RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace
			| RegexOptions.CultureInvariant;

		/// <summary>
		/// No sign style is allowed because the decimal regex never captures a leading sign on the
		/// mantissa; a sign after 'e' is still accepted by AllowExponent.
		/// </summary>
		const NumberStyles FloatStyles = NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;

		#region 正規表現定義
		private static readonly Regex RegexD = new Regex(@"\G(
			[\p{Zs}\t\v\f\n\r\x85\u2028\u2029]
			|//[^\n\r\x85\u2028\u2029]*
			|/\*.*?\*/)*",
			ParserRegexOption);

		// ↓入力の終端でない
		// ↓command-keyword-token
		private static readonly Regex RegexKeyword = new Regex(@"\G
			@(?<content>[_$\p{L}\p{N}\p{M}\p{Pc}\p{Cf}]+)",
			ParserRegexOption);

		// ↓入力の終端でない
		// ↓identifier-char
		private static readonly Regex RegexIdentifierChar =
			new Regex(@"\G([_$\p{L}\p{N}\p{M}\p{Pc}\p{Cf}]|\\\[.*?\])", ParserRegexOption);

		// ↓入力の終端でない
		// ↓identifier
		private static readonly Regex RegexIdentifier = new Regex(@"\G
			(?=[_$\p{L}\p{Nl}\\])
			([_$\p{L}\p{N}\p{M}\p{Pc}\p{Cf}]|\\\[[^\]]*\])+",
			ParserRegexOption);

		/// <summary>
		/// Finds each backslash-bracket escape inside an already matched identifier; the bracketed
		/// content is read as a hexadecimal code point by ParseIdentifierUnicodeEscape.
		/// </summary>
		private static readonly Regex RegexIdentifierUnicodeEscape =
			new Regex(@"\\\[(?<content>.*?)\]", ParserRegexOption);

		/// <summary>
		/// Checks a whole decoded name: the first character must be '_', '$', a letter or a
		/// letter-number, and the rest must come from the identifier character set; no escapes are
		/// accepted here.
		/// </summary>
		private static readonly Regex RegexValidIdentifier =
			new Regex(@"^(?=[_$\p{L}\p{Nl}])[_$\p{L}\p{N}\p{M}\p{Pc}\p{Cf}]+$", ParserRegexOption);

		// ↓入力の終端でない
		// ↓string-literal-1
		private static readonly Regex RegexStringLiteral1 = new Regex(@"\G
			(?<quote>['""])
			(?<content>(\\(.|$)|[^\\])*?)
			((?<unquote>\k<quote>)|$)",
			ParserRegexOption);

		// ↓入力の終端でない
		// ↓string-char-escape
		private static readonly Regex RegexStringCharEscape = new Regex(@"\\
			(?<content>
				u(?<short>[0-9a-fA-F]{0,4})|U(?<long>[0-9a-fA-F]{0,8})|.
			)",
			ParserRegexOption);

		// ↓入力の終端でない
		// ↓string-literal-2
		private static readonly Regex RegexStringLiteral2 = new Regex(@"\G@
			(?<quote>['""])(?>(?<content>(\k<quote>{2}|(?!\k<quote>).)*))
			((?<unquote>\k<quote>)|$)",
			ParserRegexOption);

		/// <summary>
		/// With Multiline, '^' matches at the start of the text and right after each '\n', which is
		/// what GetLineIndices collects.
		/// </summary>
		private static readonly Regex RegexNewLine = new Regex(@"^", ParserRegexOption | RegexOptions.Multiline);

		// ↓入力の終端でない
		// ↓numerical-literal
		// ↓nondecimal-number
		private static readonly Regex RegexNondecimalNumber = new Regex(@"\G
			0([bB](?<bin>[01]*)|[oO](?<oct>[0-7]*)|[xX](?<hex>[0-9a-fA-F]*))
			(?<i>[iI])?",
			ParserRegexOption);

		// ↓入力の終端でない
		// ↓decimal-number
		// ↓(後に続くものが何であれ)decimal-flonum
		private static readonly Regex RegexDecimalNumber = new Regex(@"\G
			(?<man>(?=\.?[0-9])[0-9]*\.?[0-9]*)
			(?<exp>[eE][+\-]?[0-9]+)?
			(?<postfix>[iI][xX]?|[xX]?[iI]?)",
			ParserRegexOption);
		// ↓(後に続くものが何であれ)decimal-integer
		private static readonly Regex RegexDecimalInteger = new Regex(@"\G
			(?<value>[0-9]+)(?<imag>[iI])?",
			ParserRegexOption);

		/// <summary>
		/// A number immediately followed by '.' and a digit is rejected, so "1.5.3" or "0x1F.5"
		/// fail instead of being split into two numbers.
		/// </summary>
		private static readonly Regex RegexIllegalNumberTrailer = new Regex(@"\G\.[0-9]", ParserRegexOption);

		// ↓入力の終端でない
		// ↓juxtaposition-determinant
		private static readonly Regex RegexJuxtapositionDeterminant =
			new Regex(@"\G([(""'.@#{]|!(?!=))", ParserRegexOption);
		#endregion

		/// <summary>
		/// Default depth budget; nested constructs charge it 1, 2, 5 or 15 units each, so it is not
		/// a plain count of levels.
		/// </summary>
		int nestCountLimit = 2000;

		/// <summary>
		/// Backing delegate for the Error event; RaiseError reads it and the accessors below
		/// rebuild it.
		/// </summary>
		private SyntaxErrorEventHandler errorHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="Parser" /> class.
		/// </summary>
		public Parser() { }

		/// <summary>
		/// A syntax error is found during parse.
		/// </summary>
		/// <remarks>
		/// This event probably occurs multiple times while <see cref="ParseExpression(string)" /> is called.
		/// </remarks>
		public event SyntaxErrorEventHandler Error
		{
			// Synchronized locks the instance while the handler list is combined, so concurrent
			// subscriptions do not lose one another; parsing itself takes no lock.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.errorHandler = (SyntaxErrorEventHandler)Delegate.Combine(errorHandler, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.errorHandler = (SyntaxErrorEventHandler)Delegate.Remove(errorHandler, value); }
		}

		/// <summary>
		/// Invokes the handlers through a local copy of the delegate and then sets the error flag,
		/// which makes the public entry point return null even when a tree was built.
		/// </summary>
		private void RaiseError(SyntaxErrorEventArgs args)
		{
			SyntaxErrorEventHandler handler = errorHandler;
			if (handler != null)
				handler(this, args);
			error = true;
		}
		/// <summary>
		/// Errors are attributed to the current source string; the index is an offset into it.
		/// </summary>
		private void RaiseError(string message, int index)
		{
			RaiseError(new SyntaxErrorEventArgs(message, source, index));
		}
		/// <summary>
		/// Reports at the current index, which usually sits on the first token after the offending
		/// construct.
		/// </summary>
		private void RaiseError(string message)
		{
			RaiseError(message, index);
		}

		/// <summary>
		/// Text being parsed; set by each public entry point and set back to null when it finishes.
		/// </summary>
		private string source;
		/// <summary>
		/// Read position in source; every production advances it and some restore it to backtrack.
		/// </summary>
		private int index;
		/// <summary>
		/// Set by any RaiseError during the current parse and checked by the entry points to force
		/// a null result.
		/// </summary>
		private bool error;

		/// <summary>
		/// Gets or sets the limit for the max depth of nested structures.
		/// </summary>
		/// <value>The limit for the nest counter.</value>
		/// <remarks>
		/// <para>Nested structures may cause stack overflow error.
		/// To avoid crash, a limiting value should be specified before parsing code.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The value specified is negative.</exception>
		public int NestCountLimit
		{
			get { return nestCountLimit; }
			set
			{
				// Zero is allowed, but then every IncreaseNestCount fails, so even the top-level
				// statement list in ParseStatementCode is rejected.
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, Properties.Resources.ParserErrNestLimitOutOfRange);
				this.nestCountLimit = value;
			}
		}

		/// <summary>
		/// Current depth charge; each successful IncreaseNestCount is paired with a
		/// DecreaseNestCount of the same amount in a finally block.
		/// </summary>
		private int nestCount;

		// 注意: 1.3.0 から全ての parser メソッドは引数を取らずインスタンスフィールドを使うようになった。
		// インスタンスを再利用できるので、それぞれの文字列を解析するのにガーベジが発生しない。

		/// <summary>
		/// Increases the nest counter.
		/// </summary>
		/// <param name="increment">The amount to increase.</param>
		/// <returns><c>true</c> if the current nest count is below the limit (<see cref="NestCountLimit" />),
		/// <c>false</c> if the limit is reached or overflowed.</returns>
		private bool IncreaseNestCount(int increment)
		{
			// Example: with the limit at 2000 and the count at 1998, an increment of 2 gives 2000,
			// which is not below the limit, so an error is raised and the count stays 1998.
			int newCount = nestCount + increment;
			if (newCount < nestCountLimit)
			{
				// The count only changes on success, which is why callers return before entering
				// the try/finally when this method fails; decreasing after a failed increase would
				// unbalance the counter.
				nestCount = newCount;
				return true;
			}
			else
			{
				RaiseError(Properties.Resources.ParserErrNestOverflow);
				return false;
			}
		}
		/// <summary>
		/// Increases the nest counter.
		/// </summary>
		/// <returns><c>true</c> if the current nest count is below the limit (<see cref="NestCountLimit" />),
		/// <c>false</c> if the limit is reached or overflowed.</returns>
		private bool IncreaseNestCount()
		{
			return IncreaseNestCount(1);
		}

		/// <summary>
		/// Decreases the nest counter.
		/// </summary>
		/// <param name="decrement">The amount to decrease.</param>
		private void DecreaseNestCount(int decrement)
		{
			// No check against going below zero; balance depends on callers decrementing by
			// exactly what they added.
			nestCount -= decrement;
		}
		/// <summary>
		/// Decreases the nest counter.
		/// </summary>
		private void DecreaseNestCount()
		{
			DecreaseNestCount(1);
		}

		#region 解析メソッド
		// 規則は便宜上しばしばグループごとに分けられているが、解析メソッドはあえて分しない。

		// production: end-of-code ::= &{input.CurrentIndex >= input.Length}
		/// <summary>
		/// Tests whether the current index is at the end of the input string.
		/// </summary>
		/// <returns><c>true</c> if the current index is at the end of the input string, <c>false</c> otherwise.</returns>
		private bool ParseEOC() => index == source.Length;

		private void ParseD()
		{
			// Skips whitespace and comments from the current index.
			Match m = RegexD.Match(source, index);
			this.index += m.Length;
			if (index + "/*".Length <= source.Length && source[index] == '/' && source[index + 1] == '*')
			{
				index = source.Length;
				RaiseError(Properties.Resources.ParserErrUnmatchedMulCmt);
			}
		}

		/// <summary>
		/// Succeeds only when the next character cannot continue an identifier, then skips
		/// whitespace; a following identifier character returns false and leaves index unchanged.
		/// </summary>
		private bool ParseKD()
		{
			if (RegexIdentifierChar.IsMatch(source, index))
				return false;
			ParseD();
			return true;
		}

		// production: end-of-statement
		private bool ParseEOS() => MatchAndSkip(";") || Matches("}") || ParseEOC();

		/// <summary>
		/// Single-entry caches keyed by source position. The entry points reset both index fields
		/// to -1 so a position from a previous source never hits. identifierCacheLength is the raw
		/// matched length, escapes included, which can differ from the decoded name's length.
		/// </summary>
		private int identifierCacheIndex, keywordCacheIndex, identifierCacheLength;
		private string identifierCache, keywordCache;

		/// <summary>
		/// Peeks the command keyword at the current index.
		/// </summary>
		/// <returns>The command keyword; or <c>null</c> if not found.</returns>
		/// <remarks>
		/// <para>This method does not change the current index because the command keyword is not expected in
		/// all places in the parsing.</para>
		/// </remarks>
		private string PeekKeyword()
		{
			// A cached null is also returned, so repeated peeks at a position without a keyword do
			// not rerun the regex.
			if (keywordCacheIndex == index)
				return keywordCache;
			
			Match m = RegexKeyword.Match(source, index);
			// The content group excludes the '@', which is why callers skip the keyword's length
			// plus one.
			string k = m.Success ? m.Groups["content"].Value : null;

			keywordCacheIndex = index;
			keywordCache = k;
			
			return k;
		}

		/// <summary>
		/// Tests whether the characters at the current index match the specified string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns><c>true</c> if the current index matches the specified string;
		/// <c>false</c> otherwise.</returns>
		private bool Matches(string str) =>
			0 == string.CompareOrdinal(source, index, str, 0, str.Length);
		/// <summary>
		/// Tests whether the characters at the current index match the specified string
		/// and are not followed by another specified string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="negTrailer">The string that must not immediately follow <paramref name="str" />
		/// at the current index.</param>
		/// <returns><c>true</c> if the current index matches <paramref name="str" />
		/// but not followed by <paramref name="negTrailer" />; <c>false</c> otherwise.</returns>
		private bool Matches(string str, string negTrailer) =>
			0 == string.CompareOrdinal(source, index, str, 0, str.Length)
				&& 0 != string.CompareOrdinal(source, index + str.Length, negTrailer, 0, negTrailer.Length);
		/// <summary>
		/// Increases the current index by the specified length an parses demignored characters.
		/// </summary>
		/// <param name="length">An index increment.</param>
		private void Skip(int length)
		{
			// Clamping keeps index within source, for example when a keyword is skipped as length
			// plus one right at the end of the text.
			index = System.Math.Min(index + length, source.Length);
			ParseD();
		}
		/// <summary>
		/// Tests whether the characters at the current index match the specified string.
		/// If they match, the current index is increased by the length of the specified string,
		/// then returns true. If not, the current index does not change
		/// and returns false.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>Whether <paramref name="str" /> matched.</returns>
		private bool MatchAndSkip(string str)
		{
			// On a match the whitespace after the string is skipped too, so the caller lands on
			// the next token.
			if (Matches(str))
			{
				Skip(str.Length);
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Tests whether the characters at the current index match the specified string
		/// and are not followed by another specified string.
		/// If they match, the current index is increased by the length of the specified string,
		/// then returns true. If not, the current index does not change
		/// and returns false.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="negTrailer">The string that must not immediately follow <paramref name="str" />
		/// at the current index.</param>
		/// <returns>Whether <paramref name="str" /> matched.</returns>
		private bool MatchAndSkip(string str, string negTrailer)
		{
			// The trailer check keeps "+" from being taken out of "+=", so compound assignment
			// operators reach ParseAssignment intact.
			if (Matches(str, negTrailer))
			{
				Skip(str.Length);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns null both when nothing identifier-shaped is here (index unchanged) and when the
		/// token was malformed (index moved past it, error raised); callers separate the cases by
		/// comparing index.
		/// </summary>
		private string ParseIdentifier()
		{
			string target;

			// Only successful decodes are cached, so a malformed identifier revisited after
			// backtracking is decoded again and its error raised again. Backtracking points such
			// as ParseVariable's reset to an identifier start reuse the decoded name here.
			if (identifierCacheIndex == index)
			{
				target = identifierCache;
				if (target != null)
				{
					Skip(identifierCacheLength);
					return target;
				}
			}

			// The lookahead admits a backslash so that a name may begin with an escape; the
			// decoded result is checked separately below.
			Match m = RegexIdentifier.Match(source, index);
			if (!m.Success)
				return null;

			try
			{
				// Each escape is decoded by ParseIdentifierUnicodeEscape, which reports its own
				// error and throws to abort the Replace. The whole decoded name is then rechecked:
				// an escape for U+0031 yields "1", which passes the single-character check but
				// cannot start a name.
				target = RegexIdentifierUnicodeEscape.Replace(m.Value, ParseIdentifierUnicodeEscape);
				if (!RegexValidIdentifier.IsMatch(target))
				{
					RaiseError(Properties.Resources.ParserErrInvalidCharInIdEsc);
					target = null;
				}
			}
			catch (FormatException)
			{
				target = null;
			}
			catch (OverflowException)
			{
				target = null;
			}
			catch (ArgumentOutOfRangeException)
			{
				target = null;
			}
			
			// Caches the name together with the raw length so a later hit can skip the same source
			// span.
			if (target != null)
			{
				this.identifierCacheIndex = index;
				this.identifierCache = target;
				this.identifierCacheLength = m.Length;
			}

			// The token is consumed even when it failed to decode, so the caller does not stop on
			// it again.
			Skip(m.Length);
			return target;
		}
		/// <summary>
		/// Decodes one escape from inside the identifier text. m.Index is relative to that text,
		/// and index is still at the identifier's start, so their sum is the escape's position in
		/// source.
		/// </summary>
		private string ParseIdentifierUnicodeEscape(Match m)
		{
			string str;
			try
			{
				// An empty content gives FormatException. More hex digits than an int holds give
				// OverflowException. A value above U+10FFFF or a surrogate makes ConvertFromUtf32
				// throw ArgumentOutOfRangeException.
				str = char.ConvertFromUtf32(int.Parse(m.Groups["content"].Value, NumberStyles.AllowHexSpecifier));
			}
			catch (FormatException)
			{
				RaiseError(string.Format(Properties.Resources.ParserErrMalformedEsc, m.Value), index + m.Index);
				throw;
			}
			catch (OverflowException)
			{
				RaiseError(string.Format(Properties.Resources.ParserErrCharOutOfUnicode, m.Value), index + m.Index);
				throw;
			}
			catch (ArgumentOutOfRangeException)
			{
				RaiseError(string.Format(Properties.Resources.ParserErrCharOutOfUnicode, m.Value), index + m.Index);
				throw;
			}
			// An escape may only produce a character that could appear in a name, so escapes
			// cannot smuggle punctuation into identifiers.
			if (!RegexIdentifierChar.IsMatch(str))
			{
				RaiseError(Properties.Resources.ParserErrInvalidCharInIdEsc, index + m.Index);
				throw new FormatException();
			}
			return str;
		}

		/// <summary>
		/// Tests whether the specified string is a valid SScript identifier.
		/// </summary>
		/// <param name="s">A string to test.</param>
		/// <returns><c>true</c> if the specified string is a valid SScript identifier,
		/// <c>false</c> otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="s" /> is <c>null</c>.</exception>
		public static bool IsIdentifier(string s)
		{
			// Tests raw text only; backslash escapes are not decoded, so an escaped spelling that
			// ParseIdentifier would accept is rejected here.
			if (s == null)
				throw new ArgumentNullException("s");

			return RegexValidIdentifier.IsMatch(s);
		}

		/// <summary>
		/// Handles the '#' forms: "##" becomes $args.count, "#name" becomes member "#name" of this,
		/// "#3" or "#0x10" becomes $args called with that integer, and a bare '#' becomes $args
		/// called with 1.
		/// </summary>
		private Expression ParseHashPrimary()
		{
			if (!Matches("#"))
				return null;

			// The '#' is stepped over without ParseD, so whitespace right after it means bare '#':
			// in "# x" the x is left for juxtaposition.
			index += "#".Length;
			int start = index;

			if (MatchAndSkip("#"))
				return new MemberAccessExpression(new IdentifierExpression("$args"), "count");

			string str = ParseIdentifier();
			// Index moved but the name was malformed; the error is already raised, so the result
			// is null rather than a fallback to the bare form.
			if (start != index)
				return str != null ? new MemberAccessExpression(new ThisExpression(), "#" + str) : null;

			// Only integer literals are accepted here; "#1.5" fails on the ".5" trailer instead of
			// being read as a float.
			NumberExpression ie = ParseIntegerLiteral();
			if (start != index)
				return ie != null
					? new FunctionCallExpression(new IdentifierExpression("$args"), ie)
					: null;

			// The bare form took only the '#', so whitespace must be skipped here.
			ParseD();
			return new FunctionCallExpression(new IdentifierExpression("$args"), IntegerExpression.One);
		}

		// production: string-literal
		private string ParseStringLiteral()
		{
			// First form: a single- or double-quoted literal with backslash escapes. The content
			// lazily takes escaped pairs or non-backslash characters up to the same quote, or to
			// end of input.
			Match m = RegexStringLiteral1.Match(source, index);
			if (m.Success)
			{
				// With no closing quote the rest of the input belongs to the literal, so parsing
				// jumps to the end.
				if (!m.Groups["unquote"].Success)
				{
					this.index = source.Length;
					RaiseError(Properties.Resources.ParserErrUnclosedString);
					return null;
				}

				string value;
				try
				{
					// index is still on the opening quote while the callback runs, which is what
					// its error positions are computed from.
					value = RegexStringCharEscape.Replace(
						m.Groups["content"].Value, ParseStringCharEscape);
				}
				catch (FormatException)
				{
					// The literal is still consumed below; only its value is lost, and the escape
					// error has already been raised.
					value = null;
				}

				this.index += m.Length;
				ParseD();

				return value;
			}

			// Second form: '@' plus a quote, no backslash escapes, and a doubled quote stands for
			// one quote, so @'it''s' gives it's. The atomic group stops the engine from
			// backtracking into the content.
			m = RegexStringLiteral2.Match(source, index);
			if (m.Success)
			{
				if (!m.Groups["unquote"].Success)
				{
					this.index = source.Length;
					RaiseError(Properties.Resources.ParserErrUnclosedString);
					return null;
				}

				string quote = m.Groups["quote"].Value;
				string value = new StringBuilder(m.Groups["content"].Value)
					.Replace(quote + quote, quote).ToString();

				this.index += m.Length;
				ParseD();

				return value;
			}

			return null;
		}
		private string ParseStringCharEscape(Match m)
		{
			Group long_ = m.Groups["short"];
			if (long_.Success)
			{
				if (long_.Length != 4)
				{
					RaiseError(Properties.Resources.ParserErrMlfrmStrCharEscS, index + m.Index + 1);
					throw new FormatException();
				}
			}
			else
			{
				long_ = m.Groups["long"];
				if (long_.Success)
				{
					if (long_.Length != 8)
					{
						RaiseError(Properties.Resources.ParserErrMlfrmStrCharEscL, index + m.Index + 1);
						throw new FormatException();
					}
				}
				else
				{
					Group content = m.Groups["content"];
					// The content always has at least one character here, because the pattern's
					// last alternative is '.'.
					switch (content.Value[0])
					{
						case '0': return "\0";
						case 'a': return "\a";
						case 'b': return "\b";
						case 'f': return "\f";
						case 'n': return "\n";
						case 'r': return "\r";
						case 't': return "\t";
						case 'v': return "\v";
					}

					// \ に未定義の文字 : エラーにする
					if (IsAlphaNum(content.Value[0]))
					{
						RaiseError(
							string.Format( Properties.Resources.ParserErrInvalidStrCharEsc, m.Value), index + m.Index);
						throw new FormatException();
					}
					return content.Value;
				}
			}

			// AllowHexSpecifier reads eight hex digits as a 32-bit pattern, so "FFFFFFFF" becomes
			// -1 rather than overflowing, and ConvertFromUtf32 then rejects it; that is why only
			// ArgumentOutOfRangeException is caught.
			int number = int.Parse(long_.Value, NumberStyles.AllowHexSpecifier);
			string str;
			try
			{
				str = char.ConvertFromUtf32(number);
			}
			catch (ArgumentOutOfRangeException e)
			{
				RaiseError(string.Format(
					Properties.Resources.ParserErrCharOutOfUnicode, m.Value), index + m.Index + 1);
				throw new FormatException(null, e);
			}
			return str;
		}
		/// <summary>
		/// ASCII only: a non-ASCII letter after a backslash is not an error and yields itself.
		/// </summary>
		private static bool IsAlphaNum(char c)
		{
			if ('0' <= c && c <= '9') return true;
			if ('a' <= c && c <= 'z') return true;
			if ('A' <= c && c <= 'Z') return true;
			return false;
		}

		/// <summary>
		/// Parses a single expression.
		/// </summary>
		/// <param name="source">The expression code.</param>
		/// <returns>The expression parsed, or <c>null</c> on errors.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <c>null</c>.</exception>
		public Expression ParseExpression(string source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// Every per-parse field is reset here because the instance is reused; stale caches or
			// a leftover error flag would corrupt the next parse.
			this.source = source;
			this.index = 0;
			this.error = false;
			this.nestCount = 0;
			this.identifierCacheIndex = -1;
			this.keywordCacheIndex = -1;

			// If only whitespace or comments remain, this form reports an empty source;
			// ParseStatementCode and ParseCommandCode accept empty input as an empty list instead.
			ParseD();
			if (index == source.Length)
			{
				RaiseError(Properties.Resources.ParserErrEmptySrc);
				return null;
			}

			Expression result = ParseExpression();
			// Anything left after a complete expression is a syntax error naming the first
			// leftover character.
			if (!ParseEOC())
			{
				result = null;
				RaiseError(string.Format(Properties.Resources.ParserErrInvalidSyntax, source[index]));
			}

			// Releasing source and the cached strings keeps the reusable instance from holding on
			// to the last input.
			this.source = null;
			this.identifierCache = this.keywordCache = null;

			// Any error raised anywhere during the parse wins over the result.
			return error ? null : result;
		}

		/// <summary>
		/// Parses a series of statements.
		/// </summary>
		/// <param name="source">The whole code.</param>
		/// <returns>A list of statements; or <c>null</c> on errors.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <c>null</c>.</exception>
		public List<Statement> ParseStatementCode(string source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			this.source = source;
			this.index = 0;
			this.error = false;
			this.nestCount = 0;
			this.identifierCacheIndex = -1;
			this.keywordCacheIndex = -1;

			ParseD();
			// With no terminator the list runs to end of input, so the leftover check below only
			// fires when ParseStatements gave up early, as when the nest limit rejects it.
			List<Statement> result = ParseStatements( /* no terminator */);
			if (!ParseEOC())
			{
				result = null;
				RaiseError(string.Format(Properties.Resources.ParserErrInvalidSyntax, source[index]));
			}

			this.source = null;
			this.identifierCache = this.keywordCache = null;

			return error ? null : result;
		}

		/// <summary>
		/// Parses a series of commands.
		/// </summary>
		/// <param name="source">The whole code.</param>
		/// <returns>List of commands; or <c>null</c> on errors.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <c>null</c>.</exception>
		public List<Command> ParseCommandCode(string source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			this.source = source;
			this.index = 0;
			this.error = false;
			this.nestCount = 0;
			this.identifierCacheIndex = -1;
			this.keywordCacheIndex = -1;

			ParseD();
			// Same flow as ParseStatementCode, but top-level items may also be the command
			// keywords handled by ParseCommand.
			List<Command> result = ParseCommands( /* no terminator */);
			if (!ParseEOC())
			{
				result = null;
				RaiseError(string.Format(Properties.Resources.ParserErrInvalidSyntax, source[index]));
			}

			this.source = null;
			this.identifierCache = this.keywordCache = null;

			return error ? null : result;
		}

		/// <summary>
		/// Returns a list of indices where new lines start in the specified string.
		/// </summary>
		/// <param name="source">The whole code.</param>
		/// <param name="list">The list to which the result is appended.
		/// If <c>null</c>, creates a new list.</param>
		/// <returns>The <paramref name="list" /> itself if not <c>null</c>;
		/// otherwise a new list.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source" /> is <c>null</c>.</exception>
		public static List<int> GetLineIndices(string source, List<int> list)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// A supplied list is cleared and refilled rather than appended to.
			if (list == null)
				list = new List<int>();
			else
				list.Clear();

			if (source.Length == 0)
				return list;

			// Starting at 1 leaves out index 0, so only positions right after each '\n' are
			// listed: "a\nb" gives [2]. A lone '\r' does not start a line here.
			foreach (Match m in RegexNewLine.Matches(source, 1))
				list.Add(m.Index);
			return list;
		}
		#endregion

		// production: primary-expression
		private Expression ParsePrimary()
		{
			// Recorded to tell whether an alternative consumed input; each alternative returns
			// null without moving when it does not apply.
			int start = index;

			if (ParseEOC())
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
				return null;
			}

			string keyword = PeekKeyword();
			// PeekKeyword returns the whole run of keyword characters, so "@thisx" does not match
			// "this" and falls through to the other alternatives.
			switch (keyword)
			{
				case "this":
					// The extra one skips the '@' in front of the keyword.
					Skip("this".Length + 1);
					return new ThisExpression();
				case "prec":
					Skip("prec".Length + 1);
					return new PrecisionExpression();
				case "void":
					Skip("void".Length + 1);
					return new VoidExpression();
				case "null":
					Skip("null".Length + 1);
					return new NullExpression();
				case "true":
					Skip("true".Length + 1);
					return new TrueExpression();
				case "false":
					Skip("false".Length + 1);
					return new FalseExpression();
				case "inf":
					Skip("inf".Length + 1);
					return new PositiveInfinityExpression();
				case "cinf":
					Skip("cinf".Length + 1);
					return new ComplexInfinityExpression();
				case "nan":
					Skip("nan".Length + 1);
					return new NaNExpression();
			}

			Expression e;

			// The order matters: parenthesized, number, identifier, '#', string, function and
			// tensor are tried in turn, and the first to move index decides. String literals come
			// before functions because both may start with '@'.
			e = ParseParenthesized();
			if (start != index) return e;

			e = ParseNumberExpression();
			if (start != index) return e;

			// A moved index with a null name means a malformed identifier whose error is already
			// raised.
			string ident = ParseIdentifier();
			if (start != index)
				return ident != null ? new IdentifierExpression(ident) : null;
			
			e = ParseHashPrimary();
			if (start != index) return e;
			
			string str = ParseStringLiteral();
			if (start != index)
				return str != null ? new StringExpression(str) : null;
			
			// An unhandled keyword such as "@while" reaches here; ParseFunction takes the '@',
			// finds no '[' or block, restores index and returns null, so the keyword is left for
			// the statement parser.
			e = ParseFunction();
			if (start != index) return e;
			
			e = ParseTensor();
			if (start != index) return e;

			// Nothing was consumed and no error is raised; callers that needed a value report it
			// by comparing positions.
			return null;
		}

		// production: parenthesized-expression
		private Expression ParseParenthesized()
		{
			// Whitespace after "(" is skipped by MatchAndSkip, so "( )" also counts as empty.
			if (!MatchAndSkip("("))
				return null;

			int exStart = index;
			// End of input straight after "(" is reported as empty parentheses rather than as an
			// unmatched one.
			if (ParseEOC() || MatchAndSkip(")"))
			{
				RaiseError(Properties.Resources.ParserErrEmptyParen, exStart);
				return null;
			}

			Expression result = ParseExpression();
			if (!MatchAndSkip(")"))
			{
				RaiseError(Properties.Resources.ParserErrUnmatchedParen);
				return null;
			}
			// The inner result is wrapped in ErrorBarrierExpression rather than returned bare.
			return result != null ? new ErrorBarrierExpression(result) : null;
		}

		// 規則 "decimal-frac" と "approximate-precision" と "float-exponent-part" は予め結合した。
		// 規則 "fixed-integer-part" と "scaled-integer-part" は予め結合した。
		// 規則 "decimal-number" も予め結合した。

		// production: number-expression
		private NumberExpression ParseNumberExpression()
		{
			// Prefixed integers: "0b", "0o" or "0x" followed by digits of that base, with an
			// optional trailing 'i' for an imaginary value. The digits may be empty so that "0x"
			// alone is caught below as malformed.
			Match m = RegexNondecimalNumber.Match(source, index);
			if (m.Success)
			{
				BigInt value = null;
				bool imag = m.Groups["i"].Success;
				var g = m.Groups["bin"];
				if (g.Success)
				{
					if (g.Length > 0)
						value = BigInt.Parse(g.Value, Base.Binary);
				}
				else
				{
					g = m.Groups["oct"];
					if (g.Success)
					{
						if (g.Length > 0)
							value = BigInt.Parse(g.Value, Base.Octal);
					}
					else
					{
						g = m.Groups["hex"];
						// Success is not tested because one of the three prefixes must have
						// matched.
						if (g.Length > 0)
							value = BigInt.Parse(g.Value, Base.Hexadecimal);
					}
				}
				// The token is consumed before validation so that a malformed number is skipped
				// once and not reparsed.
				index += m.Length;

				// "0b102" reads "10", and the following '2' is an identifier character, so the
				// trailer test rejects it.
				if (value == null || TestIllegalNumberTrailer())
				{
					RaiseError(Properties.Resources.ParserErrMalformedInt);
					return null;
				}
				else
				{
					ParseD();
					IntegerExpression ie = new IntegerExpression(value);
					return imag ? new ImaginaryExpression<IntegerObject>(ie) : (NumberExpression)ie;
				}
			}

			// The mantissa may be "1", "1.5", ".5" or "1."; the lookahead demands a digit right
			// after an optional leading dot. The postfix may combine 'i' for imaginary and 'x' in
			// either order.
			m = RegexDecimalNumber.Match(source, index);
			if (m.Success)
			{
				// Only a dot or an exponent makes the literal a float; plain digits go to the
				// integer branch below.
				if (m.Groups["man"].Value.Contains(".") || m.Groups["exp"].Success)
				{
					string postfix = m.Groups["postfix"].Value.ToLowerInvariant();
					bool imag = postfix.Contains("i");
					bool inf = postfix.Contains("x");

					string value = m.Groups["man"].Value;
					if (m.Groups["exp"].Success)
						value += m.Groups["exp"].Value;

					BigDecimal number;
					try
					{
						// The mantissa and the exponent text are joined and parsed as one
						// BigDecimal.
						number = BigDecimal.Parse(value, FloatStyles, NumberFormatInfo.InvariantInfo);
					}
					catch (FormatException)
					{
						RaiseError(Properties.Resources.ParserErrMalformedFloat);
						number = null;
					}
					catch (OverflowException)
					{
						RaiseError(Properties.Resources.ParserErrFloatOverflow);
						number = null;
					}
					index += m.Length;

					// Checked after consuming, so "1.5.3" fails on ".3" and "1.5e" fails on 'e',
					// because the exponent needs a digit and 'e' is then an identifier character.
					if (TestIllegalNumberTrailer())
					{
						RaiseError(Properties.Resources.ParserErrMalformedFloat);
						number = null;
					}

					ParseD();

					if (number == null)
						return null;

					// The 'x' postfix passes positive infinity as the second FloatObject argument;
					// otherwise the negated Exponent of the parsed BigDecimal is passed.
					FloatObject fo = new FloatObject(number,
						inf ? double.PositiveInfinity : -number.Exponent);
					FloatExpression fe = new FloatExpression(fo);
					return imag ? new ImaginaryExpression<FloatObject>(fe) : (NumberExpression)fe;
				}
				else
				{
					// An integer accepts only an empty postfix or 'i'; any postfix containing 'x',
					// as in "12x", is an error reported at the postfix's position in source.
					string postfixStr = m.Groups["postfix"].Value.ToLowerInvariant();
					bool imag;
					if (postfixStr.Length == 0)
						imag = false;
					else if (postfixStr == "i")
						imag = true;
					else
					{
						RaiseError(Properties.Resources.ParserErrIntXFlag, m.Groups["postfix"].Index);
						index += m.Length;
						return null;
					}
					// The mantissa here has no dot and no exponent, and the lookahead guarantees
					// at least one digit, so it is plain decimal digits.
					BigInt value = BigInt.Parse(m.Groups["man"].Value, Base.Decimal);
					index += m.Length;

					if (TestIllegalNumberTrailer())
					{
						RaiseError(Properties.Resources.ParserErrMalformedInt);
						return null;
					}
					else
					{
						ParseD();
						IntegerExpression ie = new IntegerExpression(value);
						return imag ? new ImaginaryExpression<IntegerObject>(ie) : (NumberExpression)ie;
					}
				}
			}

			return null;
		}

		// "integer-literal" の前半部分と "nondecimal-numerical-number" と "decimal-number" と
		// "decimal-integer" をまとめて書き直したコード。

		// production: integer-literal
		private NumberExpression ParseIntegerLiteral()
		{
			// Used for the "#n" form: the same prefixed-integer handling as ParseNumberExpression,
			// but a decimal here is digits with an optional 'i', never a float.
			Match m = RegexNondecimalNumber.Match(source, index);
			if (m.Success)
			{
				BigInt value = null;
				bool imag = m.Groups["i"].Success;
				var g = m.Groups["bin"];
				if (g.Success)
				{
					if (g.Length > 0)
						value = BigInt.Parse(g.Value, Base.Binary);
				}
				else
				{
					g = m.Groups["oct"];
					if (g.Success)
					{
						if (g.Length > 0)
							value = BigInt.Parse(g.Value, Base.Octal);
					}
					else
					{
						g = m.Groups["hex"];
						if (g.Length > 0)
							value = BigInt.Parse(g.Value, Base.Hexadecimal);
					}
				}
				index += m.Length;

				if (value == null || TestIllegalNumberTrailer())
				{
					RaiseError(Properties.Resources.ParserErrMalformedInt);
					return null;
				}
				else
				{
					ParseD();
					IntegerExpression ie = new IntegerExpression(value);
					return imag ? new ImaginaryExpression<IntegerObject>(ie) : (NumberExpression)ie;
				}
			}

			m = RegexDecimalInteger.Match(source, index);
			if (m.Success)
			{
				bool imag = m.Groups["imag"].Success;
				BigInt value = BigInt.Parse(m.Groups["value"].Value, Base.Decimal);
				index += m.Length;

				// Without a float branch, "1.5" stops after "1" and the ".5" trailer makes it an
				// error.
				if (TestIllegalNumberTrailer())
				{
					RaiseError(Properties.Resources.ParserErrMalformedInt);
					return null;
				}
				else
				{
					ParseD();
					IntegerExpression ie = new IntegerExpression(value);
					return imag ? new ImaginaryExpression<IntegerObject>(ie) : (NumberExpression)ie;
				}
			}

			return null;
		}
		private bool TestIllegalNumberTrailer()
		{
			// No whitespace is allowed between a number and these trailers: "3abc" is an error
			// while "3 abc" leaves "abc" to juxtaposition.
			return RegexIdentifierChar.IsMatch(source, index)
				|| RegexIllegalNumberTrailer.IsMatch(source, index);
		}

		// production: function
		private FunctionExpression ParseFunction()
		{
			// Kept so the '@' can be given back when no function follows it.
			int start = this.index;
			bool illformed = false;
			List<string> ids = null;

			if (!MatchAndSkip("@"))
				return null;

			int old;
			// "@[a, b]{...}" has a parameter list; "@{...}" has none and keeps ids null.
			if (MatchAndSkip("["))
			{
				ids = ParseIdentifierList();
				// Recovery for a list not closed by ']'. old marks where the list stopped, which
				// is the position the comma errors point to.
				if (!MatchAndSkip("]"))
				{
					old = index;
					illformed = true;
					// "@[a,,b]" stops at the first comma; skipping the run of commas and finding
					// an identifier gives the extra-comma error. "@[a, 1]" finds a non-identifier
					// instead. "@[a b]" has no comma at all.
					if (MatchAndSkip(","))
					{
						while (MatchAndSkip(",")) ;
						if (Matches("]") || RegexIdentifier.IsMatch(source, index))
							RaiseError(Properties.Resources.ParserErrExtraCommaInBra, old);
						else if (ParseEOC())
						{
							RaiseError(Properties.Resources.ParserErrUnmatchedBra);
							return null;
						}
						else
							RaiseError(Properties.Resources.ParserErrParamNotId, old);
					}
					else
						RaiseError(Properties.Resources.ParserErrMissingComma);
					// Whatever remains up to ']' is parsed as expressions and discarded, so the
					// parse resumes after the bracket.
					ParseExpressions(false, "]");
					if (!MatchAndSkip("]"))
					{
						RaiseError(Properties.Resources.ParserErrUnmatchedBra);
						return null;
					}
				}
			}

			old = this.index;
			Block body = ParseBlock();
			// No block followed. Without a parameter list the '@' was not a function at all, so
			// index is restored and the caller can try other readings; with one, a body was
			// required.
			if (old == index)
			{
				if (ids == null)
				{
					this.index = start;
					return null;
				}
				else
				{
					RaiseError(Properties.Resources.ParserErrMissingFuncBody);
				}
			}

			// A malformed parameter list gives null even when the body parsed, its errors already
			// raised.
			return body != null
				? (illformed ? null : new FunctionExpression(ids, body))
				: null;
		}

		/// <summary>
		/// Returns an empty list when no identifier starts here, as in "@[]", and null when any
		/// name in the list was malformed.
		/// </summary>
		private List<string> ParseIdentifierList()
		{
			List<string> list = new List<string>();
			bool illformed = false;

			int old = this.index;
			string ident = ParseIdentifier();
			if (old == this.index)
				return list;

			if (ident == null)
				illformed = true;
			else
				list.Add(ident);

			// A comma not followed by an identifier is put back by restoring index to it, so
			// ParseFunction can see the comma and report it.
			while (Matches(","))
			{
				int oldc = this.index;
				Skip(",".Length);
				old = this.index;
				ident = ParseIdentifier();
				if (old == this.index)
				{
					this.index = oldc;
					break;
				}
				else
				{
					if (ident == null)
						illformed = true;
					else
						list.Add(ident);
				}
			}

			return illformed ? null : list;
		}

		// production: tensor
		private TensorExpression ParseTensor()
		{
			// In expression position '{' opens a tensor; in statement position ParseInnerStatement
			// tries a block first.
			int start = this.index;
			if (!MatchAndSkip("{"))
				return null;

			// Rows allow a trailing comma; the list stops at ';' or '}'.
			List<Expression> vector = ParseExpressions(true, ";", "}");

			// Without ';' this is a vector, and "{}" gives an empty one.
			if (!MatchAndSkip(";"))    // ベクトル
			{
				if (!MatchAndSkip("}"))
				{
					RaiseError(Properties.Resources.ParserErrUnmatchedBrace);
					return null;
				}
				return vector != null ? new VectorExpression(vector) : null;
			}

			List<List<Expression>> matrix = new List<List<Expression>>();
			matrix.Add(vector);
			bool closed = false;
			// A '}' right after a ';' closes the matrix, so "{1,2;3,4;}" has two rows.
			do
			{
				if (MatchAndSkip("}"))
				{
					closed = true;
					break;
				}
				vector = ParseExpressions(true, ";", "}");
				matrix.Add(vector);
			} while (MatchAndSkip(";"));

			if (!closed && !MatchAndSkip("}"))
			{
				RaiseError(Properties.Resources.ParserErrUnmatchedBrace);
				return null;
			}

			// A null row means its errors were already raised.
			if (matrix.Contains(null))
				return null;

			int h = matrix.Count;
			// "{;}" produces one empty row and is rejected here, unlike "{}", which took the
			// vector path.
			int w = matrix[0].Count;
			if (w == 0)
			{
				RaiseError(Properties.Resources.ParserErrMatEmpty, start);
				return null;
			}

			// Every row must have as many entries as the first: "{1,2;3}" fails.
			foreach (List<Expression> v in matrix)
			{
				if (v.Count != w)
				{
					RaiseError(Properties.Resources.ParserErrMatNotRect, start);
					return null;
				}
			}

			// Rows are copied into an h-by-w array, row i into array[i, j].
			Expression[,] array = new Expression[h, w];
			for (int i = 0; i < h; i++)
			{
				vector = matrix[i];
				for (int j = 0; j < w; j++)
				{
					array[i, j] = vector[j];
				}
			}
			return new MatrixExpression(array);
		}

		// nonterminal: left-hand-side-expression

		// production: left-hand-side
		private Expression ParseLeftHandSide()
		{
			// Kept to tell whether ParsePrimary consumed anything, which the bracket forms check.
			int start = this.index;
			Expression e = ParsePrimary();
			// Member access, double-bracket application and bracket calls chain left to right.
			// After an error e stays null but the chain is still consumed so later errors surface.
			while (!ParseEOC())
			{
				int b4member = this.index;
				if (MatchAndSkip("."))
				{
					int mem = this.index;
					string name = ParseIdentifier();
					// A dot not followed by an identifier is given back: in "x.5" the '.' is
					// restored, the chain ends, and ".5" becomes a number juxtaposed with x.
					if (mem == index)
					{
						this.index = b4member;
						break;
					}
					else if (name == null)
					{
						e = null;
						continue;
					}
					else
					{
						if (e != null)
							e = new MemberAccessExpression(e, name);
						continue;
					}
				}

				// "[[" is tested before "[" so the two-character form is not read as a call whose
				// argument starts with '['.
				if (MatchAndSkip("[["))
				{
					// An empty primary before the bracket is reported at the bracket, but parsing
					// continues.
					if (start == b4member)
						RaiseError(Properties.Resources.ParserErrMissingValue, b4member);

					b4member = this.index;
					// "[[]]" has no arguments and ends the whole expression with null.
					if (MatchAndSkip("]]"))
					{
						RaiseError(Properties.Resources.ParserErrEmptyBra2, b4member);
						return null;
					}
					List<Expression> exl = ParseExpressions(false, "]]");
					if (!MatchAndSkip("]]"))
					{
						RaiseError(Properties.Resources.ParserErrUnmatchedBra2);
						return null;
					}

					if (exl == null)
					{
						e = null;
						continue;
					}

					// One argument gives a one-argument application and two give a two-argument
					// one; three or more are rejected.
					switch (exl.Count)
					{
						case 1:
							if (e != null)
								e = new FunctionApplicationExpression(e, exl[0]);
							break;
						case 2:
							if (e != null)
								e = new FunctionApplicationExpression(e, exl[0], exl[1]);
							break;
						default:
							RaiseError(Properties.Resources.ParserErrFuncAppTooMany);
							e = null;
							break;
					}
					continue;
				}

				if (!MatchAndSkip("["))
					break;

				if (start == b4member)
					RaiseError(Properties.Resources.ParserErrMissingValue, b4member);

				List<Expression> exps;
				// "f[]" passes a null list for the empty argument case.
				if (MatchAndSkip("]"))
				{
					exps = null;
				}
				else
				{
					exps = ParseExpressions(false, "]");
					if (!MatchAndSkip("]"))
					{
						RaiseError(Properties.Resources.ParserErrUnmatchedBra);
						return null;
					}

					if (exps == null)
					{
						e = null;
						continue;
					}
				}
				if (e != null)
					e = new FunctionCallExpression(e, exps);
			}
			return e;
		}

		// nonterminal: postfix-expression

		// production: postfix-expression
		private Expression ParsePostfix()
		{
			// Any number of "++" and "--" may follow, as in "a++--". Whitespace does not stop
			// them: "a ++b" becomes a++ juxtaposed with b.
			Expression e = ParseLeftHandSide();
			while (!ParseEOC())
			{
				if (MatchAndSkip("++"))
				{
					if (e != null)
						e = new PostfixUpdateExpression(e, "$increment");
				}
				else if (MatchAndSkip("--"))
				{
					if (e != null)
						e = new PostfixUpdateExpression(e, "$decrement");
				}
				else break;
			}
			return e;
		}

		// nonterminal: power-expression

		// production: power-expression
		private Expression ParsePower()
		{
			int start = this.index;
			Expression e = ParsePostfix();
			int end = this.index;
			// The "=" trailer keeps "^=" and "**=" for compound assignment. Because this level
			// sits below multiplication, "**" is taken here before ParseMultiplication sees a '*'.
			if (ParseEOC() || (!MatchAndSkip("^", "=") && !MatchAndSkip("**", "=")))
				return e;

			// An operator with no left operand is reported at the operator's position.
			if (start == end)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue, end);
			}

			start = index;
			if (!IncreaseNestCount(2))
				return null;
			Expression r;
			// The right operand goes through ParsePrefix, which can come back here, so "2^3^4"
			// nests to the right and "2^-3" is allowed. The left side is only a postfix
			// expression, so "-2^2" is minus applied to 2^2.
			try { r = ParsePrefix(); }
			finally { DecreaseNestCount(2); }
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			return e != null && r != null ? FunctionCallExpression.MakeOperatorExpression(e, r, "$power") : null;
		}

		// nonterminal: prefix-expression

		// production: prefix-expression
		private Expression ParsePrefix()
		{
			// Returns null without an error at end of input; the caller reports the missing value.
			if (ParseEOC())
				return null;
			int start;
			Expression e;
			if (Matches("+"))
			{
				// "++" and "--" are tested before the single sign, so "++a" is an increment and "+
				// +a" is a double unary plus.
				if (MatchAndSkip("++"))
				{
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return new PrefixUpdateExpression(e, "$increment");
					else
						return null;
				}
				else
				{
					Skip("+".Length);
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return FunctionCallExpression.MakeOperatorExpression(e, "$plus");
					else
						return null;
				}
			}
			else if (Matches("-"))
			{
				if (MatchAndSkip("--"))
				{
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return new PrefixUpdateExpression(e, "$decrement");
					else
						return null;
				}
				else
				{
					Skip("-".Length);
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return FunctionCallExpression.MakeOperatorExpression(e, "$minus");
					else
						return null;
				}
			}
			else if (Matches("/"))
			{
				// A leading '/' is a unary reciprocal: "/x" becomes $reciprocal of x.
				Skip("/".Length);
				start = index;
				e = ParsePrefixNested();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				if (e != null)
					return FunctionCallExpression.MakeOperatorExpression(e, "$reciprocal");
				else
					return null;
			}
			else if (Matches("!"))
			{
				// A single '!' gives a negating boolean conversion and "!!" a plain one; "!!!" is
				// "!!" applied to "!x".
				bool not = !Matches("!!");
				Skip(not ? "!".Length : "!!".Length);
				start = index;
				e = ParsePrefixNested();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				if (e != null)
					return new ToBooleanExpression(e, not);
				else
					return null;
			}

			// The prefix keywords each apply to one further prefix expression, such as "@delete
			// a.b".
			switch (PeekKeyword())
			{
				case "exists":
					Skip("exists".Length + 1);
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return new ExistsExpression(e);
					else
						return null;
				case "delete":
					Skip("delete".Length + 1);
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return new DeleteExpression(e);
					else
						return null;
				case "bind":
					Skip("bind".Length + 1);
					start = index;
					e = ParsePrefixNested();
					if (start == index)
					{
						RaiseError(Properties.Resources.ParserErrMissingValue);
					}

					if (e != null)
						return new BindExpression(e);
					else
						return null;
			}

			// No prefix operator: fall through to the power level.
			return ParsePower();
		}

		private Expression ParsePrefixNested()
		{
			// Static Single Nest
			if (!IncreaseNestCount(2))
				return null;
			// Each unary level charges 2, so a run of unary operators exhausts the default limit
			// of 2000 in fewer than 1000 levels.
			try { return ParsePrefix(); }
			finally { DecreaseNestCount(2); }
		}

		// nonterminal: juxtaposition-expression

		// production: juxtaposition-expression
		private bool TestJuxtapositionDeterminant()
		{
			// Juxtaposition continues only where the next token cannot be a binary operator: '(',
			// a quote, '.', '@', '#', '{', '!' not followed by '=', or an identifier character,
			// digits included. '+', '-' and '/' are absent, so "a -b" is subtraction and "a != b"
			// is inequality.
			return RegexJuxtapositionDeterminant.IsMatch(source, index)
				|| RegexIdentifierChar.IsMatch(source, index);
		}
		private Expression ParseJuxtaposition()
		{
			// Left-associative: "a b c" is built as (a b) c.
			Expression l = ParsePrefix();

			while (!ParseEOC() && TestJuxtapositionDeterminant())
			{
				int rStart = index;
				Expression r = ParsePrefix();

				// A determinant matched but nothing parsed. In "a++ @while c" the '@' passes the
				// test, "@while" is not a primary, and index is unchanged, so the expression ends
				// before the keyword.
				if (rStart == index)
					return l;
				else if (r == null)
					l = null;
				else if (l != null)
					l = FunctionCallExpression.MakeOperatorExpression(l, r, "$juxtapose");
			}
			return l;
		}

		// nonterminal: multiplication-expression

		// production: multiplication-expression
		private Expression ParseMultiplication()
		{
			// start and end bracket the left operand so an operator with nothing before it can be
			// reported.
			int start = index;
			Expression l = ParseJuxtaposition();

			int end = index;
			while (!ParseEOC())
			{
				string functionName;
				if (Matches("*"))
				{
					// "*=" and "**=" end the loop so ParseAssignment can take them; a bare "**"
					// has already been taken by ParsePower unless "=" follows it.
					if (Matches("*=") || Matches("**="))
						break;
					Skip("*".Length);
					functionName = "$multiply";
				}
				else if (MatchAndSkip("/", "="))
				{
					functionName = "$divide";
				}
				else if (MatchAndSkip("\\", "="))
				{
					functionName = "$quotient";
				}
				else if (MatchAndSkip("%", "="))
				{
					functionName = "$mod";
				}
				else
				{
					break;
				}

				if (start == end)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, end);
				}
				start = index;
				Expression r = ParseJuxtaposition();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				// A failed right operand nulls the whole left side while the loop keeps consuming
				// further operators.
				if (r == null)
					l = null;
				else if (l != null)
					l = FunctionCallExpression.MakeOperatorExpression(l, r, functionName);
			}

			return l;
		}

		// nonterminal: additive-expression

		// production: additive-expression
		private Expression ParseAddition()
		{
			Expression l = ParseMultiplication();

			while (!ParseEOC())
			{
				string functionName;
				// The "=" trailer leaves "+=" and "-=" to ParseAssignment; a sign with nothing
				// before it never reaches here, because ParsePrefix takes it as unary.
				if (MatchAndSkip("+", "="))
				{
					functionName = "$add";
				}
				else if (MatchAndSkip("-", "="))
				{
					functionName = "$subtract";
				}
				else
				{
					break;
				}

				int start = index;
				Expression r = ParseMultiplication();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				if (r == null)
					l = null;
				else if (l != null)
					l = FunctionCallExpression.MakeOperatorExpression(l, r, functionName);
			}

			return l;
		}

		// nonterminal: interval-expression

		// production: interval-expression
		private Expression ParseInterval()
		{
			// Intervals are written with '~': "a~b" includes both ends, a '<' before '~' excludes
			// the left end ("a<~b"), and a '<' after it excludes the right end ("a~<b"). "<="
			// keeps the end included. A missing left bound means negative infinity and a missing
			// right bound positive infinity.
			bool includesL = true, includesR = true;
			int start = index;
			Expression l, r;

			if (Matches("<"))
			{
				if (MatchAndSkip("<="))
				{
				}
				else if (MatchAndSkip("<"))
				{
					includesL = false;
				}

				if (MatchAndSkip("~"))
				{
					l = new NegativeInfinityExpression();
				}
				else
				{
					// A leading '<' not followed by '~' is not an interval; index is restored and
					// nothing is consumed.
					index = start;
					return null;
				}
			}
			else if (MatchAndSkip("~"))
			{
				l = new NegativeInfinityExpression();
			}
			else
			{
				l = ParseAddition();
				// A null left side ends here, whether nothing was there or it was malformed.
				if (l == null)
					return null;
				start = index;

				if (Matches("<"))
				{
					if (MatchAndSkip("<="))
					{
					}
					else if (MatchAndSkip("<"))
					{
						includesL = false;
					}
				}

				if (MatchAndSkip("~"))
				{
				}
				else
				{
					// "a < b" is not an interval: index returns to just after a so
					// ParseChainableRelation can read the '<'.
					index = start;
					return l;
				}
			}

			if (Matches("<"))
			{
				if (MatchAndSkip("<="))
				{
				}
				else if (MatchAndSkip("<"))
				{
					includesR = false;
				}
			}

			start = index;
			r = ParseAddition();
			// A null right bound with index moved is malformed; with index unchanged the interval
			// is open-ended, so "1~" runs to positive infinity.
			if (r == null)
			{
				if (start != index)
					return null;
				else
					r = new PositiveInfinityExpression();
			}

			return new IntervalExpression(l, r, includesL, includesR);
		}

		// nonterminal: chainable-relational-expression

		// production: chainable-relational-expression
		private Expression ParseChainableRelation()
		{
			// Relations fold left: "a < b <= c" is built as
			// MakeOperatorExpression(MakeOperatorExpression(a, b, "$less"), c, "$lessEqual").
			int start = index;
			Expression l = ParseInterval();
			int end = index;

			while (!ParseEOC())
			{
				string functionName;
				if (Matches("<"))
				{
					if (MatchAndSkip("<="))
					{
						functionName = "$lessEqual";
					}
					else
					{
						Skip("<".Length);
						functionName = "$less";
					}
				}
				else if (Matches(">"))
				{
					if (MatchAndSkip(">="))
					{
						functionName = "$greaterEqual";
					}
					else
					{
						Skip(">".Length);
						functionName = "$greater";
					}
				}
				else if (MatchAndSkip("==", "="))
				{
					functionName = "$equal";
				}
				else if (MatchAndSkip("!=", "="))
				{
					functionName = "$unequal";
				}
				else
				{
					break;
				}

				if (start == end)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, end);
				}
				start = index;
				Expression r = ParseInterval();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				if (r == null)
					l = null;
				else if (l != null)
					l = FunctionCallExpression.MakeOperatorExpression(l, r, functionName);
			}

			return l;
		}

		// nonterminal: binary-relational-expression

		// production: binary-relational-expression
		private Expression ParseBinaryRelation()
		{
			// stInner stays at the end of the first operand so the repeated-sameness error can
			// point there.
			int stOuter, stInner;
			int numberOfSameness = 0;

			stOuter = this.index;
			Expression l = ParseChainableRelation();
			stInner = this.index;

			while (!ParseEOC())
			{
				bool same;
				// "===" and "!==" are tested before anything shorter, so their third character is
				// never left behind.
				if (MatchAndSkip("==="))
				{
					same = true;
				}
				else if (MatchAndSkip("!=="))
				{
					same = false;
				}
				else
				{
					break;
				}
				numberOfSameness++;
				if (stOuter == stInner)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, stInner);
				}

				stOuter = index;
				Expression r = ParseChainableRelation();
				if (stOuter == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				if (r == null)
					l = null;
				else if (l != null)
					l = new SamenessExpression(l, r, same);
			}

			// Only one sameness operator is allowed: "a === b === c" is parsed in full and then
			// rejected.
			if (numberOfSameness > 1)
			{
				RaiseError(Properties.Resources.ParserErrRelTriple, stInner);
				l = null;
			}

			return l;
		}

		// nonterminal: conditional-expression

		// production: conditional-and-expression
		private Expression ParseConditionalAnd()
		{
			Expression l;
			// A leading "&&" has no left operand; it is reported and skipped so the right side is
			// still checked.
			if (Matches("&&", "="))
			{
				l = null;
				RaiseError(Properties.Resources.ParserErrMissingValue);
				Skip("&&".Length);
			}
			else
			{
				l = ParseBinaryRelation();
				if (ParseEOC() || !MatchAndSkip("&&", "="))
					return l;
			}

			int start = index;
			if (!IncreaseNestCount())
				return null;
			Expression r;
			// Recursing on the right makes "a && b && c" nest as a && (b && c); each level charges
			// 1 against the limit.
			try { r = ParseConditionalAnd(); }
			finally { DecreaseNestCount(); }
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			return l != null && r != null ? new BinaryConditionalExpression(l, r, true) : null;
		}

		// production: conditional-or-expression
		private Expression ParseConditionalOr()
		{
			Expression l;
			// Same shape as ParseConditionalAnd, one level up: "||" binds looser than "&&", and
			// "||=" is left for assignment.
			if (Matches("||", "="))
			{
				l = null;
				RaiseError(Properties.Resources.ParserErrMissingValue);
				Skip("||".Length);
			}
			else
			{
				l = ParseConditionalAnd();
				if (ParseEOC() || !MatchAndSkip("||", "="))
					return l;
			}

			int start = index;
			if (!IncreaseNestCount())
				return null;
			Expression r;
			try { r = ParseConditionalOr(); }
			finally { DecreaseNestCount(); }
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			return l != null && r != null ? new BinaryConditionalExpression(l, r, false) : null;
		}

		// production: conditional-operator
		private Expression ParseCondition()
		{
			// stCnd ends up on the '?', so an unmatched ':' is reported there.
			Expression em, et, ef;
			int stCnd = index;

			if (Matches("?"))
			{
				et = null;
				RaiseError(Properties.Resources.ParserErrMissingValue);
				Skip("?".Length);
			}
			else
			{
				// The condition is parsed under a charge of 15 that is released before the
				// branches are parsed.
				if (!IncreaseNestCount(15))
					return null;
				try
				{
					et = ParseConditionalOr();
					stCnd = index;
					// No '?' means a plain conditional-or expression, returned from inside the try
					// so the finally still releases the charge.
					if (ParseEOC() || !MatchAndSkip("?"))
						return et;
				}
				finally { DecreaseNestCount(15); }
			}

			if (!IncreaseNestCount())
				return null;
			try
			{
				if (Matches(":"))
				{
					em = null;
					RaiseError(Properties.Resources.ParserErrMissingValue);
					Skip(":".Length);
				}
				else
				{
					// Both branches are full expressions, so "c ? x : y = 1" puts the assignment
					// in the false branch, and "a ? b : c ? d : e" nests to the right.
					em = ParseExpression();
					if (!MatchAndSkip(":"))
					{
						RaiseError(Properties.Resources.ParserErrUnmatchedCndOp, stCnd);
						return null;
					}
				}

				stCnd = index;
				ef = ParseExpression();
				if (stCnd == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}
			}
			finally { DecreaseNestCount(); }

			return et != null && em != null && ef != null
				? new TernaryConditionalExpression(et, em, ef) : null;
		}
		// ここまで "conditional-expression"

		// production: assignment-expression
		private Expression ParseAssignment()
		{
			// The target is any conditional expression; whether it can be assigned to is not
			// checked here.
			int start = this.index;
			Expression l = ParseCondition();
			if (ParseEOC())
				return l;

			int end = index;
			// The "=" trailer keeps "==" out, though ParseChainableRelation has normally taken it
			// already.
			if (MatchAndSkip("=", "="))
			{
				if (start == end)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, end);
				}
				start = index;
				// The right side is a full nested expression, so "a = b = c" is a = (b = c).
				Expression r = ParseExpressionNested();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				return l != null && r != null ? new AssignmentExpression(l, r) : null;
			}
			else if (MatchAndSkip("&&="))
			{
				if (start == end)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, end);
				}
				start = index;
				Expression r = ParseExpressionNested();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				return l != null && r != null ? new ConditionalAssignmentExpression(l, r, true) : null;
			}
			else if (MatchAndSkip("||="))
			{
				if (start == end)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue, end);
				}
				start = index;
				Expression r = ParseExpressionNested();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrMissingValue);
				}

				return l != null && r != null ? new ConditionalAssignmentExpression(l, r, false) : null;
			}

			// Compound operators map to the same operation names as their binary forms; "^=" and
			// "**=" both mean $power.
			string functionName;
			if (MatchAndSkip("+="))
			{
				functionName = "$add";
			}
			else if (MatchAndSkip("-="))
			{
				functionName = "$subtract";
			}
			else if (MatchAndSkip("*="))
			{
				functionName = "$multiply";
			}
			else if (MatchAndSkip("/="))
			{
				functionName = "$divide";
			}
			else if (MatchAndSkip("\\="))
			{
				functionName = "$quotient";
			}
			else if (MatchAndSkip("%="))
			{
				functionName = "$mod";
			}
			else if (MatchAndSkip("^=") || MatchAndSkip("**="))
			{
				functionName = "$power";
			}
			else
			{
				// No assignment operator follows, so the conditional expression is the result.
				return l;
			}
			if (start == end)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue, end);
			}
			start = index;
			Expression r2 = ParseExpressionNested();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			return l != null && r2 != null ? new CompoundAssignmentExpression(l, r2, functionName) : null;
		}

		/// <summary>
		/// Charges 2 for each right-associative assignment level.
		/// </summary>
		private Expression ParseExpressionNested()
		{
			if (!IncreaseNestCount(2))
				return null;
			try { return ParseExpression(); }
			finally { DecreaseNestCount(2); }
		}

		// production: expression
		private Expression ParseExpression()
		{
			// A leading '&' turns the entire rest of the expression into a parameterless function
			// of one expression statement: "&x + 1" wraps x + 1, and "&a = b" wraps the
			// assignment.
			if (MatchAndSkip("&"))
			{
				if (!IncreaseNestCount(2))
					return null;
				Expression e;
				try { e = ParseExpression(); }
				finally { DecreaseNestCount(2); }

				return e != null
					? new FunctionExpression(null, new ExpressionStatement(e))
					: null;
			}
			else
			{
				return ParseAssignment();
			}
		}

		// production: expression-list
		private List<Expression> ParseExpressions(bool allowTrailingComma, params string[] terminator)
		{
			// Comma-separated expressions ending at any of the terminators. allowTrailingComma is
			// true for tensor rows and false for call and print lists.
			List<Expression> list = new List<Expression>();
			bool illformed = false;
			int exStart = index;

			// Matches binds to its one-argument overload here, so each terminator is tested at the
			// current index without consuming it.
			if (ParseEOC() || Array.Exists<string>(terminator, Matches))
				return list;    // 空のリスト
			
			exStart = index;
			Expression e = ParseExpression();
			// Nothing parseable: the result is an empty list, and when a trailing comma is allowed
			// a lone comma is consumed, so "{,}" is an empty vector.
			if (exStart == index)
			{
				if (allowTrailingComma)
					MatchAndSkip(",");
				return list;    // これ以上トークンなし
			}
			if (e == null)
				illformed = true;
			else
				list.Add(e);

			while (Matches(","))
			{
				int oldC = index;
				Skip(",".Length);
				
				// A run of commas, as in "a,,b", is one error, and the whole run is skipped.
				if (MatchAndSkip(","))
				{
					RaiseError(Properties.Resources.ParserErrExtraCommaInExp);
					illformed = true;
					while (MatchAndSkip(",")) ;
				}

				// A comma right before a terminator is accepted only when trailing commas are
				// allowed: "{a,}" is fine and "f[a,]" is an error.
				if (ParseEOC() || Array.Exists<string>(terminator, Matches))
				{
					if (allowTrailingComma)
						break;

					illformed = true;
					RaiseError(Properties.Resources.ParserErrExtraCommaAftExp, oldC);
					break;
				}

				exStart = index;
				e = ParseExpression();
				// A comma followed by something that is not an expression ends the list; the
				// caller then usually reports the missing closing bracket. Without a
				// trailing-comma allowance it is also reported here, and the error flag nulls the
				// final result.
				if (exStart == index)
				{
					if (allowTrailingComma)
						break;
					
					RaiseError(Properties.Resources.ParserErrExtraCommaAftExp, oldC);
					break;
				}

				if (e == null)
					illformed = true;
				else
					list.Add(e);
			}
			return illformed ? null : list;
		}

		/// <summary>
		/// A block is statements inside braces; a failed statement list still consumes the braces
		/// before null is returned.
		/// </summary>
		private Block ParseBlock()
		{
			if (!MatchAndSkip("{"))
				return null;

			List<Statement> stats = ParseStatements("}");
			if (!MatchAndSkip("}"))
			{
				RaiseError(Properties.Resources.ParserErrUnmatchedBrace);
				return null;
			}

			if (stats == null)
				return null;

			return new Block(stats);
		}

		private EmptyStatement ParseEmptyStatement()
		{
			if (!MatchAndSkip(";"))
				return null;

			return new EmptyStatement();
		}

		private LabeledStatement ParseLabeledStatement()
		{
			Skip("label".Length + 1);
			int start = index;
			string label = ParseIdentifier();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingLabelId);
				return null;
			}

			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
				return null;
			}

			Statement stat = ParseInnerStatement();
			if (label == null || stat == null) return null;

			return new LabeledStatement(label, stat);
		}

		private ExpressionStatement ParseExpressionStatement()
		{
			int start = index;
			// Expression statements include assignments, since ParseExpression reaches
			// ParseAssignment.
			Expression e = ParseExpression();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrInvalidExp);
				// When no expression starts here, the keyword with its '@', or else one character,
				// is skipped. That forced progress keeps the ParseStatements loop from spinning at
				// the same index.
				if (PeekKeyword() != null)
					Skip(PeekKeyword().Length + 1);
				else
					Skip(1);
				return null;
			}

			// ParseEOS accepts ';', a following '}' or end of input, and consumes only the ';', so
			// the last statement before '}' needs no semicolon.
			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return e != null ? new ExpressionStatement(e) : null;
		}

		private VariableStatement ParseVariableStatement()
		{
			// Handles "@var a, b = 1, c = d = 2;"; each comma-separated item is a ParseVariable.
			Skip("var".Length + 1);
			List<VariableStatement.Variable> list = new List<VariableStatement.Variable>();
			bool illformed = false;

			int old = index;
			// "@var;" is an error; ParseEOS has already consumed the ';'.
			if (ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingVarBody, old);
				return null;
			}
			do
			{
				VariableStatement.Variable v = ParseVariable();
				if (v == null)
					illformed = true;
				// A null item is still added; the illformed flag discards the whole statement at
				// the end.
				list.Add(v);
			} while (MatchAndSkip(","));

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return illformed ? null : new VariableStatement(list);
		}
		// production: variable
		private VariableStatement.Variable ParseVariable()
		{
			// Parses one declared name with an optional initializer that may be shared by several
			// chained names.
			bool illformed = false;
			int old = index;
			string id = ParseIdentifier();
			if (old == index)
			{
				RaiseError(Properties.Resources.ParserErrInvalidVarId);
				// The rest of the item is parsed as an expression only to skip past it and surface
				// its errors; the value is discarded.
				ParseExpression();
				return null;
			}

			VariableStatement.VariableIdentifier left;
			if (id == null)
			{
				left = null;
				illformed = true;
			}
			else
			{
				left = new VariableStatement.VariableIdentifier(id);
			}

			if (!MatchAndSkip("="))
				return left;

			var left2 = new List<VariableStatement.VariableIdentifier>();
			left2.Add(left);
			// Collects each "name =" pair. In "@var a = b = c + 1" the targets are a and b; at c
			// no "=" follows, so index returns to c and "c + 1" becomes the initializer.
			while (true)
			{
				old = index;
				id = ParseIdentifier();
				if (old == index) break;
				if (!MatchAndSkip("="))
				{
					index = old;
					break;
				}
				if (id == null)
				{
					left = null;
					illformed = true;
				}
				else
				{
					left = new VariableStatement.VariableIdentifier(id);
					left2.Add(left);
				}
			}

			old = index;
			// The initializer is a conditional expression, so assignment operators and the leading
			// '&' form are not taken at this level, and a comma ends it.
			Expression right = ParseCondition();
			if (old == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			return right != null && !illformed
				? new VariableStatement.VariableInit(right, left2) : null;
		}

		/// <summary>
		/// "print" and "p" print without a newline, "printline" and "pl" with one; the other
		/// keywords are never routed here by ParseStatement.
		/// </summary>
		private PrintStatement ParsePrintStatement()
		{
			string keyword = PeekKeyword();
			bool newLine;
			switch (keyword)
			{
				case "print":
				case "p":
					newLine = false;
					break;
				case "printline":
				case "pl":
					newLine = true;
					break;
				default:
					throw new ArgumentException(
						string.Format(Properties.Resources.ParserErrInvalidKeyword, keyword), "keyword");
			}
			Skip(keyword.Length + 1);

			// No trailing comma is allowed; "@p;" gives an empty list.
			List<Expression> list = ParseExpressions(false, ";", "}");

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}

			return list != null ? new PrintStatement(list, newLine) : null;
		}

		private IfStatement ParseIfStatement()
		{
			Skip("if".Length + 1);
			return ParseIfStatementBody();
		}
		private IfStatement ParseIfStatementBody()
		{
			int start = index;
			Expression ex = ParseExpression();
			// A missing condition or colon is reported but parsing continues into the body to find
			// further errors; the nulls then discard the statement.
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingIfCond);
			}

			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
			}

			Statement body = ParseInnerStatement();

			start = index;
			Statement elsePart = ParseTrailingElse();
			// A null else part with index unchanged means no else clause; with index moved it
			// means a malformed one.
			if (ex == null || body == null || (elsePart == null && start != index))
				return null;
			return new IfStatement(ex, body, elsePart);
		}

		private Statement ParseTrailingElse()
		{
			// Looks for an elif spelling or "else" after a body; with neither, nothing is consumed
			// and null is returned.
			string key = PeekKeyword();
			switch (key)
			{
				case "elif":
				case "elsif":
				case "elseif":
					Skip(key.Length + 1);
					return ParseIfStatementBody();

				case "else":
					Skip(key.Length + 1);
					if (!MatchAndSkip(":"))
					{
						RaiseError(Properties.Resources.ParserErrMissingColon);
					}
					return ParseInnerStatement();
			}
			return null;
		}

		private WhileStatement ParseWhileStatement()
		{
			Skip("while".Length + 1);

			int start = index;
			Expression ex = ParseExpression();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingWhileCond);
			}

			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
			}

			Statement body = ParseInnerStatement();

			start = index;
			Statement elsePart = ParseTrailingElse();
			if (ex == null || body == null || (elsePart == null && start != index))
				return null;
			return new WhileStatement(ex, body, elsePart);
		}

		private DoWhileStatement ParseDoWhileStatement()
		{
			Skip("do".Length + 1);

			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
			}

			Statement body = ParseInnerStatement();

			if (PeekKeyword() != "while")
			{
				RaiseError(Properties.Resources.ParserErrUnmatchedDo);
				return null;
			}
			Skip("while".Length + 1);

			int start = index;
			Expression ex = ParseExpression();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingDoCond);
				return null;
			}

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return body != null && ex != null ? new DoWhileStatement(body, ex) : null;
		}

		private ForStatement ParseForStatement()
		{
			Skip("for".Length + 1);

			bool variable;
			// Position just after "@for", passed into the ForStatement.
			int forStart = index;
			bool colonIsMissing = false;

			if (PeekKeyword() == "var")
			{
				variable = true;
				Skip("var".Length + 1);
			}
			else
			{
				variable = false;
			}

			int start = index;
			string id = ParseIdentifier();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrInvalidVarId);
			}

			if (!MatchAndSkip(":"))
			{
				if (PeekKeyword() == "in")
				{
					Skip("in".Length + 1);
				}
				else if (ParseIdentifier() != "in")
				{
					RaiseError(Properties.Resources.ParserErrMissingForSep);
					return null;
				}
			}

			start = index;
			Expression ex = ParseExpression();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
			}

			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
				colonIsMissing = true;
			}

			Statement body = ParseInnerStatement();

			start = index;
			Statement elsePart = ParseTrailingElse();
			// A missing second colon discards the statement even though parsing continued through
			// the body.
			return colonIsMissing || id == null || ex == null || body == null
				|| (elsePart == null && start != index)
					? null
					: new ForStatement(forStart, variable, id, ex, body, elsePart);
		}

		private BreakStatement ParseBreakStatement()
		{
			Skip("break".Length + 1);
			// "@break;" (or "@break" before '}' or end) has no label; otherwise exactly one label
			// identifier must follow.
			if (ParseEOS())
				return new BreakStatement();

			string label;

			int start = index;
			label = ParseIdentifier();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrBreakInvalidLabel);
				return null;
			}

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return label != null ? new BreakStatement(label) : null;
		}

		private ContinueStatement ParseContinueStatement()
		{
			Skip("continue".Length + 1);
			// Same shape as ParseBreakStatement, with its own label error.
			if (ParseEOS())
				return new ContinueStatement();

			int start = index;
			string label = ParseIdentifier();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrContInvalidLabel);
				return null;
			}

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return label != null ? new ContinueStatement(label) : null;
		}

		private ReturnStatement ParseReturnStatement()
		{
			Skip("return".Length + 1);
			// A bare "@return" returns nothing; otherwise ParseExpressionStatement parses the
			// value and the end of statement, and only its expression is kept.
			if (ParseEOS())
				return new ReturnStatement();

			ExpressionStatement e = ParseExpressionStatement();
			return e != null ? new ReturnStatement(e.Expression) : null;
		}

		private ThrowStatement ParseThrowStatement()
		{
			Skip("throw".Length + 1);

			int start = index;
			Expression e = ParseExpression();
			if (start == index)
			{
				RaiseError(Properties.Resources.ParserErrMissingValue);
				return null;
			}

			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}
			return e != null ? new ThrowStatement(e) : null;
		}

		private TryStatement ParseTryStatement()
		{
			Skip("try".Length + 1);
			if (!MatchAndSkip(":"))
			{
				RaiseError(Properties.Resources.ParserErrMissingColon);
			}
			bool incomplete = false;
			bool valid = false;
			bool useVar2 = false;
			string varId = null;
			Statement body;
			Statement catchPart = null, elsePart = null, finallyPart = null;

			// The body's null result does not block the statement here; incomplete tracks only the
			// clauses.
			body = ParseInnerStatement();

			if (PeekKeyword() == "catch")
			{
				Skip("catch".Length + 1);
				valid = true;
				// The catch variable may be introduced with "@var"; the flag is passed on as
				// useVar2.
				if (PeekKeyword() == "var")
				{
					Skip("var".Length + 1);
					useVar2 = true;
				}
				int start = index;
				varId = ParseIdentifier();
				if (start == index)
				{
					RaiseError(Properties.Resources.ParserErrInvalidVarId);
					incomplete = true;
				}
				if (!MatchAndSkip(":"))
				{
					RaiseError(Properties.Resources.ParserErrMissingColon);
					incomplete = true;
				}
				catchPart = ParseInnerStatement();
				if (catchPart == null) incomplete = true;
			}
			if (PeekKeyword() == "else")
			{
				valid = true;
				// Only a plain "@else" is possible here, because the keyword was just checked.
				elsePart = ParseTrailingElse();
				if (elsePart == null) incomplete = true;
			}
			if (PeekKeyword() == "finally")
			{
				Skip("finally".Length + 1);
				valid = true;
				if (!MatchAndSkip(":"))
				{
					RaiseError(Properties.Resources.ParserErrMissingColon);
					incomplete = true;
				}
				finallyPart = ParseInnerStatement();
				if (finallyPart == null) incomplete = true;
			}
			if (!valid)
			{
				RaiseError(Properties.Resources.ParserErrLonelyTry);
				return null;
			}

			// varId stays null when there is no catch clause.
			return !incomplete ? new TryStatement(body, useVar2, varId, catchPart, elsePart, finallyPart) : null;
		}

		private ResetCommand ParseResetCommand()
		{
			Skip("reset".Length + 1);
			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}

			return new ResetCommand();
		}

		private ExitCommand ParseExitCommand()
		{
			Skip("exit".Length + 1);
			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}

			return new ExitCommand();
		}

		private ExitCommand ParseQuitCommand()
		{
			Skip("quit".Length + 1);
			if (!ParseEOS())
			{
				RaiseError(Properties.Resources.ParserErrMissingSemicolon);
				return null;
			}

			return new ExitCommand();
		}

		private Statement ParseStatement()
		{
			// Dispatch on the leading keyword. Keywords not listed, including the prefix keywords
			// "@exists", "@delete" and "@bind", fall through to the expression statement.
			string key = PeekKeyword();
			switch (key)
			{
				case "label":
					return ParseLabeledStatement();
				case "var":
					return ParseVariableStatement();
				case "print":
				case "printline":
				case "p":
				case "pl":
					return ParsePrintStatement();

				case "if":
					return ParseIfStatement();
				case "elif":
				case "elsif":
				case "elseif":
				case "else":
					// A stray else-family clause is reported, then parsed anyway so its body is
					// consumed and checked.
					RaiseError(Properties.Resources.ParserErrUnmatchedElse);
					ParseTrailingElse();
					return null;

				case "while":
					return ParseWhileStatement();
				case "do":
					return ParseDoWhileStatement();
				case "for":
					return ParseForStatement();

				case "break":
					return ParseBreakStatement();
				case "continue":
					return ParseContinueStatement();
				case "return":
					return ParseReturnStatement();
				case "throw":
					return ParseThrowStatement();
				case "try":
					return ParseTryStatement();
				case "catch":
					// A stray "@catch" is reported; its identifier, colon and body are consumed
					// for recovery.
					RaiseError(Properties.Resources.ParserErrUnmatchedCatch);
					Skip("catch".Length + 1);
					ParseIdentifier();
					if (!MatchAndSkip(":"))
					{
						RaiseError(Properties.Resources.ParserErrMissingColon);
					}
					ParseInnerStatement();
					return null;
				case "finally":
					RaiseError(Properties.Resources.ParserErrUnmatchedFinally);
					Skip("finally".Length + 1);
					if (!MatchAndSkip(":"))
					{
						RaiseError(Properties.Resources.ParserErrMissingColon);
					}
					ParseInnerStatement();
					return null;
			}

			// A lone ';' is an empty statement; otherwise an expression statement, which also
			// handles anything that cannot start one.
			Statement e = ParseEmptyStatement();
			if (e == null)
				e = ParseExpressionStatement();
			return e;
		}

		private Statement ParseInnerStatement()
		{
			int start = index;
			// In statement position a '{' always starts a block, never a tensor; a block that
			// consumed input is returned even when null.
			Block body = ParseBlock();
			if (start != this.index)
				return body;
			return ParseStatement();
		}

		private Command ParseCommand()
		{
			// Only these three keywords are commands; any other keyword goes through
			// ParseStatement, so statement keywords work at the top level too.
			string key = PeekKeyword();
			switch (key)
			{
				case "reset":
					return ParseResetCommand();
				case "exit":
					return ParseExitCommand();
				case "quit":
					return ParseQuitCommand();
			}
			if (key != null)
				return ParseStatement();

			// No keyword: an empty or expression statement, returned as a command.
			Command e = ParseEmptyStatement();
			if (e == null)
				e = ParseExpressionStatement();
			return e;
		}

		private List<Statement> ParseStatements(params string[] terminator)
		{
			// Each statement list, such as a block body, charges 5 for its whole duration.
			if (!IncreaseNestCount(5))
				return null;
			try
			{
				List<Statement> stats = new List<Statement>();
				bool failure = false;
				// Stops at end of input or at a terminator, without consuming the terminator. A
				// failed statement marks the list as failed but parsing continues so every error
				// is reported.
				while (!ParseEOC() && !Array.Exists<string>(terminator, Matches))
				{
					Statement e = ParseStatement();
					if (e == null)
						failure = true;
					else
						stats.Add(e);
				}
				return failure ? null : stats;
			}
			finally { DecreaseNestCount(5); }
		}

		private List<Command> ParseCommands(params string[] terminator)
		{
			// Same loop as ParseStatements, but each item goes through ParseCommand.
			if (!IncreaseNestCount(5))
				return null;
			try
			{
				List<Command> coms = new List<Command>();
				bool failure = false;
				while (!ParseEOC() && !Array.Exists<string>(terminator, Matches))
				{
					Command e = ParseCommand();
					if (e == null)
						failure = true;
					else
						coms.Add(e);
				}
				return failure ? null : coms;
			}
			finally { DecreaseNestCount(5); }
		}
	}
}
