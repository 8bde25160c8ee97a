using System;
using System.ComponentModel;
using System.Globalization;
using Belravio.SMath.Properties;

namespace Belravio.SMath {
    /// <summary>
    /// Immutable class that represents an arbitrary-precision decimal.
    /// This type is very flexible and cannot be overflow.
    /// </summary>
    /// <remarks>
    /// This class cannot store infinity or NaN.
    /// Instead, you can use null pointer as if it is a NaN value.
    /// However, BigDecimal class tells their relationship as defined to natural value.
    /// </remarks>
    [Serializable]
    public sealed class BigDecimal : IEquatable<BigDecimal>, IComparable, IComparable<BigDecimal>, IConvertible {
        /// <summary>
        /// The value is man × 10^exp; a negative exp gives fraction digits, e.g. man 12345 with exp
        /// -2 is 123.45. The same value may have many (man, exp) pairs, such as 1230 at exp -1 and
        /// 123 at exp 0.
        /// </summary>
        internal readonly BigInt man;
        /// <summary>
        /// Exponent arithmetic elsewhere runs under checked, so sums of exponents that leave the
        /// int range throw OverflowException instead of wrapping.
        /// </summary>
        internal readonly int exp;

        /// <summary>
        /// Cached base-10 digits of the magnitude, with no sign, filled lazily by ManToString. It
        /// depends only on |man|, so the negation and SetExponent copies can share it, but any new
        /// mantissa must start with it null.
        /// </summary>
        [NonSerialized] private string manString;

        #region Constants

        /// <summary>
        /// Represents the value zero.
        /// </summary>
        public static readonly BigDecimal Zero = new BigDecimal(BigInt.Zero);
        /// <summary>
        /// Represents the value one.
        /// </summary>
        public static readonly BigDecimal One = new BigDecimal(BigInt.One);
        /// <summary>
        /// Represents the value minus one.
        /// </summary>
        public static readonly BigDecimal MinusOne = new BigDecimal(BigInt.MinusOne);

        /// <summary>
        /// Shared by Pow5 and used as the divisor in the shortcut roundings where only the sign of
        /// a tiny quotient matters.
        /// </summary>
        private static readonly BigInt five = new BigInt(5u);
        /// <summary>
        /// Powers 10^0 through 10^9, indexed by exponent, so Pow10 can return small powers without
        /// computing them.
        /// </summary>
        private static readonly BigInt[] pow10 = new BigInt[] {
            BigInt.One,
            new BigInt(10u),
            new BigInt(100u),
            new BigInt(1000u),
            new BigInt(10000u),
            new BigInt(100000u),
            new BigInt(1000000u),
            new BigInt(10000000u),
            new BigInt(100000000u),
            new BigInt(1000000000u)
        };

        #endregion
        
        #region Constructing

        /// <summary>
        /// For internal use only.
        /// </summary>
        internal BigDecimal(int exp, BigInt man) {
            // Takes the mantissa as given, with no null check; internal callers must pass a
            // non-null BigInt. The argument order (exp, man) is the reverse of the public
            // constructor.
            this.exp = exp;
            this.man = man;
        }
        /// <summary>
        /// Initializes a BigDecimal value from sign-magnitude form mantissa and exponent.
        /// </summary>
        /// <param name="mantissa">The mantissa.</param>
        /// <param name="exponent">A decimal exponent.</param>
        /// <exception cref="ArgumentNullException"><paramref name="mantissa"/> is <c>null</c>.</exception>
        public BigDecimal(BigInt mantissa, int exponent) {
            if (mantissa == null) throw new ArgumentNullException(nameof(mantissa));
            exp = exponent;
            man = mantissa;
        }
        /// <summary>
        /// Initializes a BigDecimal value from BigInt value.
        /// An exponent is set to zero.
        /// </summary>
        /// <param name="value">A BigInt value.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        public BigDecimal(BigInt value) : this(value, 0) {
        }
        /// <summary>
        /// Initializes a BigDecimal value from a 32-bit signed integer.
        /// </summary>
        /// <param name="value">An integer.</param>
        public BigDecimal(int value) : this((BigInt)value) {
        }
        /// <summary>
        /// Initializes a BigDecimal value from a 32-bit unsigned integer.
        /// </summary>
        /// <param name="value">An unsigned integer.</param>
        [CLSCompliant(false)]
        public BigDecimal(uint value) : this((BigInt)value) {
        }
        /// <summary>
        /// Initializes a BigDecimal value from a 64-bit signed integer.
        /// </summary>
        /// <param name="value">An integer.</param>
        public BigDecimal(long value) : this((BigInt)value) {
        }
        /// <summary>
        /// Initializes a BigDecimal value from a 64-bit unsigned integer.
        /// </summary>
        /// <param name="value">An unsigned integer.</param>
        [CLSCompliant(false)]
        public BigDecimal(ulong value) : this((BigInt)value) {
        }
        /// <summary>
        /// Initializes a BigDecimal value from a 64-bit floating-point number.
        /// </summary>
        /// <param name="value">A floating-point value.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is NaN or infinity.</exception>
        public BigDecimal(double value) {
            // A BigDecimal cannot hold NaN or infinity, so those are refused before the bits are
            // read.
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new ArgumentOutOfRangeException(nameof(value), value, Resources.BDErrValNotFinite);
            unchecked {
                // The IEEE 754 double layout: 1 sign bit, 11 exponent bits and 52 fraction bits.
                long bits = BitConverter.DoubleToInt64Bits(value);
                long sign = ((bits & long.MinValue) == 0L ? 1L : -1L);
                int exp = (int)(bits >> 52) & 0x7ff;
                // A normal number gets the implicit leading 1 bit (2^52). A subnormal (biased
                // exponent 0) has no implicit bit; shifting it left by one and keeping the
                // exponent field at 0 gives the same scale as a biased exponent of 1.
                long man = (exp == 0 ? (bits & 0xfffffffffffffL) << 1 : (bits & 0xfffffffffffffL) | 0x10000000000000L);

                // Covers both +0.0 and -0.0; the sign of zero is dropped.
                if (man == 0) { this.man = BigInt.Zero; this.exp = 0; return; }
                // 1075 is 1023 (the bias) plus 52 (the fraction width), so value = man × 2^exp
                // with man taken as an integer. Example: 1.0 has biased exponent 1023 and man
                // 2^52, so exp becomes -52.
                exp -= 1075;
                // Removes trailing zero bits so the 5^k factor below is as small as possible. For
                // 1.0 this leaves man 1 and exp 0; for 0.5 it leaves man 1 and exp -1.
                while ((man & 1) == 0) { man >>= 1; exp++; }
                this.man = new BigInt(sign * man);
                // man × 2^-k equals man × 5^k × 10^-k, so any binary fraction becomes an exact
                // decimal. Example: 0.5 = 1 × 2^-1 becomes 5 × 10^-1.
                if (exp < 0) {
                    this.man *= Pow5(-exp);
                    this.exp = exp;
                }
                else {
                    // A non-negative binary exponent gives an integer, so it is folded into the
                    // mantissa and the decimal exponent stays 0.
                    this.man <<= exp;
                    this.exp = 0;
                }
            }
        }
        /// <summary>
        /// Initializes a BigDecimal value from a decimal value.
        /// </summary>
        /// <param name="value">A decimal value.</param>
        public BigDecimal(decimal value) {
            unchecked {
                // decimal.GetBits gives the 96-bit magnitude in elements 0 to 2, and flags in
                // element 3: the scale (0 to 28) in bits 16 to 23 and the sign in bit 31.
                int[] packed = decimal.GetBits(value);
                bool neg = (packed[3] & int.MinValue) != 0;
                int exp = (int)(packed[3] >> 16) & 0xff;
                // Element 3 is cleared so that only the 96 magnitude bits reach the BigInt; the
                // sign is passed separately.
                packed[3] = 0;
                man = new BigInt(packed, neg);
                // A decimal with scale s stands for mantissa / 10^s, so the exponent is -s. For
                // example 1.50m has mantissa 150 and scale 2, giving exp -2. Trailing zeros are
                // kept.
                this.exp = -exp;
            }
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the mantissa.
        /// </summary>
        public BigInt Mantissa { get { return man; } }
        /// <summary>
        /// Gets the decimal exponent.
        /// </summary>
        public int Exponent { get { return exp; } }
        
        /// <summary>
        /// Gets whether this instance is negative.
        /// </summary>
        public bool IsNegative {
            // The sign lives only in the mantissa; the exponent never affects it.
            get { return man.IsNegative; }
        }
        /// <summary>
        /// Gets the sign of this instance.
        /// </summary>
        public int Sign {
            get { return man.Sign; }
        }
        
        #endregion

        #region Private Functions

        /// <summary>
        /// Wraps the inner exception with an Argumenr Null Exception.
        /// </summary>
        private static ArgumentNullException CreateArgumentNullException(Exception inner) {
            // Used by wrappers that turn a NullReferenceException from an operator into the
            // ArgumentNullException their contract promises.
            return new ArgumentNullException(Resources.GenErrArgNull, inner);
        }
        /// <summary>
        /// Exponent must be non-negative. It is used to turn 2^-k into 10^-k and to build 10^k as
        /// 5^k × 2^k.
        /// </summary>
        internal static BigInt Pow5(int exp) {
            return BigInt.Pow(five, exp);
        }
        /// <summary>
        /// Exponents above int.MaxValue throw OverflowException. 10^e is built as 5^e shifted left
        /// by e, e.g. 10^12 = 5^12 × 2^12.
        /// </summary>
        internal static BigInt Pow10(uint exp) {
            if (exp <= 9) return pow10[exp];
            int e = checked((int)exp);
            return Pow5(e) << e;
        }
        /// <summary>
        /// Small exponents multiply by a machine-sized constant and skip building a BigInt power.
        /// Zero returns early at any exponent.
        /// </summary>
        internal static BigInt MulPow10(BigInt v, uint exp) {
            if (v == 0u) return BigInt.Zero;
            switch (exp) {
                case 0: return v;
                case 1: return v * 10u;
                case 2: return v * 100u;
                case 3: return v * 1000u;
                case 4: return v * 10000u;
                case 5: return v * 100000u;
                case 6: return v * 1000000u;
                case 7: return v * 10000000u;
                case 8: return v * 100000000u;
                case 9: return v * 1000000000u;
                default: return v * Pow10(exp);
            }
        }
        /// <summary>
        /// Splits v into odd-part × 2^exp2 × 5^exp5, where the returned BigInt holds no factor 2
        /// and as many factors 5 as this routine removes. The sign of v is kept on the result. The
        /// caller must not pass zero, because it has no lowest set bit.
        /// </summary>
        internal static BigInt Factorize10(BigInt v, out int exp2, out int exp5) {
            exp2 = checked((int)v.LowestBitLongIndex);
            exp5 = 0;
            v >>= exp2;

            // Works on a copy of the magnitude so the caller's BigInt, which should be immutable,
            // is not changed by the in-place division.
            uint[] a = BigInt.Clone(v.mag);
            uint[] b = new uint[a.Length];
            int length = a.Length;
            // 1220703125 is 5^13, the largest power of five that fits in a uint, so each loop
            // removes 13 factors in one division. The loop runs only while more than one word is
            // left; a one-word remainder goes to the smaller steps below.
            while (length > 1 &&
                BigInt.Divide(a, length, 1220703125u, b) == 0u) {
                // Swap the buffers so a holds the quotient and b becomes the scratch space for the
                // next division.
                uint[] c = a; a = b; b = c;
#pragma warning disable 219
                // Shrinks length past the high zero words of the quotient, then restores it to one
                // past the top non-zero word. This needs a non-zero quotient, which holds because
                // v is non-zero.
                while (a[--length] == 0) { }
#pragma warning restore 219
                length++;
                exp5 = checked(exp5 + 13);
                // The scratch buffer must be zero before it is reused, because Divide writes only
                // the words up to length.
                Array.Clear(b, 0, b.Length);
            }
            // The powers 5^8, 5^4, 5^2 and 5^1 each run at most once, like a binary decomposition.
            // After the 5^13 loop, at most 12 factors are left in a one-word value (5^13 is larger
            // than 2^30). Since 8+4+2+1 = 15, every remaining count up to 12 can be removed.
            if (BigInt.Divide(a, length, 390625u, b) == 0u) {
                uint[] c = a; a = b; b = c;
#pragma warning disable 219
                while (a[--length] == 0) { }
#pragma warning restore 219
                length++;
                exp5 = checked(exp5 + 8);
                Array.Clear(b, 0, b.Length);
            }
            if (BigInt.Divide(a, length, 625u, b) == 0u) {
                uint[] c = a; a = b; b = c;
#pragma warning disable 219
                while (a[--length] == 0) { }
#pragma warning restore 219
                length++;
                exp5 = checked(exp5 + 4);
                Array.Clear(b, 0, b.Length);
            }
            if (BigInt.Divide(a, length, 25u, b) == 0u) {
                uint[] c = a; a = b; b = c;
#pragma warning disable 219
                while (a[--length] == 0) { }
#pragma warning restore 219
                length++;
                exp5 = checked(exp5 + 2);
                Array.Clear(b, 0, b.Length);
            }
            if (BigInt.Divide(a, length, 5u, b) == 0u) {
                uint[] c = a; a = b; b = c;
#pragma warning disable 219
                while (a[--length] == 0) { }
#pragma warning restore 219
                length++;
                exp5 = checked(exp5 + 1);
                Array.Clear(b, 0, b.Length);
            }
            // The result is odd, so Factorize10 on it again returns exp2 = 0.
            return new BigInt(a, v.IsNegative);
        }
        
        #endregion

        #region Basic

        /// <summary>
        /// Matches exponents of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">Another BigDecimal value.</param>
        public static void MatchExponents(ref BigDecimal v1, ref BigDecimal v2) {
            // Rescales the operand with the larger exponent down to the smaller one by multiplying
            // its mantissa by 10^diff. Neither value changes, and the two can then be compared or
            // added mantissa to mantissa. Example: 1.2 (12, -1) and 3 (3, 0) become 12 and 30 at
            // exp -1.
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if ((object)v2 == null) throw new ArgumentNullException(nameof(v2));
            // Checked, because the exponents may lie at opposite ends of the int range.
            int diff = checked(v1.exp - v2.exp);
            if (diff == 0) return;
            if (diff >= 0)
                v1 = new BigDecimal(v2.exp, MulPow10(v1.man, (uint)diff));
            else
                v2 = new BigDecimal(v1.exp, MulPow10(v2.man, Math.AbsUInt(diff)));
        }

        #endregion

        #region Compare

        /// <summary>
        /// Gets whether the instance equals the argument object.
        /// </summary>
        public bool Equals(BigDecimal v) {
            // This is equality of representation, not of value: 1.0 (10, -1) and 1 (1, 0) are not
            // Equal, while == compares values and finds them equal. GetHashCode follows this
            // representation equality.
            return (object)v != null && exp == v.exp && man == v.man;
        }
        /// <summary>
        /// Gets whether the instance equals the argument object.
        /// </summary>
        /// <remarks>
        /// This function returns false if <paramref name="obj"/> is not
        /// an instance of the type <see cref="BigDecimal"/>.
        /// </remarks>
        /// <exception cref="NullReferenceException"><c>this</c> is <c>null</c>.</exception>
        public override bool Equals(object obj) {
            return Equals(obj as BigDecimal);
        }
        /// <summary>
        /// Checks whether 2 values are equal.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">Another BigDecimal value.</param>
        /// <returns>True if the two values are equal.</returns>
        public static bool Equals(BigDecimal v1, BigDecimal v2) {
            // Two nulls are Equal here, which matches the NaN-as-null convention.
            return (object)v1 == null ? (object)v2 == null : v1.Equals(v2);
        }
        /// <summary>
        /// Gets a hash string for the instance.
        /// </summary>
        /// <exception cref="NullReferenceException"><c>this</c> is <c>null</c>.</exception>
        public override int GetHashCode() {
            // Hashes both mantissa and exponent, in line with Equals. Values that are numerically
            // equal but have different exponents will usually hash differently.
            return man.GetHashCode() * 0x1fff + exp;
        }
        /// <summary>
        /// Gets a value indicating the relativeness between the absolute values of two numbers.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">Another BigDecimal value.</param>
        /// <returns>
        /// 1 if the absolute value of the first number is greater;
        /// 0 if equal; 
        /// -1 if the absolute value of the first number is lower.
        /// </returns>
        /// <remarks>
        /// When both of the numbers are null (representing NaN), 0 is returned.
        /// </remarks>
        public static int CompareAbs(BigDecimal v1, BigDecimal v2) {
            // Null is ranked above every number here, while Compare ranks null below every number.
            if ((object)v1 == null) return (object)v2 == null ? 0 : 1;
            if ((object)v2 == null) return -1;
            // An empty magnitude array means zero.
            if (v1.man.mag.Length == 0) return v2.man.mag.Length == 0 ? 0 : -1;
            if (v2.man.mag.Length == 0) return 1;
            // exp + digit count is the decimal position just above the top digit. If one value's
            // highest possible position is below the other's lowest possible one, the magnitudes
            // are ordered without rescaling a possibly huge mantissa.
            if (checked(v1.exp + v1.DigitCountUpperBound < v2.exp + v2.DigitCountLowerBound)) return -1;
            if (checked(v2.exp + v2.DigitCountUpperBound < v1.exp + v1.DigitCountLowerBound)) return 1;
            // MatchExponents only reassigns the local copies; the caller's references are not
            // changed.
            MatchExponents(ref v1, ref v2);
            return BigInt.Compare(v1.man.mag, v2.man.mag);
        }
        /// <summary>
        /// Gets a value indicating the relativeness between the values of two numbers.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">Another BigDecimal value.</param>
        /// <returns>
        /// 1 if greater; 
        /// 0 if equal; 
        /// -1 if lower.
        /// </returns>
        /// <remarks>
        /// When both of the numbers are null (representing NaN), 0 is returned.
        /// </remarks>
        public static int Compare(BigDecimal v1, BigDecimal v2) {
            // Null (NaN) ranks below every number and equal to null, so the operators treat two
            // nulls as equal.
            if ((object)v1 == null) return (object)v2 == null ? 0 : -1;
            if ((object)v2 == null) return 1;
            // Signs differ, so the sign alone decides the order. This also covers zero against
            // non-zero.
            if (v1.Sign != v2.Sign) return v1.Sign >= v2.Sign ? 1 : -1;
            // Here the signs are equal, so v1 being zero means both are zero.
            if (v1.man.mag.Length == 0) return 0;
            // Magnitude ordered by digit position alone. The result is flipped for negatives,
            // since a larger magnitude means a smaller value.
            if (checked(v1.exp + v1.DigitCountUpperBound < v2.exp + v2.DigitCountLowerBound)) return -v1.Sign;
            if (checked(v2.exp + v2.DigitCountUpperBound < v1.exp + v1.DigitCountLowerBound)) return v1.Sign;
            MatchExponents(ref v1, ref v2);
            // The magnitude comparison is multiplied by the common sign to turn it into an order
            // of values.
            return BigInt.Compare(v1.man.mag, v2.man.mag) * v1.Sign;
        }
        /// <summary>
        /// Gets a value indicating the relativeness between the two values.
        /// </summary>
        /// <param name="v">Another BigDecimal value.</param>
        /// <returns>
        /// 1 if this instance is greater than <paramref name="v"/>; 
        /// 0 if equal; 
        /// -1 if this instance is smaller than <paramref name="v"/>.
        /// </returns>
        /// <exception cref="NullReferenceException"><c>this</c> is <c>null</c>.</exception>
        /// <remarks>
        /// When the instance is <c>null</c> (representing NaN), this method throws an exception.
        /// </remarks>
        public int CompareTo(BigDecimal v) {
            return Compare(this, v);
        }
        int IComparable.CompareTo(object obj) {
            // A null argument is allowed and is compared as NaN.
            if (obj == null || obj is BigDecimal)
                return CompareTo((BigDecimal)obj);
            else
                throw new ArgumentException(Resources.BDErrCmpType, nameof(obj));
        }
        /// <summary>
        /// Compare 2 values for equality.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> and <paramref name="v2"/> are equal.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>true</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator ==(BigDecimal v1, BigDecimal v2) {
            // These operators compare values through Compare, so 1.0 == 1 is true even though
            // Equals returns false.
            return Compare(v1, v2) == 0;
        }
        /// <summary>
        /// Compare 2 values for inequality.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> and <paramref name="v2"/> are not equal.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>false</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator !=(BigDecimal v1, BigDecimal v2) {
            return Compare(v1, v2) != 0;
        }
        /// <summary>
        /// Compare 2 values if <paramref name="v1"/> is less than <paramref name="v2"/>.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> is less than <paramref name="v2"/>.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>false</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator <(BigDecimal v1, BigDecimal v2) {
            return Compare(v1, v2) < 0;
        }
        /// <summary>
        /// Compare 2 values if <paramref name="v1"/> is greater than <paramref name="v2"/>.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> is greater than <paramref name="v2"/>.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>false</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator >(BigDecimal v1, BigDecimal v2) {
            return Compare(v1, v2) > 0;
        }
        /// <summary>
        /// Compare 2 values if <paramref name="v1"/> is less than or equal to <paramref name="v2"/>.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> is less than or equal to <paramref name="v2"/>.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>true</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator <=(BigDecimal v1, BigDecimal v2) {
            return Compare(v1, v2) <= 0;
        }
        /// <summary>
        /// Compare 2 values if <paramref name="v1"/> is greater than or equal to <paramref name="v2"/>.
        /// </summary>
        /// <returns>True if <paramref name="v1"/> is greater than or equal to <paramref name="v2"/>.</returns>
        /// <remarks>
        /// When both the values are <c>null</c> (representing NaN), 
        /// this operator returns <c>true</c> for COMPATIBLE.
        /// </remarks>
        public static bool operator >=(BigDecimal v1, BigDecimal v2) {
            return Compare(v1, v2) >= 0;
        }
        /// <summary>
        /// Returns the maximum value of the arguments.
        /// </summary>
        public static BigDecimal Max(BigDecimal v1, BigDecimal v2) {
            return v1 >= v2 ? v1 : v2;
        }
        /// <summary>
        /// Returns the mimimum value of the arguments.
        /// </summary>
        public static BigDecimal Min(BigDecimal v1, BigDecimal v2) {
            return v1 <= v2 ? v1 : v2;
        }

        #endregion

        #region Unary Operations

        /// <summary>
        /// Returns the self of this instance, if possible.
        /// </summary>
        internal BigDecimal Self() {
            // A call with no effect other than forcing a NullReferenceException when the target is
            // null, so operators fail up front as their docs state.
            return this;
        }
        /// <summary>
        /// Represents the "plus" unary operation.
        /// </summary>
        /// <param name="v">A value to be operated.</param>
        /// <exception cref="NullReferenceException"><paramref name="v"/> is <c>null</c>.</exception>
        public static BigDecimal operator +(BigDecimal v) {
            return v.Self();
        }
        /// <summary>
        /// Represents the "minus" unary operation.
        /// </summary>
        /// <exception cref="NullReferenceException"><paramref name="v"/> is <c>null</c>.</exception>
        public static BigDecimal operator -(BigDecimal v) {
            // Negation changes only the sign, so the cached digit string, which holds no sign, can
            // be shared.
            BigDecimal r = new BigDecimal(v.exp, -v.man);
            r.manString = v.manString;
            return r;
        }
        /// <summary>
        /// Gets the value with the sign inverted.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="v"/> is <c>null</c>.</exception>
        public static BigDecimal Negate(BigDecimal v) {
            // NullReferenceException is caught only to report the null argument as
            // ArgumentNullException.
            try { return -v; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }
        /// <summary>
        /// Returns the absolute value of this instance.
        /// </summary>
        public BigDecimal Abs() {
            return man.IsNegative ? -this : this;
        }
        /// <summary>
        /// Returns the absolute value of the value.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="v"/> is <c>null</c>.</exception>
        public static BigDecimal Abs(BigDecimal v) {
            try { return v.Abs(); }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }

        #endregion

        #region Rounding

        /// <summary>
        /// Gets the number of digits.
        /// </summary>
        public int DigitCount {
            get {
                int max = DigitCountUpperBound;
                int min = DigitCountLowerBound;
                // When the bounds agree they give the count; otherwise the exact count comes from
                // the digit string, which is built and cached.
                return max == min ? max : ManToString().Length;
            }
        }
        /// <summary>
        /// Gets the number of digits, by a quicker but more inexact method.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int DigitCountUpperBound {
            get {
                if (manString != null) return manString.Length;
                // 217705 / 65536 ≈ 3.3219 ≈ log2(10), so this is bits / log2(10) + 1 in fixed
                // point. Example: 1000 has 10 bits, and (10 << 16) / 217705 + 1 = 4.
                return checked((int)((man.LongBitLength << 16) / 217705L + 1));
            }
        }
        /// <summary>
        /// Gets the number of digits, by a quicker but more inexact method.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int DigitCountLowerBound {
            get {
                if (manString != null) return manString.Length;
                long l = man.LongBitLength;
                // A zero mantissa has no bits, so its count comes from the cached zero string
                // rather than the formula.
                if (l == 0) return ManToString().Length;
                // (bits - 1) / log2(10) + 1, using a slightly larger divisor so that it never
                // exceeds the true count. Example: 1000 has 10 bits; 9 × 65536 / 217706 gives 2,
                // plus 1 is 4.
                return checked((int)((man.LongBitLength - 1 << 16) / 217706L) + 1);
            }
        }
        /// <summary>
        /// Calculates the number of sequential zeros in the tail fraction decimal digits.
        /// </summary>
        /// <returns>The number of zeros.</returns>
        /// <exception cref="NullReferenceException"><c>this</c> is <c>null</c>.</exception>
        public int CountTrailingZeros() {
            string s = manString;
            if (s != null) {
                int index = s.Length;
                if (index == 0) return 0;
                // Stops on the first non-zero digit. A string of only zeros would step below index
                // 0, but the cached string of a non-zero mantissa starts with a non-zero digit.
                do { index--; } while (s[index] == '0');
                return s.Length - index - 1;
            }
            if (man == 0u) return 0;
            int exp2, exp5;
            // The number of trailing decimal zeros is the smaller of the factor-2 count and the
            // factor-5 count, e.g. 1200 = 3 × 2^4 × 5^2 has two.
            Factorize10(man, out exp2, out exp5);
            return System.Math.Min(exp2, exp5);
        }
        /// <summary>
        /// Calculates numbers near this instance.
        /// </summary>
        /// <param name="v">A BigDecimal value.</param>
        /// <param name="r">Rounding option.</param>
        /// <returns>The result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v"/> is <c>null</c>.</exception>
        public static BigDecimal Round(BigDecimal v, Rounding r) {
            if ((object)v == null) throw new ArgumentNullException(nameof(v));
            switch (r.PrecisionStandard) {
                case PrecisionStandard.Auto:
                    return v;
                case PrecisionStandard.Point: {
                    // Point precision sets the smallest exponent allowed. Values already at or
                    // above it have no digits to drop and are returned unchanged, not padded.
                    if (v.exp >= r.Precision)
                        return v;
                    if (v.Sign == 0)
                        return new BigDecimal(r.Precision, BigInt.Zero);
                    uint pow = (uint)(r.Precision - v.exp);
                    BigInt memo;
                    // When 10^pow exceeds the mantissa (more digits dropped than it has), ±1/5
                    // rounds the same way as the true quotient: it is non-zero, below one half,
                    // and has the same sign. This avoids building a huge power of ten.
                    if ((uint)v.DigitCountUpperBound < pow)
                        memo = DivideAndRound(v.IsNegative ? BigInt.MinusOne : BigInt.One, five, r.RoundingType);
                    else
                        memo = DivideAndRound(v.man, Pow10(pow), r.RoundingType);
                    return new BigDecimal(r.Precision, memo);
                }
                case PrecisionStandard.DigitCount: {
                    // Loops because rounding up can carry into a new digit, e.g. 999 rounded to 2
                    // digits gives 100, which needs another pass. Precision 0 means no limit.
                    while (r.Precision != 0 && v.DigitCount > r.Precision) {
                        int diff = v.DigitCount - r.Precision;
                        uint pow = (uint)diff;
                        // Dropping diff digits raises the exponent by diff, so the value keeps its
                        // scale.
                        diff = checked(diff + v.exp);
                        var memo = DivideAndRound(v.man, Pow10(pow), r.RoundingType);
                        v = new BigDecimal(diff, memo);
                    }
                    return v;
                }
                default:
                    throw new InvalidEnumArgumentException("r.PrecisionStandard", (int)r.PrecisionStandard, typeof(PrecisionStandard));
            }
        }
        /// <summary>
        /// Calculates numbers near this instance.
        /// This function calculates strictly.
        /// </summary>
        /// <param name="v">A BigDecimal value.</param>
        /// <param name="r">Rounding option.</param>
        /// <returns>The result.</returns>
        /// <remarks>
        /// <para>
        /// Unlike to <see cref="Round"/>, this function always preciseness setting is
        /// equal to that of specified.
        /// <see cref="Round"/> does not expand an exponent and mantissa of <paramref name="v"/>.
        /// </para>
        /// <para>
        /// If this instance is <c>null</c> (representing NaN), this function throws an exception.
        /// </para>
        /// </remarks>
        public static BigDecimal RoundStrict(BigDecimal v, Rounding r) {
            v = Round(v, r);
            switch (r.PrecisionStandard) {
                case PrecisionStandard.Point:
                    // Round never lowers a larger exponent, so here the mantissa is scaled up to
                    // reach exactly r.Precision, e.g. 5 (exp 0) at Point -2 becomes 500 (exp -2).
                    if (v.exp > r.Precision) {
                        BigInt m2 = MulPow10(v.man, (uint)(v.exp - r.Precision));
                        v = new BigDecimal(r.Precision, m2);
                    }
                    break;
                case PrecisionStandard.DigitCount:
                    // Zero is not padded, because it has no significant digits to extend.
                    if (v.Sign != 0 && r.Precision > 0 && v.DigitCount < r.Precision) {
                        int diff = r.Precision - v.DigitCount;
                        int ex2 = checked(v.exp - diff);
                        BigInt m2 = MulPow10(v.man, (uint)diff);
                        v = new BigDecimal(ex2, m2);
                    }
                    break;
            }
            return v;
        }
        /// <summary>
        /// Sets the exponent of this instance.
        /// </summary>
        /// <param name="newExponent">A decimal exponent to be set.</param>
        /// <returns>
        /// This instance with exponend replaced to <paramref name="newExponent"/>.
        /// </returns>
        /// <exception cref="NullReferenceException"><c>this</c> is <c>null</c>.</exception>
        public BigDecimal SetExponent(int newExponent) {
            if (exp == newExponent) return this;
            // Reinterprets the same mantissa at a new scale, changing the value (×10 per step).
            // The digit string depends only on the mantissa, so the cache carries over.
            BigDecimal r = new BigDecimal(newExponent, man);
            r.manString = manString;
            return r;
        }
        /// <summary>
        /// Removes sequential zeros in the tail fraction digits.
        /// </summary>
        public static BigDecimal TrimTrailingZeros(BigDecimal v) {
            // Unnecessary rounding is safe here because only zero digits are dropped, so the
            // division is always exact.
            Rounding r = new Rounding(RoundingType.Unnecessary, PrecisionStandard.Point,
                checked(v.exp + v.CountTrailingZeros()));
            return Round(v, r);
        }
        
        #endregion
        
        #region Add / Subtract
        
        internal static BigDecimal AddOrSubtract(BigDecimal v1, BigDecimal v2, bool v2neg, Rounding r) {
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if ((object)v2 == null) throw new ArgumentNullException(nameof(v2));

            // Auto keeps the scale of the coarser operand, e.g. 1.5 + 2.25 gives a result at exp
            // -1.
            if (r.PrecisionStandard == PrecisionStandard.Auto)
                r = new Rounding(r.RoundingType, PrecisionStandard.Point, System.Math.Max(v1.exp, v2.exp));

            // Adding zero skips the rescaling, but the result still goes through rounding so the
            // precision rules apply.
            if (v1.Sign == 0) return Round(v2neg ? -v2 : v2, r);
            if (v2.Sign == 0) return Round(v1, r);

            if (v1.exp != v2.exp) {
                if (r.PrecisionStandard == PrecisionStandard.DigitCount) {
                    if (r.Precision > 0) {
                        if (v1.exp > v2.exp) {
                            int count1 = v1.DigitCountLowerBound;
                            int count2 = v2.DigitCountUpperBound;
                            // Under DigitCount, when the smaller operand lies entirely below the
                            // digits to be kept (with two guard positions), it is replaced by ±1
                            // at that position. It then affects only the rounding direction, not
                            // the kept digits, and a huge rescale is avoided.
                            int exp1 = checked(v1.exp + count1 - r.Precision - 2);
                            if (exp1 >= checked(v2.exp + count2)) // equals max(v1.exp,v2.exp) <= approx
                                v2 = new BigDecimal(exp1, v2.IsNegative ? BigInt.MinusOne : BigInt.One);
                        }
                        else {
                            int count1 = v1.DigitCountUpperBound;
                            int count2 = v2.DigitCountLowerBound;
                            int exp2 = checked(v2.exp + count2 - r.Precision - 2);
                            if (exp2 >= checked(v1.exp + count1)) // equals max(v1.exp,v2.exp) <= approx
                                v1 = new BigDecimal(exp2, v1.IsNegative ? BigInt.MinusOne : BigInt.One);
                        }
                    }
                }
                else {
                    // Under Point, an operand that lies wholly below the rounding position by more
                    // than one digit is replaced by ±1 two places below that position. That
                    // keeps its sign for the rounding decision without scaling its full mantissa.
                    if (v1.exp > v2.exp) {
                        int exp = System.Math.Min(v1.exp, r.Precision);
                        if (exp > checked(v2.exp + v2.DigitCountUpperBound + 1))
                            v2 = new BigDecimal(exp - 2, v2.IsNegative ? BigInt.MinusOne : BigInt.One);
                    }
                    else {
                        int exp = System.Math.Min(v2.exp, r.Precision);
                        if (exp > checked(v1.exp + v1.DigitCountUpperBound + 1))
                            v1 = new BigDecimal(exp - 2, v1.IsNegative ? BigInt.MinusOne : BigInt.One);
                    }
                }
                // Both mantissas must share one exponent before they are added.
                MatchExponents(ref v1, ref v2);
            }
            BigInt result = v2neg ? v1.man - v2.man : v1.man + v2.man;
            return Round(new BigDecimal(v1.exp, result), r);
        }
        
        /// <summary>
        /// Adds or subtracts big decimal values.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">A BigDecimal value.</param>
        /// <param name="r">A rounding information to .</param>
        /// <returns>The result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal Add(BigDecimal v1, BigDecimal v2, Rounding r) {
            return AddOrSubtract(v1, v2, false, r);
        }
        /// <summary>
        /// Adds or subtracts big decimal values.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">A BigDecimal value.</param>
        /// <returns>The result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal Add(BigDecimal v1, BigDecimal v2) {
            return AddOrSubtract(v1, v2, false, Rounding.Loose);
        }
        /// <summary>
        /// Calculates the sum of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">An augend.</param>
        /// <param name="v2">An addend.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal operator +(BigDecimal v1, BigDecimal v2) {
            v1.Self();
            v2.Self();
            return Add(v1, v2);
        }
        /// <summary>
        /// Represents the increment unary operation.
        /// </summary>
        public static BigDecimal operator ++(BigDecimal v) {
            return v + One;
        }

        /// <summary>
        /// Subtracts a BigDecimal value from another BigDecimal value.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">A BigDecimal value.</param>
        /// <param name="r">Rounding information.</param>
        /// <returns>Difference. <paramref name="v1"/> minus <paramref name="v2"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> is <c>null</c>.</exception>
        public static BigDecimal Subtract(BigDecimal v1, BigDecimal v2, Rounding r) {
            return AddOrSubtract(v1, v2, true, r);
        }
        /// <summary>
        /// Subtracts a BigDecimal value from another BigDecimal value.
        /// </summary>
        /// <param name="v1">A BigDecimal value.</param>
        /// <param name="v2">A BigDecimal value.</param>
        /// <returns>Difference. <paramref name="v1"/> minus <paramref name="v2"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> is <c>null</c>.</exception>
        public static BigDecimal Subtract(BigDecimal v1, BigDecimal v2) {
            return AddOrSubtract(v1, v2, true, Rounding.Loose);
        }
        /// <summary>
        /// Calculates the difference of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">An minuend.</param>
        /// <param name="v2">An subtrahend.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal operator -(BigDecimal v1, BigDecimal v2) {
            v1.Self();
            v2.Self();
            return Subtract(v1, v2);
        }
        /// <summary>
        /// Represents the decrement unary operation.
        /// </summary>
        public static BigDecimal operator --(BigDecimal v) {
            return v - One;
        }

        #endregion

        #region Multiplication

        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal operator *(BigDecimal v1, BigDecimal v2) {
            // Exact product: mantissas multiply and exponents add, e.g. 1.2 × 0.03 = (12 × 3) at
            // exp -3 = 0.036.
            return new BigDecimal(checked(v1.exp + v2.exp), v1.man * v2.man);
        }
        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal Multiply(BigDecimal v1, BigDecimal v2) {
            try { return v1 * v2; }
            catch (NullReferenceException ex) { throw CreateArgumentNullException(ex); }
        }
        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> is <c>null</c>.</exception>
        [CLSCompliant(false)]
        public static BigDecimal operator *(BigDecimal v1, uint v2) {
            // Only the mantissa changes; the exponent is kept.
            return new BigDecimal(v1.exp, v1.man * v2);
        }
        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v2"/> is <c>null</c>.</exception>
        [CLSCompliant(false)]
        public static BigDecimal operator *(uint v1, BigDecimal v2) {
            return v2 * v1; // argument check is in this function
        }
        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> is <c>null</c>.</exception>
        public static BigDecimal operator *(BigDecimal v1, int v2) {
            return new BigDecimal(v1.exp, v1.man * v2);
        }
        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <returns>The result.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal operator *(int v1, BigDecimal v2) {
            return v2 * v1; // argument check is in this function
        }

        /// <summary>
        /// Calculates the product of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">A multiplicand.</param>
        /// <param name="v2">A multiplier.</param>
        /// <param name="r">Rounding information.</param>
        /// <returns>The result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal Multiply(BigDecimal v1, BigDecimal v2, Rounding r) {
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if ((object)v2 == null) throw new ArgumentNullException(nameof(v2));
            if (r.PrecisionStandard == PrecisionStandard.Auto)
                r = new Rounding(r.RoundingType, PrecisionStandard.DigitCount, System.Math.Min(v1.DigitCount, v2.DigitCount));
            if (r.PrecisionStandard == PrecisionStandard.Point) {
                // cancel multiplication if unnessesary
                int count1 = v1.DigitCountUpperBound;
                int count2 = v2.DigitCountUpperBound;
                // When the whole product lies below the target position, a ±1 just under that
                // position is rounded instead, so it carries the correct sign and direction
                // without computing the product.
                if (r.Precision > checked(v1.exp + v2.exp + count1 + count2 + 1)) {
                    BigInt m = v1.man.neg == v2.man.neg ? BigInt.One : BigInt.MinusOne;
                    return Round(new BigDecimal(r.Precision - 1, m), r);
                }
            }
            return Round(v1 * v2, r);
        }
        /// <summary>
        /// Calculates the power of a BigDecimal value.
        /// </summary>
        /// <param name="v1">The base value.</param>
        /// <param name="v2">The exponent value.</param>
        /// <returns>The power.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="v2"/> is negative.</exception>
        public static BigDecimal Pow(BigDecimal v1, int v2) {
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if (v2 < 0) throw new ArgumentOutOfRangeException(nameof(v2), v2, Resources.BDErrPowExpNeg);
            // Checked against exponent overflow, e.g. exp -1 with power 3 gives exp -3.
            return new BigDecimal(checked(v1.exp * v2), BigInt.Pow(v1.man, v2));
        }

        #endregion

        #region Division

        private static BigInt DivideAndRound(BigInt dividend, BigInt divisor, RoundingType type) {
            // XNOR
            bool above = dividend.IsNegative == divisor.IsNegative;

            BigInt m;
            BigInt remainder;
            // The quotient truncates toward zero, so each mode adjusts by at most one unit.
            m = BigInt.DivRem(dividend, divisor, out remainder);
            
            if (remainder == 0u) return m;
            switch (type) {
                case RoundingType.Unnecessary:
                    throw new RoundingException();

                case RoundingType.Down:
                    break;

                case RoundingType.Up:
                    m += above ? 1 : -1;
                    break;
                
                case RoundingType.Ceiling:
                    if (above) m += 1;
                    break;

                case RoundingType.Floor:
                    if (!above) m -= 1;
                    break;

                default: {
                    // Doubling the remainder lets it be compared against the divisor in whole
                    // numbers: 2r > d means more than half.
                    BigInt d2 = remainder << 1;
                    
                    int comp = BigInt.Compare(divisor.mag, d2.mag);
                    // Compare half of divisor and remainder
                    if (comp < 0)
                        m += above ? 1 : -1;
                    else if (comp == 0) {
                        switch (type) {
                            case RoundingType.HalfDown:
                                break;
                            case RoundingType.HalfUp:
                                m += above ? 1 : -1;
                                break;
                            case RoundingType.HalfCeiling:
                                if (above) m += 1;
                                break;
                            case RoundingType.HalfFloor:
                                if (!above) m -= 1;
                                break;
                            case RoundingType.HalfToEven:
                                // On a tie, moves only when the truncated quotient is odd; 2.5
                                // stays at 2 and 3.5 becomes 4.
                                if (!m.IsEven) m += above ? 1 : -1;
                                break;
                            case RoundingType.HalfToOdd:
                                if (m.IsEven) m += above ? 1 : -1;
                                break;
                            case RoundingType.HalfError:
                                throw new RoundingException(Resources.BDErrRndHalf);

                            default:
                                throw new ArgumentException(Resources.BDErrInvalidRndType);
                        }
                    }
                    break;
                }
            }
            return m;
        }
        
        /// <summary>
        /// Calculates the quotient of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">The dividend.</param>
        /// <param name="v2">The divisor.</param>
        /// <returns>The quotient. <c>null</c> if the operation is inexact.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        public static BigDecimal DivideExact(BigDecimal v1, BigDecimal v2) {
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if ((object)v2 == null) throw new ArgumentNullException(nameof(v2));
            if (v2.Sign == 0) throw new DivideByZeroException();
            // N = A * 2^C * 5^D
            // M = B * 2^C * 5^E
            // N / M <=> (A * 2^C * 5^D) / (B * 2^C * 5^E)
            //        == A * 2^C * 5^D * (2^C * 5^E)^-1
            //        == A * 2^C * 5^D * (2^C)^-1 * (5^E)^-1
            //        == A * 2^C * 2^-C * 5^D * 5^-E
            //        == A * 2^(C - C) * 5^(D - E)
            int exp21, exp51, exp22, exp52;
            // Removes the factors 2 and 5 from both mantissas, so that the quotient of the
            // remaining parts is an integer exactly when the decimal division ends.
            BigInt man1 = Factorize10(v1.man, out exp21, out exp51);
            BigInt man2 = Factorize10(v2.man, out exp22, out exp52);
            BigInt quot, rem;
            quot = BigInt.DivRem(man1, man2, out rem);
            // A non-zero remainder means the quotient has a prime factor other than 2 or 5 and
            // cannot be written as a terminating decimal.
            if (rem.Sign != 0) return null;
            // now, (A * 2^C * 5^D) == (man1 * 2^exp21 * 5^exp51)
            // now, (B * 2^C * 5^E) == (man2 * 2^exp22 * 5^exp52)
            // result is (quot = A / B)
            exp21 -= exp22; exp51 -= exp52;
            // then, quot = A * 2^C * 2^-D * 5^E * 5^-F
            int exp2 = exp21 - exp51;
            if (exp2 < 0) {
                quot *= Pow5(-exp2); exp2 = exp21;
            }
            else {
                quot <<= exp2; exp2 = exp51;
            }
            // exp in the (C - D)
            int exp3 = checked(v1.exp - v2.exp + exp2);
            return new BigDecimal(exp3, quot);
        }
        /// <summary>
        /// Calculates the quotient of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">The dividend.</param>
        /// <param name="v2">The divisor.</param>
        /// <returns>The quotient. <paramref name="v1"/> divided by <paramref name="v2"/>.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        /// <exception cref="RoundingException">The quotient cannot be represented exactly.</exception>
        public static BigDecimal operator /(BigDecimal v1, BigDecimal v2) {
            v1.Self();
            v2.Self();
            BigDecimal result = DivideExact(v1, v2);
            if (result != null) return result;
            throw new RoundingException(Resources.BDErrRndRequiredInf);
        }
        /// <summary>
        /// Calculates the quotient of 2 BigDecimal values.
        /// </summary>
        /// <param name="v1">The dividend.</param>
        /// <param name="v2">The divisor.</param>
        /// <param name="r">Rounding information.</param>
        /// <returns>Quotient. <paramref name="v1"/> divided by <paramref name="v2"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="v1"/> or <paramref name="v2"/> is <c>null</c>.</exception>
        /// <exception cref="RoundingException"><paramref name="r"/> has exact-checked setting.</exception>
        public static BigDecimal Divide(BigDecimal v1, BigDecimal v2, Rounding r) {
            if ((object)v1 == null) throw new ArgumentNullException(nameof(v1));
            if ((object)v2 == null) throw new ArgumentNullException(nameof(v2));
            if (v2.Sign == 0) throw new DivideByZeroException();
            if (v1.Sign == 0) return Round(v1, r);

            // Algorithm
            // 0. number digits of A(dividend) and B(divisor) < rounding digits: return A, B or Quasi(A / B)
            // 1. if B < A * 10^-precision: return sign of A / B
            // 2. A precision method => need to calculate Quasi(A / 10^(pre - expA + expB))
            // 3. B precision method => need to calculate Quasi(A * 10^(pre + expA - expB) / B
            // 4. A digit method => use digit-based Quasi(A / 10^digits)
            // 5. B digit method => use digit-based Quasi(A * 10^digits / B) 

            if (r.PrecisionStandard == PrecisionStandard.Auto)
                r = new Rounding(r.RoundingType, PrecisionStandard.DigitCount, System.Math.Min(v1.DigitCount, v2.DigitCount));

            if (r.PrecisionStandard == PrecisionStandard.Point) {
                BigInt a = v1.man;
                BigInt b = v2.man;
                // dir is how many decimal places the dividend must shift so that the integer
                // quotient lands at exponent r.Precision.
                int dir = checked(v1.exp - v2.exp - r.Precision);
                // When the quotient is far below the rounding position, ±1/5 rounds the same way,
                // so the big powers of ten need not be built.
                if (v2.DigitCountLowerBound - v1.DigitCountUpperBound - 1 > dir) {
                    a = a.IsNegative != b.IsNegative ? BigInt.MinusOne : BigInt.One;
                    b = five;
                }
                else if (dir != 0) {
                    if (dir > 0)
                        a = MulPow10(a, (uint)dir);
                    else
                        b = MulPow10(b, Math.AbsUInt(dir));
                }
                return new BigDecimal(r.Precision, DivideAndRound(a, b, r.RoundingType));
            }
            else if (r.Precision == 0) {
                // Precision 0 under DigitCount means unlimited digits, so the division must be
                // exact.
                var result = DivideExact(v1, v2);
                if (result != null) return result;
                throw new RoundingException(Resources.BDErrRndRequiredInf);
            }
            
            int digits1 = v1.DigitCount;
            int digits2 = v2.DigitCount;
            // Scales both mantissas into [0.1, 1). If the dividend is not smaller, the divisor is
            // moved up one place so the quotient is below 1, which makes the Point precision
            // -r.Precision yield exactly r.Precision digits.
            var m1 = v1.SetExponent(-digits1);
            var m2 = v2.SetExponent(-digits2);
            if (CompareAbs(m1, m2) >= 0)
                m2 = m2.SetExponent(-digits2 + 1);
            
            var temp = Divide(m1, m2, new Rounding(r.RoundingType, PrecisionStandard.Point, -r.Precision));
            // Adds back the exponent shifts removed by normalizing, so the quotient returns to the
            // true scale.
            temp = temp.SetExponent(checked(v1.exp - v2.exp + (0 - m1.exp + m2.exp + temp.exp)));
            return Round(temp, r);
        }
        
        /// <summary>The rounding that is used in the <see cref="DivideInt"/> method.</summary>
        public static readonly Rounding IntDivisionRounding
            = new Rounding(RoundingType.Down, PrecisionStandard.Point, 0);
        /// <summary>Performs integral division.</summary>
        public static BigDecimal DivideInt(BigDecimal v1, BigDecimal v2) {
            return Divide(v1, v2, IntDivisionRounding);
        }
        /// <summary>Performs integral division.</summary>
        /// <remarks>The rounding that is used in the calculation is 
        /// <see cref="RoundingType.Floor"/>.</remarks>
        public static BigDecimal DivideIntFloor(BigDecimal v1, BigDecimal v2) {
            return Divide(v1, v2, IntFloorRounding);
        }
        /// <summary>The rounding that is used in the <see cref="DivideIntFloor"/> method.</summary>
        public static readonly Rounding IntFloorRounding
            = new Rounding(RoundingType.Floor, PrecisionStandard.Point, 0);
        /// <summary>
        /// The quotient truncates toward zero, and the remainder takes the sign of v1 at the finer
        /// of the two exponents, e.g. 7.5 and 2 give quotient 3 and remainder 1.5.
        /// </summary>
        public static BigInt DivRem(BigDecimal v1, BigDecimal v2, out BigDecimal remainder) {
            BigInt m1 = v1.man, m2 = v2.man;

            int exp = checked(v1.exp - v2.exp);
            if (exp != 0) {
                if (exp > 0)
                    m1 = MulPow10(m1, (uint)exp);
                else
                    m2 = MulPow10(m2, Math.AbsUInt(exp));
            }
            BigInt quot, rem;
            quot = BigInt.DivRem(m1, m2, out rem);
            remainder = new BigDecimal(System.Math.Min(v1.exp, v2.exp), rem);
            return quot;
        }
        public static BigDecimal Remainder(BigDecimal v1, BigDecimal v2) {
            BigDecimal rem;
            DivRem(v1, v2, out rem);
            return rem;
        }
        public static BigDecimal operator %(BigDecimal v1, BigDecimal v2) {
            v1.Self();
            v2.Self();
            return Remainder(v1, v2);
        }
        #endregion
        
        #region IConvertible メンバ

        public TypeCode GetTypeCode() {
            return TypeCode.Object;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider) {
            throw new InvalidCastException();
        }
        public byte ToByte(IFormatProvider provider) {
            return Convert.ToByte(ToUInt32(provider));
        }
        [CLSCompliant(false)]
        public sbyte ToSByte(IFormatProvider provider) {
            return Convert.ToSByte(ToInt32(provider));
        }
        public char ToChar(IFormatProvider provider) {
            return Convert.ToChar(ToUInt32(provider));
        }
        public short ToInt16(IFormatProvider provider) {
            return Convert.ToInt16(ToInt32(provider));
        }
        [CLSCompliant(false)]
        public ushort ToUInt16(IFormatProvider provider) {
            return Convert.ToUInt16(ToUInt32(provider));
        }
        public int ToInt32(IFormatProvider provider) {
            return ToBigInt(provider).ToInt32(provider);
        }
        [CLSCompliant(false)]
        public uint ToUInt32(IFormatProvider provider) {
            return ToBigInt(provider).ToUInt32(provider);
        }
        public long ToInt64(IFormatProvider provider) {
            return ToBigInt(provider).ToInt64(provider);
        }
        [CLSCompliant(false)]
        public ulong ToUInt64(IFormatProvider provider) {
            return ToBigInt(provider).ToUInt64(provider);
        }
        public float ToSingle(IFormatProvider provider) {
            return Convert.ToSingle(ToDouble(provider));
        }
        public double ToDouble(IFormatProvider provider) {
            // Formatting with "G17" and parsing back relies on the parser to round to the nearest
            // double.
            return double.Parse(ToString("G17", provider), provider);
        }
        public decimal ToDecimal(IFormatProvider provider) {
            // The decimal type holds 96 bits, about 28 to 29 digits. 29 digits is tried first, and
            // 28 is used when the rounded mantissa needs more than three 32-bit words.
            Rounding r = new Rounding(
                RoundingType.HalfToEven,
                PrecisionStandard.DigitCount,
                29);
            BigDecimal temp = Round(this, r);
            if (temp.man.mag.Length > 3) {
                r = new Rounding(RoundingType.HalfToEven, PrecisionStandard.DigitCount, 28);
                temp = Round(this, r);
            }
            BigInt man;
            int exp;
            // The decimal scale cannot go past 28, so smaller exponents are rounded to 28 fraction
            // digits.
            if (temp.exp < -28) {
                r = new Rounding(RoundingType.HalfToEven, PrecisionStandard.Point, -28);
                exp = -28;
                man = Round(this, r).man;
            }
            else if (temp.exp <= 0) {
                exp = temp.exp;
                man = temp.man;
            }
            else {
                exp = 0;
                man = temp.ToBigInt(provider);
                if (man.mag.Length > 3)
                    throw new System.OverflowException();
            }
            int[] bits = new int[4];
            BigInt.Copy(man.mag, 0, bits, 0, man.mag.Length);
            // Scale goes in bits 16 to 23 and the sign in bit 31, matching the layout that the
            // decimal constructor reads.
            bits[3] = -exp << 16;
            if (man.IsNegative)
                bits[3] |= unchecked((int)0x80000000);
            return new decimal(bits);
        }
        public BigInt ToBigInt(IFormatProvider provider) {
            // Truncates toward zero at exponent 0, and RoundStrict brings larger exponents down to
            // 0 so the mantissa is the integer value.
            return RoundStrict(this, IntDivisionRounding).man;
        }
        public object ToType(Type conversionType, IFormatProvider provider) {
            switch (Type.GetTypeCode(conversionType)) {
                case TypeCode.Byte:    return ToByte(provider);
                case TypeCode.Char:    return ToChar(provider);
                case TypeCode.Decimal: return ToDecimal(provider);
                case TypeCode.Double:  return ToDouble(provider);
                case TypeCode.Int16:   return ToInt16(provider);
                case TypeCode.Int32:   return ToInt32(provider);
                case TypeCode.Int64:   return ToInt64(provider);
                case TypeCode.SByte:   return ToSByte(provider);
                case TypeCode.Single:  return ToSingle(provider);
                case TypeCode.String:  return ToString(provider);
                case TypeCode.UInt16:  return ToUInt16(provider);
                case TypeCode.UInt32:  return ToUInt32(provider);
                case TypeCode.UInt64:  return ToUInt64(provider);

                default:
                    if (conversionType == typeof(BigDecimal))
                        return this;
                    if (conversionType == typeof(BigInt))
                        return ToBigInt(provider);
                    break;

                case TypeCode.DBNull:
                case TypeCode.Boolean:
                case TypeCode.DateTime:
                    break;
            }
            throw new InvalidCastException(string.Format(Resources.BDErrCantConv, conversionType));
        }

        #endregion
        
        #region ToString

        /// <summary>
        /// Converts the magnitude part of this instance to a string.
        /// </summary>
        internal string ManToString() {
            // Cached; the immutability of the mantissa keeps the cache valid.
            if (manString == null) manString = BigInt.ToRawString(man.mag, 10);
            return manString;
        }
        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <param name="s">A format specifier.</param>
        /// <param name="provider">A format provider.</param>
        /// <returns>A string.</returns>
        /// <exception cref="FormatException">The format is invalid.</exception>
        public string ToString(string s, IFormatProvider provider) {
            return new NumberFormatter().Format(s, this, provider);
        }
        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <param name="s">A format specifier.</param>
        public string ToString(string s) {
            return ToString(s, null);
        }
        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <param name="provider">A format provider.</param>
        public string ToString(IFormatProvider provider) {
            return ToString(null, provider);
        }
        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        public override string ToString() {
            return ToString(null, null);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Converts the value of the current object to an 8-bit unsigned integer.
        /// </summary>
        /// <returns>An 8-bit unsigned integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="Byte.MinValue"/> or greater than <see cref="Byte.MaxValue"/>.
        /// </exception>
        public static explicit operator byte(BigDecimal v) {
            return v.ToByte(null);
        }
        /// <summary>
        /// Converts the value of the current object to an 8-bit signed integer.
        /// </summary>
        /// <returns>An 8-bit signed integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="SByte.MinValue"/> or greater than <see cref="SByte.MaxValue"/>.
        /// </exception>
        [CLSCompliant(false)]
        public static explicit operator sbyte(BigDecimal v) {
            return v.ToSByte(null);
        }
        /// <summary>
        /// Converts the value of the current object to a Unicode character.
        /// </summary>
        /// <returns>A Unicode character.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="Char.MinValue"/> or greater than <see cref="Char.MaxValue"/>.
        /// </exception>
        public static explicit operator char(BigDecimal v) {
            return v.ToChar(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 16-bit signed integer.
        /// </summary>
        /// <returns>A 16-bit signed integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="Int16.MinValue"/> or greater than <see cref="Int16.MaxValue"/>.
        /// </exception>
        public static explicit operator short(BigDecimal v) {
            return v.ToInt16(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 16-bit unsigned integer.
        /// </summary>
        /// <returns>A 16-bit unsigned integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="UInt16.MinValue"/> or greater than <see cref="UInt16.MaxValue"/>.
        /// </exception>
        [CLSCompliant(false)]
        public static explicit operator ushort(BigDecimal v) {
            return v.ToUInt16(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 32-bit signed integer.
        /// </summary>
        /// <returns>A 32-bit signed integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="Int32.MinValue"/> or greater than <see cref="Int32.MaxValue"/>.
        /// </exception>
        public static explicit operator int(BigDecimal v) {
            return v.ToInt32(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 32-bit unsigned integer.
        /// </summary>
        /// <returns>A 32-bit unsigned integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="UInt32.MinValue"/> or greater than <see cref="UInt32.MaxValue"/>.
        /// </exception>
        [CLSCompliant(false)]
        public static explicit operator uint(BigDecimal v) {
            return v.ToUInt32(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 64-bit signed integer.
        /// </summary>
        /// <returns>A 64-bit signed integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="Int64.MinValue"/> or greater than <see cref="Int64.MaxValue"/>.
        /// </exception>
        public static explicit operator long(BigDecimal v) {
            return v.ToInt64(null);
        }
        /// <summary>
        /// Converts the value of the current object to a 64-bit unsigned integer.
        /// </summary>
        /// <returns>A 64-bit unsigned integer equivalent to the value of value.</returns>
        /// <exception cref="OverflowException">
        /// <paramref name="v"/> is less than <see cref="UInt64.MinValue"/> or greater than <see cref="UInt64.MaxValue"/>.
        /// </exception>
        [CLSCompliant(false)]
        public static explicit operator ulong(BigDecimal v) {
            return v.ToUInt64(null);
        }
        /// <summary>
        /// Converts the value of the current object to a single-precision floating-point number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A single-precision floating-point number equivalent to the value of value.</returns>
        public static explicit operator float(BigDecimal v) {
            return v.ToSingle(null);
        }
        /// <summary>
        /// Converts the value of the current object to a double-precision floating-point number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A double-precision floating-point number equivalent to the value of value.</returns>
        public static explicit operator double(BigDecimal v) {
            return v.ToDouble(null);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="Decimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A Decimal double number equivalent to the value of value.</returns>
        public static explicit operator decimal(BigDecimal v) {
            return v.ToDecimal(null);
        }
        /// <summary>
        /// Converts a BigDecimal value the value of the current object to
        /// a <see cref="BigInt"/> value by applying round-down to the value.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigInt value equivalent to the value of value.</returns>
        /// <exception cref="NullReferenceException"><paramref name="v"/> is <c>null</c>.</exception>
        public static explicit operator BigInt(BigDecimal v) {
            return v.ToBigInt(null);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(byte v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        [CLSCompliant(false)]
        public static implicit operator BigDecimal(sbyte v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(char v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(short v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        [CLSCompliant(false)]
        public static implicit operator BigDecimal(ushort v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(int v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        [CLSCompliant(false)]
        public static implicit operator BigDecimal(uint v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(long v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        [CLSCompliant(false)]
        public static implicit operator BigDecimal(ulong v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(float v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(double v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(decimal v) {
            return new BigDecimal(v);
        }
        /// <summary>
        /// Converts the value of the current object to a <see cref="BigDecimal"/> number.
        /// </summary>
        /// <param name="v">A value to convert.</param>
        /// <returns>A BigDecimal value equivalent to the value of <paramref name="v"/>.</returns>
        public static implicit operator BigDecimal(BigInt v) {
            return new BigDecimal(v);
        }
        #endregion

        #region Parse

        public static BigDecimal Parse(string s, NumberStyles style, IFormatProvider provider) {
            NumberParser parser = new NumberParser();
            parser.Source = s;
            parser.NumberStyles = style;
            parser.FormatProvider = provider;
            if (parser.Parse())
                return parser.Result;
            throw parser.Exception;
        }
        public static BigDecimal Parse(string s, NumberStyles style) {
            return Parse(s, style, null);
        }
        public static BigDecimal Parse(string s, IFormatProvider provider) {
            return Parse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, provider);
        }
        public static BigDecimal Parse(string s) {
            return Parse(s, null);
        }

        /// <summary>
        /// Returns null on failure instead of throwing, using null as NaN as elsewhere in this
        /// type.
        /// </summary>
        public static BigDecimal TryParse(string s, NumberStyles style, IFormatProvider provider) {
            NumberParser parser = new NumberParser();
            parser.Source = s;
            parser.NumberStyles = style;
            parser.FormatProvider = provider;
            if (parser.Parse())
                return parser.Result;
            return null;
        }
        public static BigDecimal TryParse(string s, NumberStyles style) {
            return TryParse(s, style, null);
        }
        public static BigDecimal TryParse(string s, IFormatProvider provider) {
            return TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, provider);
        }
        public static BigDecimal TryParse(string s) {
            return TryParse(s, null);
        }
        #endregion
    }
}
