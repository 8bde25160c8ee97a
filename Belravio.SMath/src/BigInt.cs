using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Belravio.SMath.Properties;

namespace Belravio.SMath
{
    /// <summary>Represents arbitrary large signed integers.</summary>
    [Serializable]
    public sealed class BigInt :
        IEquatable<BigInt>, IComparable, IComparable<BigInt>,
        IConvertible
    {
        //*************************************************************************
        //Contents
        //1. Constants
        //2. Creation
        //3. Conversion methods
        //4. Comparison
        //5. Arithmetic

        //*************************************************************************
        //Constants

        private static readonly int[] BitsPerDigit10 =
        {
            //Math.Log(radix, 2) * 1024
            //The index is the radix.
            0, 0, 1 << 10, 1624, 1 << 11, 2378, 2648, 2875,
            3072, 3247, 3402, 3543, 3672, 3790, 3899, 4001,
            1 << 12, 4186, 4271, 4350, 4426, 4498, 4567, 4633,
            4696, 4756, 4814, 4870, 4923, 4975, 5025, 5074,
            5120, 5166, 5210, 5253, 5295
        };

        //SuperRadix[i] = (uint)Math.Pow(i, GroupLength(i))
        //or 0 when i is a power of 2 whose group fills a whole word;
        //e.g. SuperRadix[10] = 1000000000 (10^9)
        //This array is used to reduce huge division into small ones.
        //See ParseRaw().
        private static readonly uint[] SuperRadix =
        {
            0, 0, 0, 3486784401, 0, 1220703125, 2176782336, 1977326743,
            1073741824, 3486784401, 1000000000, 2357947691, 429981696, 815730721, 1475789056, 2562890625,
            0, 410338673, 612220032, 893871739, 1280000000, 1801088541, 2494357888, 3404825447,
            191102976, 244140625, 308915776, 387420489, 481890304, 594823321, 729000000, 887503681,
            1073741824, 1291467969, 1544804416, 1838265625, 2176782336
        };

        /// <summary>The uint array used for zero.
        /// This array can be returned from functions safely.</summary>
        internal static readonly uint[] ZeroArray = new uint[0];
        /// <summary>The uint array used for one.
        /// This array can be returned from functions safely.</summary>
        internal static readonly uint[] OneArray = { 1 };

        /// <summary>The value 0.</summary>
        public static readonly BigInt Zero = new BigInt(false, ZeroArray);
        /// <summary>The value 1.</summary>
        public static readonly BigInt One = new BigInt(false, OneArray);
        /// <summary>The value -1.</summary>
        public static readonly BigInt MinusOne = new BigInt(true, OneArray);

        internal const uint TopBit = 0x80000000u;
        internal const int WordSizeSize = 5;
        internal const int WordSizeMask = WordSize - 1;
        internal const int WordSize = sizeof(uint) * 8;
        internal const uint WordMask = 0xFFFFFFFFu;
        internal const uint WordMax = 0xFFFFFFFFu;

        //*************************************************************************
        //Creation

        #region Field

        //Least significant element in mag[] must not be zero.
        //mag.Length must not be zero when neg is true.
        //Equality between big integers is defined as
        //equality between the tuples of neg and mag.
        //A following condition must be satisfied:
        //(v < 0) == (Math.Util.sign(v) < 0)

        internal readonly bool neg;
        internal readonly uint[] mag;

        [NonSerialized]
        long bitLength;
        [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        volatile bool isBitLengthCalculated;

        [NonSerialized]
        long lowestBitIndex;
        [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        volatile bool isLowestBitIndexCalculated;

        #endregion

        //*** Helpers ***

        private static int ArraySize(int numberOfDigits, int radix)
        {
            // Converts a digit count to a word count. digits * log2(radix) * 1024 is the bit count
            // scaled by 2^10, and a further >> 5 divides by 32 bits per word, hence >> 15. For 10
            // decimal digits: 10 * 3402 = 34020, and 34020 >> 15 = 1, plus 1 gives 2 words. Up to
            // 9999999999 needs 2 words.
            return checked((int)(
                    ((long)numberOfDigits * BitsPerDigit10[radix] >> 15) +
                    1));
        }
        /// <summary>
        /// Inverse of ArraySize: an upper bound on the digits needed for length words, used only as
        /// the StringBuilder capacity. For 1 word in radix 10: 32768 / 3402 = 9, plus 2 gives 11.
        /// </summary>
        private static int EstimateLength(int length, int radix)
        {
            try
            {
                return checked((int)(
                        ((long)length << 15) / BitsPerDigit10[radix] +
                        2));
            }
            catch (OverflowException ex)
            {
                // A length whose digit estimate exceeds int.MaxValue cannot be formatted.
                throw new ArgumentOutOfRangeException(
                        Resources.GenErrStrTooLong, ex);
            }
        }
        /// <summary>
        /// The number of radix digits that fit in one 32-bit word, since 32768 is 32 * 1024. Radix
        /// 10 gives 9, radix 16 gives 8, radix 2 gives 32 and radix 36 gives 6. It must agree with
        /// SuperRadix, whose entries are radix raised to this length.
        /// </summary>
        static int GroupLength(int radix)
        {
            return 32768 / BitsPerDigit10[radix];
        }

        /// <summary>
        /// Converts digits to a magnitude. Leading zeros are dropped first, so an all-zero string
        /// yields ZeroArray, but an empty string is a format error. Digit validity is left to
        /// Math.ParseUInt32.
        /// </summary>
        internal static uint[] ParseRaw(string str, int radix)
        {
            int len = str.Length;
            if (len == 0)
                throw new FormatException(Resources.GenErrStrEmpty);
            str = str.TrimStart('0');
            len = str.Length;
            if (len == 0)
                return ZeroArray;

            // ArraySize gives enough words for len digits, so the accumulation below writes into a
            // fixed array and the result is trimmed at the end.
            var ret = new uint[ArraySize(len, radix)];

            int groupLength = GroupLength(radix);
            uint superRadix = SuperRadix[radix];

            // A zero entry in SuperRadix marks the radixes whose digit groups are exact bit
            // fields. Each group then maps straight to one word, with no multiplication.
            if (superRadix == 0)
            {
                // Groups are cut from the right, because the rightmost group is the least
                // significant word. For radix 16 the group length is 8, so "123456789" gives the
                // word 0x23456789 and then the word 0x1.
                int pos = len - groupLength, cur = 0;
                string groupStr;
                while (pos > 0)
                {
                    groupStr = str.Substring(pos, groupLength);
                    ret[cur] = Math.ParseUInt32(groupStr, radix);
                    cur++;
                    pos -= groupLength;
                }
                // What is left at the front is a partial group of 1 to groupLength digits. pos is
                // at most 0 here, so pos + groupLength is that length.
                groupStr = str.Substring(0, pos + groupLength);
                ret[cur] = Math.ParseUInt32(groupStr, radix);
            }
            else
            {
                // The first group takes the leftover digits, so every later group is full. For 20
                // decimal digits with a group length of 9, the groups are 2, 9 and 9 digits.
                int pos = len % groupLength, cur = 0;
                if (pos == 0)
                    pos = groupLength;
                string groupStr = str.Substring(0, pos);
                ret[0] = Math.ParseUInt32(groupStr, radix);
                while (pos < len)
                {
                    groupStr = str.Substring(pos, groupLength);
                    // Horner step: ret = ret * superRadix + group. The order matters, because the
                    // group being added is less significant than everything parsed so far.
                    Multiply(ret, superRadix, ret);
                    Add(ret, Math.ParseUInt32(groupStr, radix), ret);
                    pos += groupLength;
                }
            }
            return Trim(ret);
        }
        /// <summary>
        /// Same algorithm as ParseRaw. Every failure (empty input, a bad digit or an oversized
        /// length) returns null instead of throwing.
        /// </summary>
        internal static uint[] TryParseRaw(string str, int radix)
        {
            int len = str.Length;
            if (len == 0)
                return null;
            str = str.TrimStart('0');
            len = str.Length;
            if (len == 0)
                return ZeroArray;

            uint[] ret;
            // A huge digit count overflows the checked size computation. That is reported as a
            // parse failure.
            try
            {
                ret = new uint[ArraySize(len, radix)];
            }
            catch (OverflowException)
            {
                return null;
            }

            int groupLength = GroupLength(radix);
            uint superRadix = SuperRadix[radix];

            if (superRadix == 0)
            {
                int pos = len - groupLength, cur = 0;
                string groupStr;
                while (pos > 0)
                {
                    groupStr = str.Substring(pos, groupLength);
                    if (!Math.TryParseUInt32(groupStr, radix, out ret[cur]))
                        return null;
                    cur++;
                    pos -= groupLength;
                }
                groupStr = str.Substring(0, pos + groupLength);
                if (!Math.TryParseUInt32(groupStr, radix, out ret[cur]))
                    return null;
            }
            else
            {
                int pos = len % groupLength;
                if (pos == 0)
                    pos = groupLength;
                string groupStr = str.Substring(0, pos);
                if (!Math.TryParseUInt32(groupStr, radix, out ret[0]))
                    return null;
                while (pos < len)
                {
                    groupStr = str.Substring(pos, groupLength);
                    // The group is parsed before ret is touched, so a bad digit leaves no
                    // half-applied step behind.
                    uint val;
                    if (!Math.TryParseUInt32(groupStr, radix, out val))
                        return null;
                    Multiply(ret, superRadix, ret);
                    Add(ret, val, ret);
                    pos += groupLength;
                }
            }
            return Trim(ret);
        }

        /// <summary>Initializes a big integer from its radix representation.</summary>
        /// <param name="s">A radix representation of the big integer.</param>
        /// <param name="radix">The base of the numeral system of <c>s</c>.</param>
        /// <param name="provider">An object containing the culture-specific format information. This parameter can be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>radix</c> is not in the range [2,36].</exception>
        /// <exception cref="FormatException"><c>s</c> has no digit.</exception>
        public static BigInt Parse(string s, int radix, IFormatProvider provider)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            if (radix < 2 || 36 < radix)
                throw Math.CreateRadixOutOfRangeException(radix);

            // Surrounding white space is removed before the sign is looked for, so " -12 " parses.
            // The sign strings come from the provider's NumberFormatInfo.
            s = s.Trim(NumberParser.White);

            NumberFormatInfo nfi = NumberFormatInfo.GetInstance(provider);
            bool neg;
            // The negative sign is tested first. A string carrying a sign but no digits is
            // rejected below instead of reaching ParseRaw.
            if (s.StartsWith(nfi.NegativeSign))
            {
                s = s.Substring(nfi.NegativeSign.Length);
                neg = true;
            }
            else if (s.StartsWith(nfi.PositiveSign))
            {
                s = s.Substring(nfi.PositiveSign.Length);
                neg = false;
            }
            else
            {
                neg = false;
            }

            if (s.Length == 0)
                throw new FormatException(Resources.GenErrStrNoDigits);

            uint[] mag = ParseRaw(s, radix);
            // A zero magnitude always maps to the shared Zero, so "-0" never produces a negative
            // zero, which would break the sign invariant.
            if (mag.Length <= 0)
                return Zero;
            return new BigInt(neg, mag);
        }
        /// <summary>Initializes a big integer from its radix representation.</summary>
        /// <param name="s">A radix representation of the big integer.</param>
        /// <param name="radix">The base of the numeral system of <c>s</c>.</param>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>radix</c> is not in the range [2,36].</exception>
        /// <exception cref="FormatException"><c>s</c> has no digit.</exception>
        public static BigInt Parse(string s, int radix)
        { return Parse(s, radix, null); }
        /// <summary>Initializes a big integer from its decimal representation.</summary>
        /// <param name="s">A decimal representation of the big integer.</param>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="FormatException"><c>s</c> has no digit.</exception>
        public static BigInt Parse(string s)
        { return Parse(s, 10); }

        // TryParse using a string

        /// <summary>Converts the specified string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A radix representation of the big integer.</param>
        /// <param name="radix">The base of the numeral system of <c>s</c>.</param>
        /// <param name="provider">An object containing the culture-specific format information. This parameter can be <c>null</c>.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><c>radix</c> is not in the range [2,36].</exception>
        public static BigInt TryParse(string s, int radix, IFormatProvider provider)
        {
            // Unlike Parse, a null string is a failure result here. A radix outside [2,36] still
            // throws.
            if (s == null)
                return null;
            if (radix < 2 || 36 < radix)
                throw Math.CreateRadixOutOfRangeException(radix);

            s = s.Trim(NumberParser.White);

            NumberFormatInfo nfi = NumberFormatInfo.GetInstance(provider);
            bool neg;
            if (s.StartsWith(nfi.NegativeSign))
            {
                s = s.Substring(nfi.NegativeSign.Length);
                neg = true;
            }
            else if (s.StartsWith(nfi.PositiveSign))
            {
                s = s.Substring(nfi.PositiveSign.Length);
                neg = false;
            }
            else
            {
                neg = false;
            }

            if (s.Length == 0)
                return null;
            uint[] mag = TryParseRaw(s, radix);
            if (mag == null)
                return null;
            // As in Parse, "-0" must become Zero rather than a negative BigInt with an empty
            // magnitude.
            if (mag.Length == 0)
                return Zero;
            return new BigInt(neg, mag);
        }
        /// <summary>Converts the specified string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A radix representation of the big integer.</param>
        /// <param name="radix">The base of the numeral system of <c>s</c>.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><c>radix</c> is not in the range [2,36].</exception>
        public static BigInt TryParse(string s, int radix)
        { return TryParse(s, radix, null); }
        /// <summary>Converts the specified string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A radix representation of the big integer.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><c>radix</c> is not in the range [2,36].</exception>
        public static BigInt TryParse(string s)
        { return TryParse(s, 10); }

        // Parse using a string

        /// <summary>Converts the specified numeric string representation to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the style elements that can be present in <c>s</c>.</param>
        /// <param name="provider">An object of type <see cref="IFormatProvider"/> that supplies culture-specific formatting information about <c>s</c>.</param>
        /// <returns>A value that is equivalent to the number specified in the <c>s</c> parameter.</returns>
        /// <exception cref="ArgumentException"><c>s</c> does not represent an integer.<br/>- or -<br/><c>s</c> is a string of NumberStyles.HexNumber</exception>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="FormatException"><c>s</c> does not represent an integer.</exception>
        public static BigInt Parse(string s, NumberStyles style, IFormatProvider provider)
        {
            // Style-based parsing goes through a decimal parser. The value is then rounded with
            // RoundingType.Unnecessary to zero fractional digits, so any nonzero fraction makes
            // the rounding fail instead of being dropped.
            NumberParser np = new NumberParser();
            np.Source = s;
            np.NumberStyles = style;
            np.FormatProvider = provider;
            if (!np.Parse())
                throw np.Exception;

            // Zero fractional digits at PrecisionStandard.Point means the result must be an exact
            // integer.
            Rounding rounding = new Rounding(
                    RoundingType.Unnecessary, PrecisionStandard.Point, 0);
            // A fractional value surfaces as OverflowException, with the rounding failure as the
            // inner exception.
            try
            { return BigDecimal.RoundStrict(np.Result, rounding).Mantissa; }
            catch (RoundingException ex)
            { throw new OverflowException(Resources.GenErrStrFrac, ex); }
        }
        /// <summary>Converts the specified numeric string representation to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the style elements that can be present in <c>s</c>.</param>
        /// <returns>A value that is equivalent to the number specified in the <c>s</c> parameter.</returns>
        /// <exception cref="ArgumentException"><c>s</c> does not represent an integer.<br/>- or -<br/><c>s</c> is a string of NumberStyles.HexNumber</exception>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="FormatException"><c>s</c> does not represent an integer.</exception>
        public static BigInt Parse(string s, NumberStyles style)
        { return Parse(s, style, null); }
        /// <summary>Converts the specified numeric string representation to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="provider">An object of type <see cref="IFormatProvider"/> that supplies culture-specific formatting information about <c>s</c>.</param>
        /// <returns>A value that is equivalent to the number specified in the <c>s</c> parameter.</returns>
        /// <exception cref="ArgumentNullException"><c>s</c> is null.</exception>
        /// <exception cref="FormatException"><c>s</c> does not represent an integer.</exception>
        public static BigInt Parse(string s, IFormatProvider provider)
        { return Parse(s, NumberStyles.Integer, provider); }

        // TryParse using a string

        /// <summary>Converts the specified numeric string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the style elements that can be present in <c>s</c>.</param>
        /// <param name="provider">An object of type <see cref="IFormatProvider"/> that supplies culture-specific formatting information about <c>s</c>.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <exception cref="ArgumentException"><c>s</c> is a string of NumberStyles.HexNumber</exception>
        /// <remarks>Unlike <see cref="Parse"/>, this method <b>never</b> throws any exceptions.</remarks>
        public static BigInt TryParse(string s, NumberStyles style, IFormatProvider provider)
        {
            // Same steps as Parse with a style, but each failure point returns null.
            NumberParser np = new NumberParser();
            np.Source = s;
            np.NumberStyles = style;
            np.FormatProvider = provider;
            if (!np.Parse())
                return null;

            Rounding rounding = new Rounding(
                    RoundingType.Unnecessary, PrecisionStandard.Point, 0);
            // A nonzero fraction yields null here instead of an exception.
            try
            { return BigDecimal.RoundStrict(np.Result, rounding).Mantissa; }
            catch (RoundingException)
            { return null; }

        }
        /// <summary>Converts the specified numeric string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the style elements that can be present in <c>s</c>.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <exception cref="ArgumentException"><c>s</c> is a string of NumberStyles.HexNumber</exception>
        /// <remarks>Unlike <see cref="Parse"/>, this method <b>never</b> throws any exceptions.</remarks>
        public static BigInt TryParse(string s, NumberStyles style)
        { return TryParse(s, style, null); }
        /// <summary>Converts the specified numeric string representation of a BigInt to its <see cref="SMath.BigInt"/> equivalent.</summary>
        /// <param name="s">A string containing the text to convert.</param>
        /// <param name="provider">An object of type <see cref="IFormatProvider"/> that supplies culture-specific formatting information about <c>s</c>.</param>
        /// <returns>A <see cref="SMath.BigInt"/> equivalent to the number contained in <c>s</c> or <c>null</c> if conversion failed.</returns>
        /// <remarks>Unlike <see cref="Parse"/>, this method <b>never</b> throws any exceptions.</remarks>
        public static BigInt TryParse(string s, IFormatProvider provider)
        { return TryParse(s, NumberStyles.Integer, provider); }

        //*** conversion from big integer to string ***

        internal static string ToRawString(uint[] v, int radix)
        {
            // Zero formats as an empty string at this level. Callers supply any "0" they need.
            if (v.Length == 0)
                return string.Empty;

            StringBuilder str = new StringBuilder(
                    EstimateLength(v.Length, radix));

            // The group length and super radix must be the pair used by ParseRaw, so that each
            // word or remainder expands to exactly one padded group.
            int group = GroupLength(radix);
            uint superRadix = SuperRadix[radix];

            int pos = v.Length;
            // For the power-of-two radixes each word maps to one group of digits. Words are
            // emitted from most significant down, each zero-padded to the full group width. For
            // radix 16 the word 0x1 becomes "00000001".
            if (superRadix == 0)
            {
                while (--pos >= 0)
                    str.Append(Math.ToString(v[pos], radix).PadLeft(group, '0'));
            }
            else
            {
                //This algorithm: O(n^2)
                v = Clone(v);
                // Repeated division by superRadix peels off one group of digits per step, least
                // significant first, so each group is inserted at the front. The copy taken above
                // keeps the caller's array intact, because Divide overwrites its input with the
                // quotient.
                while (pos > 0)
                {
                    uint rem = Divide(v, pos, superRadix, v);
                    str.Insert(0, Math.ToString(rem, radix).PadLeft(group, '0'));
                    // When the top word of the shrinking quotient reaches zero it is excluded from
                    // later divisions. The loop ends once every word is zero.
                    if (v[pos - 1] == 0)
                        pos--;
                }
            }

            //Trim 0's at the front.
            pos = 0;
            // Padding the most significant group creates leading zeros, and they are removed here.
            // The input is nonzero at this point, so at least one digit remains.
            while (pos < str.Length && str[pos] == '0')
                pos++;
            return str.ToString(pos, str.Length - pos);
        }

        /// <overloads>Returns a string representing the value.</overloads>
        /// <summary>Converts the numeric value to its equivalent string representation using the specified format.</summary>
        /// <param name="s">A numeric format string.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <returns>The string representation of the value of this instance as specified by <c>s</c>.</returns>
        /// <exception cref="FormatException"><c>s</c> does not contain a valid format specification.</exception>
        public string ToString(string s, IFormatProvider provider)
        {
            // All format handling, including a null format, is delegated to NumberFormatter.
            return new NumberFormatter().Format(s, this, provider);
        }
        /// <summary>Converts the numeric value to its equivalent string representation using the specified format.</summary>
        /// <param name="s">A numeric format string.</param>
        /// <returns>The string representation of the value of this instance as specified by <c>s</c>.</returns>
        /// <exception cref="FormatException"><c>s</c> does not contain a valid format specification.</exception>
        public string ToString(string s)
        { return ToString(s, null); }
        /// <summary>Converts the numeric value to its equivalent string representation using the specified provider.</summary>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <returns>The string representation of the value of this instance as specified by <c>s</c>.</returns>
        public string ToString(IFormatProvider provider)
        { return ToString(null, provider); }
        /// <summary>Converts the numeric value to its equivalent string representation using some common format.</summary>
        /// <returns>The string representation of the value of this instance as specified by <c>s</c>.</returns>
        public override string ToString()
        { return ToString(null, null); }

        //*** Helpers ***

        internal static uint[] ToArray(ulong v)
        {
            // Zero is the empty array, and one word is used when the high half is zero. This keeps
            // the result trimmed.
            if (v == 0)
                return ZeroArray;
            if (v <= WordMask)
                return new[] { (uint)v };
            return new[] { (uint)v, (uint)(v >> WordSize) };
        }
        internal static uint[] Clone(uint[] src)
        { return (uint[])src.Clone(); }

        /// <summary>
        /// Index and length are counted in 4-byte elements and converted to bytes for
        /// Buffer.BlockCopy. The arrays must therefore have 4-byte elements.
        /// </summary>
        internal static void Copy(Array sourceArray, int sourceIndex,
                Array destinationArray, int destinationIndex, int length)
        { Buffer.BlockCopy(sourceArray, sourceIndex << 2, destinationArray, destinationIndex << 2, length << 2); }
        /// <summary>
        /// Returns a zeroed array of the same length. The contents are not copied.
        /// </summary>
        internal static T[] New<T>(T[] array) { return new T[array.Length]; }
        /// <summary>
        /// A new zeroed array is allocated only when the length differs. Otherwise the same array
        /// comes back with its old contents. This lets callers pass ZeroArray as a scratch argument
        /// to request a fresh result.
        /// </summary>
        internal static T[] Resize<T>(T[] array, int newLength)
        {
            if (array.Length != newLength)
                return new T[newLength];
            return array;
        }

        /// <summary>Trim the tail 0's.</summary>
        /// <param name="v">Array of the internal form.</param>
        /// <returns>The trimmed array; <c>v</c> itself if nothing is removed.</returns>
        /// <remarks>
        /// This method removes the ending 0's of <c>v</c>.
        /// </remarks>
        internal static uint[] Trim(uint[] v)
        {
            // Scans down past zero words. When every word is zero, len ends at -1 and the array is
            // resized to length 0.
            int len = v.Length;
            while (--len >= 0 && v[len] == 0) { }
            // Array.Resize leaves the array unchanged when the length already matches. Callers
            // compare the result with the input to learn whether nothing was removed, and they
            // rely on that.
            Array.Resize(ref v, len + 1);
            return v;
        }

        /// <summary>Append one element to the end.</summary>
        /// <param name="v">An array.</param>
        /// <returns>The expanded array.</returns>
        /// <remarks>
        /// The value of the new element is undefined.<br/>
        /// This may be used to manage the over- or underflow in an arithmetic operation.
        /// </remarks>
        internal static T[] Expand<T>(T[] v)
        {
            // The added element is the new last index. Add relies on it to hold the final carry
            // word.
            Array.Resize(ref v, v.Length + 1);
            return v;
        }

        /// <summary>Minimal length (exclude heading zeros) of e in binary form.</summary>
        internal static int CountBitLength(uint v)
        {
            //Find the max bit.
            //binary-decision tree
            if (v < 0x10000)
            {
                if (v < 0x100)
                {
                    if (v < 0x10)
                    {
                        if (v < 4)
                        {
                            //0-3
                            if (v < 2)
                                //0-1
                                return (int)v;
                            else
                                //2-3
                                return 2;
                        }
                        else
                        {
                            //4-F
                            if (v < 8)
                                //4-7
                                return 3;
                            else
                                //8-F
                                return 4;
                        }
                    }
                    else
                    {
                        //10-FF
                        if (v < 0x40)
                        {
                            //10-3F
                            if (v < 0x20)
                                //10-1F
                                return 5;
                            else
                                //20-3F
                                return 6;
                        }
                        else
                        {
                            //40-FF
                            if (v < 0x80)
                                //40-7F
                                return 7;
                            else
                                //80-FF
                                return 8;
                        }
                    }
                }
                else
                {
                    //100-FFFF
                    if (v < 0x1000)
                    {
                        //100-FFF
                        if (v < 0x400)
                        {
                            //100-3FF
                            if (v < 0x200)
                                //100-1FF
                                return 9;
                            else
                                //200-3FF
                                return 10;
                        }
                        else
                        {
                            //400-FFF
                            if (v < 0x800)
                                //400-7FF
                                return 11;
                            else
                                //800-FFF
                                return 12;
                        }
                    }
                    else
                    {
                        //1000-FFFF
                        if (v < 0x4000)
                        {
                            //1000-3FFF
                            if (v < 0x2000)
                                //1000-1FFF
                                return 13;
                            else
                                //2000-3FFF
                                return 14;
                        }
                        else
                        {
                            //4000-FFFF
                            if (v < 0x8000)
                                //4000-7FFF
                                return 15;
                            else
                                //8000-FFFF
                                return 16;
                        }
                    }
                }
            }
            else
            {
                //10000-FFFFFFFF
                if (v < 0x1000000)
                {
                    //10000-FFFFFF
                    if (v < 0x100000)
                    {
                        //10000-FFFFF
                        if (v < 0x40000)
                        {
                            //10000-3FFFF
                            if (v < 0x20000)
                                //10000-1FFFF
                                return 17;
                            else
                                //20000-3FFFF
                                return 18;
                        }
                        else
                        {
                            //40000-FFFFF
                            if (v < 0x80000)
                                //40000-7FFFF
                                return 19;
                            else
                                //80000-FFFFF
                                return 20;
                        }
                    }
                    else
                    {
                        //100000-FFFFFF
                        if (v < 0x400000)
                        {
                            //100000-3FFFFF
                            if (v < 0x200000)
                                //100000-1FFFFF
                                return 21;
                            else
                                //200000-3FFFFF
                                return 22;
                        }
                        else
                        {
                            //400000-FFFFFF
                            if (v < 0x800000)
                                //400000-7FFFFF
                                return 23;
                            else
                                //800000-FFFFFF
                                return 24;
                        }
                    }
                }
                else
                {
                    //1000000-FFFFFFFF
                    if (v < 0x10000000)
                    {
                        //1000000-FFFFFFF
                        if (v < 0x4000000)
                        {
                            //1000000-3FFFFFF
                            if (v < 0x2000000)
                                //1000000-1FFFFFF
                                return 25;
                            else
                                //2000000-3FFFFFF
                                return 26;
                        }
                        else
                        {
                            //4000000-FFFFFFF
                            if (v < 0x8000000)
                                //4000000-7FFFFFF
                                return 27;
                            else
                                //8000000-FFFFFFF
                                return 28;
                        }
                    }
                    else
                    {
                        //10000000-FFFFFFFF
                        if (v < 0x40000000)
                        {
                            //10000000-3FFFFFFF
                            if (v < 0x20000000)
                                //10000000-1FFFFFFF
                                return 29;
                            else
                                //20000000-3FFFFFFF
                                return 30;
                        }
                        else
                        {
                            //40000000-FFFFFFFF
                            if (v < 0x80000000)
                                //40000000-7FFFFFFF
                                return 31;
                            else
                                //80000000-FFFFFFFF
                                return 32;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Bit length of a trimmed magnitude: the bits of the top word plus 32 per lower word. For
        /// { 0, 1 } the result is 1 + 32 = 33. A zero top word would understate the length.
        /// </summary>
        internal static long CountBitLength(uint[] v)
        {
            int n = v.Length - 1;
            if (n >= 0)
                return CountBitLength(v[n]) + ((long)n << WordSizeSize);
            return 0;
        }

        internal static int CountBitPopulation(uint v)
        {
            //0101
            v -= (v >> 1) & 0x55555555;
            //0011
            v = (v & 0x33333333) + ((v >> 2) & 0x33333333);
            //0001//0101 -> 0100//0100
            v = (v + (v >> 4)) & 0x0F0F0F0F;
            //0100 00XX
            v += v >> 8;
            // After the two folds the low byte holds the sum of all four byte counts. The upper
            // bytes hold partial sums, which the mask discards.
            v += v >> 16;
            // Six bits are enough because the largest count is 32.
            return (int)v & 0x3F; //Max value = 32.
        }

        /// <summary>True if v is 2^n, n>=0.</summary>
        internal static bool IsPowerOf2(uint v)
        { return v != 0 && ((~v + 1) & v) == v; }
        /// <summary>True if v is 2^n, n>=0.</summary>
        internal static bool IsPowerOf2(uint[] v)
        {
            // Every word below the top must be zero, and the top word must hold a single bit. The
            // empty magnitude is not a power of two.
            if (v.Length == 0)
                return false;
            int n = v.Length - 1;
            while (--n >= 0)
                if (v[n] != 0)
                    return false;
            return IsPowerOf2(v[v.Length - 1]);
        }

        internal static int FindLowestBitIndex(uint v) //v != 0
        { return CountBitLength(v & ~(v) + 1) - 1; }
        /// <summary>
        /// Returns -1 for zero. Otherwise the array holds a nonzero word, so the scan for the first
        /// nonzero word stops within bounds.
        /// </summary>
        internal static long FindLowestBitIndex(uint[] v)
        {
            if (v.Length == 0)
                return -1;
            else
            {
                int n;
                for (n = 0; v[n] == 0; n++) { }
                // Word index times 32 plus the bit index inside that word. For { 0, 8 } the result
                // is 32 + 3 = 35.
                return FindLowestBitIndex(v[n]) + ((long)n << WordSizeSize);
            }
        }

        internal static bool IsZero(uint[] v)
        {
            int n = v.Length;
            while (--n >= 0)
                if (v[n] != 0)
                    return false;
            return true;
        }
        /// <summary>
        /// Compares magnitudes. This is correct only for trimmed arrays, where a longer array is
        /// always the larger value.
        /// </summary>
        internal static int Compare(uint[] v1, uint[] v2)
        {
            // The same array reference is trivially equal, which skips the scan for shared arrays
            // such as OneArray.
            if (v1 == v2) //v1.EQ(v2)
                return 0;
            if (v1.Length != v2.Length)
            {
                if (v1.Length <= v2.Length)
                    return -1;
                else
                    return 1;
            }
            for (int n = v1.Length - 1; n >= 0; n--)
            {
                if (v1[n] != v2[n])
                {
                    if (v1[n] <= v2[n])
                        return -1;
                    else
                        return 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Only the empty or one-word magnitude can be at most a uint. Any longer trimmed array is
        /// larger.
        /// </summary>
        internal static int Compare(uint[] v1, uint v2)
        {
            switch (v1.Length)
            {
                case 0:
                    return (v2 == 0) ? 0 : -1;
                case 1:
                    if (v1[0] == v2)
                        return 0;
                    if (v1[0] <= v2)
                        return -1;
                    else
                        return 1;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Two's complement of v into r: invert each word, then add one with the carry rippling
        /// upward. r may be v itself. If r is longer than v, its extra words are not cleared by the
        /// inversion loop.
        /// </summary>
        internal static uint[] Negate(uint[] v, uint[] r)
        {
            int n = v.Length;
            while (--n >= 0)
                r[n] = ~v[n];
            // The +1 stops at the first word that does not wrap to zero. The carry out of an
            // all-zero input is discarded, so 0 negates to 0.
            for (int i = 0; i < r.Length; i++)
                if (++r[i] != 0)
                    break;

            return r;
        }

        /// <summary>Calculates v1 &lt;&lt; amount.</summary>
        /// <remarks>The result may be 0 (an array of length 0).<br/>If amount is 0, <c>v</c> itself is returned.</remarks>
        internal static uint[] ShiftLeft(uint[] v, long amount, uint[] r)
        {
            // A zero shift or zero value returns the input array itself, not r. Callers must not
            // write into the result assuming it is a fresh array.
            if (amount == 0 || v.Length == 0)
                return v;
            // The shift is split into whole words and a bit count in 0 to 31. The checked cast
            // turns an absurd shift into OverflowException instead of a wrapped size.
            int elementShift = checked((int)(amount >> WordSizeSize));
            int bitShift = (int)amount & WordSizeMask;
            // With no bit shift, the words just move up. Resize hands back a zeroed array whenever
            // the length changes, so the vacated low words are zero.
            if (bitShift == 0)
            {
                r = Resize(r, v.Length + elementShift);
                Copy(v, 0, r, elementShift, v.Length);
                return r;
            }
            int pos = v.Length;
            uint v0 = v[--pos];
            // Decides whether the top word's high bits spill into an extra word. For example
            // 0x80000000 << 1 needs one more word.
            bool carry = (ulong)v0 << (int)bitShift > WordMask;
            int destPos = v.Length + elementShift + (carry ? 1 : 0);
            int bitRevShift = WordSize - bitShift;
            r = Resize(r, destPos);
            if (carry)
                r[--destPos] = v0 >> bitRevShift;
            // Each output word joins the low part of the higher input word with the high part of
            // the next lower word. It is filled from the top down, so r may alias v only when the
            // sizes line up.
            while (pos > 0)
            {
                r[--destPos] = (v0 << bitShift) | ((v0 = v[--pos]) >> bitRevShift);
            }
            // The lowest shifted word takes no bits from below.
            r[--destPos] = v0 << bitShift;
            return r;
        }
        /// <summary>Calculates v1 &gt;&gt; amount.</summary>
        /// <remarks>The result may be 0 (an array of length 0).<br/>If amount is 0, <c>v</c> itself is returned.</remarks>
        internal static uint[] ShiftRight(uint[] v, long amount, uint[] r)
        {
            // As in ShiftLeft, a zero shift or zero value returns v itself.
            if (amount == 0 || v.Length == 0)
                return v;
            // Math.Reduce clamps the word shift to int. A shift past the whole value always gives
            // ZeroArray.
            int elementShift = Math.Reduce(amount >> WordSizeSize);
            int bitShift = (int)amount & WordSizeMask;
            if (elementShift >= v.Length)
                return ZeroArray;
            if (bitShift == 0)
            {
                r = Resize(r, v.Length - elementShift);
                Copy(v, elementShift, r, 0, r.Length);
                return r;
            }
            int pos = v.Length;
            uint v0 = v[--pos];
            // When the top word shifts to zero, the result is one word shorter. This keeps it
            // trimmed without a separate Trim call.
            bool carry = v0 >> bitShift == 0;
            int destPos = v.Length - elementShift + (carry ? -1 : 0);
            int bitRevShift = WordSize - bitShift;
            r = Resize(r, destPos);
            if (!carry)
                r[--destPos] = v0 >> bitShift;
            // Each output word joins the high bits of the next higher input word, moved down, with
            // this word's remaining bits.
            while (destPos > 0)
            {
                r[--destPos] = (v0 << bitRevShift) | ((v0 = v[--pos]) >> bitShift);
            }
            return r;
        }

        /// <returns><c>r</c></returns>
        internal static uint[] And(uint[] v1, uint[] v2, bool v2neg, uint[] r)
        {
            // 0 & x = 0
            int i = v2.Length - 1;
            while (i >= 0)
            {
                r[i] = v1[i] & v2[i];
                i--;
            }
            if (v2neg && v1 != r)
                Copy(v1, v2.Length, r, v2.Length, v1.Length - v2.Length);
            return r;
        }
        /// <summary>
        /// Above v2's length, a negative v2 forces all ones, while a nonnegative v2 leaves v1's
        /// words as they are.
        /// </summary>
        internal static uint[] Or(uint[] v1, uint[] v2, bool v2neg, uint[] r)
        {
            int i = v2.Length - 1;
            while (i >= 0)
            {
                r[i] = v1[i] | v2[i];
                i--;
            }
            if (v2neg)
                for (i = v2.Length; i < v1.Length; i++)
                    r[i] = WordMax;
            else if (v1 != r)
                Copy(v1, v2.Length, r, v2.Length, v1.Length - v2.Length);
            return r;
        }
        /// <summary>
        /// Above v2's length, a negative v2 inverts v1's words, while a nonnegative v2 copies them.
        /// </summary>
        internal static uint[] Xor(uint[] v1, uint[] v2, bool v2neg, uint[] r)
        {
            int i = v2.Length - 1;
            while (i >= 0)
            {
                r[i] = v1[i] ^ v2[i];
                i--;
            }
            if (v2neg)
                for (i = v2.Length; i < v1.Length; i++)
                    r[i] = ~v1[i];
            else if (v1 != r)
                Copy(v1, v2.Length, r, v2.Length, v1.Length - v2.Length);
            return r;
        }

        /// <summary>Calculates v1 + v2</summary>
        /// <param name="v2">must be &lt;= v1 in "lenght ascending order".</param>
        /// <returns>r</returns>
        internal static uint[] Add(uint[] v1, uint[] v2, uint[] r)
        {
            //SLOW
            //Caller should be sure that: v1.Length >= v2.Length
            int i = 0;
            ulong l = 0;
            while (i < v2.Length)
            {
                // l carries at most 1 between steps. The sum of two words plus a carry fits in 64
                // bits.
                l = (l >> WordSize) + v1[i] + v2[i];
                r[i++] = (uint)l;
            }
            while (i < v1.Length)
            {
                l = v1[i] + (l >> WordSize);
                r[i++] = (uint)l;
            }
            if (l > WordMask)
            {
                r = Expand(r);
                r[i] = 1;
            }
            return r;
        }
        /// <summary>
        /// Orders the operands so the longer one drives the loop, and allocates a fresh result of
        /// that length.
        /// </summary>
        internal static uint[] Add(uint[] v1, uint[] v2)
        {
            if (v1.Length < v2.Length)
                return Add(v2, v1, New(v2));
            else
                return Add(v1, v2, New(v1));
        }

        /// <summary>Calculates v1 + v2</summary>
        /// <returns>r</returns>
        internal static uint[] Add(uint[] v1, uint v2, uint[] r)
        {
            ulong l = v2;
            int i = 0;
            // l starts as v2, and after each word only the carry, 0 or 1, stays in l.
            for (; l > 0 && i < r.Length; l >>= WordSize, i++)
                r[i] = (uint)(l += v1[i]);
            // A carry left after the last word means the value grew by one word, for example {
            // 0xFFFFFFFF } + 1 = { 0, 1 }. The result then lives in a new array returned from
            // Expand.
            if (l > 0)
            {
                r = Expand(r);
                r[i] = 1;
            }
            else if (v1 != r)
                Copy(v1, i, r, i, r.Length - i);

            return r;
        }

        /// <summary>Calculates v1 - v2</summary>
        /// <returns>r</returns>
        internal static uint[] Subtract(uint[] v1, uint[] v2, uint[] r)
        {
            //SLOW
            //caller should be sure that: Compare(v1, v2) == 1
            int n = 0;
            long l = 0;
            while (n < v2.Length)
            {
                // The arithmetic shift of a negative l propagates the borrow as -1 into the next
                // step.
                l = (l >> WordSize) + v1[n] - v2[n];
                r[n++] = (uint)l;
            }
            // A pending borrow runs up through v1's zero words, turning each into 0xFFFFFFFF, and
            // stops after decrementing the first nonzero word.
            if (l < 0)
                do
                    r[n] = v1[n] - 1;
                while (v1[n++] == 0);
            // Words above the borrow chain are unchanged and need copying only into a separate r.
            if (v1 != r)
                Copy(v1, n, r, n, v1.Length - n);
            return r;
        }

        /// <summary>Calculates v1 - v2</summary>
        /// <returns>r</returns>
        internal static uint[] Subtract(uint[] v1, uint v2, uint[] r)
        {
            int n = 1;
            long l = (long)v1[0] - (long)v2;
            r[0] = (uint)l;
            if (l < 0)
                do
                    r[n] = v1[n] - 1;
                while (v1[n++] == 0);
            if (v1 != r)
                Copy(v1, n, r, n, v1.Length - n);
            return r;
        }

        /// <summary>Calculates v1 * v2</summary>
        internal static uint[] Multiply(uint[] v1, uint[] v2)
        {
            int len1 = v1.Length, len2 = v2.Length;

            if (v1 == v2)
                return Square(v1);

            if (len1 <= 1)
            {
                if (len1 == 0)
                    return ZeroArray;
                else
                    return Trim(Multiply(v2, v1[0], null));
            }
            else if (len2 <= 1)
            {
                if (len2 == 0)
                    return ZeroArray;
                else
                    return Trim(Multiply(v1, v2[0], null));
            }

            // The product of lengths m and n fits in m + n words. At most the top word may come
            // out zero, and Trim removes it.
            var r = new uint[v1.Length + v2.Length];

            for (int pos1 = 0; pos1 < len1; pos1++)
            {
                ulong a = v1[pos1];
                ulong carry = 0;
                int starPos = pos1, pos2 = 0;
                while (pos2 < len2)
                {
                    // a * word + r[k] + carry stays below 2^64, since (2^32 - 1)^2 + 2 * (2^32 -
                    // 1) = 2^64 - 1.
                    carry = (carry >> WordSize) + r[starPos] + a * v2[pos2];
                    r[starPos] = (uint)carry;
                    pos2++;
                    starPos++;
                }
                // The row's final carry lands in a word that no earlier row has written, so a
                // plain store is enough.
                r[starPos] = (uint)(carry >> WordSize);
            }

            return Trim(r);
        }

        /// <returns>Returns <c>r</c>.</returns>
        internal static uint[] Multiply(uint[] v1, uint v2, uint[] r)
        {
            if (v2 == 1)
            {
                if (v1 != r)
                {
                    if (r == null)
                        r = v1;
                    else
                        Copy(v1, 0, r, 0, v1.Length);
                }
                return r;
            }
            if (r == null)
                r = new uint[v1.Length + 1];

            ulong c = 0, v2l = v2;
            int n = v1.Length, i = 0;
            while (i < n)
            {
                c = (c >> WordSize) + (ulong)v1[i] * v2l;
                r[i++] = (uint)c;
            }
            // After the loop c holds the top carry. It is stored only when nonzero, so a new r
            // keeps a zero top word that callers trim.
            c >>= WordSize;
            if (c != 0)
                r[i] = (uint)c;
            return r;
        }

        /// <returns>Returns <c>r</c>.</returns>
        internal static uint[] Square(uint[] v) //Almost same source as Multiply().
        { //SLOW
            int len = v.Length;
            if (len <= 1)
            {
                if (len == 0)
                    return ZeroArray;
                else
                    return ToArray((ulong)v[0] * v[0]);
            }
            // A square of n words fits in 2n words. The cross-product pass never touches r[0], so
            // it stays zero until the diagonal pass.
            var r = new uint[v.Length * 2];
            ulong carry;
            int pos1;
            for (pos1 = 1; pos1 < len; pos1++)
            {
                ulong a = v[pos1];
                int pos2 = 0, starPos = pos1;
                carry = 0;
                do
                {
                    carry = (carry >> WordSize) + r[starPos] + (a * v[pos2]);
                    r[starPos++] = (uint)carry;
                    pos2++;
                    //Precalculating for pos2 = pos1 is not effective
                    //because time to calculate is short enough for CPU,
                    //while the pre-step takes at least 12-16 CLK instead.
                } while (pos2 < pos1);
                r[starPos] = (uint)(carry >> WordSize);
            }
            // Doubles all cross products in place. 2 * sum(v[i] * v[j]) < v^2 <= 2^(64n), so no
            // bit is lost off the top of the 2n words.
            ShiftLeft(r, 1, r);
            carry = 0;
            pos1 = 0;
            int starPos2 = 0;
            // Adds v[i]^2 at word offset 2i. The carry is pushed through the following word in the
            // same step.
            while (pos1 < len)
            {
                ulong a = v[pos1];
                carry = (carry >> WordSize) + r[starPos2] + (a * a);
                r[starPos2++] = (uint)carry;
                carry = (carry >> WordSize) + r[starPos2];
                r[starPos2++] = (uint)carry;
                pos1++;
            }

            return Trim(r);
        }

        /// <summary>Divide v1 by v2.</summary>
        /// <param name="q">The quotient part of the result.</param>
        /// <param name="r">The remainder part of the result.</param>
        internal static void Divide(uint[] v, uint[] d,
                out uint[] q, out uint[] r)
        { //SLOW
            if (v.Length == 0)
            {
                q = r = ZeroArray;
                return;
            }
            // A one-word divisor takes the single-word path. The caller must already have rejected
            // a zero divisor, because d[0] is read here.
            if (d.Length <= 1)
            {
                q = New(v);
                uint rem = Divide(v, d[0], q);
                r = rem != 0 ? new[] { rem } : ZeroArray;
                return;
            }
            switch (Compare(v, d))
            {
                // When v < d, the remainder is v itself, the caller's array, so the result must
                // not be modified.
                case -1:
                    q = ZeroArray;
                    r = v;
                    return;
                case 0:
                    q = OneArray;
                    r = ZeroArray;
                    return;
                default:
                    // The long division leaves the remainder in its first argument, so it works on
                    // a copy. The quotient has alen - blen + 1 words.
                    r = Clone(v);
                    //SLOW
                    q = new uint[r.Length - d.Length + 1];
                    Divide(r, d, q);
                    return;
            }
        }

        /// <summary>Divide v1 by v2.</summary>
        /// <param name="q">The quotient part of the result.</param>
        /// <remarks>[Caution]
        /// This function modifies v1; the remainder is left in v1.</remarks>
        internal static void Divide(uint[] v1, uint[] v2, uint[] q)
        { //SLOW
            //calculates v1 / v2 by long division,
            //estimating each quotient digit from the normalized top bits of v2.
            int alen = v1.Length, blen = v2.Length, qlen = alen - blen + 1;
            //The top bits of v2, normalized and rounded up.
            ulong top = v2[blen - 1], head = 0;
            // top holds the 32 highest bits of v2, shifted so that its top bit is set, with the
            // next word's bits below. Adding 1 makes top larger than the true prefix of v2, so
            // head / top never overestimates a quotient digit.
            int rshift = CountBitLength((uint)top);
            int shift = WordSize - rshift;
            top <<= shift;
            // A shift of exactly 32 is not representable for uint, so the neighbour word is merged
            // only when the top word is not already full.
            if (rshift < WordSize)
                top |= v2[blen - 2] >> rshift;
            top++;
            int qpos = qlen - 1, vpos = alen - 1;

            while (qpos >= 0)
            {
                // head is the remainder's leading window at the current position, aligned with the
                // same shift as top.
                head = ((head << WordSize) | v1[vpos]) << shift;
                if (rshift < WordSize)
                    head |= v1[vpos - 1] >> rshift;
                // Because top is rounded up, one estimate can fall short. The loop subtracts b *
                // v2 and estimates again until the window is below top.
                while (head >= top)
                {
                    ulong b = head / top, borrow = 0;
                    for (int n = 0, pos = qpos; n < blen; n++, pos++)
                    {
                        // borrow accumulates b * v2[n] plus the borrow carried from the previous
                        // word. diff is negative when the low part exceeds v1[pos], and that adds
                        // one to the carried borrow.
                        borrow += b * v2[n];
                        long diff = v1[pos] - (long)(borrow & WordMask);
                        v1[pos] = (uint)diff;
                        borrow >>= WordSize;
                        if (diff < 0)
                            borrow++;
                    }
                    if (borrow > 0)
                    {
                        // Whatever borrow is left comes out of the word just above the window.
                        // That word then rejoins head for the next estimate.
                        v1[vpos + 1] -= (uint)borrow;
                        head = (((ulong)v1[vpos + 1] << WordSize) | v1[vpos]) << shift;
                    }
                    else
                    {
                        head = (ulong)v1[vpos] << shift;
                    }
                    if (rshift < WordSize)
                        head |= v1[vpos - 1] >> rshift;
                    // Partial estimates for the same digit are summed into q[qpos].
                    q[qpos] += (uint)b;
                }
                //The estimate may leave one more v2 to subtract.
                bool subtract = true;
                // Compares the remainder window with v2 from the top word down. If they are equal,
                // subtract stays true.
                for (int n = blen - 1, pos = vpos; n >= 0; n--, pos--)
                {
                    if (v1[pos] != v2[n])
                    {
                        subtract = v1[pos] > v2[n];
                        break;
                    }
                }
                if (subtract)
                {
                    long diff = 0;
                    for (int n = 0, pos = qpos; n < blen; n++, pos++)
                    {
                        // Plain multiword subtraction of v2. The check above guarantees the window
                        // is at least v2, so the final borrow cancels out.
                        diff = (diff >> WordSize) + v1[pos] - v2[n];
                        v1[pos] = (uint)diff;
                    }
                    q[qpos]++;
                }
                head = v1[vpos];
                vpos--;
                qpos--;
            }
        }

        /// <summary>Divide v1 by v2.</summary>
        /// <returns>Returns the remainder.</returns>
        internal static uint Divide(uint[] v1, uint v2, uint[] q)
        {
            return Divide(v1, v1.Length, v2, q);
        }
        internal static uint Divide(
                uint[] v1, int v1len, uint v2, uint[] q)
        {
            //SLOW

            if (v2 == 1)
            {
                // Dividing by 1 copies v1 into q and leaves no remainder.
                if (v1 != q)
                    Copy(v1, 0, q, 0, v1len);
                return 0;
            }
            ulong r = 0;
            int n1 = v1len;
            while (--n1 >= 0)
            {
                // r < v2 before this step, so (r << 32) | word < v2 * 2^32. The quotient word
                // therefore fits in 32 bits.
                r = (r << WordSize) | v1[n1];
                q[n1] = (uint)(r / v2);
                r %= v2;
            }
            return (uint)r;
        }

        internal static uint[] Gcd(uint[] v1, uint v2)
        {
            // gcd(x, 0) = x, and the array comes back unchanged, not copied.
            if (v2 == 0)
                return v1;
            switch (v1.Length)
            {
                case 0:
                    return ToArray(v2);
                case 1:
                    return ToArray(Math.Gcd(v1[0], v2));
                // Reduces v1 modulo v2 to one word first, then finishes with the word-sized
                // Math.Gcd. The quotient goes into a new array so v1 is not overwritten.
                default: //2 or more
                    //Evade overwriting of v1
                    return ToArray(Math.Gcd(Divide(v1, v2, New(v1)), v2));
            }
        }
        internal static uint[] Gcd(uint[] v1, uint[] v2)
        {
            uint[] temp;

            // The larger magnitude goes first, so each division step divides the larger by the
            // smaller.
            if (Compare(v1, v2) < 0)
            {
                temp = v1; v1 = v2; v2 = temp;
            }

            if (v2.Length == 0)
                return v1;

            // One quotient buffer, as long as the largest operand, serves every step, because only
            // the remainders are used. Divide requires this buffer to be zeroed.
            uint[] quot = New(v1);

            //Evade overwriting of v1 and v2
            v1 = Clone(v1);
            v2 = Clone(v2);

            // Euclid's algorithm: (a, b) becomes (b, a mod b), switching to the one-word routine
            // once the divisor fits in a word.
            do
            {
                if (v2.Length == 1)
                    return Gcd(v1, v2[0]);
                // The remainder is left in v1. Trimming it keeps the lengths correct for the
                // comparisons in the next step.
                Divide(v1, v2, quot);
                temp = Trim(v1);
                v1 = v2;
                v2 = temp;
            } while (v2.Length > 0);
            return v1;
        }

        /// <summary>
        /// Integer square root of one word by Newton's method. It starts at or above the root, and
        /// 65535 bounds the root of any uint. Iterates fall monotonically until one fails to
        /// decrease, and the last decreasing value is the floor of the root.
        /// </summary>
        internal static uint Sqrt(uint v)
        {
            //FAST(Newton's algorithm.)
            uint ret2;
            //Max of sqrt(4294967295) is 65535.
            uint ret1 = System.Math.Min(65535u, v);
            do
            {
                ret2 = ret1;
                ret1 = (ret1 + v / ret1) >> 1;
            } while (ret2 > ret1);

            return ret2;
        }
        /// <summary>
        /// One Newton step around a recursive estimate. With a = v &gt;&gt; 2n and s = isqrt(a),
        /// the result is ((s &lt;&lt; n) + (v &gt;&gt; n) / s) / 2. It can exceed the true root by
        /// one, so public callers check it and correct it.
        /// </summary>
        internal static uint[] Sqrt(uint[] v)
        {
            //VERYSLOW(divide * log_iterative)

            //a = m*2^n; i.e.
            //n = floor(log_2(a) / 4) * 2
            //m = a / (2^n)

            if (v.Length <= 1)
            {
                if (v.Length == 0)
                    return v;
                else
                    return new[] { Sqrt(v[0]) };
            }
            // n is about a quarter of the bit length. This roughly halves the size of the
            // recursive argument at each level.
            long n = (CountBitLength(v) + 1) >> 2; //SLOW
            uint[] s = Sqrt(ShiftRight(v, n << 1, ZeroArray));
            uint[] rem1 = ShiftLeft(s, n, ZeroArray);
            uint[] rem2 = ShiftRight(v, n, ZeroArray);
            // Only the quotient is needed. The remainder is discarded.
            Divide(rem2, s, out rem2, out var _); //36%
            rem2 = Trim(rem2);
            // Add requires the longer operand first and writes into it.
            s = rem1.Length >= rem2.Length ?
                    Add(rem1, rem2, rem1) : Add(rem2, rem1, rem2);
            return ShiftRight(s, 1, s);
        }

        #region IEquatable<BigInt> メンバ

        /// <overloads>Indicates whether the current instance is equal to another big integer.</overloads>
        /// <summary>Indicates whether the current instance is equal to another big integer.</summary>
        /// <param name="v">A big integer to compare with.</param>
        /// <returns>True if <c>v</c> has the same value as the current instance.</returns>
        public bool Equals(BigInt v)
        { return v != null && neg == v.neg && Compare(mag, v.mag) == 0; }

        /// <summary>Indicates whether the current instance is equal to a specified object.</summary>
        /// <param name="obj">An object to compare with.</param>
        /// <returns>True if <c>obj</c> is a BigInt and has the same value as the current instance.</returns>
        public override bool Equals(object obj)
        { return Equals(obj as BigInt); }
        /// <summary>Indicates whether two BigInts are equal.</summary>
        /// <returns>True if <c>v1</c> and <c>v2</c> have the same value. Both of them can be null.</returns>
        public static bool Equals(BigInt v1, BigInt v2)
        {
            // The object casts avoid calling the overloaded == operator, which calls back into
            // this method.
            if ((object)v1 != null)
                return v1.Equals(v2);
            else
                return ((object)v2 == null);
        }

        /// <summary>Indicates whether two BigInts are equal.</summary>
        /// <returns>True if <c>v1</c> and <c>v2</c> have the same value. Both of them can be null.</returns>
        public static bool operator ==(BigInt v1, BigInt v2)
        { return Equals(v1, v2); }
        /// <summary>Indicates whether two BigInts are not equal.</summary>
        /// <returns>True if <c>v1</c> or <c>v2</c> have different values. Both of them can be null.</returns>
        public static bool operator !=(BigInt v1, BigInt v2)
        { return !Equals(v1, v2); }

        //*** unsigned 32 bit int ***

        /// <summary>Indicates whether the specified BigInt and uint are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public bool Equals(uint v)
        {
            if (neg)
                return false;

            // A trimmed magnitude longer than one word can never equal a 32-bit value.
            switch (mag.Length)
            {
                case 0:
                    return v == 0;
                case 1:
                    return v == mag[0];
                default:
                    return false;
            }
        }
        /// <summary>Indicates whether the specified BigInt and uint are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public static bool Equals(BigInt v1, uint v2)
        { return (object)v1 != null && v1.Equals(v2); }
        /// <summary>Indicates whether the specified BigInt and uint are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public static bool operator ==(BigInt v1, uint v2)
        { return Equals(v1, v2); }
        /// <summary>Indicates whether the specified uint and BigInt are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public static bool operator ==(uint v1, BigInt v2)
        { return Equals(v2, v1); }
        /// <summary>Indicates whether the specified BigInt and uint are not equal.</summary>
        /// <returns>True if <c>v1</c> does not equal <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public static bool operator !=(BigInt v1, uint v2)
        { return !Equals(v1, v2); }
        /// <summary>Indicates whether the specified uint and BigInt are not equal.</summary>
        /// <returns>True if <c>v1</c> does not equal <c>v2</c>.</returns>
        [CLSCompliant(false)]
        public static bool operator !=(uint v1, BigInt v2)
        { return !Equals(v2, v1); }

        //*** 32 bit int

        /// <summary>Indicates whether the specified BigInt and int are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        public bool Equals(int v)
        {
            // The signs must match, and the magnitude then has to equal |v|. Math.AbsUInt also
            // covers int.MinValue, whose magnitude 2^31 fits in a uint.
            if (neg != (v < 0))
                return false;
            switch (mag.Length)
            {
                case 0:
                    return v == 0;
                case 1:
                    return mag[0] == Math.AbsUInt(v);
                default:
                    return false;
            }
        }
        /// <summary>Indicates whether the specified BigInt and int are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        public static bool Equals(BigInt v1, int v2)
        { return (object)v1 != null && v1.Equals(v2); }
        /// <summary>Indicates whether the specified BigInt and int are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        public static bool operator ==(BigInt v1, int v2)
        { return Equals(v1, v2); }
        /// <summary>Indicates whether the specified int and BigInt are equal.</summary>
        /// <returns>True if <c>v1</c> equals <c>v2</c>.</returns>
        public static bool operator ==(int v1, BigInt v2)
        { return Equals(v2, v1); }
        /// <summary>Indicates whether the specified BigInt and int are not equal.</summary>
        /// <returns>True if <c>v1</c> does not equal <c>v2</c>.</returns>
        public static bool operator !=(BigInt v1, int v2)
        { return !Equals(v1, v2); }
        /// <summary>Indicates whether the specified int and BigInt are not equal.</summary>
        /// <returns>True if <c>v1</c> does not equal <c>v2</c>.</returns>
        public static bool operator !=(int v1, BigInt v2)
        { return !Equals(v2, v1); }

        #endregion

        /// <summary>Outputs the hash code of the instance.</summary>
        /// <remarks>"a == b" and "a.Equals(b) == true" mean that "a.GetHashCode() == b.GetHashCode()"</remarks>
        public override int GetHashCode()
        {
            // Equal values have identical trimmed magnitudes and signs, so this stays consistent
            // with Equals. The multiply and fold mix every word into the hash.
            int hash = 0;
            foreach (uint el in mag)
            {
                hash *= 8191;
                hash ^= hash >> 17;
                hash = unchecked(hash + (int)el);
            }
            // Negating keeps 5 and -5 from sharing a hash in most cases. Zero gives 0 either way.
            return neg ? -hash : hash;
        }

        //*************************************************************************
        //Comparison
        #region IComparable<BigInt> Members

        // (*** ) ---> in IConvertible Members region

        /// <summary>Compares the absolute values of two big integers.</summary>
        /// <returns>-1 if abs(v1) is less, 0 if equal, 1 if abs(v1) is greater.</returns>
        public static int CompareAbs(BigInt v1, BigInt v2)
        {
            // A null counts as greater than any value here. This is the opposite of
            // Compare(BigInt, BigInt), where a null sorts first.
            if (v1 == null)
            {
                if ((object)v2 != null)
                    return 1;
                return 0;
            }
            if (v2 == null)
                return -1;
            return Compare(v1.mag, v2.mag);
        }
        /// <summary>Compares the absolute values of a big integer and @uint.</summary>
        /// <returns>-1 if abs(v1) &lt; v2, 0 if abs(v1) == v2, 1 if abs(v1) &gt; v2.</returns>
        [CLSCompliant(false)]
        public static int CompareAbs(BigInt v1, uint v2)
        {
            // A null v1 gives 1 here as well.
            if (v1 == null)
                return 1;
            switch (v1.mag.Length)
            {
                case 0:
                    return (v2 == 0) ? 0 : -1;
                case 1:
                    return v1.mag[0].CompareTo(v2);
                default:
                    return 1;
            }
        }
        /// <summary>Compares the absolute values of a big integer and <c>int</c>.</summary>
        /// <returns>-1 if abs(<c>v1</c>) &lt; abs(<c>v2</c>), 0 if equal, 1 if abs(<c>v1</c>) &gt; abs(<c>v2</c>).</returns>
        public static int CompareAbs(BigInt v1, int v2)
        {
            return CompareAbs(v1, Math.AbsUInt(v2));
        }

        /// <summary>Compares the current instance with a big integer and indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the big integer.</summary>
        /// <returns>-1 if <c>v</c> is less, 0 if equal, 1 if <c>v</c> is greater.</returns>
        public int CompareTo(BigInt v)
        {
            if (v == null)
                return 1;
            if (neg != v.neg)
                return neg ? -1 : 1;
            // The magnitude order is reversed for negatives: -123 < -5 although |-123| > |-5|.
            int result = Compare(mag, v.mag); //ignores sign
            return neg ? -result : result;
        }
        int IComparable.CompareTo(object v)
        {
            // A null argument sorts before this instance. Any other non-BigInt type is rejected.
            if (v == null || v is BigInt)
                return CompareTo(v as BigInt);
            else
                throw new ArgumentException(Resources.BIErrCmpType, "v");
        }

        /// <summary>Compares two big integers and indicates whether the former precedes, follows, or occurs in the same position in the sort order as the latter.</summary>
        /// <returns>-1 if <c>v1</c> is less, 0 if eqial, 1 if <c>v1</c> is greater.</returns>
        /// <remarks>If <c>v1</c> is <c>null</c>, -1 is returned if and only if <c>v2</c> is not null.</remarks>
        public static int Compare(BigInt v1, BigInt v2)
        {
            // A null v1 sorts before everything, and two nulls are equal.
            if (v1 == null)
            {
                if ((object)v2 != null)
                    return -1;
                return 0;
            }
            return v1.CompareTo(v2);
            //note: this is different from CompareAbs.
            //Compare(-123, -124) --> -1
            //CompareAbs(-123, -124) --> +1
        }
        /// <summary>Indicates whether one given big integer is less than another.</summary>
        /// <returns>True if <c>v1</c> &lt; v2.</returns>
        public static bool operator <(BigInt v1, BigInt v2)
        {
            return Compare(v1, v2) < 0;
        }
        /// <summary>Indicates whether one given big integer is greater than another one.</summary>
        /// <returns>True if <c>v1</c> &gt; v2.</returns>
        public static bool operator >(BigInt v1, BigInt v2)
        {
            return Compare(v1, v2) > 0;
        }
        /// <summary>Indicates whether one given big integer is less than or equal to another.</summary>
        /// <returns>True if <c>v1</c> &lt;= v2.</returns>
        public static bool operator <=(BigInt v1, BigInt v2)
        {
            return Compare(v1, v2) <= 0;
        }
        /// <summary>Indicates whether one given big integer is greater than or equal to another.</summary>
        /// <returns>True if <c>v1</c> &gt;= v2.</returns>
        public static bool operator >=(BigInt v1, BigInt v2)
        {
            return Compare(v1, v2) >= 0;
        }

        //*** unsigned 32 bit integer

        /// <summary>Compares the current instance with another unsigned integer (<c>uint</c>) and indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the big integer.</summary>
        /// <returns>-1 if <c>v</c> is less, 0 if equal, 1 if <c>v</c> is greater.</returns>
        [CLSCompliant(false)]
        public int CompareTo(uint v)
        {
            // Every negative value is below every uint.
            if (neg)
                return -1;
            return Compare(mag, v);
        }
        /// <summary>Compares a big integer and an unsigned integer (<c>uint</c>).</summary>
        /// <returns>-1 if <c>v1</c> is less, 0 if equal, 1 if <c>v1</c> is greater.</returns>
        /// <remarks>If <c>v1</c> is <c>null</c>, -1 is returned.</remarks>
        [CLSCompliant(false)]
        public static int Compare(BigInt v1, uint v2)
        {
            // A null v1 compares as less than every uint.
            return v1 == null ? -1 : v1.CompareTo(v2);
        }
        /// <summary>Indicates whether a given big integer is less than an unsigned integer.</summary>
        /// <returns>True if <c>v1</c> &lt; v2.</returns>
        [CLSCompliant(false)]
        public static bool operator <(BigInt v1, uint v2)
        {
            return Compare(v1, v2) < 0;
        }
        /// <summary>Indicates whether a given unsigned integer is less than a big integer.</summary>
        /// <returns>True if <c>v1</c> &lt; v2.</returns>
        [CLSCompliant(false)]
        public static bool operator <(uint v1, BigInt v2)
        {
            return Compare(v2, v1) > 0;
        }
        /// <summary>Indicates whether a given big integer is greater than an unsigned integer.</summary>
        /// <returns>True if <c>v1</c> &gt; v2.</returns>
        [CLSCompliant(false)]
        public static bool operator >(BigInt v1, uint v2)
        {
            return Compare(v1, v2) > 0;
        }
        /// <summary>Indicates whether a given unsigned integer is greater than a big integer.</summary>
        /// <returns>True if <c>v1</c> &gt; v2.</returns>
        [CLSCompliant(false)]
        public static bool operator >(uint v1, BigInt v2)
        {
            return Compare(v2, v1) < 0;
        }
        /// <summary>Indicates whether a given big integer is less than or equal to an unsigned integer.</summary>
        /// <returns>True if <c>v1</c> &lt;= v2.</returns>
        [CLSCompliant(false)]
        public static bool operator <=(BigInt v1, uint v2)
        {
            return Compare(v1, v2) <= 0;
        }
        /// <summary>Indicates whether a given unsigned integer is less than or equal to a big integer.</summary>
        /// <returns>True if <c>v1</c> &lt;= v2.</returns>
        [CLSCompliant(false)]
        public static bool operator <=(uint v1, BigInt v2)
        {
            return Compare(v2, v1) >= 0;
        }
        /// <summary>Indicates whether a given big integer is greater than or equal to an unsigned integer.</summary>
        /// <returns>True if <c>v1</c> &gt;= v2.</returns>
        [CLSCompliant(false)]
        public static bool operator >=(BigInt v1, uint v2)
        {
            return Compare(v1, v2) >= 0;
        }
        /// <summary>Indicates whether a given unsigned integer is greater than or equal to a big integer.</summary>
        /// <returns>True if <c>v1</c> &gt;= v2.</returns>
        [CLSCompliant(false)]
        public static bool operator >=(uint v1, BigInt v2)
        {
            return Compare(v2, v1) <= 0;
        }

        //*** 32 bit integer

        /// <summary>Compares the current instance with another signed integer (<c>int</c>) and indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the big integer.</summary>
        /// <returns>-1 if <c>v</c> is less, 0 if equal, 1 if <c>v</c> is greater.</returns>
        public int CompareTo(int v)
        {
            // If both are negative, the magnitude order is reversed.
            if (neg)
            {
                if (v < 0)
                    return -Compare(mag, Math.AbsUInt(v));
                else
                    return -1;
            }
            else
            {
                if (v >= 0)
                    return Compare(mag, Math.AbsUInt(v));
                else
                    return 1;
            }
        }
        /// <summary>Compares a big integer and a signed integer (<c>int</c>).</summary>
        /// <returns>-1 if <c>v1</c> is less, 0 if equal, 1 if <c>v1</c> is greater.</returns>
        /// <remarks>If <c>v1</c> is <c>null</c>, -1 is returned.</remarks>
        public static int Compare(BigInt v1, int v2)
        {
            return v1 == null ? -1 : v1.CompareTo(v2);
        }
        /// <summary>Indicates whether a given big integer is less than a signed integer.</summary>
        /// <returns>True if <c>v1</c> &lt; v2.</returns>
        public static bool operator <(BigInt v1, int v2)
        {
            return Compare(v1, v2) < 0;
        }
        /// <summary>Indicates whether a given signed integer is less than a big integer.</summary>
        /// <returns>True if <c>v1</c> &lt; v2.</returns>
        public static bool operator <(int v1, BigInt v2)
        {
            return Compare(v2, v1) > 0;
        }
        /// <summary>Indicates whether a given big integer is greater than a signed integer.</summary>
        /// <returns>True if <c>v1</c> &gt; v2.</returns>
        public static bool operator >(BigInt v1, int v2)
        {
            return Compare(v1, v2) > 0;
        }
        /// <summary>Indicates whether a given signed integer is greater than a big integer.</summary>
        /// <returns>True if <c>v1</c> &gt; v2.</returns>
        public static bool operator >(int v1, BigInt v2)
        {
            return Compare(v2, v1) < 0;
        }
        /// <summary>Indicates whether a given big integer is less than or equal to a signed integer.</summary>
        /// <returns>True if <c>v1</c> &lt;= v2.</returns>
        public static bool operator <=(BigInt v1, int v2)
        {
            return Compare(v1, v2) <= 0;
        }
        /// <summary>Indicates whether a given signed integer is less than or equal to a big integer.</summary>
        /// <returns>True if <c>v1</c> &lt;= v2.</returns>
        public static bool operator <=(int v1, BigInt v2)
        {
            return Compare(v2, v1) >= 0;
        }
        /// <summary>Indicates whether a given big integer is greater than or equal to a signed integer.</summary>
        /// <returns>True if <c>v1</c> &gt;= v2.</returns>
        public static bool operator >=(BigInt v1, int v2)
        {
            return Compare(v1, v2) >= 0;
        }
        /// <summary>Indicates whether a given signed integer is greater than or equal to a big integer.</summary>
        /// <returns>True if <c>v1</c> &gt;= v2.</returns>
        public static bool operator >=(int v1, BigInt v2)
        {
            return Compare(v2, v1) <= 0;
        }

        //*** (complete min/max methods)

        /// <summary>Returns the greater number of two big integers.</summary>
        /// <returns>The greater number between <c>v1</c> and <c>v2</c>.</returns>
        public static BigInt Max(BigInt v1, BigInt v2)
        {
            // Uses >=, so v1 is returned when the two are equal.
            return v1 >= v2 ? v1 : v2;
        }
        /// <summary>Returns the less number of two big integers.</summary>
        /// <returns>The less number between <c>v1</c> and <c>v2</c>.</returns>
        public static BigInt Min(BigInt v1, BigInt v2)
        {
            return v1 <= v2 ? v1 : v2;
        }

        #endregion
        //*************************************************************************
        //Arithmetic

        /// <summary>Returns the value itself.</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        internal BigInt Self() { return this; }

        /// <overloads>Operator + </overloads>
        /// <summary>Returns the value of the operand itself.</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator +(BigInt v) { return v.Self(); }

        /// <overloads>Negate, Operator -</overloads>
        /// <summary>Returns the value of the operand negated.</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator -(BigInt v)
        {
            // Zero must keep neg false, so negating it returns Zero instead of a negative zero.
            if (v.mag.Length == 0) //All leading 0's are already removed.
                return Zero;
            // The new value shares the magnitude array. Magnitudes are never modified after
            // construction.
            return new BigInt(!v.neg, v.mag);
        }
        /// <summary>Returns the value of the operand negated.</summary>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt Negate(BigInt v)
        {
            // Turns the null dereference in the operator into the ArgumentNullException this
            // method documents.
            try { return -v; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <overloads>Abs</overloads>
        /// <summary>Absolute value.</summary>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public BigInt Abs()
        { return neg ? new BigInt(false, mag) : this; }
        /// <summary>Absolute value.</summary>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt Abs(BigInt v)
        {
            try { return v.Abs(); }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        //*************************************************************************
        //Bit operations

        /// <summary>Gets the bit-length (the same as log2'ceiling).</summary>
        /// <remarks>The value is the smallest <c>size</c>; <c>Friend.Abs().CompareTo(BigInt.One &lt;&lt; size) &lt; 0</c></remarks>
        public int BitLength { get { return Math.Reduce(LongBitLength); } }
        /// <summary>Gets the bit-length (the same as log2'ceiling).</summary>
        /// <remarks>The value is the smallest <c>size</c>; <c>Friend.Abs().CompareTo(BigInt.One &lt;&lt; size) &lt; 0</c></remarks>
        public long LongBitLength
        {
            get
            {
                // The cache is racy but harmless. The value is stored before the volatile flag, so
                // a reader that sees the flag also sees the value. Concurrent threads may each
                // compute it once.
                if (!isBitLengthCalculated)
                {
                    long value = CountBitLength(mag);
                    // A negative power of two needs one bit fewer in two's complement. -8 is
                    // ...11000 and needs 3 bits beside the sign, whereas 8 needs 4.
                    if (neg && IsPowerOf2(mag))
                        value--;
                    bitLength = value;
                    isBitLengthCalculated = true;
                }
                return bitLength;
            }
        }

        /// <summary>The size of minimum bits except sign bit.</summary>
        public int LowestBitIndex { get { return Math.Reduce(LowestBitLongIndex); } }
        /// <summary>The size of minimum bits except sign bit.</summary>
        public long LowestBitLongIndex
        {
            get
            {
                // Uses the same publish-then-flag pattern as LongBitLength. Zero caches -1.
                if (!isLowestBitIndexCalculated)
                {
                    lowestBitIndex = FindLowestBitIndex(mag);
                    isLowestBitIndexCalculated = true;
                }
                return lowestBitIndex;
            }
        }

        /// <summary>Counts the bit whose value is 1.</summary>
        public int CountBitPopulation()
        {
            return Math.Reduce(CountBitPopulationLong());
        }
        /// <summary>Counts the bit whose value is 1.</summary>
        public long CountBitPopulationLong()
        {
            long ret = 0;
            int i = mag.Length;
            while (--i >= 0)
                ret += CountBitPopulation(mag[i]);
            // For a negative value, the two's complement bit pattern replaces the magnitude's bits
            // with a count tied to the lowest set bit.
            if (neg)
                //Gets the first bit index.
                ret += LowestBitLongIndex - 1;
            return ret;
        }

        //*************************************************************************
        //Constructors

        internal BigInt(bool neg, uint[] mag)
        {
            this.neg = neg;
            this.mag = mag;
        }
        /// <summary>
        /// Returns the shared Zero, One and MinusOne for 0 and 1. Callers must never modify the
        /// result's magnitude. mag = 0 always gives Zero, whatever neg says.
        /// </summary>
        internal static BigInt NewInstance(bool neg, uint mag) //careful to use!
        {
            switch (mag)
            {
                case 0:
                    return Zero;
                case 1:
                    return neg ? MinusOne : One;
                default:
                    return new BigInt(neg, new[] { mag });
            }
        }
        /// <summary>Initializes a new instance with a big integer who equals to a given uint value.</summary>
        /// <param name="value">Initial value.</param>
        /// <remarks>The argument <c>value</c> is an absolute.</remarks>
        [CLSCompliant(false)]
        public BigInt(uint value)
        {
            neg = false;
            mag = (value == 0) ? ZeroArray : new[] { value };
        }
        /// <summary>Initializes a new instance with a big integer who equals to a given number.</summary>
        /// <param name="value">Initial value.</param>
        public BigInt(int value)
            : this(Math.AbsUInt(value))
        {
            // Runs after the uint constructor has set the magnitude. A negative int therefore
            // never has an empty magnitude.
            neg = value < 0;
        }

        /// <summary>Initializes a new instance with a big integer who equals to a given number.</summary>
        /// <param name="value">Initial value.</param>
        /// <remarks>The argument <c>value</c> is an absolute.</remarks>
        [CLSCompliant(false)]
        public BigInt(ulong value)
        { neg = false; mag = ToArray(value); }
        /// <summary>Initializes a new instance with a big integer who equals to a given number.</summary>
        /// <param name="value">Initial value.</param>
        public BigInt(long value)
            : this(Math.AbsUInt(value))
        {
            // Same as the int constructor, applied to 64-bit values.
            neg = value < 0;
        }

        /// <summary>Initializes a new instance from a given two's complement array.</summary>
        /// <param name="bits">An array of uint returned by GetBits().</param>
        /// <exception cref="ArgumentNullException"><c>bits</c> is null.</exception>
        /// <exception cref="OverflowException"><c>bits.Length</c> is greater than 2147483647.</exception>
        [CLSCompliant(false)]
        public BigInt(uint[] bits)
        {
            if (bits == null)
                throw new ArgumentNullException("bits");
            if (bits.LongLength > int.MaxValue)
                throw new OverflowException(Resources.GenErrOverflow);
            if (bits.Length == 0)
            {
                neg = false;
                mag = ZeroArray;
                return;
            }
            // The top bit of the last word is the two's complement sign, as produced by GetBits.
            neg = (bits[bits.Length - 1] & TopBit) != 0;
            if (neg)
            {
                // A negative input is negated into a fresh array, so the caller's array is never
                // kept.
                mag = Trim(Negate(bits, new uint[bits.Length]));
                return;
            }
            // If Trim returned the same array, nothing was removed, and the caller's array would
            // otherwise be shared. It is cloned so later changes by the caller cannot alter this
            // value.
            mag = Trim(bits);
            if (mag == bits)
                mag = Clone(mag);
        }
        private static uint[] ToUInt32Array(int[] bits)
        {
            if (bits == null)
                throw new ArgumentNullException("bits");
            var ret = new uint[bits.LongLength];
            // Reinterprets the bit patterns of the ints as uints without any change.
            // Buffer.ByteLength supplies the total byte count.
            Buffer.BlockCopy(bits, 0, ret, 0, Buffer.ByteLength(bits));
            return ret;
        }
        /// <summary>Initializes a new instance from a given two's complement array.</summary>
        /// <param name="bits">An array of int returned by GetBits().</param>
        public BigInt(int[] bits)
            : this(ToUInt32Array(bits))
        { }

        /// <summary>Initializes a new instance with a new magnitude array.</summary>
        /// <param name="bits">An array of uint.</param>
        /// <param name="isNegative">The sign of this integer.</param>
        /// <exception cref="ArgumentNullException"><c>bits</c> is null.</exception>
        /// <exception cref="OverflowException"><c>bits.Length</c> is greater than 2147483647.</exception>
        [CLSCompliant(false)]
        public BigInt(uint[] bits, bool isNegative)
        {
            if (bits == null)
                throw new ArgumentNullException("bits");
            //There are no special meanings of the empty array.
            if (bits.LongLength > int.MaxValue)
                throw new OverflowException(Resources.GenErrOverflow);

            // Unlike the two's complement constructor, bits here is a plain magnitude, and the
            // sign comes separately.
            mag = Trim(bits);
            // An all-zero magnitude yields zero with neg false, whatever isNegative says.
            if (mag.Length == 0)
            {
                mag = ZeroArray;
                neg = false;
            }
            else
            {
                // The same aliasing guard as in the two's complement constructor.
                if (mag == bits)
                    mag = (uint[])mag.Clone();
                neg = isNegative;
            }
        }
        /// <summary>Initializes a new instance with a new magnitude array.</summary>
        /// <param name="bits">An array of int.</param>
        /// <param name="isNegative">The sign of this integer.</param>
        /// <exception cref="ArgumentNullException"><c>bits</c> is null.</exception>
        /// <exception cref="OverflowException"><c>bits.Length</c> is greater than 2147483647.</exception>
        public BigInt(int[] bits, bool isNegative)
            : this(ToUInt32Array(bits), isNegative)
        { }

        /// <summary>Copies the internal array of magnitudes.</summary>
        public int[] GetBits()
        {
            // Zero is encoded as one zero word, not as an empty array.
            if (mag.Length == 0)
                return new int[1];
            var ret = new int[mag.Length];
            // Negative values are written as the two's complement of the magnitude, reinterpreted
            // as ints.
            Copy(neg ? Negate(mag, New(mag)) : mag, 0, ret, 0, mag.Length);
            // If the top word's sign bit disagrees with the value's sign, one more word is added:
            // 0 for positives and -1 for negatives. For example 0x80000000 becomes { 0x80000000, 0
            // }, so reading it back gives a positive value.
            if (neg != (ret[ret.Length - 1] < 0))
            {
                //Fit the first uint to mimic the result of System.Numeric.BigInteger().
                ret = Expand(ret);
                if (neg)
                    ret[ret.Length - 1] = -1;
            }
            return ret;
        }

        // ***

        /// <exception cref="ArgumentNullException"><c>rand</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>maxBitLength</c> is not positive.</exception>
        public static BigInt MakeRandomValue(Random rand, int maxBitLength)
        {
            if (rand == null)
                throw new ArgumentNullException("rand");
            if (maxBitLength <= 0)
                throw new ArgumentOutOfRangeException(
                        "maxBitLength", maxBitLength, Resources.BIErrRndLength);
            // The word count is the bit count rounded up to whole words. The addition is done in
            // long so that maxBitLength near int.MaxValue does not overflow.
            var mag = new uint[(maxBitLength + (long)WordSizeMask) / WordSize];
            var buffer = new byte[sizeof(uint)];
            int i = mag.Length;
            while (--i >= 0)
            {
                rand.NextBytes(buffer);
                mag[i] = (uint)(buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24);
            }
            int bitCount = maxBitLength & WordSizeMask;
            // Clears the bits above maxBitLength in the top word. The result may still be shorter
            // than maxBitLength bits, and the top word can be zero.
            if (bitCount != 0)
                mag[mag.Length - 1] &= (1u << bitCount) - 1;
            // The random magnitude is trimmed, so a zero top word is dropped.
            return new BigInt(false, Trim(mag));
        }
        /// <exception cref="ArgumentNullException"><c>rand</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>max</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>max</c> is not positive.</exception>
        public static BigInt MakeRandomValue(Random rand, BigInt max)
        {
            if (rand == null)
                throw new ArgumentNullException("rand");
            if (max == null)
                throw new ArgumentNullException("max");
            if (max.Sign <= 0)
                throw new ArgumentOutOfRangeException(
                        "max", max, Resources.BIErrRndMax);

            // Each draw fills as many words as max. The top word is reduced to make a value below
            // max more likely, and the loop repeats until one is.
            int maxMSIndex = max.mag.Length - 1;
            uint[] ret = new uint[maxMSIndex + 1];
            byte[] buffer = new byte[4];

            do
            {
                int i = ret.Length;
                while (--i >= 0)
                {
                    rand.NextBytes(buffer);
                    ret[i] = (uint)(buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24);
                }
                // When max's top word is 0xFFFFFFFF, this wraps to 0. The power-of-two test below
                // then passes and the mask keeps all 32 bits.
                uint maxMS1 = max.mag[maxMSIndex] + 1;

                // Use a bitmask is mod is 2^k.
                if ((maxMS1 & (~maxMS1 + 1)) == maxMS1)
                {
                    // When top word + 1 is a power of two, masking reduces the word uniformly.
                    ret[maxMSIndex] &= maxMS1 - 1;
                }
                else
                {
                    uint rem = ret[maxMSIndex] % maxMS1;
                    // The reduced value is kept only when the raw word lay below the largest
                    // multiple of maxMS1. Otherwise the raw word stays, and the final comparison
                    // decides whether to draw again.
                    if (ret[maxMSIndex] - rem <= uint.MaxValue - maxMS1)
                        ret[maxMSIndex] = rem;
                }

            } while (Compare(ret, max.mag) >= 0);

            // The result may have a zero top word, which trimming removes.
            return new BigInt(false, Trim(ret));
        }

        //*************************************************************************
        //Properties

        /// <summary>True if less than 0.</summary>
        public bool IsNegative { get { return neg; } }
        /// <summary>1 if greter than 0, -1 if less than 0, 0 if equals to 0.</summary>
        public int Sign
        {
            get
            {
                if (neg)
                    return -1;
                // Relies on the invariant that zero always has neg false.
                return mag.Length > 0 ? 1 : 0;
            }
        }
        /// <summary>True if modulo 2 is 0.</summary>
        /// <remarks><c>return Friend % 2 == 0</c></remarks>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public bool IsEven { get { return mag.Length == 0 || (mag[0] & 1) == 0; } }

        #region Math

        // (Math.Util)

        //*** Exceptions ***

        private static ArgumentNullException CreateArgumentNullException(Exception inner)
        {
            // Keeps the original NullReferenceException as the inner exception.
            return new ArgumentNullException(Resources.GenErrArgNull, inner);
        }
        private static ArgumentOutOfRangeException CreateBitIndexOutOfRangeException(
                object value)
        {
            return new ArgumentOutOfRangeException(
                    "index", value, Resources.BIErrNegBitIndex);
        }

        //*************************************************************************
        //BigInt math

        // (Math)

        //*** GCD ***

        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt Gcd(BigInt v1, BigInt v2)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            if (v2 == null)
                throw new ArgumentNullException("v2");
            // The GCD ignores signs and is always nonnegative. gcd(0, 0) is 0.
            return new BigInt(false, Gcd(v1.mag, v2.mag));
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Gcd(BigInt v1, uint v2)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            return new BigInt(false, Gcd(v1.mag, v2));
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Gcd(BigInt v1, int v2)
        {
            return Gcd(v1, Math.AbsUInt(v2));
        }

        //*** root extraction of integer ***

        /// <summary>Finds the integral part of the square root of this value.</summary>
        /// <returns>The integral part of the square root of this value.</returns>
        /// <remarks>remainder = v - Sqrt(v, out remainder).Square();</remarks>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>v</c> is negative.</exception>
        public static BigInt Sqrt(BigInt v, out BigInt remainder)
        {
            if (v == null)
                throw new ArgumentNullException("v");
            if (v.neg)
                throw new ArgumentOutOfRangeException(
                        "v", v, Resources.BIErrSqrtArgNeg);

            // 0 and 1 are their own roots. This also keeps a zero word away from the one-word
            // Newton routine.
            if (v <= 1u)
            {
                remainder = Zero;
                return v;
            }
            BigInt ret = new BigInt(false, Sqrt(v.mag));
            // The magnitude estimate can be one too large. A negative remainder shows that, and
            // then r - 1 is used, with remainder + 2(r - 1) + 1 making up the difference: (r -
            // 1)^2 = r^2 - 2r + 1.
            BigInt rem = v - ret.Square();
            if (rem.neg)
            {
                ret--;
                rem += (ret << 1) + 1;
            }
            remainder = rem;
            return ret;
        }

        /// <summary>Finds the integral part of the square root of this value.</summary>
        /// <returns>The integral part of the square root of this value.</returns>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>v</c> is negative.</exception>
        public static BigInt Sqrt(BigInt v)
        {
            if (v == null)
                throw new ArgumentNullException("v");
            if (v.neg)
                throw new ArgumentOutOfRangeException(
                        "v", v, Resources.BIErrSqrtArgNeg);

            if (v <= 1u)
                return v;
            BigInt ret = new BigInt(false, Sqrt(v.mag));
            // The estimate can be one too large, so it is corrected the same way as above.
            if (ret.Square() > v)
                ret--;
            return ret;
        }

        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>n</c> is not positive.</exception>
        public static BigInt NthRoot(BigInt v, int n)
        {
            if (v == null)
                throw new ArgumentNullException("v");
            if (n <= 0)
                throw new ArgumentOutOfRangeException(
                        "n", n, Resources.BIErrNthRootNonPos);

            switch (n)
            {
                case 1:
                    return v;
                case 2:
                    return Sqrt(v);
                default:
                    // An odd root of a negative value is minus the root of its absolute value. For
                    // an even n, no real root exists.
                    bool neg = v.IsNegative;
                    if (neg)
                    {
                        if ((n & 1) == 0)
                            throw new ArgumentOutOfRangeException(
                                    Resources.BIErrNthRootNoRoot, (Exception)null);
                        v = -v;
                    }
                    BigInt ret = NthRootInternal(v, n);
                    // Corrects any overshoot from the estimate. The loop ends once ret^n <= v.
                    while (v < Pow(ret, n))
                        ret--;
                    return neg ? -ret : ret;
            }
        }
        internal static BigInt NthRootInternal(BigInt v, int n)
        {
            //step 1 (is faster for small values up to WordMask)
            if (v <= WordMask)
                return (BigInt)System.Math.Round(System.Math.Pow((double)v, 1d / n));

            int k = n - 1;
            //step 2 (new root estimate)
            //x_(k+1) = ((a/((x_k)^k) + k*(x_k)) / n
            //step 3 (check for convergence)
            //if x_(k+1) != x_k then goto step 2
            //else return x_k as the result
            BigInt x0, x1 = One << checked((int)(v.LongBitLength / n) + 1);
            do
            {
                x0 = x1;
                x1 = (v / Pow(x1, k) + k * x1) / n;
            } while (x0 > x1);

            return x0;
        }

        //*** 暗号で使われるモジュラ演算 ***

        #region modular operations

        //*************************************************************************
        //Modular operations

        /// <exception cref="ArgumentNullException"><c>mod</c> is null.</exception>
        public BigInt Mod(BigInt mod)
        {
            // The result takes the sign of mod, as with a floored modulus. For -7 mod 3: the
            // remainder of |v| is 1, the signs differ, so the result is 3 - 1 = 2.
            if (mod == null)
                throw new ArgumentNullException("mod");
            if (mod.mag.Length == 0)
                throw new DivideByZeroException();
            uint[] q, r;
            Divide(mag, mod.mag, out q, out r);
            // The remainder is trimmed before the zero test, because Divide leaves high zero
            // words.
            r = Trim(r);
            if (r.Length == 0)
                return Zero;
            if (neg != mod.neg)
                r = Trim(Subtract(mod.mag, r, New(mod.mag)));
            return new BigInt(mod.neg, r);
        }
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>mod</c> is null.</exception>
        public static BigInt Mod(BigInt v, BigInt mod)
        {
            if (v == null)
                throw new ArgumentNullException("v");
            return v.Mod(mod);
        }

        /// <returns>quotient</returns>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt DivMod(BigInt v1, BigInt v2, out BigInt remainder)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            if (v2 == null)
                throw new ArgumentNullException("v2");
            if (v2.mag.Length == 0)
                throw new DivideByZeroException();

            // Floored division: the quotient rounds toward negative infinity and the remainder
            // takes the sign of v2. For -7 and 3: 7 / 3 = 2 remainder 1. The signs differ, so the
            // quotient becomes -3 and the remainder 2, and -3 * 3 + 2 = -7.
            uint[] quot, rem;
            Divide(v1.mag, v2.mag, out quot, out rem);
            if (v1.neg != v2.neg && !IsZero(rem))
            {
                // Add writes in place and returns a new array only when a carry extends the
                // quotient.
                quot = Add(quot, 1u, quot);
                rem = Subtract(v2.mag, Trim(rem), New(v2.mag));
            }
            rem = Trim(rem);
            remainder = (rem.Length == 0 ? Zero : new BigInt(v2.neg, rem));
            quot = Trim(quot);
            if (quot.Length == 0)
                return Zero;
            else
                return new BigInt(!(v1.neg == v2.neg), quot);
        }

        #endregion

        //*************************************************************************
        //Arithmetic

        #region Operations with big integers

        /// <summary>Adds two big integers.</summary>
        /// <exception cref="NullReferenceException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt operator +(BigInt v1, BigInt v2)
        {
            // v2.Self() makes a null v2 throw even when v1 is zero.
            if (v1.mag.Length == 0)
                return v2.Self();
            if (v2.mag.Length == 0)
                return v1;
            // Same signs add magnitudes. Different signs subtract the smaller magnitude from the
            // larger, which then supplies the sign.
            if (v1.neg == v2.neg)
                return new BigInt(v1.neg, Add(v1.mag, v2.mag));
            switch (Compare(v1.mag, v2.mag))
            {
                case 1:
                    return new BigInt(v1.neg, Trim(Subtract(v1.mag, v2.mag, New(v1.mag))));
                case -1:
                    return new BigInt(v2.neg, Trim(Subtract(v2.mag, v1.mag, New(v2.mag))));
                default:
                    return Zero;
            }
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt Add(BigInt v1, BigInt v2)
        {
            try { return v1 + v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator +(BigInt v1, uint v2)
        {
            // A zero v1 gives v2 directly. NewInstance maps v2 = 0 to Zero.
            if (v1.mag.Length == 0)
                return NewInstance(false, v2);
            if (v2 == 0)
                return v1;
            if (!v1.neg)
                return new BigInt(false, Add(v1.mag, v2, New(v1.mag)));
            switch (Compare(v1.mag, v2))
            {
                case 1:
                    return new BigInt(true, Trim(Subtract(v1.mag, v2, New(v1.mag))));
                case -1:
                    // |v1| < v2 and v1 is nonempty, so v1 is a single word smaller than v2, and v2
                    // - v1.mag[0] cannot wrap.
                    return NewInstance(false, v2 - v1.mag[0]);
                default:
                    return Zero;
            }
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator +(uint v1, BigInt v2) { return v2 + v1; }
        /// <summary>Returns the value of the operand plus 1.</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator ++(BigInt v) { return v + 1u; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Add(BigInt v1, uint v2)
        {
            try { return v1 + v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator +(BigInt v1, int v2)
        {
            // Negative ints become subtraction of their magnitude. Math.AbsUInt also handles
            // int.MinValue.
            if (v2 >= 0)
                return v1 + (uint)v2;
            return v1 - Math.AbsUInt(v2);
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator +(int v1, BigInt v2) { return v2 + v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Add(BigInt v1, int v2)
        {
            try { return v1 + v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Subtracts a big integer from another.</summary>
        /// <exception cref="NullReferenceException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt operator -(BigInt v1, BigInt v2)
        {
            // Different signs add magnitudes, and v1 supplies the sign. With the same signs the
            // larger magnitude wins, and the sign flips when v2 is larger.
            if (v1.mag.Length == 0)
                return -v2;
            if (v2.mag.Length == 0)
                return v1;
            if (v1.neg != v2.neg)
                return new BigInt(v1.neg, Add(v1.mag, v2.mag));
            switch (Compare(v1.mag, v2.mag))
            {
                case 1:
                    return new BigInt(v1.neg, Trim(Subtract(v1.mag, v2.mag, New(v1.mag))));
                case -1:
                    return new BigInt(!v1.neg, Trim(Subtract(v2.mag, v1.mag, New(v2.mag))));
                default:
                    return Zero;
            }
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt Subtract(BigInt v1, BigInt v2)
        {
            try { return v1 - v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator -(BigInt v1, uint v2)
        {
            // 0 - v2 gives -v2. NewInstance gives Zero when v2 is 0.
            if (v1.mag.Length == 0)
                return NewInstance(true, v2);
            if (v2 == 0)
                return v1;
            if (v1.neg)
                return new BigInt(true, Add(v1.mag, v2, New(v1.mag)));
            switch (Compare(v1.mag, v2))
            {
                case 1:
                    return new BigInt(false, Trim(Subtract(v1.mag, v2, New(v1.mag))));
                case -1:
                    // v1 is a single word below v2 here, so v2 - v1.mag[0] stays positive.
                    return NewInstance(true, v2 - v1.mag[0]);
                default:
                    return Zero;
            }
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Subtract(BigInt v1, uint v2)
        {
            try { return v1 - v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator -(uint v1, BigInt v2)
        {
            // If v2 is larger, the result is negative, and if smaller it is positive. A negative
            // v2 adds.
            if (v1 == 0)
                return -v2;
            if (v2.mag.Length == 0)
                return NewInstance(false, v1);
            if (v2.neg)
                return new BigInt(false, Add(v2.mag, v1, New(v2.mag)));
            switch (Compare(v2.mag, v1))
            {
                case 1:
                    return new BigInt(true, Trim(Subtract(v2.mag, v1, New(v2.mag))));
                case -1:
                    return NewInstance(false, v1 - v2.mag[0]);
                default:
                    return Zero;
            }
        }
        /// <summary>Returns the value of the operand minus 1.</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator --(BigInt v) { return v - 1u; }
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Subtract(uint v1, BigInt v2)
        {
            try { return v1 - v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator -(BigInt v1, int v2)
        {
            if (v2 >= 0)
                return v1 - (uint)v2;
            return v1 + Math.AbsUInt(v2);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Subtract(BigInt v1, int v2)
        {
            try { return v1 - v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator -(int v1, BigInt v2)
        {
            // A nonnegative v1 reuses the uint overload. A negative v1 is handled with its
            // magnitude below.
            if (v1 >= 0)
                return (uint)v1 - v2;
            uint v1abs = Math.AbsUInt(v1);
            if (v2.mag.Length == 0)
                return NewInstance(true, v1abs);
            if (!v2.neg)
                return new BigInt(true, Add(v2.mag, v1abs, New(v2.mag)));
            switch (Compare(v2.mag, v1abs))
            {
                case 1:
                    return new BigInt(false, Trim(Subtract(v2.mag, v1abs, New(v2.mag))));
                case -1:
                    return NewInstance(true, v1abs - v2.mag[0]);
                default:
                    return Zero;
            }
        }
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt Subtract(int v1, BigInt v2)
        {
            try { return v1 - v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Returns the square of this value.</summary>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public BigInt Square()
        { return new BigInt(false, Square(mag)); }
        /// <summary>Returns the square of the value.</summary>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt Square(BigInt v)
        {
            try { return v.Square(); }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Multiplies two big integers.</summary>
        /// <exception cref="NullReferenceException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt operator *(BigInt v1, BigInt v2)
        {
            // The non-short-circuit | evaluates both operands, so a null on either side throws
            // even when the other is zero.
            if (v1.mag.Length == 0 | v2.mag.Length == 0)
                return Zero;
            return new BigInt(v1.neg != v2.neg, Multiply(v1.mag, v2.mag));
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> or <c>v2</c> is null.</exception>
        public static BigInt Multiply(BigInt v1, BigInt v2)
        {
            try { return v1 * v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator *(BigInt v1, uint v2)
        {
            if (v1.mag.Length == 0 || v2 == 0)
                return Zero;
            // Multiply returns a new, untrimmed array here because r is null and v2 is not 1.
            return new BigInt(v1.neg, Trim(Multiply(v1.mag, v2, null)));
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator *(uint v1, BigInt v2) { return v2 * v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Multiply(BigInt v1, uint v2)
        {
            try { return v1 * v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator *(BigInt v1, int v2)
        {
            if (v2 >= 0)
                return v1 * (uint)v2;
            // Negates after multiplying by the magnitude. This also covers int.MinValue.
            return -(v1 * Math.AbsUInt(v2));
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator *(int v1, BigInt v2) { return v2 * v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Multiply(BigInt v1, int v2)
        {
            try { return v1 * v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Divides a big integer by another, truncating toward zero.</summary>
        /// <exception cref="NullReferenceException"><c>v1</c> or <c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt operator /(BigInt v1, BigInt v2)
        {
            // Forces the null check on v1 before any division.
            v1.Self();
            if (v2.mag.Length == 0)
                throw new DivideByZeroException();
            uint[] quot, rem;
            // Division truncates toward zero. The quotient sign is the XOR of the operand signs,
            // for example -7 / 2 = -3.
            Divide(v1.mag, v2.mag, out quot, out rem);
            quot = Trim(quot);
            if (quot.Length == 0)
                return Zero;
            return new BigInt(v1.neg != v2.neg, quot);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> or <c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt Divide(BigInt v1, BigInt v2)
        {
            try { return v1 / v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Returns the remainder having the sign of <c>v1</c>.</summary>
        /// <exception cref="NullReferenceException"><c>v1</c> or <c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt operator %(BigInt v1, BigInt v2)
        {
            v1.Self();
            if (v2.mag.Length == 0)
                throw new DivideByZeroException();
            uint[] quot, rem;
            // The remainder takes the sign of v1, matching C#'s % on built-in integers: -7 % 3 =
            // -1.
            Divide(v1.mag, v2.mag, out quot, out rem);
            rem = Trim(rem);
            if (rem.Length == 0)
                return Zero;
            return new BigInt(v1.neg, rem);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> or <c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt Remainder(BigInt v1, BigInt v2)
        {
            try { return v1 % v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <returns>quotient</returns>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt DivRem(BigInt v1, BigInt v2, out BigInt remainder)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            if (v2 == null)
                throw new ArgumentNullException("v2");
            if (v2.mag.Length == 0)
                throw new DivideByZeroException();

            uint[] quot, rem;
            // Truncated division: the quotient rounds toward zero and the remainder keeps v1's
            // sign, unlike DivMod.
            Divide(v1.mag, v2.mag, out quot, out rem);
            rem = Trim(rem);
            remainder = (rem.Length == 0 ? Zero : new BigInt(v1.neg, rem));
            quot = Trim(quot);
            if (quot.Length == 0)
                return Zero;
            return new BigInt(v1.neg != v2.neg, quot);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt DivFloor(BigInt v1, BigInt v2)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            if (v2 == null)
                throw new ArgumentNullException("v2");
            if (v2.mag.Length == 0)
                throw new DivideByZeroException();

            uint[] quot, rem;
            Divide(v1.mag, v2.mag, out quot, out rem);
            // Rounds the quotient down by adding one to its magnitude when the signs differ and
            // the division is inexact. -7 / 2 gives -4.
            if (v1.neg != v2.neg && !IsZero(rem))
            {
                quot = Add(quot, 1u, quot);
                return new BigInt(true, Trim(quot));
            }
            quot = Trim(quot);
            if (quot.Length == 0)
                return Zero;
            return new BigInt(v1.neg != v2.neg, quot);
        }

        #endregion
        #region Operations with signed integers

        /// <summary>Shorthand for: new BigInt(<c>left</c>) / <c>right</c></summary>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        private static BigInt Divide(BigInt v1, uint v2abs, bool v2neg)
        {
            uint[] quot;
            switch (v2abs)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    // Dividing by 1 or -1 needs no arithmetic.
                    return v2neg ? -v1 : +v1;
                default:
                    quot = New(v1.mag);
                    Divide(v1.mag, v2abs, quot);
                    quot = Trim(quot);
                    return quot.Length > 0 ?
                            new BigInt(v1.neg != v2neg, quot) : Zero;
            }
        }
        /// <summary>Shorthand for: new BigInt(<c>left</c>) / <c>right</c></summary>
        /// <returns>quotient</returns>
        /// <exception cref="ArgumentNullException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        private static BigInt DivRem(BigInt v1, uint v2abs, bool v2neg, out BigInt r)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");

            uint[] quot;
            uint rem;
            switch (v2abs)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    r = Zero;
                    return v2neg ? -v1 : v1;
                default:
                    quot = New(v1.mag);
                    rem = Divide(v1.mag, v2abs, quot);
                    // The remainder keeps v1's sign. NewInstance maps a zero remainder to Zero.
                    r = NewInstance(v1.neg, rem);
                    quot = Trim(quot);
                    return quot.Length > 0 ?
                            new BigInt(v1.neg != v2neg, quot) : Zero;
            }
        }
        /// <summary>Shorthand for: new BigInt(<c>left</c>) / <c>right</c>, rounded toward negative infinity</summary>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        private static BigInt DivFloor(BigInt v1, uint v2abs, bool v2neg)
        {
            uint[] quot;
            switch (v2abs)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    return v2neg ? -v1 : +v1;
                default:
                    quot = New(v1.mag);
                    // Rounds the quotient away from zero when the signs differ and a remainder is
                    // left, which is floor division.
                    if (Divide(v1.mag, v2abs, quot) != 0 && v1.neg != v2neg)
                        quot = Add(quot, 1u, quot);
                    quot = Trim(quot);
                    return quot.Length > 0 ?
                            new BigInt(v1.neg != v2neg, quot) : Zero;
            }
        }

        #endregion
        #region Operations with unsigned integers

        /// <summary>Shorthand for: new BigInt(<c>left</c>) / <c>right</c></summary>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt operator /(BigInt v1, uint v2)
        {
            return Divide(v1, v2, false);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt Divide(BigInt v1, uint v2)
        {
            try { return v1 / v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <summary>Shorthand for: new BigInt(<c>left</c>) % <c>right</c></summary>
        /// <remarks>If <c>right</c> is 1, BigInt.Zero will be returned.</remarks>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt operator %(BigInt v1, uint v2)
        {
            switch (v2)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    // A null v1 still throws even though the result does not depend on it.
                    v1.Self();
                    return Zero;
                default:
                    // Only the remainder is returned. The quotient array is scratch space.
                    return NewInstance(v1.neg, Divide(v1.mag, v2, New(v1.mag)));
            }
        }
        /// <returns>remainder</returns>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt Remainder(BigInt v1, uint v2)
        {
            try { return v1 % v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <returns>quotient</returns>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt DivRem(BigInt v1, uint v2, out BigInt remainder)
        {
            return DivRem(v1, v2, false, out remainder);
        }
        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        [CLSCompliant(false)]
        public static BigInt DivFloor(BigInt v1, uint v2)
        {
            return DivFloor(v1, v2, false);
        }

        /// <exception cref="DivideByZeroException"><c>mod</c> is 0.</exception>
        [CLSCompliant(false)]
        public uint Mod(uint mod)
        {
            switch (mod)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    return 0;
                default:
                    uint rem = Divide(mag, mod, New(mag));
                    // For a negative value, ~rem + 1 + mod is mod - rem in uint arithmetic. For -7
                    // mod 3, rem = 1 gives 2, so the result always lies in [0, mod).
                    if (neg && rem != 0)
                        rem = ~rem + 1 + mod;
                    return rem;
            }
        }
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>mod</c> is 0.</exception>
        [CLSCompliant(false)]
        public static uint Mod(BigInt v, uint mod)
        {
            try { return v.Mod(mod); }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <returns>quotient</returns>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is 0.</exception>
        [CLSCompliant(false)]
        public static BigInt DivMod(BigInt v1, uint v2, out uint remainder)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            switch (v2)
            {
                case 0:
                    throw new DivideByZeroException();
                case 1:
                    remainder = 0;
                    return v1;
                default:
                    uint[] quot = New(v1.mag);
                    uint rem;
                    rem = Divide(v1.mag, v2, quot);
                    // Floored division by a positive divisor. A negative v1 with a remainder
                    // rounds its quotient away from zero and turns the remainder into v2 - rem.
                    // For -7 and 3 the quotient is -3 and the remainder 2.
                    if (v1.neg && rem != 0)
                    {
                        quot = Add(quot, 1u, quot);
                        rem = ~rem + 1 + v2;
                    }
                    remainder = rem;
                    quot = Trim(quot);
                    return quot.Length > 0 ? new BigInt(v1.neg, quot) : Zero;
            }
        }

        #endregion
        #region Operations with 32 bit integers

        //*** Second operand is 32-bit nonnegative integer

        /// <overloads>Operator /</overloads>
        /// <summary>Shorthand for: new BigInt(<c>left</c>) / <c>right</c></summary>
        /// <remarks>Since the <c>Sign</c> property of BigInt is very fast, you should benchmark the speed of this operator when implementing something.</remarks>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is 0.</exception>
        public static BigInt operator /(BigInt v1, int v2)
        {
            return Divide(v1, Math.AbsUInt(v2), v2 < 0);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is 0.</exception>
        public static BigInt Divide(BigInt v1, int v2)
        {
            try { return v1 / v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <overloads>Operator %</overloads>
        /// <summary>Shorthand for: new BigInt(<c>left</c>) % <c>right</c></summary>
        /// <remarks>Since the <c>Sign</c> property of BigInt is very fast, you should benchmark the speed of this operator when implementing something.</remarks>
        /// <exception cref="NullReferenceException"><c>left</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>right</c> is zero.</exception>
        public static BigInt operator %(BigInt v1, int v2)
        {
            // The divisor's sign does not affect a truncated remainder, so only its magnitude is
            // used.
            return v1 % Math.AbsUInt(v2);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt Remainder(BigInt v1, int v2)
        {
            try { return v1 % v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt DivRem(BigInt v1, int v2, out BigInt remainder)
        {
            return DivRem(v1, Math.AbsUInt(v2), v2 < 0, out remainder);
        }
        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is zero.</exception>
        public static BigInt DivFloor(BigInt v1, int v2)
        {
            return DivFloor(v1, Math.AbsUInt(v2), v2 < 0);
        }

        /// <exception cref="DivideByZeroException"><c>mod</c> is 0.</exception>
        public int Mod(int mod)
        {
            if (mod >= 0)
                return (int)Mod((uint)mod);

            // For a negative mod the result lies in (mod, 0]. For 7 mod -3, r = 1 gives 1 + (-3) =
            // -2. For -7 mod -3 it gives -1.
            uint r = Divide(mag, Math.AbsUInt(mod), New(mag));
            if (r == 0)
                return 0;
            if (neg)
                return -(int)r;
            return (int)r + mod;
        }
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>mod</c> is 0.</exception>
        public static int Mod(BigInt v, int mod)
        {
            try { return v.Mod(mod); }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="DivideByZeroException"><c>v2</c> is 0.</exception>
        public static BigInt DivMod(BigInt v1, int v2, out int remainder)
        {
            if (v2 >= 0)
            {
                uint rem; BigInt ret;
                ret = DivMod(v1, (uint)v2, out rem);
                remainder = (int)rem;
                return ret;
            }

            // A negative divisor with floored semantics: the remainder takes the divisor's sign.
            if (v1 == null) //faster than DivMod(v1, Math.AbsUInt(v2), out DummyRem);
                throw new ArgumentNullException("v1");
            // Dividing by -1 is exact. The general path would also need the magnitude of -1.
            if (v2 == -1)
            {
                remainder = 0;
                return -v1;
            }
            uint[] quot = New(v1.mag);
            uint rem1 = Divide(v1.mag, Math.AbsUInt(v2), quot);
            // v1 negative (same sign as v2): the quotient is positive and the remainder negative.
            // v1 positive: the quotient rounds down away from zero and the remainder becomes r +
            // v2. For 7 and -3 the quotient is -3 and the remainder -2.
            if (rem1 == 0)
                remainder = 0;
            else if (v1.neg)
                remainder = -(int)rem1;
            else
            {
                quot = Add(quot, 1u, quot);
                remainder = (int)rem1 + v2;
            }
            quot = Trim(quot);
            // The quotient sign is the reverse of v1's sign, because v2 is negative.
            return quot.Length > 0 ? new BigInt(!v1.neg, quot) : Zero;
        }

        #endregion
        #region Bit operations

        //*** Shift operators ***
        //Since this class does not support unsigned integers, nonnegative integer is specified.
        //The data structure in this class is not same as the structure in Microsoft's BigInteger.

        /// <summary>Returns this value shifted to right</summary>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        private static BigInt ShiftRightInternal(BigInt v, long amount)
        {
            // Shifts the magnitude, then rounds negative values toward negative infinity, as two's
            // complement arithmetic shifting would. -5 >> 1: 5 >> 1 = 2, a set bit was dropped, so
            // the magnitude becomes 3 and the result is -3.
            uint[] remain = ShiftRight(v.mag, amount, ZeroArray);
            // Shifting out every bit leaves -1 for negatives, which is the floor of any negative
            // value divided by a large power of two.
            if (remain.Length == 0)
                //returns -1 if v is negative.
                return v.neg ? MinusOne : Zero;

            // A 1 bit shifted out (lowest set bit below amount) means the quotient was inexact.
            // Only then does the magnitude go up by one.
            if (v.neg)
                if (v.LowestBitLongIndex < amount)
                    remain = Add(remain, 1u, remain);
            return new BigInt(v.neg, remain);
        }

        /// <remarks>In contrast to the way BigInteger in Microsoft works, when the BigInt is negative,<br/>
        /// ((-0x10) &gt;&gt; 2) returns -4, because this method assumes the overflown bit as 1'b1.<br/>
        /// If you do NOT want to get this result, use the method returns signed results (BigInt.Divide?).</remarks>
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator <<(BigInt v, int amount)
        {
            // A negative amount shifts the other way. The negation is done in long so that
            // -int.MinValue does not overflow.
            if (amount > 0) //Left shift
                return new BigInt(v.neg, ShiftLeft(v.mag, amount, ZeroArray));
            if (amount == 0) //no shift
                return v.Self();
            return ShiftRightInternal(v, -(long)amount);
        }
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt ShiftLeft(BigInt v, int amount)
        {
            try { return v << amount; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }
        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator >>(BigInt v, int amount)
        {
            // Mirror of the << operator. A negative amount shifts left, with the negation done in
            // long.
            if (amount > 0) //Right shift
                return ShiftRightInternal(v, amount);
            if (amount < 0) //Left shift
                return new BigInt(v.neg, ShiftLeft(v.mag, -(long)amount, ZeroArray));
            return v.Self(); //no shift
        }
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt ShiftRight(BigInt v, int amount)
        {
            try { return v >> amount; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        //*** NOT operator ***

        /// <exception cref="NullReferenceException"><c>v</c> is null.</exception>
        public static BigInt operator ~(BigInt v)
        {
            // ~v = -v - 1 for two's complement values. ~5 = -6 and ~(-6) = 5.
            if (!v.neg)
                return new BigInt(true, Add(v.mag, 1u, New(v.mag)));
            else //true
                return new BigInt(false, Trim(Subtract(v.mag, 1u, New(v.mag))));
        }
        /// <summary>~v</summary>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        public static BigInt Not(BigInt v)
        {
            try { return ~v; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        //*** logical operations internal helper method ***
        private static uint[] NormalizeNegativeArray(uint[] v)
        {
            //v must have little-endian order array.
            if (Array.TrueForAll(v, delegate (uint x) { return x == 0; }))
            {
                //v must be filled with WordMax

                //When negative and (overflown bit length)%32 == 0,
                //no value will be copied to the created array.
                //To ensure that FFFFFF00 is not mistaken for a positive integer,
                //insert an extra value (shows if the bit is a 0 without overflow, or a 1 with overflow.)
                var ret = new uint[v.Length + 1];
                // The top word of ones marks the carried-out sign bit, so negating the array
                // yields magnitude 2^(32 * len).
                ret[v.Length] = WordMask;
                return ret;
            }
            return v;
        }

        //*** Binary operator ***/

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator &(BigInt v1, BigInt v2)
        {
            // Zero ANDed with anything is zero. This also keeps empty arrays out of Negate.
            if (v1.mag.Length == 0 || v2.mag.Length == 0)
                return Zero;
            // The And helper needs the longer operand first.
            if (v1.mag.Length < v2.mag.Length)
            {
                BigInt temp = v1;
                v1 = v2;
                v2 = temp;
            }
            // For two nonnegative values only the shorter length can hold set bits, so the result
            // is sized to v2.
            if (!v1.neg && !v2.neg) // x & y = |x|&|y|
                return new BigInt(false, Trim(And(v1.mag, v2.mag, false, New(v2.mag))));
            // Negative operands are converted to two's complement words. A negative shorter
            // operand sign-extends with ones, so the result must keep v1's full length, and the
            // buffer size depends on v2.neg.
            uint[] v1b = v1.neg ? Negate(v1.mag, New(v1.mag)) : v1.mag,
                    v2b = v2.neg ? Negate(v2.mag, New(v2.mag)) : v2.mag,
                    ret2 = And(v1b, v2b, v2.neg, New(v2.neg ? v1b : v2b)), ret1;
            // AND is negative only when both operands are. The result is then converted back from
            // two's complement.
            bool retneg = v1.neg && v2.neg;
            if (retneg)
            {
                ret2 = NormalizeNegativeArray(ret2);
                ret1 = Trim(Negate(ret2, ret2));
            }
            else
                ret1 = Trim(ret2);
            return new BigInt(retneg, ret1);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt And(BigInt v1, BigInt v2)
        {
            try { return v1 & v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static uint operator &(BigInt v1, uint v2)
        {
            if (v1.mag.Length == 0 || v2 == 0)
                return 0;
            if (!v1.neg)
                return v1.mag[0] & v2;
            // The low word of a negative value in two's complement is the negation of its
            // magnitude's low word. The higher words do not affect the low 32 bits.
            return (~v1.mag[0] + 1) & v2;
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static uint operator &(uint v1, BigInt v2)
        {
            return v2 & v1;
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static uint And(BigInt v1, uint v2)
        {
            try { return v1 & v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator &(BigInt v1, int v2)
        {
            // A nonnegative mask keeps only the low 31 bits, so the result always fits one word
            // and is nonnegative.
            if (v2 >= 0)
                return NewInstance(false, v1 & (uint)v2);
            if (v1.mag.Length == 0)
                return Zero;
            // A negative mask is all ones above bit 31, so only the low word changes and every
            // higher word is kept.
            uint[] mag = Clone(v1.mag);
            if (v1.neg)
            {
                Negate(mag, mag);
                mag[0] &= (uint)v2;
                // Clearing low bits can leave all words zero, which stands for -2^(32 * len). The
                // extra word keeps that value.
                mag = NormalizeNegativeArray(mag);
                Negate(mag, mag);
                return new BigInt(true, mag);
            }
            else
            {
                mag[0] &= (uint)v2;
                // Masking only the low word can zero it, but the higher words are unchanged, so an
                // array longer than one word stays trimmed. A one-word value becomes zero here
                // when the mask clears every bit.
                return new BigInt(false, Trim(mag));
            }
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator &(int v1, BigInt v2)
        {
            return v2 & v1;
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt And(BigInt v1, int v2)
        {
            try { return v1 & v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator |(BigInt v1, BigInt v2)
        {
            // Zero ORed with x is x. The longer operand is then placed first for the Or helper.
            if (v1.mag.Length == 0)
                return v2.Self();
            if (v2.mag.Length == 0)
                return v1;
            if (v1.mag.Length < v2.mag.Length)
            {
                BigInt temp = v1;
                v1 = v2;
                v2 = temp;
            }
            uint[] v1b = v1.neg ? Negate(v1.mag, New(v1.mag)) : v1.mag,
                    v2b = v2.neg ? Negate(v2.mag, New(v2.mag)) : v2.mag,
                    ret2 = Or(v1b, v2b, v2.neg, New(v1b));
            // OR is negative when either operand is. A negative operand's ones above its length
            // make the result negative.
            bool retneg = v1.neg || v2.neg;
            uint[] ret1 = Trim(retneg ? Negate(ret2, New(ret2)) : ret2);
            return new BigInt(retneg, ret1);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt Or(BigInt v1, BigInt v2)
        {
            try { return v1 | v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator |(BigInt v1, uint v2)
        {
            // For a negative v1 the bits are set in the two's complement form, which can only
            // shrink the magnitude. Trim is needed after the conversion back.
            if (v1.mag.Length == 0)
                return NewInstance(false, v2);
            if (v2 == 0)
                return v1;
            uint[] mag = Clone(v1.mag);
            if (v1.neg)
            {
                Negate(mag, mag);
                mag[0] |= v2;
                return new BigInt(true, Trim(Negate(mag, mag)));
            }
            mag[0] |= v2;
            return new BigInt(false, mag);
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator |(uint v1, BigInt v2) { return v2 | v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Or(BigInt v1, uint v2)
        {
            try { return v1 | v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator |(BigInt v1, int v2)
        {
            // A negative int is all ones above bit 31, so the OR of any value with it fits in one
            // two's complement word and is negative.
            if (v2 >= 0)
                return v1 | (uint)v2;
            // Zero ORed with v2 is v2 itself. The cast of -v2 to uint also covers int.MinValue.
            if (v1.mag.Length == 0)
                return NewInstance(true, (uint)(-v2));
            // Only the low word matters: ones from v2 cover every higher bit.
            uint t = v1.neg ? (~v1.mag[0] + 1) : v1.mag[0];
            t |= (uint)v2;
            // Converts the one-word two's complement back to a magnitude. The result is at most
            // 2^31.
            return NewInstance(true, ~t + 1);
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator |(int v1, BigInt v2) { return v2 | v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Or(BigInt v1, int v2)
        {
            try { return v1 | v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator ^(BigInt v1, BigInt v2)
        {
            if (v1.mag.Length == 0)
                return v2.Self();
            if (v2.mag.Length == 0)
                return v1;
            if (v1.mag.Length < v2.mag.Length)
            {
                BigInt temp = v1;
                v1 = v2;
                v2 = temp;
            }
            // XOR in two's complement. The result is negative exactly when one operand is, and the
            // sign extension of a negative shorter operand inverts v1's high words.
            uint[] v1b = v1.neg ? Negate(v1.mag, New(v1.mag)) : v1.mag,
                    v2b = v2.neg ? Negate(v2.mag, New(v2.mag)) : v2.mag,
                    ret2 = Xor(v1b, v2b, v2.neg, New(v1b));
            bool retneg = v1.neg ^ v2.neg;
            if (retneg)
                ret2 = NormalizeNegativeArray(ret2);
            uint[] ret1 = Trim(retneg ?
                    Negate(ret2, New(ret2)) : ret2);
            return new BigInt(retneg, ret1);
        }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>v2</c> is null.</exception>
        public static BigInt Xor(BigInt v1, BigInt v2)
        {
            try { return v1 ^ v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator ^(BigInt v1, uint v2)
        {
            if (v1.mag.Length == 0)
                return NewInstance(false, v2);
            if (v2 == 0)
                return v1;
            uint[] mag = Clone(v1.mag);
            // For a negative v1, flipping low bits in two's complement can clear every word, and
            // the extra word then keeps the value -2^(32 * len).
            if (v1.neg)
            {
                Negate(mag, mag);
                mag[0] ^= v2;
                mag = NormalizeNegativeArray(mag);
                return new BigInt(true, Trim(Negate(mag, mag)));
            }
            mag[0] ^= v2;
            return new BigInt(false, Trim(mag));
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt operator ^(uint v1, BigInt v2) { return v2 ^ v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        [CLSCompliant(false)]
        public static BigInt Xor(BigInt v1, uint v2)
        {
            try { return v1 ^ v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        /// <exception cref="NullReferenceException"><c>v1</c> is null.</exception>
        public static BigInt operator ^(BigInt v1, int v2)
        {
            if (v2 >= 0)
                return v1 ^ (uint)v2;
            if (v1.mag.Length == 0)
                return NewInstance(true, (uint)(-v2));
            uint[] mag = Clone(v1.mag);
            // A negative v2 sign-extends with ones, so every higher word of v1 is inverted as
            // well. XOR with a negative value flips the sign.
            if (v1.neg)
            {
                Negate(mag, mag);
                Xor(mag, new[] { (uint)v2 }, true, mag);
                // Negative XOR negative is nonnegative, so the words are already the result's
                // magnitude.
                return new BigInt(false, Trim(mag));
            }
            else
            {
                Xor(mag, new[] { (uint)v2 }, true, mag);
                mag = NormalizeNegativeArray(mag);
                // Nonnegative XOR negative is negative, and it may need the extra word before the
                // conversion back.
                return new BigInt(true, Trim(Negate(mag, mag)));
            }
        }
        /// <exception cref="NullReferenceException"><c>v2</c> is null.</exception>
        public static BigInt operator ^(int v1, BigInt v2) { return v2 ^ v1; }
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        public static BigInt Xor(BigInt v1, int v2)
        {
            try { return v1 ^ v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        //*** Bitwise tests and operations ***
        //All of the following takes index argument (the focused bit index).

        /// <overloads>Test, set, or clear single bit.</overloads>
        /// <summary>Gets a bit. It does not convert the value to two's complement - so result may differ from the result of BigInt.ShiftRight.</summary>
        /// <param name="index">A zero-based bit index.</param>
        /// <returns>A bit value indicated by <c>index</c></returns>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>index</c> is negative.</exception>
        public bool GetBit(long index)
        {
            // Bits at or beyond the bit length are sign bits: 1 for negatives and 0 otherwise.
            if (index < 0)
                throw CreateBitIndexOutOfRangeException(index);
            if (index >= LongBitLength)
                return neg;
            uint s = mag[index >> WordSizeSize];
            // For a negative value, bits above the lowest set bit are inverted in two's
            // complement. Bits at or below it read the same as in the magnitude.
            if (neg && LowestBitLongIndex < index)
                s = ~s;
            // The C# shift count for int uses only the low five bits, so the index within the word
            // is taken from index automatically.
            return ((int)s & (1 << (int)index)) != 0;
        }
        /// <summary>Sets a bit to 1. It does not convert the value to two's complement result is not same as BigInt.And(<c>v</c>, BigInt.One &lt;&lt; <c>index</c>).</summary>
        /// <param name="index">A zero-based bit index.</param>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>index</c> is negative.</exception>
        public BigInt SetBit(bool v, long index)
        {
            if (index < 0)
                throw CreateBitIndexOutOfRangeException(index);

            long elementShift = index >> WordSizeSize;
            // Past the current words, a bit that already matches the sign extension needs no
            // change. Otherwise a single bit is placed in a grown magnitude.
            if (elementShift >= mag.Length)
            {
                if (v == neg)
                    return this;
                uint[] ret = mag;
                // Array.Resize copies into a new array when the length grows, so this value's
                // magnitude is not modified.
                Array.Resize(ref ret, (int)elementShift + 1);
                ret[elementShift] = 1U << (int)index;
                return new BigInt(neg, ret);
            }
            if (neg)
            {
                // For a negative value the bit is changed in the two's complement form and then
                // converted back.
                uint[] a = Negate(mag, New(mag));
                uint t1 = a[elementShift], bit = 1U << (int)index, t2;
                t2 = v ? t1 | bit : t1 & ~bit;
                // An unchanged bit returns this instance and saves an allocation.
                if (t1 == t2)
                    return this;
                a[elementShift] = t2;
                return new BigInt(true, Trim(Negate(a, a)));
            }
            else
            {
                uint t1 = mag[elementShift],
                        bit = 1U << (int)index,
                        t2 = v ? t1 | bit : t1 & ~bit;
                if (t1 == t2)
                    return this;
                uint[] a = Clone(mag);
                a[elementShift] = t2;
                return new BigInt(false, Trim(a));
            }
        }
        /// <summary>Flips the bit. It does not convert the value to two's complement result is not same as BigInt.Xor(<c>v</c>, BigInt.One &lt;&lt; <c>index</c>).</summary>
        /// <param name="index">A zero-based bit index.</param>
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>index</c> is negative.</exception>
        public BigInt FlipBit(long index)
        {
            if (index < 0)
                throw CreateBitIndexOutOfRangeException(index);

            long elementShift = index >> WordSizeSize;
            if (elementShift >= mag.Length)
            {
                // Array.Resize copies here as well, so this instance's magnitude stays untouched.
                uint[] ret = mag;
                Array.Resize(ref ret, (int)elementShift + 1);
                ret[elementShift] = 1U << (int)index;
                return new BigInt(neg, ret);
            }
            if (neg)
            {
                // Flips the bit in the two's complement form of a negative value, then converts
                // back.
                uint[] a = Negate(mag, New(mag));
                a[elementShift] ^= 1U << (int)index;
                return new BigInt(true, Trim(Negate(a, a)));
            }
            else
            {
                uint[] a = Clone(mag);
                a[elementShift] ^= 1U << (int)index;
                return new BigInt(false, Trim(a));
            }
        }

        #endregion

        #region Power operations

        /// <summary>Raises a big integer to a power.</summary>
        /// <overloads>Power and roots</overloads>
        /// <param name="v1">The number to be raised to a power.</param>
        /// <param name="v2">A specified power. Nonnegative.</param>
        /// <exception cref="ArgumentNullException"><c>v1</c> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><c>v2</c> is negative</exception>
        public static BigInt Pow(BigInt v1, int v2)
        {
            if (v1 == null)
                throw new ArgumentNullException("v1");
            // A negative exponent has an integer result only for base 1. Every other base throws.
            if (v2 < 0)
            {
                if (v1 == 1)
                    return One;
                else
                    throw new ArgumentOutOfRangeException(
                            Resources.BIErrPowArgOutOfRange, (Exception)null);
            }

            //Shortcut for base cases
            if (v2 == 0)
                return One;
            if (v2 == 1)
                return v1;
            // 0 raised to any positive power is 0. This is checked after the exponent-0 case, so
            // 0^0 is 1.
            if (v1 == 0)
                return Zero;

            // An odd exponent keeps a negative base's sign, and an even one makes it positive.
            bool neg = v1.neg && (v2 & 1) != 0;

            uint[] ret;

            // |v1| is a power of two exactly when its bit length is one more than its lowest set
            // bit index. The power is then a single shift by index * v2.
            if (v1.Abs().LongBitLength == v1.LowestBitLongIndex + 1)
                //Shortcut for powers of two
                ret = ShiftLeft(OneArray, v1.LowestBitLongIndex * v2, ZeroArray);
            else
            {
                ret = v1.mag;
                // Left-to-right square and multiply, starting below the exponent's top bit,
                // because ret already holds v1^1. For v2 = 5 (binary 101) the mask is 2: squaring
                // gives v1^2, bit 1 is clear. Mask 1: squaring gives v1^4, and bit 0 multiplies to
                // v1^5.
                for (int mask = 1 << CountBitLength((uint)v2) - 2; mask > 0; mask >>= 1)
                {
                    ret = Square(ret);
                    if ((v2 & mask) != 0) // True when the exponent has 1 at this bit.
                        ret = Multiply(ret, v1.mag);
                }
            }
            return new BigInt(neg, ret);
        }

        #endregion
        #region Enhanced modular operations

        //*************************************************************************
        //Modular operations

        /// <summary>Computes multiplicative inverse modulo.</summary>
        /// <remarks>Modular multiplicative inverse is generalization of <c>1/v</c> and performs inverse division for the prime field.</remarks>
        /// <returns>The inverse, or <c>null</c> if <c>v</c> and <c>mod</c> are not coprime.</returns>
        /// <exception cref="ArgumentNullException"><c>v</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>mod</c> is null.</exception>
        public static BigInt InvMod(BigInt v, BigInt mod)
        {
            if (v == null)
                throw new ArgumentNullException("v");
            if (mod == null)
                throw new ArgumentNullException("mod");

            if (mod.Sign == 0)
                throw new DivideByZeroException();

            // Extended Euclid on (mod, v), tracking only the coefficient of v. When the remainder
            // reaches 0, p is the gcd and u2 is the coefficient whose product with v is p modulo
            // mod.
            BigInt p = mod, u1 = One,
                    u2 = Zero;
            for (; v != 0; )
            {
                // DivMod's floored quotient keeps the usual Euclid identities, even with negative
                // inputs.
                BigInt swap = v, quot = DivMod(p, v, out v);
                p = swap;
                swap = u2 - quot * u1;
                u2 = u1;
                u1 = swap;
            }

            // An inverse exists only when the gcd is 1.
            if (!(p == 1))
                return null;
            // Reduces the coefficient, which can be negative, into the range of mod.
            return u2.Mod(mod);
        }

        /// <remarks><c>(Friend ^ exponent) % mod</c> is equivalent to <c>PowMod(Friend, exponent, mod)</c>. Calculations with a modulus are slower than those without any modulus.</remarks>
        /// <exception cref="ArgumentNullException"><c>base</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>exponent</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>mod</c> is null.</exception>
        public static BigInt PowMod(BigInt @base, BigInt exponent, BigInt mod)
        {
            if (@base == null)
                throw new ArgumentNullException("base");
            if (exponent == null)
                throw new ArgumentNullException("exponent");
            if (mod == null)
                throw new ArgumentNullException("mod");

            if (mod.Sign == 0)
                throw new DivideByZeroException();

            //Shortcut for base cases
            if (mod == 1UL)
                return Zero;
            if (@base == 1UL || exponent == 0UL)
                return One;
            // 0 to a positive power is 0. A negative power of 0 is handed to the inversion below.
            if (@base == 0UL && exponent.neg == false)
                return Zero;

            bool neg = exponent.neg;
            // Reducing the base first keeps every intermediate below mod squared.
            BigInt ret = @base.Mod(mod);
            exponent = exponent.Abs();

            // Left-to-right square and multiply. ret already holds the base, so the loop starts at
            // the second-highest bit.
            for (long i = exponent.LongBitLength - 2; i >= 0; i--)
            {
                ret = ret.Square().Mod(mod);
                if (exponent.GetBit(i)) // True when the exponent has 1 at bit i.
                    ret = (ret * @base).Mod(mod);
            }

            // A negative exponent gives the inverse of base^|exponent|, or null when none exists.
            if (neg)
                ret = InvMod(ret, mod);

            return ret;
        }

        #endregion
        #endregion

        #region IConvertible メンバ

        /// <summary>Returns the <see cref="TypeCode"/> for <see cref="SMath.BigInt"/>.</summary>
        public TypeCode GetTypeCode()
        { return TypeCode.Object; }

        /// <summary>This method is not supported.</summary>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        /// <summary>This method is not supported.</summary>
        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>byte</c>.</exception>
        public byte ToByte(IFormatProvider provider)
        { return Convert.ToByte(ToUInt32(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>sbyte</c>.</exception>
        [CLSCompliant(false)]
        public sbyte ToSByte(IFormatProvider provider)
        { return Convert.ToSByte(ToInt32(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>char</c>.</exception>
        public char ToChar(IFormatProvider provider)
        { return Convert.ToChar(ToUInt32(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>short</c>.</exception>
        public short ToInt16(IFormatProvider provider)
        { return Convert.ToInt16(ToInt32(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>ushort</c>.</exception>
        [CLSCompliant(false)]
        public ushort ToUInt16(IFormatProvider provider)
        { return Convert.ToUInt16(ToUInt32(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>int</c>.</exception>
        public int ToInt32(IFormatProvider provider)
        {
            if (mag.Length == 0)
                return 0;
            else if (mag.Length <= 1)
            {
                // A magnitude above int.MaxValue turns negative when cast. Only 2^31 with a
                // negative sign still fits, as int.MinValue.
                int value = (int)mag[0];
                if (value >= 0)
                    return neg ? -value : value;
                else if (value == int.MinValue && neg == true)
                    return value; //Max is (minusint32)
            }
            throw new OverflowException();
        }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>uint</c>.</exception>
        [CLSCompliant(false)]
        public uint ToUInt32(IFormatProvider provider)
        {
            if (mag.Length == 0)
                return 0;
            else if (mag.Length == 1 && !neg)
                return mag[0];
            throw new OverflowException();
        }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>long</c>.</exception>
        public long ToInt64(IFormatProvider provider)
        {
            switch (mag.Length)
            {
                case 0:
                    return 0;
                case 1:
                    // Unary minus on a uint yields a long, so a one-word magnitude negates without
                    // wrapping.
                    return neg ? -mag[0] : mag[0];
                case 2:
                    // Same idea as ToInt32: only 2^63 with a negative sign survives the sign bit
                    // being set.
                    var value = ((long)mag[1] << WordSize) | mag[0];
                    if (value >= 0)
                        return neg ? -value : value;
                    else if (value == long.MinValue && neg) //Max is (minusint64)
                        return value;
                    break;
            }
            throw new OverflowException();
        }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>ulong</c>.</exception>
        [CLSCompliant(false)]
        public ulong ToUInt64(IFormatProvider provider)
        {
            switch (mag.Length)
            {
                case 0:
                    return 0;
                case 1:
                    if (!neg)
                        return mag[0];
                    break;
                case 2:
                    if (!neg)
                        return ((ulong)mag[1] << WordSize) | mag[0];
                    break;
            }
            throw new OverflowException();
        }

        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public float ToSingle(IFormatProvider provider)
        { return Convert.ToSingle(ToDouble(provider)); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public double ToDouble(IFormatProvider provider)
        { return ToBigDecimal(provider).ToDouble(provider); }
        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="OverflowException"><c>this</c> is out of the range of <c>decimal</c>.</exception>
        public decimal ToDecimal(IFormatProvider provider)
        { return ToBigDecimal(provider).ToDecimal(provider); }

        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        public BigDecimal ToBigDecimal(IFormatProvider provider)
        {
            return new BigDecimal(this);
        }

        //*** Conversion functions ***

        /// <exception cref="NullReferenceException"><c>this</c> is null.</exception>
        /// <exception cref="ArgumentNullException"><c>conversionType</c> is null.</exception>
        /// <exception cref="InvalidCastException">There is no valid method of the conversion between <c>this</c> and the type specified by <c>conversionType</c>.</exception>
        /// <exception cref="FormatException">Thrown by ToType(Type.GetType("System.String"), provider) and equivalents.</exception>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Dispatches on TypeCode. Types outside the primitive codes fall to default, where
            // only BigInt and BigDecimal are accepted.
            switch (Type.GetTypeCode(conversionType))
            {
                case TypeCode.Byte:
                    return ToByte(provider);
                case TypeCode.Char:
                    return ToChar(provider);
                case TypeCode.Decimal:
                    return ToDecimal(provider);
                case TypeCode.Double:
                    return ToDouble(provider);
                case TypeCode.Int16:
                    return ToInt16(provider);
                case TypeCode.Int32:
                    return ToInt32(provider);
                case TypeCode.Int64:
                    return ToInt64(provider);
                case TypeCode.SByte:
                    return ToSByte(provider);
                case TypeCode.Single:
                    return ToSingle(provider);
                case TypeCode.String:
                    return ToString(provider);
                case TypeCode.UInt16:
                    return ToUInt16(provider);
                case TypeCode.UInt32:
                    return ToUInt32(provider);
                case TypeCode.UInt64:
                    return ToUInt64(provider);
                default:
                    if (conversionType == typeof(BigInt))
                        return Self();
                    if (conversionType == typeof(BigDecimal))
                        return ToBigDecimal(provider);
                    // Every other type shares the InvalidCastException thrown for DBNull, Boolean
                    // and DateTime.
                    goto case TypeCode.DBNull;
                case TypeCode.DBNull:
                case TypeCode.Boolean:
                case TypeCode.DateTime:
                    throw new InvalidCastException(
                            string.Format(Resources.BIErrCantConv, conversionType));
            }
        }

        #endregion

        #region Conversion operators

        // (*** ) ---> IConvertible の region の中にある

        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator byte(BigInt v)
        {
            return v.ToByte(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static explicit operator sbyte(BigInt v)
        {
            return v.ToSByte(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator char(BigInt v)
        {
            return v.ToChar(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator short(BigInt v)
        {
            return v.ToInt16(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static explicit operator ushort(BigInt v)
        {
            return v.ToUInt16(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator int(BigInt v)
        {
            return v.ToInt32(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static explicit operator uint(BigInt v)
        {
            return v.ToUInt32(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator long(BigInt v)
        {
            return v.ToInt64(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static explicit operator ulong(BigInt v)
        {
            return v.ToUInt64(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator float(BigInt v)
        {
            return v.ToSingle(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator double(BigInt v)
        {
            return v.ToDouble(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator decimal(BigInt v)
        {
            return v.ToDecimal(null);
        }

        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static implicit operator BigInt(byte v)
        {
            return NewInstance(false, v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static implicit operator BigInt(sbyte v)
        {
            return NewInstance(v < 0, Math.AbsUInt(v));
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static implicit operator BigInt(char v)
        {
            return NewInstance(false, v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static implicit operator BigInt(short v)
        {
            return NewInstance(v < 0, Math.AbsUInt(v));
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static implicit operator BigInt(ushort v)
        {
            return NewInstance(false, v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static implicit operator BigInt(int v)
        {
            return NewInstance(v < 0, Math.AbsUInt(v));
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static implicit operator BigInt(uint v)
        {
            return NewInstance(false, v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static implicit operator BigInt(long v)
        {
            return new BigInt(v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        [CLSCompliant(false)]
        public static implicit operator BigInt(ulong v)
        {
            return new BigInt(v);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator BigInt(float v)
        {
            // Goes through double and BigDecimal, so float conversions follow the same rules as
            // double.
            return new BigDecimal((double)v).ToBigInt(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator BigInt(double v)
        {
            return new BigDecimal(v).ToBigInt(null);
        }
        /// <exception cref="OverflowException"><c>v</c> is out of the range.</exception>
        public static explicit operator BigInt(decimal v)
        {
            return new BigDecimal(v).ToBigInt(null);
        }

        #endregion
    }
}
