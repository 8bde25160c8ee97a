using System;
using System.ComponentModel;
using System.Globalization;
using Belravio.SMath.Properties;

namespace Belravio.SMath {
/// <summary>Parses a string into a <c>BigDecimal</c> object.</summary>
class NumberParser {

//===========================================================================
//<> Static Fields

/// <summary>Specifies White Space Characters.</summary>
internal static readonly char[] White =
	{ '\x0009', '\x000A', '\x000B', '\x000C', '\x000D', '\x0020' };

/// <summary>Exponential symbols.</summary>
internal static readonly char[] ExponentSymbol = { 'E', 'e' };

//===========================================================================
//<> Constants

#region NumberStyle

/// <summary>Specifies the style for parsing exponents.</summary>
internal const NumberStyles ExponentStyle =
	NumberStyles.AllowLeadingSign;

/// <summary>The open parenthesis.</summary>
internal const char LeftParen = '(';

/// <summary>The close parenthesis.</summary>
internal const char RightParen = ')';
#endregion

//===========================================================================
//<> Private Data Members

/// <summary>The string to be parsed.</summary>
System.String source;

/// <summary>Combination of enumerated constants that indicates the permitted format of
///          <c>source</c>.</summary>
NumberStyles style = default(NumberStyles);

/// <summary>Provides culture-specific information about the format of <c>source</c>.</summary>
IFormatProvider provider;

/// <summary>The result value.</summary>
BigDecimal result;

/// <summary>The type of exception.</summary>
ExceptionType exceptionType;

/// <summary>The exception object set when parsing is failed.</summary>
Exception exception;

#region Other Members

/// <summary>Holds the target of parsing while parsing.</summary>
string src;

/// <summary>Provides culture-specific information about the format of <c>src</c>.</summary>
NumberFormatInfo nfi;


/// <summary>Whether <c>src</c> has a currency sign.</summary>
bool isCurrency = false;

/// <summary>Whether <c>src</c> is a positive number.</summary>
bool isPositive = false;

/// <summary>Whether <c>src</c> is negative number.</summary>
bool isNegative = false;

/// <summary>Whether <c>src</c> has a leading parenthesis.</summary>
bool parenInLeader = false;

/// <summary>Whether <c>src</c> has a trailing parenthesis.</summary>
bool parenInTrailer = false;

/// <summary>Magnitude part of <c>src</c>.</summary>
BigInt magnitude = null;

/// <summary>Exponent part of <c>src</c>.</summary>
int exponent = 0;
#endregion

//===========================================================================
//<> Public Properties

/// <summary>Gets or sets the string to be parsed.</summary>
public string Source {
	get { return source; }
	set { source = value; }
}

/// <summary>Gets or sets a combination of enumerated constants that indicates the permitted
///          format of <c>Source</c>.</summary>
public NumberStyles NumberStyles {
	get { return style; }
	set { style = value; }
}

/// <summary>Gets or sets an object that provides culture-specific information about the
///          format of <c>Source</c>.</summary>
public IFormatProvider FormatProvider {
	get { return provider; }
	set { provider = value; }
}

/// <summary>Gets the result value of the most recent call to <c>Parse</c>.</summary>
public BigDecimal Result {
	get { return result; }
}

/// <summary>Returns the exception object whose ocurrence caused the lastest call to
///          <c>Parse</c> to fail.</summary>
/// <remarks>
/// The <c>NoException</c> type of <c>exceptionType</c> causes null to be returned.
/// </remarks>
public Exception Exception {
	get {
		// The exception object is built lazily from exceptionType on first read and then cached,
		// unless ParseNumber already stored a more specific one.
		if (exception == null)
			switch (exceptionType) {
				case ExceptionType.NoException:
					return null;
				case ExceptionType.Argument:
					exception = new ArgumentException();
					break;
				case ExceptionType.ArgumentNull:
					exception = new ArgumentNullException();
					break;
				case ExceptionType.Format:
					exception = new FormatException(Resources.ParserErrStrFmt);
					break;
				case ExceptionType.Overflow:
					exception = new OverflowException();
					break;
			}
		return exception;
	}
}

//===========================================================================
//<> Parsing Method

public bool Parse() {
	// Reset must run first so that flags, exponent and the cached exception from an earlier call
	// never leak into this parse.
	Reset();
	// Invalid style combinations throw here instead of returning false, so misuse of the style
	// surfaces even when Source is null.
	CheckNumberStyles();

	if (source == null) {
		exceptionType = ExceptionType.ArgumentNull;
		return false;
	}

	// Order matters: the trailer is parsed on what the leader left, CheckParen needs both paren
	// flags, and ParseNumber needs the sign and currency flags set by the earlier steps.
	if (!(ParseLeader() && ParseTrailer() && CheckParen() && ParseNumber())) {
		exceptionType = ExceptionType.Format;
		return false;
	}

	// The value equals magnitude times ten to the exponent; for example "12.5e2" gives magnitude
	// 125 and exponent 1.
	result = new BigDecimal(magnitude, exponent);
	return true;
}

#region Other Methods
//===========================================================================
//<> Other Methods

/// <summary>Initializes all fields.</summary>
void Reset() {
	src = source;

	result = null;
	exception = null;
	exceptionType = ExceptionType.NoException;

	// A null provider yields the current culture's format information.
	nfi = NumberFormatInfo.GetInstance(provider);

	isCurrency = false;
	isPositive = isNegative = false;
	parenInLeader = parenInTrailer = false;
	magnitude = null;
	exponent = 0;
}


/// <summary>Checks whether <c>style</c> includes some invalid flags.</summary>
void CheckNumberStyles() {
	if ((style & ~(NumberStyles.Any | NumberStyles.AllowHexSpecifier)) != 0)
		throw new InvalidEnumArgumentException(Resources.ParserErrUnknownStyle);

	if ((style & NumberStyles.AllowHexSpecifier) != 0) {
		if ((style & NumberStyles.AllowDecimalPoint) != 0)
			throw new InvalidEnumArgumentException(Resources.ParserErrHexDec);

		if ((style & NumberStyles.AllowCurrencySymbol) != 0)
			throw new InvalidEnumArgumentException(Resources.ParserErrHexCur);

		if ((style & NumberStyles.AllowExponent) != 0)
			throw new InvalidEnumArgumentException(Resources.ParserErrHexExp);
	}
}


/// <summary>Parse the leading part of <c>src</c>.</summary>
/// <remarks>
/// Parsing is finished when it finds a position that no projection of the leading part is
/// possible and <c>src</c> is renewed to the result.
/// </remarks>
bool ParseLeader() { unchecked {
	bool Styles(NumberStyles n) { return (style & n) != 0; }

	bool leadingWhite       = Styles(NumberStyles.AllowLeadingWhite);
	bool allowSign          = Styles(NumberStyles.AllowLeadingSign);
	bool allowParen         = Styles(NumberStyles.AllowParentheses);
	bool allowCurrencySign  = Styles(NumberStyles.AllowCurrencySymbol);

	// An input that is entirely leader characters or empty reaches the end of the loop and fails,
	// so at least one body character is required.
	for (int i = 0; i < src.Length; i++) {
		if (leadingWhite && Array.IndexOf(White, src[i]) >= 0)
			continue;

		// A sign may appear only once across leader and trailer, so "-5-" and "+5-" are rejected.
		if (allowSign && Matches(src, i, nfi.PositiveSign)) {
			if (isPositive || isNegative)
				return false;
			isPositive = true;
			i += nfi.PositiveSign.Length - 1;
			continue;
		}

		if (allowSign && Matches(src, i, nfi.NegativeSign)) {
			if (isPositive || isNegative)
				return false;
			isNegative = true;
			i += nfi.NegativeSign.Length - 1;
			continue;
		}

		if (allowParen && src[i] == LeftParen) {
			if (parenInLeader)
				return false;
			parenInLeader = true;
			continue;
		}

		if (allowCurrencySign && Matches(src, i, nfi.CurrencySymbol)) {
			if (isCurrency)
				return false;
			isCurrency = true;
			i += nfi.CurrencySymbol.Length - 1;
			continue;
		}

		// The body starts at the first character that is none of the allowed leader tokens.
		src = src.Substring(i);
		return true;
	}

	return false;
}}


/// <summary>Parses the trailing part of <c>src</c>.</summary>
/// <remarks>
/// Parsing is finished when it finds a position that no projection of the trailing part is
/// possible and <c>src</c> is renewed to the result.
/// </remarks>
bool ParseTrailer() { unchecked {
	bool Styles(NumberStyles n) { return (style & n) != 0; }

	bool trailingWhite         = Styles(NumberStyles.AllowTrailingWhite);
	bool allowSign             = Styles(NumberStyles.AllowTrailingSign);
	bool allowParen            = Styles(NumberStyles.AllowParentheses);
	bool allowCurrencySymbol   = Styles(NumberStyles.AllowCurrencySymbol);

	// The scan runs from the last character backwards and stops at the first character that is not
	// a trailer token.
	for (int i = src.Length; --i >= 0; ) {
		if (trailingWhite && Array.IndexOf(White, src[i]) >= 0)
			continue;

		if (allowSign && Matches(src, i - nfi.PositiveSign.Length + 1, nfi.PositiveSign)) {
			if (isPositive || isNegative)
				return false;
			isPositive = true;
			i -= nfi.PositiveSign.Length - 1;
			continue;
		}

		if (allowSign && Matches(src, i - nfi.NegativeSign.Length + 1, nfi.NegativeSign)) {
			if (isPositive || isNegative)
				return false;
			isNegative = true;
			i -= nfi.NegativeSign.Length - 1;
			continue;
		}

		if (allowParen && src[i] == RightParen) {
			if (parenInTrailer)
				return false;
			parenInTrailer = true;
			continue;
		}

		if (allowCurrencySymbol && Matches(src, i - nfi.CurrencySymbol.Length + 1, nfi.CurrencySymbol)) {
			if (isCurrency)
				return false;
			isCurrency = true;
			i -= nfi.CurrencySymbol.Length - 1;
			continue;
		}

		// Keeps characters up to and including i, dropping the trailer.
		src = src.Substring(0, i + 1);
		return true;
	}

	return false;
}}

/// <summary>Checks whether <c>substring</c> matches the part of <c>s</c> that the first
///          character is <c>index</c>.</summary>
bool Matches(string s, int index, string substring) {
	// Only a match starting exactly at index counts.
	return index >= 0 && substring.Length > 0 && index + substring.Length <= s.Length
		&& string.CompareOrdinal(s, index, substring, 0, substring.Length) == 0;
}


/// <summary>Confirms the parentheses.</summary>
bool CheckParen() {
	// Parentheses must come as a pair around the number.
	if (parenInLeader != parenInTrailer)
		return false;
	if (parenInLeader) {
		// Parentheses already mean negative, so combining them with an explicit sign is rejected.
		if (isPositive || isNegative)
			return false;
		isNegative = true;
	}
	return true;
}


/// <summary>Parse the main part, that is, the residual at the time of two parts parsing
///          such as a leading part and a trailing part.</summary>
bool ParseNumber() { unchecked {
	bool Styles(NumberStyles n) { return (style & n) != 0; }

	bool allowHex     = Styles(NumberStyles.AllowHexSpecifier);
	bool allowDecPnt  = Styles(NumberStyles.AllowDecimalPoint);
	bool allowExp     = Styles(NumberStyles.AllowExponent);
	bool allowThou    = Styles(NumberStyles.AllowThousands);


	// Parse exponent
	if (allowExp) {
		// The exponent is split off first, so the decimal point and group separators are looked
		// for only in the mantissa.
		int i = src.IndexOfAny(ExponentSymbol);

		if (i >= 0) {
			string expSt = src.Substring(i + 1);
			try {
				// The exponent accepts only a leading sign and digits in the culture of provider,
				// so "1e+3" and "1e-3" parse but "1e3.5" does not.
				exponent = int.Parse(expSt, NumberParser.ExponentStyle, provider);
			}
			catch (OverflowException ov) {
				// exceptionType stays Format here, so the Exception property returns this cached
				// overflow exception instead of a generic format error.
				exception = new OverflowException(Resources.ParserErrValExpOvflow, ov);
				return false;
			}
			catch (FormatException) {
				return false;
			}

			src = src.Remove(i);
		}
	}


	// Remove thousand separators
	if (allowThou) {
		// The currency separators are used once a currency symbol was seen, since cultures may
		// group currency and plain numbers differently.
		string thousand = isCurrency ? nfi.CurrencyGroupSeparator : nfi.NumberGroupSeparator;
		// Separators are removed anywhere in the mantissa without checking group sizes.
		src = src.Replace(thousand, string.Empty);
	}


	// Normalize fraction part to integer part
	if (allowDecPnt) {
		string decimalPoint = isCurrency ? nfi.CurrencyDecimalSeparator : nfi.NumberDecimalSeparator;
		int i = src.IndexOf(decimalPoint);
		if (i >= 0) {
			try {
				// Each fraction digit lowers the exponent by one; for "1.25e3" the two fraction
				// digits give 3 - 2 = 1 with magnitude 125.
				exponent = checked(exponent - (src.Length - i - decimalPoint.Length));
			}
			catch (OverflowException ov) {
				exceptionType = ExceptionType.Overflow;
				exception = ov;
				return false;
			}
			// Only the first decimal point is removed, so a second one remains and makes the digit
			// parse fail.
			src = src.Remove(i, decimalPoint.Length);
		}
	}


	// Parse magnitude
	uint[] raw = BigInt.TryParseRaw(src, allowHex ? 0x10 : 0x0A);
	if (raw == null)
		return false;

	try {
		magnitude = new BigInt(raw, isNegative);
	}
	catch (OverflowException ov) {
		exceptionType = ExceptionType.Overflow;
		exception = ov;
		return false;
	}


	return true;
}}
#endregion

#region ExceptionType
//===========================================================================
//<> ExceptionType

/// <summary>Represents the kinds of exception that a failed parse reports.</summary>
enum ExceptionType {
	/// <summary>Indicates no exception.</summary>
	NoException,
	/// <summary>Indicates one of the argument is null.</summary>
	ArgumentNull,
	/// <summary>Indicates a certain misuse of argument.</summary>
	Argument,
	/// <summary>Indicates some syntax errors in a string.</summary>
	Format,
	/// <summary>Indicates an overflow occurred when converting a string.</summary>
	Overflow,
}
#endregion
}}
