/*
 * Converts between integers and digit strings in radixes 2 to 36 and provides small integer
 * helpers: absolute value as an unsigned type, saturating narrowing and Euclid's greatest common
 * divisor. The signed conversions strip or prepend a '-' and delegate to the unsigned overloads,
 * which hold the digit loops. The Parse methods throw on null, empty, invalid characters, overflow
 * or a bad radix. The TryParse methods return false instead, except that a non-empty string with
 * an out-of-range radix still throws. Digits are written in lowercase and read in either case, and
 * no state is shared between calls.
 */
using System;

namespace Belravio.SMath {

public static class Math {

public const int MaxRadix = 36;
public const int MinRadix = 2;
public const int DefaultRadix = 10;


internal static ArgumentOutOfRangeException CreateRadixOutOfRangeException(int radix) {
	return new ArgumentOutOfRangeException("radix", radix, Properties.Resources.MathErrInvalidRadix);
}
internal static FormatException CreateInvalidCharException(char c, int radix) {
	return new FormatException(string.Format(Properties.Resources.MathErrInvalidChar, c, radix));
}


//===========================================================================
//<> Calculation

/// <summary>Returns the absolute value of an <c>int</c> as an <c>unsigned int</c>.</summary>
[CLSCompliant(false)]
public static uint AbsUInt(int v) { return (uint) (v < 0 ? -v : v); }
/// <summary>Returns the absolute value of a <c>long</c> as an <c>unsigned long</c>.</summary>
[CLSCompliant(false)]
public static ulong AbsUInt(long v) { return (ulong) (v < 0L ? -v : v); }


/// <summary>Converts a <c>long</c> value to an <c>int</c> by minimizing the difference
/// between the value and the result.</summary>
public static int Reduce(long v) {
	// Clamps to the int range, so Reduce(5000000000) gives int.MaxValue and Reduce(-5000000000)
	// gives int.MinValue.
	return
		  v <= int.MaxValue ? v >= int.MinValue ? (int) v
		: int.MinValue
		: int.MaxValue;
}

/// <summary>Converts an <c>unsigned long</c> value to an <c>unsigned int</c> by minimizing
/// the difference between the value and the result.</summary>
[CLSCompliant(false)]
public static uint Reduce(ulong v) {
	return v <= uint.MaxValue ? (uint) v : uint.MaxValue;
}

/// <summary>Caluculates the greatest common divisor of the specified integers.</summary>
/// <exception cref="OverflowException">Caused by (-2147483648, 0) or (0, -2147483648).</exception>
public static int Gcd(int val1, int val2) {
	// AbsUInt(int.MinValue) is 2147483648, and the checked cast back to int overflows when that is
	// the result, for example when the other argument is zero.
	return checked((int) Gcd(AbsUInt(val1), AbsUInt(val2)));
}

/// <summary>Caluculates the greatest common divisor of the specified word integers.</summary>
[CLSCompliant(false)]
public static uint Gcd(uint val1, uint val2) {
	if (val2 != 0)
		for (;;) {
			// The left operand is read before the assignment, so r is the old val1 modulo val2,
			// and val1 then takes val2. Gcd(12,18) steps through (18,12), then (12,6), then (6,0)
			// and returns 6.
			uint r = val1 % (val1 = val2);
			if ((val2 = r) == 0)
				break;
		}
	// When val2 is zero the loop is skipped, so Gcd(x,0) is x and Gcd(0,0) is 0.
	return val1;
}

/// <summary>Caluculates the greatest common divisor of the specified integers.</summary>
/// <exception cref="OverflowException">Caused by (-9223372036854775808, -9223372036854775808)
/// or (-9223372036854775808, 0) or (0, -9223372036854775808).</exception>
public static long Gcd(long val1, long val2) {
	return checked((long) Gcd(AbsUInt(val1), AbsUInt(val2)));
}

/// <summary>Caluculates the greatest common divisor of the specified word integers.</summary>
[CLSCompliant(false)]
public static ulong Gcd(ulong val1, ulong val2) {
	if (val2 != 0)
		for (;;) {
			// This is the same Euclid step as the 32-bit overload, using the old val1 before it is
			// overwritten.
			ulong r = val1 % (val1 = val2);
			if ((val2 = r) == 0)
				break;
		}
	return val1;
}
#region Convert word-integer to decimal string
//===========================================================================
//<> Convert word-integer to decimal string

static char ToChar(uint v) {
	// Values 10 to 35 map to 'a' through 'z', so output is lowercase. Callers only pass remainders
	// below the radix, which is at most 36.
	return
		  v < 10 ? (char) (v         + '0')
		: v < 36 ? (char) (v - 10 + 'a')
		: '\0';
}

public static string ToString(int value, int radix) {
	return
		  value < 0 ? "-" + ToString(AbsUInt(value), radix)
		: ToString((uint) value, radix);
}

[CLSCompliant(false)]
public static string ToString(uint value, int radix) { unchecked {
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	if (value == 0)
		return "0";

	// 32 slots hold the longest case, a full uint in radix 2. Digits are filled from the end,
	// least significant first.
	char[] c = new char[32];
	int i = 32;
	uint r = (uint) radix;
	while (value > 0) {
		c[--i] = ToChar(value % r);
		value /= r;
	}

	// For ToString(255,16) the loop writes 'f' twice, leaving i at 30, and returns "ff".
	return new string(c, i, 32 - i);
}}

public static string ToString(long value, int radix) {
	return
		  value < 0 ? "-" + ToString(AbsUInt(value), radix)
		: ToString((ulong) value, radix);
}

[CLSCompliant(false)]
public static string ToString(ulong value, int radix) { unchecked {
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	if (value == 0)
		return "0";

	// 64 slots hold a full ulong written in radix 2.
	char[] c = new char[64];
	int i = 64;
	ulong r = (ulong) radix;
	while (value > 0) {
		c[--i] = ToChar((uint) (value % r));
		value /= r;
	}

	return new string(c, i, 64 - i);
}}
#endregion
#region Parse decimal string to word-integer
//===========================================================================
//<> Parse decimal string to word-integer

static uint ToInt(char c, uint radix) {
	// Letters of either case count as 10 to 35. Any other character gets the uint.MaxValue marker.
	uint r =
		  c >= '0' && c <= '9' ? (uint) c - '0'
		: c >= 'A' && c <= 'Z' ? (uint) c - ('A' - 10)
		: c >= 'a' && c <= 'z' ? (uint) c - ('a' - 10)
		: uint.MaxValue;
	// A digit that is not below the radix also gets the marker, so 'z' in radix 16 is rejected.
	return r < radix ? r : uint.MaxValue;
}

public static int ParseInt32(string s, int radix) {
	if (s == null)
		throw new ArgumentNullException("s");
	if (s.Length == 0)
		throw new FormatException(Properties.Resources.GenErrStrEmpty);
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	bool neg = false;
	if (s[0] == '-') {
		neg = true;
		// A lone "-" has no digits, so it is rejected here before the sign is stripped.
		if (s.Length == 1)
			throw new FormatException(Properties.Resources.GenErrStrNoDigits);
		s = s.Substring(1);
	}

	uint r = ParseUInt32(s, radix);

	if (!neg)
		return checked((int) r);
	// A magnitude of 2147483648 fits only as a negative int, so it is matched directly instead of
	// being negated.
	if (r == 1u << 31)
		return int.MinValue;
	// r widens to long, so 0L - r cannot overflow, and the checked cast rejects magnitudes above
	// 2147483648.
	return checked((int) (0L - r));
}

public static bool TryParseInt32(string s, int radix, out int result) {
	if (s == null || s.Length == 0) {
		result = 0;
		return false;
	}
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	bool neg = false;
	if (s[0] == '-') {
		neg = true;
		// When s is just "-" this leaves an empty string, which TryParseUInt32 rejects.
		s = s.Substring(1);
	}

	uint r;
	if (TryParseUInt32(s, radix, out r)) {
		if (!neg && r <= int.MaxValue) {
			result = (int) r;
			return true;
		}
		// Negative input accepts magnitudes up to 2147483648, one more than the positive limit.
		if (neg && r <= 1u << 31) {
			result = -(int) r;
			return true;
		}
	}
	result = 0;
	return false;
}

[CLSCompliant(false)]
public static uint ParseUInt32(string s, int radix) {
	if (s == null)
		throw new ArgumentNullException("s");
	if (s.Length == 0)
		throw new FormatException(Properties.Resources.GenErrStrEmpty);
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	uint result = 0;
	uint r = (uint) radix;

	for (int i = 0; i < s.Length; i++) {
		uint v = ToInt(s[i], r);
		if (v == uint.MaxValue)
			throw CreateInvalidCharException(s[i], radix);
		// Checked multiply and add make any magnitude above uint.MaxValue throw OverflowException
		// instead of wrapping.
		result = checked(result * r);
		result = checked(result + v);
	}

	return result;
}

[CLSCompliant(false)]
public static bool TryParseUInt32(string s, int radix, out uint result) {
	result = 0;
	if (s == null || s.Length == 0)
		return false;
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	uint r = (uint) radix;

	for (int i = 0; i < s.Length; i++) {
		uint v = ToInt(s[i], r);
		if (v == uint.MaxValue) {
			result = 0;
			return false;
		}
		// Overflow is caught and turned into a false result, so TryParseUInt32 signals failure
		// without an exception.
		try {
			result = checked(result * r);
			result = checked(result + v);
		}
		catch (OverflowException) {
			result = 0;
			return false;
		}
	}

	return true;
}

public static long ParseInt64(string s, int radix) {
	if (s == null)
		throw new ArgumentNullException("s");
	if (s.Length == 0)
		throw new FormatException(Properties.Resources.GenErrStrEmpty);
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	bool neg = false;
	if (s[0] == '-') {
		neg = true;
		if (s.Length == 1)
			throw new FormatException(Properties.Resources.GenErrStrNoDigits);
		s = s.Substring(1);
	}

	ulong r = ParseUInt64(s, radix);

	if (!neg)
		return checked((long) r);
	// 2^63 is long.MinValue's magnitude, and casting it to long would overflow the checked
	// subtraction below.
	if (r == unchecked((ulong) long.MinValue))
		return long.MinValue;
	return checked(0L - (long) r);
}

public static bool TryParseInt64(string s, int radix, out long result) {
	if (s == null || s.Length == 0) {
		result = 0;
		return false;
	}
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	bool neg = false;
	if (s[0] == '-') {
		neg = true;
		s = s.Substring(1);
	}

	ulong r;
	if (TryParseUInt64(s, radix, out r)) {
		if (!neg && r <= long.MaxValue) {
			result = (long) r;
			return true;
		}
		// Negative input accepts magnitudes up to 2^63. Magnitudes between long.MaxValue and 2^63
		// fail for positive input and succeed here.
		if (neg && r <= unchecked((ulong) long.MinValue)) {
			result = -(long) r;
			return true;
		}
	}
	result = 0;
	return false;
}

[CLSCompliant(false)]
public static ulong ParseUInt64(string s, int radix) {
	if (s == null)
		throw new ArgumentNullException("s");
	if (s.Length == 0)
		throw new FormatException(Properties.Resources.GenErrStrEmpty);
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	ulong result = 0;
	uint r = (uint) radix;
	ulong rr = (ulong) radix;

	for (int i = 0; i < s.Length; i++) {
		uint v = ToInt(s[i], r);
		if (v == uint.MaxValue)
			throw CreateInvalidCharException(s[i], radix);
		// rr is the radix widened to ulong, so the product is checked in 64 bits.
		result = checked(result * rr);
		result = checked(result + v);
	}

	return result;
}

[CLSCompliant(false)]
public static bool TryParseUInt64(string s, int radix, out ulong result) {
	result = 0;
	if (s == null || s.Length == 0)
		return false;
	if (radix < MinRadix || MaxRadix < radix)
		throw CreateRadixOutOfRangeException(radix);

	uint r = (uint) radix;

	for (int i = 0; i < s.Length; i++) {
		uint v = ToInt(s[i], r);
		if (v == uint.MaxValue) {
			result = 0;
			return false;
		}
		try {
			// The uint radix widens to ulong here, so overflow is detected at the 64-bit limit.
			result = checked(result * r);
			result = checked(result + v);
		}
		catch (OverflowException) {
			result = 0;
			return false;
		}
	}

	return true;
}
#endregion
}}
