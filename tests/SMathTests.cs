/*
 * Exercises the arbitrary-precision library: BigInt multiplication, division with remainder,
 * bitwise operators and integer square root, BigDecimal rounding by decimal position or by
 * significant digits, and standard .NET format strings applied to both types.
 */
using System.Globalization;
using Belravio.SMath;
using Xunit;

namespace Belravio.Tests
{
    public class SMathTests
    {
        [Fact]
        public void BigIntArithmeticBeyondLong()
        {
            BigInt a = BigInt.Parse("123456789012345678901234567890");
            BigInt b = BigInt.Parse("987654321098765432109876543210");
            Assert.Equal("121932631137021795226185032733622923332237463801111263526900", (a * b).ToString());
            BigInt rem;
            // 987654321098765432109876543210 = 8 × 123456789012345678901234567890 +
            // 9000000000900000000090, so the quotient is a single digit.
            BigInt q = BigInt.DivRem(b, a, out rem);
            Assert.Equal("8", q.ToString());
            Assert.Equal("9000000000900000000090", rem.ToString());
            Assert.Equal("255", BigInt.Parse("ff", Base.Hexadecimal).ToString());
            // The remainder 22 is not negative although the dividend is, so DivMod rounds the
            // quotient toward negative infinity: -18446744060824649737 × 4294967299 = -(2^96 +
            // 27), and adding 22 gives the dividend.
            q = BigInt.DivMod(BigInt.Parse("-79228162514264337593543950341"), BigInt.Parse("4294967299"), out rem);
            Assert.Equal("-18446744060824649737 22", q + " " + rem);
            // Bitwise operators act on negative values as infinite two's complement: 5 is 101 and
            // -8 ends in 000, so their AND is 0; -1 XOR 0xFFFFFFFF clears the low 32 bits, leaving
            // -2^32.
            Assert.Equal(BigInt.Zero, new BigInt(5) & -8);
            Assert.Equal("-4294967296", (BigInt.MinusOne ^ new BigInt(0xFFFFFFFFL)).ToString());
        }

        [Fact]
        public void BigIntSqrtGivesRootAndRemainder()
        {
            BigInt rem;
            // 10^24 + 5 has the root 10^12 with 5 left over.
            Assert.Equal("1000000000000", BigInt.Sqrt(BigInt.Parse("1000000000000000000000005"), out rem).ToString());
            Assert.Equal("5", rem.ToString());
        }

        [Fact]
        public void RoundingByPointAndByDigitCount()
        {
            BigDecimal v = BigDecimal.Parse("2.345", CultureInfo.InvariantCulture);
            // A Point of -2 rounds at the hundredths place; 2.345 is a tie there, so HalfUp gives
            // 2.35 and HalfToEven 2.34.
            Assert.Equal("2.35", BigDecimal.Round(v, new Rounding(RoundingType.HalfUp, PrecisionStandard.Point, -2)).ToString(CultureInfo.InvariantCulture));
            Assert.Equal("2.34", BigDecimal.Round(v, new Rounding(RoundingType.HalfToEven, PrecisionStandard.Point, -2)).ToString(CultureInfo.InvariantCulture));
            Assert.Equal("3", BigDecimal.Round(v, new Rounding(RoundingType.Ceiling, PrecisionStandard.Point, 0)).ToString(CultureInfo.InvariantCulture));
            // DigitCount 2 keeps two significant digits, so Down cuts 2.345 to 2.3.
            Assert.Equal("2.3", BigDecimal.Round(v, new Rounding(RoundingType.Down, PrecisionStandard.DigitCount, 2)).ToString(CultureInfo.InvariantCulture));
            // 100000.001 rounded at the units place drops the thousandth.
            Assert.Equal("100000", BigDecimal.Add(BigDecimal.Parse("1e5", CultureInfo.InvariantCulture), BigDecimal.Parse("0.001", CultureInfo.InvariantCulture),
                new Rounding(RoundingType.HalfUp, PrecisionStandard.Point, 0)).ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void NumberFormatterStandardFormats()
        {
            BigInt v = BigInt.Parse("1234567");
            Assert.Equal("1,234,567", v.ToString("N0", CultureInfo.InvariantCulture));
            Assert.Equal("12D687", v.ToString("X", CultureInfo.InvariantCulture));
            Assert.Equal("-12.50", BigDecimal.Parse("-12.5", CultureInfo.InvariantCulture).ToString("F2", CultureInfo.InvariantCulture));
        }
    }
}
