using System;
using System.Diagnostics;
using Belravio.SMath;
using Belravio.SScript.Objects;

using Constants = System.Math;
using Math = Belravio.SMath.Math;

namespace Belravio.SScript
{
	/// <summary>
	/// Stateless static helpers: besides constants, the only static fields are the read-only
	/// rounding and precision settings below, so the one piece of mutable state passed through is
	/// the ExecutionContext, whose DefaultPrecision some Power overloads change and restore.
	/// </summary>
	internal static class Operation
	{
		#region Constant

		public const double LogE10 = 2.30258509299404568401799145468; // log[e](10)
		/// <summary>
		/// Log10_2 is the extra term in the precision of a zero product or a zero power, and the
		/// tolerance factor in Compare(FloatObject, FloatObject).
		/// </summary>
		public const double Log10_2 = 0.301029995663981195213738894724; // log[10](2)
		public const double Log10E = 0.434294481903251827651128918917; // log[10](e)
		public const double Log10Pi = 0.497149872694133854351268289051; // log[10](Pi)

		#endregion

		#region Rounding & Precision

		/// <summary>
		/// Half-to-even rounding to a fixed count of digits, that count being
		/// InternalDefaultPrecision truncated to int (18).
		/// </summary>
		internal static readonly Rounding InternalRounding
			= new Rounding(RoundingType.HalfToEven, PrecisionStandard.DigitCount, (int)InternalDefaultPrecision);

		#endregion

		#region InternalDefaultPrecision

		/// <summary>
		/// Digit count shared by InternalRounding and InternalPrecision.
		/// </summary>
		internal const double InternalDefaultPrecision = 18d;
		/// <summary>
		/// Relative precision of 18 digits; Log10Abs(Rational) uses it to turn a rational into a
		/// float before taking its logarithm.
		/// </summary>
		internal static readonly FloatObject.Precision InternalPrecision = new FloatObject.Precision(FloatObject.PrecisionType.Relative, InternalDefaultPrecision);

		#endregion

		/// <summary>
		/// True for exact operands (integers and rationals). The complex power code uses it to tell
		/// an exact zero part from a float zero that carries a precision.
		/// </summary>
		internal static bool IsNonFloat(RealObject v)
		{
			return (v is IntegerObject || v is RationalObject);
		}

		/// <summary>
		/// Yields 10^v only when that is a finite positive double. An overflow to infinity (v =
		/// 400), an underflow to zero (v = -400) or a NaN input all give NaN, so callers have a
		/// single failure value to test.
		/// </summary>
		internal static double Pow10(double v)
		{
			double r = Constants.Pow(10d, v);
			if(0 < r && r < double.PositiveInfinity) return r;
			return double.NaN;
		}

		/// <summary>
		/// Log10 of |r|, computed on r converted to an 18-digit relative-precision float, so that a
		/// huge numerator or denominator is not converted to a double directly.
		/// </summary>
		internal static double Log10Abs(RationalObject.Rational r)
		{
			var f = r.ToFloat(InternalDefaultPrecision, InternalPrecision);
			return Log10Abs(f.Value);
		}

		internal static double Log10Abs(BigDecimal v)
		{
			// Zero gets negative infinity. In Compare(FloatObject, FloatObject) a zero difference
			// therefore passes the tolerance test and counts as equal.
			if(v.Sign == 0) return double.NegativeInfinity;
			// Subtracting offset from the exponent scales v by 10^-offset, and adding offset back
			// to the logarithm undoes that. This happens only when offset lies outside -280..300;
			// otherwise offset is reset to 0 and v is converted as it is. The checked subtraction
			// throws OverflowException if the int exponent would overflow, which the operator
			// entry points turn into a script OverflowError.
			int offset = FloatObject.IndexOf(v);
			if(offset < -280 || 300 < offset)
				v = v.SetExponent(checked(v.Exponent - offset));
			else offset = 0;
			return Constants.Log10(Constants.Abs((double)v)) + offset;
		}

		/// <summary>
		/// Combines two precisions given as digit counts p, each read as an error bound of 10^-p,
		/// into -log10(10^-a + 10^-b). The formula is written around the smaller input so that Pow
		/// only ever gets a non-positive exponent. Example: a = b = 3 gives 3 - log10 2 ≈ 2.699,
		/// and a = 5, b = 3 gives 3 - log10 1.01 ≈ 2.996. For finite inputs the result is always a
		/// little below the smaller one.
		/// </summary>
		internal static double MergePrecision(double a, double b)
		{
			if(a >= b) {
				return b - Constants.Log10(1d + Constants.Pow(10d, b - a));
			} else {
				return a - Constants.Log10(1d + Constants.Pow(10d, a - b));
			}
		}

		/// <summary>
		/// Each Throw* helper builds a script error from the matching prototype in the base context
		/// and returns the Result of ErrorObject.ThrowNew. Operators hand the error back as their
		/// return value instead of raising a .NET exception. The overloads without a message pass
		/// null.
		/// </summary>
		internal static Result ThrowTypeError(ExecutionContext context, string message)
		{
			return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, message);
		}

		internal static Result ThrowTypeError(ExecutionContext context)
		{
			return ThrowTypeError(context, null);
		}

		internal static Result ThrowNumberOfArgumentsError(ExecutionContext context, string message)
		{
			return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, message);
		}

		internal static Result ThrowNumberOfArgumentsError(ExecutionContext context)
		{
			return ThrowNumberOfArgumentsError(context, null);
		}

		internal static Result ThrowOverflowError(ExecutionContext context, string message)
		{
			return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, message);
		}

		internal static Result ThrowOverflowError(ExecutionContext context)
		{
			return ThrowOverflowError(context, null);
		}

		[Conditional("DEBUG")]
		internal static void AssertFinite(NumberObject n)
		{
		}

		/// <summary>
		/// Yields its operand unchanged as a normal result and ignores extra arguments. A null
		/// value is a host error and throws ArgumentNullException, not a script error.
		/// </summary>
		public static Result Identity(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			if(value == null) throw new ArgumentNullException("value");
			return new Result(ResultType.Normal, value);
		}

		/// <summary>
		/// r is in lowest terms, so gcd(r.Nu + r.De·i, r.De) = gcd(r.Nu, r.De) = 1 and the plain
		/// constructor is enough. Example: 3/4 + 2 = (3 + 8)/4 = 11/4.
		/// </summary>
		internal static RationalObject.Rational Add(RationalObject.Rational r, BigInt i)
		{
			var new_r = new RationalObject.Rational(r.Nu + r.De * i, r.De);
			return new_r;
		}

		// r.Nu/r.De + i.Nu/i.De = (r.Nu * i.De + i.Nu * r.De) / (r.De * i.De)
		//  where gcd(r.Nu, r.De) = 1, gcd(i.Nu, i.De) = 1
		internal static RationalObject.Rational Add(RationalObject.Rational a, RationalObject.Rational b)
		{
			// When the denominators are coprime, the cross-sum over their product is already in
			// lowest terms, so the constructor is used directly.
			var gcd = BigInt.Gcd(a.De, b.De);
			if(gcd == 1) return new RationalObject.Rational(a.Nu * b.De + b.Nu * a.De, a.De * b.De);
			// Otherwise each numerator is scaled only by the unshared part of the other
			// denominator, which gives the lcm as denominator. Example: 1/6 + 1/4 has gcd 2, ad =
			// 3 and bd = 2, so the sum is (1·2 + 1·3)/(3·4) = 5/12. The sum can still share a
			// factor with that denominator (1/6 + 1/6 gives 2/6), and this path goes through
			// CreateInstance instead of the constructor.
			BigInt ad = a.De / gcd, bd = b.De / gcd;
			return RationalObject.Rational.CreateInstance(a.Nu * bd + b.Nu * ad, ad * b.De);
		}

		/// <summary>
		/// Integer operands reach this overload as their BigInt value converted to a Rational. The
		/// rational is first converted to a float at f's absolute precision. The sum is then
		/// rounded to the smaller of f's absolute precision and that of the converted value.
		/// </summary>
		internal static FloatObject Add(FloatObject f, RationalObject.Rational r, double defaultPrecision)
		{
			var rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, f.AbsolutePrecision);
			var q = r.ToFloat(defaultPrecision, rp);
			rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, Constants.Min(rp.Value, q.AbsolutePrecision));
			return new FloatObject(BigDecimal.Add(f.Value, q.Value, rp.ToRounding()), rp);
		}

		internal static FloatObject Add(FloatObject a, FloatObject b)
		{
			FloatObject.Precision p;
			// A nonzero same-sign sum of two floats with equal relative precision keeps that
			// relative precision. Adding magnitudes whose relative errors are equal cannot raise
			// the relative error.
			if(a.InternalSign != 0 && a.InternalSign == b.InternalSign && a.RelativePrecision == b.RelativePrecision)
				p = new FloatObject.Precision(FloatObject.PrecisionType.Relative, a.RelativePrecision);
			else {
				var ap = default(double);
				// Otherwise absolute precisions are combined. An infinite absolute precision marks
				// an exact operand that adds no error, so the other precision is taken unchanged;
				// MergePrecision runs only when both are finite.
				if(double.IsPositiveInfinity(a.AbsolutePrecision))
					ap = b.AbsolutePrecision;
				else if(double.IsPositiveInfinity(b.AbsolutePrecision))
					ap = a.AbsolutePrecision;
				else ap = MergePrecision(a.AbsolutePrecision, b.AbsolutePrecision);
				p = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, ap);
			}
			var r = BigDecimal.Add(a.Value, b.Value, p.ToRounding());
			return new FloatObject(r, p);
		}

		/// <summary>
		/// Dispatches on the concrete real types. Integer plus integer stays an exact integer. Any
		/// pair with a rational and no float stays an exact rational, cast back to RealObject. Any
		/// pair with a float goes to the float overloads, with operands swapped where needed
		/// because addition commutes. Any other RealObject subtype reaches the final throw.
		/// </summary>
		internal static RealObject Add(RealObject a, RealObject b, double defaultPrecision)
		{
			var a_i = a as IntegerObject;
			if(a_i != null) {
				var b_i = b as IntegerObject;
				if(b_i != null)
					return IntegerObject.GetInstance(a_i.Value + b_i.Value);
				var b_r = b as RationalObject;
				if(b_r != null)
					return (RealObject)Add(b_r, a_i.Value);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Add(b_f, a_i.Value, defaultPrecision);
			}
			var a_r = a as RationalObject;
			if(a_r != null) {
				var b_r = b as RationalObject;
				if(b_r != null)
					return (RealObject)Add(a_r, b_r);
				var b_i = b as IntegerObject;
				if(b_i != null)
					return (RealObject)Add(a_r, b_i.Value);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Add(b_f, a_r, defaultPrecision);
			}
			var a_f = a as FloatObject;
			if(a_f != null) {
				var b_f = b as FloatObject;
				if(b_f != null)
					return Add(a_f, b_f);
				var b_i = b as IntegerObject;
				if(b_i != null)
					return Add(a_f, b_i.Value, defaultPrecision);
				var b_r = b as RationalObject;
				if(b_r != null)
					return Add(a_f, b_r, defaultPrecision);
			}
			throw new Exception();
		}

		/// <summary>
		/// Adding a real shifts only the real part; the imaginary part object is reused as it is.
		/// </summary>
		internal static ComplexObject Add(ComplexObject a, RealObject b, double defaultPrecision)
		{
			return new ComplexObject(Add(a.Re, b, defaultPrecision), a.Im);
		}

		internal static ComplexObject Add(ComplexObject a, ComplexObject b, double defaultPrecision)
		{
			return new ComplexObject(Add(a.Re, b.Re, defaultPrecision), Add(a.Im, b.Im, defaultPrecision));
		}

		/// <summary>
		/// Settles the special values before any arithmetic, in this order. NaN absorbs everything.
		/// Complex infinity plus any infinity is NaN, and plus a finite number stays complex
		/// infinity. Equal signed infinities give themselves and opposite ones give NaN. A signed
		/// infinity plus a complex number becomes complex infinity, and plus a real keeps its sign.
		/// Only finite numbers reach the real and complex overloads, and a real paired with a
		/// complex goes through Add(ComplexObject, RealObject).
		/// </summary>
		internal static NumberObject Add(NumberObject a, NumberObject b, double defaultPrecision)
		{
			if(a == NaNObject.NaN || b == NaNObject.NaN)
				return NaNObject.NaN;
			if(a == ComplexInfinityObject.ComplexInfinity) {
				if(b is InfinityObject) return NaNObject.NaN;
				return ComplexInfinityObject.ComplexInfinity;
			}
			if(b == ComplexInfinityObject.ComplexInfinity) {
				if(a is InfinityObject) return NaNObject.NaN;
				return ComplexInfinityObject.ComplexInfinity;
			}
			if(a is SignedInfinityObject) {
				if(b is SignedInfinityObject) {
					if(a == b) return a;
					return NaNObject.NaN;
				}
				if(b is ComplexObject) return ComplexInfinityObject.ComplexInfinity;
				return a;
			}
			if(b is SignedInfinityObject) {
				if(a is ComplexObject) return ComplexInfinityObject.ComplexInfinity;
				return b;
			}
			var ra = a as RealObject;
			var rb = b as RealObject;
			if(ra != null) {
				if(rb != null)
					return Add(ra, rb, defaultPrecision);
				return Add((ComplexObject)b, ra, defaultPrecision);
			}
			if(rb != null)
				return Add((ComplexObject)a, rb, defaultPrecision);
			return Add((ComplexObject)a, (ComplexObject)b, defaultPrecision);
		}

		/// <summary>
		/// Entry point for real + x: the left operand must be real and exactly one argument is
		/// accepted. A complex right operand is added with the real as its second operand. An
		/// infinity or NaN on the right is returned unchanged, so 1 + (-inf) gives -inf; any other
		/// argument type is a TypeError. OverflowException from the BigInt or BigDecimal arithmetic
		/// becomes a script OverflowError.
		/// </summary>
		internal static Result RealAdd(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, Add(l, r, context.DefaultPrecision));
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					return new Result(ResultType.Normal, Add(rc, l, context.DefaultPrecision));
				}
				if(rhss[0] is InfinityObject || rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, rhss[0]);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Complex + x, as RealAdd except that any infinity on the right, signed or not, gives
		/// complex infinity.
		/// </summary>
		internal static Result ComplexAdd(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					return new Result(ResultType.Normal, Add(l, r, context.DefaultPrecision));
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					return new Result(ResultType.Normal, Add(l, rr, context.DefaultPrecision));
				}
				if(rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, ComplexInfinityObject.ComplexInfinity);
				if(rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Generic entry point: both operands only need to be numbers, and all special-value
		/// handling is left to Add(NumberObject, NumberObject).
		/// </summary>
		internal static Result NumberAdd(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				return new Result(ResultType.Normal, Operation.Add(l, r, context.DefaultPrecision));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		/// <summary>
		/// Adds one while keeping the kind of number. Integers use Successor, rationals and floats
		/// add BigInt.One, and complex numbers add IntegerObject.One to the real part. Infinities
		/// and NaN are returned unchanged, and other values are a TypeError. rhss is ignored.
		/// </summary>
		internal static Result Increment(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			try {
				var integer = value as IntegerObject;
				if(integer != null)
					return new Result(ResultType.Normal, integer.Successor);
				var rational = value as RationalObject;
				if(rational != null)
					return new Result(ResultType.Normal, (RealObject)Add(rational, BigInt.One));
				var floatObject = value as FloatObject;
				if(floatObject != null)
					return new Result(ResultType.Normal, Add(floatObject, BigInt.One, context.DefaultPrecision));
				var complexObject = value as ComplexObject;
				if(complexObject != null)
					return new Result(ResultType.Normal, Add(complexObject, IntegerObject.One, context.DefaultPrecision));

				if(value is InfinityObject || value is NaNObject)
					return new Result(ResultType.Normal, value);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return ThrowTypeError(context);
		}

		/// <summary>
		/// Unary minus for reals through RealObject.Negate; rhss is ignored.
		/// </summary>
		internal static Result RealMinus(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			var l = value as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			return new Result(ResultType.Normal, l.Negate());
		}

		/// <summary>
		/// Negates both parts, so -(a + bi) = -a - bi.
		/// </summary>
		internal static Result ComplexMinus(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			var l = value as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			return new Result(ResultType.Normal, new ComplexObject(l.Re.Negate(), l.Im.Negate()));
		}

		/// <summary>
		/// Unary minus for infinities: the signed ones swap, and complex infinity, which has no
		/// sign, maps to itself. Any other value is a TypeError. RealSubtract also calls this to
		/// compute real minus infinity.
		/// </summary>
		internal static Result InfinityMinus(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			if(value == SignedInfinityObject.PositiveInfinity)
				return new Result(ResultType.Normal, SignedInfinityObject.NegativeInfinity);
			if(value == SignedInfinityObject.NegativeInfinity)
				return new Result(ResultType.Normal, SignedInfinityObject.PositiveInfinity);
			if(value == ComplexInfinityObject.ComplexInfinity)
				return new Result(ResultType.Normal, ComplexInfinityObject.ComplexInfinity);

			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Same lowest-terms argument as Add(Rational, BigInt): 7/3 - 2 = (7 - 6)/3 = 1/3.
		/// </summary>
		internal static RationalObject.Rational Subtract(RationalObject.Rational minuend, BigInt subtrahend)
		{
			var new_r = new RationalObject.Rational(minuend.Nu - minuend.De * subtrahend, minuend.De);
			return new_r;
		}

		/// <summary>
		/// i - n/d = (i·d - n)/d, still coprime with d: 2 - 3/4 = (8 - 3)/4 = 5/4.
		/// </summary>
		internal static RationalObject.Rational Subtract(BigInt minuend, RationalObject.Rational subtrahend)
		{
			return new RationalObject.Rational(minuend * subtrahend.De - subtrahend.Nu, subtrahend.De);
		}

		/// <summary>
		/// Mirrors Add(Rational, Rational) with the second term negated. Example: 5/6 - 1/4 has gcd
		/// 2, ad = 3 and bd = 2, giving (5·2 - 1·3)/(3·4) = 7/12.
		/// </summary>
		internal static RationalObject.Rational Subtract(RationalObject.Rational minuend, RationalObject.Rational subtrahend)
		{
			var gcd = BigInt.Gcd(minuend.De, subtrahend.De);
			if(gcd == 1) return new RationalObject.Rational(minuend.Nu * subtrahend.De - subtrahend.Nu * minuend.De, minuend.De * subtrahend.De);
			BigInt ad = minuend.De / gcd, bd = subtrahend.De / gcd;
			return RationalObject.Rational.CreateInstance(minuend.Nu * bd - subtrahend.Nu * ad, ad * subtrahend.De);
		}

		/// <summary>
		/// Converts the rational subtrahend at the minuend's absolute precision and rounds the
		/// difference to the smaller of the two absolute precisions, as the matching Add overload
		/// does.
		/// </summary>
		internal static FloatObject Subtract(FloatObject minuend, RationalObject.Rational subtrahend, double defaultPrecision)
		{
			var rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, minuend.AbsolutePrecision);
			var q = subtrahend.ToFloat(defaultPrecision, rp);
			rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, Constants.Min(rp.Value, q.AbsolutePrecision));
			return new FloatObject(BigDecimal.Subtract(minuend.Value, q.Value, rp.ToRounding()), rp);
		}

		/// <summary>
		/// Roles swapped: the rational minuend is converted at the float subtrahend's absolute
		/// precision before subtracting.
		/// </summary>
		internal static FloatObject Subtract(RationalObject.Rational minuend, FloatObject subtrahend, double defaultPrecision)
		{
			var rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, subtrahend.AbsolutePrecision);
			var q = minuend.ToFloat(defaultPrecision, rp);
			rp = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, Constants.Min(rp.Value, q.AbsolutePrecision));
			return new FloatObject(BigDecimal.Subtract(q.Value, subtrahend.Value, rp.ToRounding()), rp);
		}

		internal static FloatObject Subtract(FloatObject minuend, FloatObject subtrahend)
		{
			FloatObject.Precision p;
			// Relative precision is kept when the signs differ and the relative precisions match.
			// This is the subtraction counterpart of Add's same-sign case: 5 - (-3) adds
			// magnitudes.
			if(minuend.InternalSign != subtrahend.InternalSign && minuend.RelativePrecision == subtrahend.RelativePrecision)
				p = new FloatObject.Precision(FloatObject.PrecisionType.Relative, minuend.RelativePrecision);
			else {
				// Otherwise absolute precisions are combined exactly as in Add. An exact operand
				// (infinite precision) defers to the other, and two finite precisions go through
				// MergePrecision.
				var ap = default(double);
				if(double.IsPositiveInfinity(minuend.AbsolutePrecision))
					ap = subtrahend.AbsolutePrecision;
				else if(double.IsPositiveInfinity(subtrahend.AbsolutePrecision))
					ap = minuend.AbsolutePrecision;
				else ap = MergePrecision(minuend.AbsolutePrecision, subtrahend.AbsolutePrecision);
				p = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, ap);
			}
			var r = BigDecimal.Subtract(minuend.Value, subtrahend.Value, p.ToRounding());
			return new FloatObject(r, p);
		}

		/// <summary>
		/// Order matters here, so each mixed pair has its own overload instead of swapped operands.
		/// Integer minus float goes to Subtract(Rational, FloatObject), and float minus integer
		/// goes to Subtract(FloatObject, Rational), with the integer's BigInt converted to a
		/// Rational.
		/// </summary>
		internal static RealObject Subtract(RealObject minuend, RealObject subtrahend, double defaultPrecision)
		{
			var l_i = minuend as IntegerObject;
			if(l_i != null) {
				var r_i = subtrahend as IntegerObject;
				if(r_i != null)
					return IntegerObject.GetInstance(l_i.Value - r_i.Value);
				var r_r = subtrahend as RationalObject;
				if(r_r != null)
					return (RealObject)Subtract(l_i.Value, r_r);
				var r_f = subtrahend as FloatObject;
				if(r_f != null)
					return Subtract(l_i.Value, r_f, defaultPrecision);
			}
			var l_r = minuend as RationalObject;
			if(l_r != null) {
				var r_r = subtrahend as RationalObject;
				if(r_r != null)
					return (RealObject)Subtract(l_r, r_r);
				var r_i = subtrahend as IntegerObject;
				if(r_i != null)
					return (RealObject)Subtract(l_r, r_i.Value);
				var r_f = subtrahend as FloatObject;
				if(r_f != null)
					return Subtract(l_r, r_f, defaultPrecision);
			}
			var l_f = minuend as FloatObject;
			if(l_f != null) {
				var r_f = subtrahend as FloatObject;
				if(r_f != null)
					return Subtract(l_f, r_f);
				var r_i = subtrahend as IntegerObject;
				if(r_i != null)
					return Subtract(l_f, r_i.Value, defaultPrecision);
				var r_r = subtrahend as RationalObject;
				if(r_r != null)
					return Subtract(l_f, r_r, defaultPrecision);
			}
			throw new Exception();
		}

		internal static ComplexObject Subtract(ComplexObject minuend, RealObject subtrahend, double defaultPrecision)
		{
			return new ComplexObject(Subtract(minuend.Re, subtrahend, defaultPrecision), minuend.Im);
		}

		/// <summary>
		/// a - (c + di) = (a - c) - di, so the imaginary part is negated.
		/// </summary>
		internal static ComplexObject Subtract(RealObject minuend, ComplexObject subtrahend, double defaultPrecision)
		{
			return new ComplexObject(Subtract(minuend, subtrahend.Re, defaultPrecision), subtrahend.Im.Negate());
		}

		internal static ComplexObject Subtract(ComplexObject minuend, ComplexObject subtrahend, double defaultPrecision)
		{
			return new ComplexObject(Subtract(minuend.Re, subtrahend.Re, defaultPrecision), Subtract(minuend.Im, subtrahend.Im, defaultPrecision));
		}

		/// <summary>
		/// Special values as in Add, with the subtrahend's sign flipped. Opposite signed infinities
		/// give the minuend (+inf - -inf = +inf), while equal ones give NaN. A real minus a signed
		/// infinity gives that infinity negated. Complex infinity minus any infinity is NaN.
		/// </summary>
		internal static NumberObject Subtract(NumberObject minuend, NumberObject subtrahend, double defaultPrecision)
		{
			if(minuend == NaNObject.NaN || subtrahend == NaNObject.NaN)
				return NaNObject.NaN;
			if(minuend == ComplexInfinityObject.ComplexInfinity) {
				if(subtrahend is InfinityObject) return NaNObject.NaN;
				return ComplexInfinityObject.ComplexInfinity;
			}
			if(subtrahend == ComplexInfinityObject.ComplexInfinity) {
				if(minuend is InfinityObject) return NaNObject.NaN;
				return ComplexInfinityObject.ComplexInfinity;
			}
			if(minuend is SignedInfinityObject) {
				if(subtrahend is SignedInfinityObject) {
					if(minuend != subtrahend) return minuend;
					return NaNObject.NaN;
				}
				if(subtrahend is ComplexObject) return ComplexInfinityObject.ComplexInfinity;
				return minuend;
			}
			if(subtrahend is SignedInfinityObject) {
				if(minuend is ComplexObject) return ComplexInfinityObject.ComplexInfinity;
				return ((SignedInfinityObject)subtrahend).Negate();
			}
			var ra = minuend as RealObject;
			var rb = subtrahend as RealObject;
			if(ra != null) {
				if(rb != null)
					return Subtract(ra, rb, defaultPrecision);
				return Subtract(ra, (ComplexObject)subtrahend, defaultPrecision);
			}
			if(rb != null)
				return Subtract((ComplexObject)minuend, rb, defaultPrecision);
			return Subtract((ComplexObject)minuend, (ComplexObject)subtrahend, defaultPrecision);
		}

		/// <summary>
		/// Real - x: real and complex right operands are subtracted normally. An infinity on the
		/// right goes through InfinityMinus, so 1 - inf is -inf and 1 minus complex infinity stays
		/// complex infinity; NaN gives NaN.
		/// </summary>
		internal static Result RealSubtract(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, Subtract(l, r, context.DefaultPrecision));
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					return new Result(ResultType.Normal, Subtract(l, rc, context.DefaultPrecision));
				}
				if(rhss[0] is InfinityObject)
					return InfinityMinus(context, rhss[0]);
				if(rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Complex - x: as in ComplexAdd, any infinity on the right gives complex infinity.
		/// </summary>
		internal static Result ComplexSubtract(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					return new Result(ResultType.Normal, Subtract(l, r, context.DefaultPrecision));
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					return new Result(ResultType.Normal, Subtract(l, rr, context.DefaultPrecision));
				}
				if(rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, ComplexInfinityObject.ComplexInfinity);
				if(rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Generic entry: it only checks that both operands are numbers and leaves special values
		/// to Subtract(NumberObject, NumberObject).
		/// </summary>
		internal static Result NumberSubtract(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				return new Result(ResultType.Normal, Operation.Subtract(l, r, context.DefaultPrecision));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		/// <summary>
		/// Mirror of Increment. Integers use Predecessor, rationals and floats subtract BigInt.One,
		/// and complex numbers subtract IntegerObject.One from the real part. Infinities and NaN
		/// pass through unchanged.
		/// </summary>
		internal static Result Decrement(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			try {
				var integer = value as IntegerObject;
				if(integer != null)
					return new Result(ResultType.Normal, integer.Predecessor);
				var rational = value as RationalObject;
				if(rational != null)
					return new Result(ResultType.Normal, (RealObject)Subtract(rational, BigInt.One));
				var floatObject = value as FloatObject;
				if(floatObject != null)
					return new Result(ResultType.Normal, Subtract(floatObject, BigInt.One, context.DefaultPrecision));
				var complexObject = value as ComplexObject;
				if(complexObject != null)
					return new Result(ResultType.Normal, Subtract(complexObject, IntegerObject.One, context.DefaultPrecision));

				if(value is InfinityObject || value is NaNObject)
					return new Result(ResultType.Normal, value);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return ThrowTypeError(context);
		}

		/// <summary>
		/// Cancels the common factor of r.De and i before multiplying, so the result is already in
		/// lowest terms. Example: 3/4 · 6 has gcd 2, giving (6/2·3)/(4/2) = 9/2.
		/// </summary>
		internal static RationalObject.Rational Multiply(RationalObject.Rational r, BigInt i)
		{
			BigInt gcd = BigInt.Gcd(r.De, i);
			return new RationalObject.Rational(i / gcd * r.Nu, r.De / gcd);
		}

		// a.Nu/a.De * b.Nu/b.De = u.Nu/u.De * y.Nu/y.De
		//  where gcd(u.Nu, u.De) = 1, gcd(y.Nu, y.De) = 1
		internal static RationalObject.Rational Multiply(RationalObject.Rational a, RationalObject.Rational b)
		{
			// Cross-cancels a's numerator against b's denominator and b's numerator against a's
			// denominator, leaving a product in lowest terms. Example: 2/3 · 9/4 uses gcd(2, 4) =
			// 2 and gcd(9, 3) = 3, giving (1·3)/(1·2) = 3/2.
			BigInt u_n_gcd = BigInt.Gcd(a.Nu, b.De);
			BigInt y_n_gcd = BigInt.Gcd(b.Nu, a.De);
			return new RationalObject.Rational(a.Nu / u_n_gcd * (b.Nu / y_n_gcd), a.De / y_n_gcd * (b.De / u_n_gcd));
		}

		internal static RealObject Multiply(FloatObject f, RationalObject.Rational r, double defaultPrecision)
		{
			// An exact zero rational gives an exact zero whatever f is.
			if(r.Nu == 0)
				return r.ToRealObject();
			// A float zero times r stays zero. Its absolute error bound scales by |r|, so the
			// absolute precision drops by log10|r|: precision 5 times r = 100 gives precision 3.
			if(f.InternalSign == 0) {
				var p = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, f.AbsolutePrecision - Log10Abs(r));
				return new FloatObject(BigDecimal.Zero, p);
			}
			else {
				// A nonzero f keeps its relative precision. If f divides exactly by r.De, the
				// product is formed with no rounding: 1.5 · 1/2 becomes 0.75 · 1.
				var pr = new FloatObject.Precision(FloatObject.PrecisionType.Relative, f.RelativePrecision);
				var dst = BigDecimal.DivideExact(f.Value, r.De);
				if(dst != null)
					return new FloatObject(dst * r.Nu, pr);
				// Otherwise r is converted to a float at f's relative precision, and the product
				// is rounded to the smaller of the two relative precisions.
				var q = r.ToFloat(defaultPrecision, pr);
				pr = new FloatObject.Precision(FloatObject.PrecisionType.Relative, Constants.Min(pr.Value, q.RelativePrecision));
				return new FloatObject(BigDecimal.Multiply(f.Value, q.Value, pr.ToRounding()), pr);
			}
		}

		internal static FloatObject Multiply(FloatObject a, FloatObject b)
		{
			// Relative precision means nothing for a zero factor, so zero products get an absolute
			// precision instead. Two zeros add their absolute precisions plus log10 2 (3 and 4
			// give about 7.301). A zero times a nonzero value loses log10 of that value's
			// magnitude.
			if(a.NormalizedSign == 0)
				if(b.NormalizedSign == 0) {
					return new FloatObject(BigDecimal.Zero, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, a.AbsolutePrecision + b.AbsolutePrecision + Log10_2));
				}
				else {
					return new FloatObject(BigDecimal.Zero, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, a.AbsolutePrecision - Log10Abs(b.Value)));
				}
			else if(b.NormalizedSign == 0) {
				return new FloatObject(BigDecimal.Zero, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, b.AbsolutePrecision - Log10Abs(a.Value)));
			}
			// Nonzero factors combine relative precisions: an exact factor (infinite precision)
			// defers to the other, and two finite precisions are merged.
			var ap = default(double);
			if(double.IsPositiveInfinity(a.RelativePrecision))
				ap = b.RelativePrecision;
			else if(double.IsPositiveInfinity(b.RelativePrecision))
				ap = a.RelativePrecision;
			else ap = MergePrecision(a.RelativePrecision, b.RelativePrecision);
			var p = new FloatObject.Precision(FloatObject.PrecisionType.Relative, ap);
			var ret = BigDecimal.Multiply(a.Value, b.Value, p.ToRounding());
			return new FloatObject(ret, p);
		}

		/// <summary>
		/// Multiplication commutes, so mixed pairs are reordered to put the float or rational
		/// first, as in Add(RealObject, RealObject).
		/// </summary>
		internal static RealObject Multiply(RealObject a, RealObject b, double defaultPrecision)
		{
			var a_i = a as IntegerObject;
			if(a_i != null) {
				var b_i = b as IntegerObject;
				if(b_i != null)
					return IntegerObject.GetInstance(a_i.Value * b_i.Value);
				var b_r = b as RationalObject;
				if(b_r != null)
					return (RealObject)Multiply(b_r, a_i.Value);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Multiply(b_f, a_i.Value, defaultPrecision);
			}
			var a_r = a as RationalObject;
			if(a_r != null) {
				var b_r = b as RationalObject;
				if(b_r != null)
					return (RealObject)Multiply(a_r, b_r);
				var b_i = b as IntegerObject;
				if(b_i != null)
					return (RealObject)Multiply(a_r, b_i.Value);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Multiply(b_f, a_r, defaultPrecision);
			}
			var a_f = a as FloatObject;
			if(a_f != null) {
				var b_f = b as FloatObject;
				if(b_f != null)
					return Multiply(a_f, b_f);
				var b_i = b as IntegerObject;
				if(b_i != null)
					return Multiply(a_f, b_i.Value, defaultPrecision);
				var b_r = b as RationalObject;
				if(b_r != null)
					return Multiply(a_f, b_r, defaultPrecision);
			}
			throw new Exception();
		}

		/// <summary>
		/// Scales both parts by the real factor.
		/// </summary>
		internal static ComplexObject Multiply(ComplexObject a, RealObject b, double defaultPrecision)
		{
			return new ComplexObject(Multiply(a.Re, b, defaultPrecision), Multiply(a.Im, b, defaultPrecision));
		}

		/// <summary>
		/// (a + bi)(c + di) = (ac - bd) + (ad + bc)i. Each product and sum goes through the real
		/// dispatchers, so exactness and precision follow the parts.
		/// </summary>
		internal static ComplexObject Multiply(ComplexObject a, ComplexObject b, double defaultPrecision)
		{
			return new ComplexObject(
				Subtract(Multiply(a.Re, b.Re, defaultPrecision), Multiply(a.Im, b.Im, defaultPrecision), defaultPrecision),
				Add(Multiply(a.Re, b.Im, defaultPrecision), Multiply(a.Im, b.Re, defaultPrecision), defaultPrecision)
			);
		}

		/// <summary>
		/// NaN absorbs first. Complex infinity, or any infinity times a complex number, gives NaN
		/// when the other operand equals zero and complex infinity otherwise. That test comes
		/// before the signed cases, so complex infinity times +inf is complex infinity. Two signed
		/// infinities multiply their signs. A signed infinity times a real zero is NaN, and
		/// otherwise an infinity with the product of the signs: -inf · -2 = +inf.
		/// </summary>
		internal static NumberObject Multiply(NumberObject a, NumberObject b, double defaultPrecision)
		{
			if(a == NaNObject.NaN || b == NaNObject.NaN)
				return NaNObject.NaN;
			var ai = a as InfinityObject;
			var bi = b as InfinityObject;
			if(ai != null) {
				if(ai.Signum == 0 || b is ComplexObject) {
					if(Equal(b, IntegerObject.Zero))
						return NaNObject.NaN;
					return ComplexInfinityObject.ComplexInfinity;
				}
				if(bi != null) {
					if(bi.Signum == 0) return ComplexInfinityObject.ComplexInfinity;
					if(ai.Signum != bi.Signum) return SignedInfinityObject.NegativeInfinity;
					return SignedInfinityObject.PositiveInfinity;
				}
				else {
					var br = (RealObject)b;
					if(br.NormalizedSign == 0) return NaNObject.NaN;
					if(ai.Signum != br.NormalizedSign) return SignedInfinityObject.NegativeInfinity;
					return SignedInfinityObject.PositiveInfinity;
				}
			}
			if(bi != null) {
				if(bi.Signum == 0 || a is ComplexObject) {
					if(Equal(a, IntegerObject.Zero))
						return NaNObject.NaN;
					return ComplexInfinityObject.ComplexInfinity;
				}
				else {
					var ar = (RealObject)a;
					if(ar.NormalizedSign == 0) return NaNObject.NaN;
					if(ar.NormalizedSign != bi.Signum) return SignedInfinityObject.NegativeInfinity;
					return SignedInfinityObject.PositiveInfinity;
				}
			}
			// Only finite values remain here; a real times a complex is computed with the complex
			// operand first.
			var ra = a as RealObject;
			if(ra != null) {
				var rb = b as RealObject;
				if(rb != null)
					return Multiply(ra, rb, defaultPrecision);
				var cb = b as ComplexObject;
				if(cb != null)
					return Multiply(cb, ra, defaultPrecision);
			}
			var ca = a as ComplexObject;
			if(ca != null) {
				var cb = b as ComplexObject;
				if(cb != null)
					return Multiply(ca, cb, defaultPrecision);
				var rb = b as RealObject;
				if(rb != null)
					return Multiply(ca, rb, defaultPrecision);
			}
			throw new Exception();
		}

		/// <summary>
		/// Real · x: real and complex right operands are multiplied directly. Any other number,
		/// such as an infinity or NaN, goes through the special-value rules of
		/// Multiply(NumberObject, NumberObject).
		/// </summary>
		internal static Result RealMultiply(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, Multiply(l, r, context.DefaultPrecision));
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					return new Result(ResultType.Normal, Multiply(rc, l, context.DefaultPrecision));
				}
				var n = rhss[0] as NumberObject;
				if(n != null) {
					return new Result(ResultType.Normal, Multiply(l, n, context.DefaultPrecision));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Complex · x, with the same three-way split as RealMultiply.
		/// </summary>
		internal static Result ComplexMultiply(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					return new Result(ResultType.Normal, Multiply(l, r, context.DefaultPrecision));
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					return new Result(ResultType.Normal, Multiply(l, rr, context.DefaultPrecision));
				}
				var n = rhss[0] as NumberObject;
				if(n != null) {
					return new Result(ResultType.Normal, Multiply(l, n, context.DefaultPrecision));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static Result NumberMultiply(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				return new Result(ResultType.Normal, Operation.Multiply(l, r, context.DefaultPrecision));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		/// <summary>
		/// Juxtaposition of a number with what follows it. A number on the right multiplies, so 2
		/// followed by 3 gives 6. A function on the right yields a new callable. That callable
		/// calls the function with its own arguments, resolves any reference in the result, and
		/// juxtaposes the original left number with that value, so 2 f applied to x gives 2 · f(x).
		/// </summary>
		internal static Result Juxtapose(ExecutionContext context, ScriptObject lhs, params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var rhs = rhss[0];
			var r = rhs as NumberObject;
			if(r != null) {
				try {
					return new Result(ResultType.Normal, Multiply(l, r, context.DefaultPrecision));
				}
				catch(OverflowException) {
					return ThrowOverflowError(context);
				}
			}
			if(FunctionObject.IsFunctionObject(rhs, context)) {
				return new Result(ResultType.Normal,
					new InternalCallableObject(rhs, (c, _lhs, _rhss) => {
						// A non-normal result from the function, such as a thrown error, is passed
						// back unchanged. Otherwise the recursive call multiplies a number result,
						// wraps a function result again, and reports a TypeError for anything
						// else.
						var rr = rhs.CallAsFunction(c, _lhs, _rhss).GetReferenceValue(c);
						if(rr.Type != ResultType.Normal) return rr;
						return Juxtapose(c, lhs, (ScriptObject)rr.Value);
					}));
			}
			return Operation.ThrowTypeError(context);
		}

		internal static RationalObject.Rational Reciprocal(RationalObject.Rational r)
		{
			// Swaps numerator and denominator and moves a negative sign to the numerator so the
			// denominator stays positive: -3/4 becomes -4/3. Zero has no reciprocal and gives
			// Rational.NaN.
			switch(r.Nu.Sign) {
				case 0: return RationalObject.Rational.NaN;
				case 1: return new RationalObject.Rational(r.De, r.Nu);
				case -1: return new RationalObject.Rational(-r.De, -r.Nu);
				default: throw new Exception();
			}
		}

		internal static FloatObject Reciprocal(FloatObject f, double defaultPrecision)
		{
			// A float zero returns null, which callers turn into complex infinity. The quotient
			// keeps f's relative precision; if rounding at that precision throws
			// RoundingException, the division is redone at defaultPrecision.
			if(f.NormalizedSign == 0)
				return null;
			var fp = new FloatObject.Precision(FloatObject.PrecisionType.Relative, f.RelativePrecision);
			try {
				return new FloatObject(BigDecimal.Divide(BigDecimal.One, f.Value, fp.ToRounding()), fp);
			}
			catch(RoundingException) {
				fp = new FloatObject.Precision(FloatObject.PrecisionType.Relative, defaultPrecision);
				return new FloatObject(BigDecimal.Divide(BigDecimal.One, f.Value, fp.ToRounding()), fp);
			}
		}

		/// <summary>
		/// Dispatches on the real kind; an integer goes through its BigInt converted to a Rational.
		/// </summary>
		internal static RealObject Reciprocal(RealObject r, double defaultPrecision)
		{
			var f = r as FloatObject;
			if(f != null) return Reciprocal(f, defaultPrecision);
			var rr = r as RationalObject;
			if(rr != null) return (RealObject)Reciprocal(rr);
			var i = r as IntegerObject;
			if(i != null) return (RealObject)Reciprocal(i.Value);
			throw new Exception();
		}

		internal static ComplexObject Reciprocal(ComplexObject c, double defaultPrecision)
		{
			// 1/(a + bi) is taken as the conjugate a - bi with each part divided by s from Abs2R.
			// A zero s returns null, which Reciprocal(NumberObject) turns into complex infinity.
			var s = c.Abs2R(defaultPrecision);
			if(s.InternalSign == 0) return null;
			return new ComplexObject(Divide(c.Re, s, defaultPrecision), Divide(c.Im.Negate(), s, defaultPrecision));
		}

		internal static NumberObject Reciprocal(NumberObject n, double defaultPrecision)
		{
			// The reciprocal of any infinity is exact integer zero, and of NaN is NaN. A null from
			// the real or complex overload, as for a float or complex zero, becomes complex
			// infinity. Any other value is an ArgumentException.
			if(n == NaNObject.NaN)
				return NaNObject.NaN;
			if(n is InfinityObject)
				return IntegerObject.Zero;
			var r = n as RealObject;
			if(r != null) {
				NumberObject rr = Reciprocal(r, defaultPrecision);
				return rr ?? ComplexInfinityObject.ComplexInfinity;
			}
			var c = n as ComplexObject;
			if(c != null) {
				NumberObject rr = Reciprocal(c, defaultPrecision);
				return rr ?? ComplexInfinityObject.ComplexInfinity;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// The Reciprocal entry points ignore rhss. The real and complex ones map a null reciprocal
		/// to complex infinity themselves, and the number one leaves everything to
		/// Reciprocal(NumberObject).
		/// </summary>
		internal static Result RealReciprocal(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			var real = value as RealObject;
			if(real == null) {
				return Operation.ThrowTypeError(context);
			}
			return new Result(ResultType.Normal, (NumberObject)Reciprocal(real, context.DefaultPrecision) ?? ComplexInfinityObject.ComplexInfinity);
		}

		internal static Result ComplexReciprocal(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			var complex = value as ComplexObject;
			if(complex == null) {
				return Operation.ThrowTypeError(context);
			}
			return new Result(ResultType.Normal, (NumberObject)Reciprocal(complex, context.DefaultPrecision) ?? ComplexInfinityObject.ComplexInfinity);
		}

		internal static Result NumberReciprocal(ExecutionContext context, ScriptObject value,
			params ScriptObject[] rhss)
		{
			var number = value as NumberObject;
			if(number == null) {
				return Operation.ThrowTypeError(context);
			}
			return new Result(ResultType.Normal, Reciprocal(number, context.DefaultPrecision));
		}

		internal static RationalObject.Rational Divide(RationalObject.Rational dividend, BigInt divisor)
		{
			// A zero divisor gives Rational.NaN. Otherwise the gcd of numerator and divisor is
			// cancelled, negated for a negative divisor so the sign lands in the numerator.
			// Example: 3/4 ÷ -6 uses -3, giving (3/-3)/(4·(-6/-3)) = -1/8.
			if(divisor == 0) return RationalObject.Rational.NaN;
			BigInt gcd = BigInt.Gcd(dividend.Nu, divisor);
			if(divisor.IsNegative) gcd = -gcd;
			return new RationalObject.Rational(dividend.Nu / gcd, dividend.De * (divisor / gcd));
		}

		internal static RationalObject.Rational Divide(BigInt dividend, RationalObject.Rational divisor)
		{
			// n ÷ (p/q) = n·q/p, with the gcd of n and p cancelled and the sign kept off the
			// denominator. Example: 6 ÷ (-3/4) uses -3, giving (6/-3·4)/(-3/-3) = -8/1.
			if(divisor.Nu == 0) return RationalObject.Rational.NaN;
			BigInt gcd = BigInt.Gcd(dividend, divisor.Nu);
			if(divisor.Nu.IsNegative) gcd = -gcd;
			return new RationalObject.Rational(dividend / gcd * divisor.De, divisor.Nu / gcd);
		}

		internal static RationalObject.Rational Divide(RationalObject.Rational dividend, RationalObject.Rational divisor)
		{
			// Cancels common factors between the two numerators and between the two denominators
			// before cross-multiplying. Example: (2/9) ÷ (4/3) uses gcd 2 and gcd 3, giving
			// (1·1)/(3·2) = 1/6. The numerator gcd is negated for a negative divisor so the
			// denominator stays positive.
			if(divisor.Nu.Sign == 0) return RationalObject.Rational.NaN;
			BigInt u_n_gcd = BigInt.Gcd(dividend.Nu, divisor.Nu);
			BigInt u_d_gcd = BigInt.Gcd(dividend.De, divisor.De);
			if(divisor.Nu.IsNegative) u_n_gcd = -u_n_gcd;
			return new RationalObject.Rational(
				dividend.Nu / u_n_gcd * (divisor.De / u_d_gcd),
				dividend.De / u_d_gcd * (divisor.Nu / u_n_gcd)
			);
		}

		internal static RealObject Divide(FloatObject dividend, RationalObject.Rational divisor, double defaultPrecision)
		{
			// Multiplies by the reciprocal; a zero rational divisor makes the reciprocal NaN, and
			// the method then returns null.
			var d = Reciprocal(divisor);
			if(!d.IsNaN)
				return Multiply(dividend, d, defaultPrecision);
			return null;
		}

		internal static RealObject Divide(RationalObject.Rational dividend, FloatObject divisor, double defaultPrecision)
		{
			// A float zero divisor returns null, and an exact zero dividend returns exact zero.
			// Otherwise the rational is converted at the divisor's relative precision and the
			// quotient is rounded to the smaller relative precision. If that is still infinite
			// (both values exact), an exact division is tried. When it has no exact result, the
			// quotient is rounded at defaultPrecision instead.
			if(divisor.NormalizedSign == 0)
				return null;
			if(dividend.Nu == 0)
				return dividend.ToRealObject();
			var rp = new FloatObject.Precision(FloatObject.PrecisionType.Relative, divisor.RelativePrecision);
			var q = dividend.ToFloat(defaultPrecision, rp);
			rp = new FloatObject.Precision(FloatObject.PrecisionType.Relative, Constants.Min(rp.Value, q.RelativePrecision));
			if(double.IsPositiveInfinity(rp.Value)) {
				var fq = BigDecimal.DivideExact(q.Value, divisor.Value);
				if(fq != null) return new FloatObject(fq);
				rp = new FloatObject.Precision(FloatObject.PrecisionType.Relative, defaultPrecision);
			}
			return new FloatObject(BigDecimal.Divide(q.Value, divisor.Value, rp.ToRounding()), rp);
		}

		internal static FloatObject Divide(FloatObject dividend, FloatObject divisor, double defaultPrecision)
		{
			// A zero divisor returns null. A zero dividend yields a zero whose absolute precision
			// is shifted by log10|divisor|. Nonzero operands merge relative precisions as Multiply
			// does. When both operands are exact, an exact quotient is tried before falling back
			// to defaultPrecision.
			if(divisor.NormalizedSign == 0)
				return null;
			if(dividend.NormalizedSign == 0)
				return new FloatObject(BigDecimal.Zero, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, dividend.AbsolutePrecision - Log10Abs(divisor.Value)));
			var ap = default(double);
			if(double.IsPositiveInfinity(dividend.RelativePrecision))
				ap = divisor.RelativePrecision;
			else if(double.IsPositiveInfinity(divisor.RelativePrecision))
				ap = dividend.RelativePrecision;
			else ap = MergePrecision(dividend.RelativePrecision, divisor.RelativePrecision);
			var p = default(FloatObject.Precision);
			if(double.IsPositiveInfinity(ap)) {
				var fqv = BigDecimal.DivideExact(dividend.Value, divisor.Value);
				if(fqv != null) return new FloatObject(fqv);
				p = new FloatObject.Precision(FloatObject.PrecisionType.Relative, defaultPrecision);
			}
			else p = new FloatObject.Precision(FloatObject.PrecisionType.Relative, ap);
			var ret = BigDecimal.Divide(dividend.Value, divisor.Value, p.ToRounding());
			return new FloatObject(ret, p);
		}

		internal static RealObject Divide(RealObject dividend, RealObject divisor, double defaultPrecision)
		{
			// Division order matters, so every mixed pair has its own overload. Integer by integer
			// builds the quotient through CreateInstance and converts it with ToRealObject. An
			// integer zero divisor returns null, which callers map to NaN for 0/0 and to complex
			// infinity otherwise.
			var d_i = dividend as IntegerObject;
			if(d_i != null) {
				var r_i = divisor as IntegerObject;
				if(r_i != null) {
					if(r_i.InternalSign == 0)
						return null;
					var q = RationalObject.Rational.CreateInstance(d_i.Value, r_i.Value);
					return q.ToRealObject();
				}
				var r_r = divisor as RationalObject;
				if(r_r != null) {
					var q = Divide(d_i.Value, r_r);
					return q.ToRealObject();
				}
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Divide(d_i.Value, r_f, defaultPrecision);
			}
			var d_r = dividend as RationalObject;
			if(d_r != null) {
				var r_r = divisor as RationalObject;
				if(r_r != null) {
					var q = Divide(d_r, r_r);
					return q.ToRealObject();
				}
				var r_i = divisor as IntegerObject;
				if(r_i != null)
					return Divide(d_r, r_i.Value).ToRealObject();
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Divide(d_r, r_f, defaultPrecision);
			}
			var d_f = dividend as FloatObject;
			if(d_f != null) {
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Divide(d_f, r_f, defaultPrecision);
				var r_i = divisor as IntegerObject;
				if(r_i != null)
					return Divide(d_f, r_i.Value, defaultPrecision);
				var r_r = divisor as RationalObject;
				if(r_r != null)
					return Divide(d_f, r_r, defaultPrecision);
			}
			throw new Exception();
		}

		internal static ComplexObject Divide(ComplexObject dividend, RealObject divisor, double defaultPrecision)
		{
			// Divides both parts by the real; a null real part makes the whole result null.
			var re = Divide(dividend.Re, divisor, defaultPrecision);
			if(re == null) return null;
			var im = Divide(dividend.Im, divisor, defaultPrecision);
			return new ComplexObject(re, im);
		}

		internal static ComplexObject Divide(ComplexObject dividend, ComplexObject divisor, double defaultPrecision)
		{
			// (a + bi)/(c + di) = ((ac + bd) + (bc - ad)i)/s, with s from the divisor's Abs2R; a
			// zero s returns null.
			RealObject sqrd = divisor.Abs2R(defaultPrecision);
			if(sqrd.InternalSign == 0) return null;
			return new ComplexObject(
				Divide(Add(Multiply(dividend.Re, divisor.Re, defaultPrecision), Multiply(dividend.Im, divisor.Im, defaultPrecision), defaultPrecision), sqrd, defaultPrecision),
				Divide(Subtract(Multiply(dividend.Im, divisor.Re, defaultPrecision), Multiply(dividend.Re, divisor.Im, defaultPrecision), defaultPrecision), sqrd, defaultPrecision)
			);
		}

		internal static NumberObject Divide(NumberObject dividend, NumberObject divisor, double defaultPrecision)
		{
			// Special values first. NaN absorbs. Infinity over infinity is NaN. Complex infinity,
			// or an infinity over a complex number or over a real zero, is complex infinity. A
			// signed infinity over a nonzero real takes the product of the signs. A finite number
			// over any infinity is zero, and complex zero for a complex dividend.
			if(dividend == NaNObject.NaN || divisor == NaNObject.NaN)
				return NaNObject.NaN;
			var ai = dividend as InfinityObject;
			var bi = divisor as InfinityObject;
			if(ai != null) {
				if(bi != null)
					return NaNObject.NaN;
				if(ai.Signum == 0 || divisor is ComplexObject)
					return ComplexInfinityObject.ComplexInfinity;
				var br = (RealObject)divisor;
				if(br.NormalizedSign == 0)
					return ComplexInfinityObject.ComplexInfinity;
				if(ai.Signum != br.InternalSign) return SignedInfinityObject.NegativeInfinity;
				return SignedInfinityObject.PositiveInfinity;
			}
			if(bi != null) {
				if(dividend is ComplexObject)
					return ComplexObject.Zero;
				return IntegerObject.Zero;
			}
			// For finite operands a null quotient means division by zero: it gives NaN for 0/0 and
			// complex infinity otherwise. A real dividend over a complex divisor is promoted to a
			// complex number first.
			var ar = dividend as RealObject;
			var br2 = divisor as RealObject;
			ComplexObject ac;
			if(ar != null) {
				if(br2 != null) {
					var real = Divide(ar, br2, defaultPrecision);
					if(real != null) return real;
					if(ar.NormalizedSign == 0) return NaNObject.NaN;
					return ComplexInfinityObject.ComplexInfinity;
				}
				ac = new ComplexObject(ar);
			}
			else ac = dividend as ComplexObject;
			if(ac != null) {
				ComplexObject cr;
				if(br2 != null)
					cr = Divide(ac, br2, defaultPrecision);
				else
					cr = Divide(ac, (ComplexObject)divisor, defaultPrecision);
				if(cr != null) return cr;
				if(Equal(ac, IntegerObject.Zero)) return NaNObject.NaN;
				return ComplexInfinityObject.ComplexInfinity;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Real ÷ x: a null quotient gives NaN when the dividend is zero and complex infinity
		/// otherwise, so 0/0 is NaN and 1/0 is complex infinity. A complex divisor promotes the
		/// dividend, and any infinity as divisor gives exact zero.
		/// </summary>
		internal static Result RealDivide(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					var d = Divide(l, r, context.DefaultPrecision);
					if(d != null) return new Result(ResultType.Normal, d);
					return new Result(ResultType.Normal, l.NormalizedSign == 0 ? NaNObject.NaN : (NumberObject)ComplexInfinityObject.ComplexInfinity);
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					var d = Divide(new ComplexObject(l), rc, context.DefaultPrecision);
					if(d != null) return new Result(ResultType.Normal, d);
					return new Result(ResultType.Normal, l.NormalizedSign == 0 ? NaNObject.NaN : (NumberObject)ComplexInfinityObject.ComplexInfinity);
				}
				if(rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, IntegerObject.Zero);
				if(rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Complex ÷ x: a null quotient is mapped the same way, with zero tested through Equal, and
		/// an infinite divisor gives complex zero.
		/// </summary>
		internal static Result ComplexDivide(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					var d = Divide(l, r, context.DefaultPrecision);
					if(d != null) return new Result(ResultType.Normal, d);
					return new Result(ResultType.Normal, !Equal(l, IntegerObject.Zero) ? ComplexInfinityObject.ComplexInfinity : (NumberObject)NaNObject.NaN);
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					var d = Divide(l, rr, context.DefaultPrecision);
					if(d != null) return new Result(ResultType.Normal, d);
					return new Result(ResultType.Normal, !Equal(l, IntegerObject.Zero) ? ComplexInfinityObject.ComplexInfinity : (NumberObject)NaNObject.NaN);
				}
				if(rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, ComplexObject.Zero);
				if(rhss[0] == NaNObject.NaN)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		/// <summary>
		/// Generic division entry point; a right operand that is not a number falls through to a
		/// TypeError.
		/// </summary>
		internal static Result NumberDivide(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as NumberObject;
				if(r != null) {
					return new Result(ResultType.Normal, Divide(l, r, context.DefaultPrecision));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static BigInt Quotient(BigInt dividend, RationalObject.Rational divisor)
		{
			// The Quotient overloads return the DivFloor integer of the exact quotient, or null
			// for a zero divisor. Here n ÷ (p/q) = n·q/p, so 7 ÷ 2/3 passes 21 and 2 to DivFloor.
			if(divisor.Nu == 0) return null;
			return BigInt.DivFloor(dividend * divisor.De, divisor.Nu);
		}

		internal static BigInt Quotient(RationalObject.Rational dividend, BigInt divisor)
		{
			// (n/d) ÷ i = n/(d·i), so 7/2 ÷ -1 passes 7 and -2 to DivFloor.
			if(divisor == 0) return null;
			return BigInt.DivFloor(dividend.Nu, dividend.De * divisor);
		}

		internal static BigInt Quotient(RationalObject.Rational dividend, RationalObject.Rational divisor)
		{
			// Forms the exact rational quotient first, then floor-divides its numerator by its
			// denominator.
			RationalObject.Rational q = Divide(dividend, divisor);
			return BigInt.DivFloor(q.Nu, q.De);
		}

		internal static BigInt Quotient(RationalObject.Rational dividend, FloatObject divisor)
		{
			// An exact float divisor (infinite absolute precision) allows an exact integer result
			// through BigDecimal.DivideIntFloor. Otherwise the inexact quotient is formed with
			// double.NaN as default precision and its Floor is taken; a null quotient comes from a
			// zero divisor.
			if(double.IsPositiveInfinity(divisor.AbsolutePrecision)) {
				if(divisor.NormalizedSign == 0) return null;
				return (BigInt)BigDecimal.DivideIntFloor(dividend.Nu, dividend.De * divisor.Value);
			}
			else {
				var q = (FloatObject)Divide(dividend, divisor, double.NaN);
				if(q == null) return null;
				return q.Floor();
			}
		}

		internal static BigInt Quotient(FloatObject dividend, RationalObject.Rational divisor)
		{
			// Mirror of the previous overload for a float dividend: an exact float is multiplied
			// by the rational's denominator and floor-divided by its numerator.
			if(double.IsPositiveInfinity(dividend.AbsolutePrecision)) {
				if(divisor.Nu == 0) return null;
				return (BigInt)BigDecimal.DivideIntFloor(dividend.Value * divisor.De, divisor.Nu);
			}
			else {
				var q = (FloatObject)Divide(dividend, divisor, double.NaN);
				if(q == null) return null;
				return q.Floor();
			}
		}

		internal static BigInt Quotient(FloatObject dividend, FloatObject divisor)
		{
			// The exact path needs both floats exact; otherwise the float quotient is floored.
			if(double.IsPositiveInfinity(dividend.AbsolutePrecision) && double.IsPositiveInfinity(divisor.AbsolutePrecision)) {
				if(divisor.InternalSign == 0) return null;
				return (BigInt)BigDecimal.DivideIntFloor(dividend.Value, divisor.Value);
			}
			else {
				var q = Divide(dividend, divisor, double.NaN);
				if(q == null) return null;
				return q.Floor();
			}
		}

		internal static BigInt Quotient(RealObject dividend, RealObject divisor)
		{
			// Dispatch on the real kinds. Integer-by-float and float-by-integer go through
			// ToRational so the rational-and-float overloads apply.
			var d_i = dividend as IntegerObject;
			if(d_i != null) {
				var r_i = divisor as IntegerObject;
				if(r_i != null) {
					if(r_i.Value == 0) return null;
					return BigInt.DivFloor(d_i.Value, r_i.Value);
				}
				var r_r = divisor as RationalObject;
				if(r_r != null)
					return Quotient(d_i.ToBigInt(), r_r);
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Quotient(d_i.ToRational(), r_f);
			}
			var d_r = dividend as RationalObject;
			if(d_r != null) {
				var r_r = divisor as RationalObject;
				if(r_r != null)
					return Quotient(d_r.ToRational(), r_r.ToRational());
				var r_i = divisor as IntegerObject;
				if(r_i != null)
					return Quotient(d_r.ToRational(), r_i.Value);
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Quotient(d_r, r_f);
			}
			var d_f = dividend as FloatObject;
			if(d_f != null) {
				var r_f = divisor as FloatObject;
				if(r_f != null)
					return Quotient(d_f, r_f);
				var r_r = divisor as RationalObject;
				if(r_r != null)
					return Quotient(d_f, r_r);
				var r_i = divisor as IntegerObject;
				if(r_i != null)
					return Quotient(d_f, r_i.ToRational());
			}
			throw new Exception();
		}

		internal static Result IntegerQuotient(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Integer // integer is computed directly, and a zero divisor gives NaN rather than an
			// error. Any other combination is handed to NumberQuotient.
			var l = lhs as IntegerObject;
			if(l == null)
				return NumberQuotient(context, lhs, rhss);
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as IntegerObject;
			if(r != null) {
				if(r.InternalSign == 0) {
					return new Result(ResultType.Normal, NaNObject.NaN);
				}
				try {
					return new Result(ResultType.Normal, IntegerObject.GetInstance(BigInt.DivFloor(l.Value, r.Value)));
				}
				catch(OverflowException) {
					return ThrowOverflowError(context);
				}
			}
			return NumberQuotient(context, lhs, rhss);
		}

		internal static Result NumberQuotient(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Floor division for reals. A number that is not real, on either side, gives NaN
			// rather than a TypeError, so only non-numbers are type errors.
			var l = lhs as RealObject;
			if(l == null) {
				if(lhs is NumberObject)
					return new Result(ResultType.Normal, NaNObject.NaN);
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null)
					return new Result(ResultType.Normal, IntegerObject.GetInstance(Quotient(l, r)) ?? (NumberObject)NaNObject.NaN);

				if(rhss[0] is NumberObject)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static RealObject Mod(RealObject dividend, RealObject divisor, double defaultPrecision)
		{
			// The remainder is dividend - divisor · Quotient, so it follows the DivFloor quotient.
			// With a quotient of 10 for 7 and 2/3, the result is 7 - 20/3 = 1/3. A null quotient
			// returns null.
			var d = Quotient(dividend, divisor);
			if(d == null)
				return null;
			var m = Subtract(dividend, Multiply(divisor, IntegerObject.GetInstance(d), defaultPrecision), defaultPrecision);
			return m;
		}

		internal static Result IntegerMod(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Integer % integer uses BigInt.Mod directly, and a zero divisor gives NaN. Other
			// cases go to NumberMod, which has the same NaN and TypeError rules as NumberQuotient.
			var l = lhs as IntegerObject;
			if(l == null)
				return NumberMod(context, lhs, rhss);
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as IntegerObject;
				if(r != null) {
					if(r.InternalSign == 0) {
						return new Result(ResultType.Normal, NaNObject.NaN);
					}
					return new Result(ResultType.Normal, IntegerObject.GetInstance(l.Value.Mod(r.Value)));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return NumberMod(context, lhs, rhss);
		}

		internal static Result NumberMod(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				if(lhs is NumberObject)
					return new Result(ResultType.Normal, NaNObject.NaN);
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null)
					return new Result(ResultType.Normal, Mod(l, r, context.DefaultPrecision) ?? (NumberObject)NaNObject.NaN);
				if(rhss[0] is NumberObject)
					return new Result(ResultType.Normal, NaNObject.NaN);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static RationalObject.Rational Power(BigInt @base, BigInt exp)
		{
			// Exact integer power. A negative exponent takes the reciprocal of the positive power:
			// 2^-3 = 1/8. Exponent zero gives 1, except for a zero base, which gives Rational.NaN.
			switch(exp.Sign) {
				case 1: return BigInt.Pow(@base, (int)exp);
				case -1: return Reciprocal(BigInt.Pow(@base, (int)-exp));
			}
			// 0^0 = 1 should be forbidden, logically
			if(@base == 0) return RationalObject.Rational.NaN;
			return BigInt.One;
		}

		internal static RationalObject.Rational TryPower(BigInt @base, RationalObject.Rational exp)
		{
			// Tries an exact rational power of an integer. It takes the integer q-th root of the
			// base, q being the exponent's denominator, and keeps the root only if raising it back
			// gives the base. Example: 8^(2/3) finds 2 with 2^3 = 8 and returns 2^2 = 4, while
			// 10^(1/2) fails because no integer squares to 10. Even roots of negative bases, and
			// failed roots, return Rational.NaN.
			BigInt q = exp.De;
			if(q.IsEven && @base.IsNegative)
				return RationalObject.Rational.NaN;
			var i = (int)q;
			var b = BigInt.NthRoot(@base, i);
			if(BigInt.Pow(b, i) == @base)
				return Power(b, exp.Nu);
			return RationalObject.Rational.NaN;
		}

		internal static RealObject Power(BigInt @base, RationalObject.Rational exp, ExecutionContext context)
		{
			// Exact result when TryPower succeeds; otherwise the base becomes an exact float and
			// the float power is used.
			var v = TryPower(@base, exp);
			if(!v.IsNaN)
				return v.ToRealObject();
			return Power(new FloatObject((BigDecimal)@base), exp, context);
		}

		internal static RationalObject.Rational Power(RationalObject.Rational @base, BigInt exp)
		{
			BigInt n, d;
			// Raises each part separately; powers of coprime numbers stay coprime, so no reduction
			// is needed. A negative exponent swaps the parts and moves the sign to the numerator:
			// (-2/3)^-3 gives 27/-8, then -27/8. A zero base with a negative or zero exponent
			// gives Rational.NaN, and any other base to the power zero gives 1.
			switch(exp.Sign) {
				case 1:
					int _exp = (int)exp;
					n = BigInt.Pow(@base.Nu, _exp);
					d = BigInt.Pow(@base.De, _exp);
					break;
				case -1:
					if(@base.Nu == 0) return RationalObject.Rational.NaN;
					_exp = (int)-exp;
					n = BigInt.Pow(@base.De, _exp);
					d = BigInt.Pow(@base.Nu, _exp);
					if(d.IsNegative) { n = -n; d = -d; }

					break;
				default:
					// 0^0 = 1 should be forbidden, logically
					if(@base.Nu != 0) return BigInt.One;
					return RationalObject.Rational.NaN;
			}
			return new RationalObject.Rational(n, d);
		}

		internal static RealObject Power(RationalObject.Rational @base, RationalObject.Rational exp, ExecutionContext context)
		{
			// Applies TryPower to numerator and denominator with |exp|, then swaps them for a
			// negative exponent: (4/9)^(-1/2) gives 2 and 3, swapped to 3/2. The null checks on
			// the two numerators decide whether both exact roots succeeded; if not, the base is
			// converted to a float and the float power is used. A zero denominator after the swap
			// comes from a zero base with a negative exponent and returns null.
			var nu = TryPower(@base.Nu, exp.Abs()).Nu;
			if(nu != null) {
				var de = TryPower(@base.De, exp.Abs()).Nu;
				if(de != null) {
					if(exp.Nu.IsNegative) {
						var tmp = nu;
						nu = de;
						de = tmp;
					}
					if(de.IsNegative) {
						nu = -nu;
						de = -de;
					}
					if(de == 0)
						return null;
					if(de == 1)
						return IntegerObject.GetInstance(nu);
					return new RationalObject(IntegerObject.GetInstance(nu), IntegerObject.GetInstance(de));
				}
			}
			return Power(@base.ToFloat(context.DefaultPrecision), exp, context);
		}

		/// <summary>
		/// Doesn't preserve large number non-0 part
		/// </summary>
		internal static RealObject Power(RationalObject.Rational @base, FloatObject exp, ExecutionContext context)
		{
			var neg = false;
			var normal = default(BigDecimal);
			// A zero base gives exact zero for a positive exponent and null otherwise. A negative
			// base is allowed only with an exact float exponent whose trimmed form has a
			// non-negative decimal exponent, i.e. an integer value. The base is then made positive
			// and neg records whether that integer is odd. Every other negative-base case returns
			// null.
			switch(@base.Nu.Sign) {
				case 0: return exp.NormalizedSign > 0 ? IntegerObject.Zero : null;
				case -1:
					if(double.IsPositiveInfinity(exp.AbsolutePrecision)) {
						normal = BigDecimal.TrimTrailingZeros(exp.Value);
						if(normal.Exponent >= 0) { @base = @base.Abs(); neg = !((BigInt)normal).IsEven; break; }
					};
					return null;
			}
			// An integer base with an exact integer exponent is raised exactly and then converted
			// to a float: for -2 and 3.0 this gives 8, negated to -8.
			if(@base.De == 1 && double.IsPositiveInfinity(exp.AbsolutePrecision)) {
				if(normal == null)
					normal = BigDecimal.TrimTrailingZeros(exp.Value);
				if(normal.Exponent >= 0) {
					var v = Power(@base.Nu, (BigInt)normal).ToFloat(context.DefaultPrecision);
					if(neg)
						return v.Negate();
					return v;
				}
			}
			// For the exp-log route, the working precision is raised to the exponent's absolute
			// precision when that is finite and higher than the current one. The finally block
			// restores context.DefaultPrecision even if Log, Multiply or Exp throws.
			var pColBack = context.DefaultPrecision;
			if(!double.IsPositiveInfinity(exp.AbsolutePrecision)
				&& exp.AbsolutePrecision > context.DefaultPrecision)
				context.DefaultPrecision = exp.AbsolutePrecision;
			var absPow = default(RealObject);
			try {
				var sP = Multiply((RealObject)@base.ToRealObject().Log(context), (RealObject)exp, context.DefaultPrecision);
				sP = (RealObject)sP.Exp(context);
				absPow = neg ? sP.Negate() : sP;
			}
			finally {
				context.DefaultPrecision = pColBack;
			}
			return absPow;
		}

		internal static RealObject Power(FloatObject @base, RationalObject.Rational exp, ExecutionContext context)
		{
			// Zero base: a positive exponent n gives a float zero with absolute precision n·p + (n
			// - 1)·log10 2, where p is the base's precision, so 0 with precision 3 squared has
			// precision about 6.301. A non-positive exponent returns null. A negative base needs
			// an odd denominator, and the sign then follows the numerator's parity: (-8.0)^(1/3)
			// is the negated cube root of 8.0.
			switch(@base.NormalizedSign) {
				case 0:
					if(exp.Nu.Sign > 0) {
						var nd = exp.ToDouble();
						var p = nd * @base.AbsolutePrecision + (nd - 1) * Log10_2;
						return new FloatObject(BigDecimal.Zero, p);
					}
					return null;
				case -1:
					if(!exp.De.IsEven) {
						var pow = Power(@base.Abs(), exp, context);
						if(!exp.Nu.IsEven) return pow.Negate();
						return pow;
					}
					return null;
			}
			// Integer exponents use repeated multiplication in PowerInt, 1/2 uses
			// FloatObject.Sqrt, and other exponents go through exp(log(base) · exp).
			if(exp.De == 1)
				return PowerInt(@base, (int)exp.Nu, context);
			if(exp.Nu == 1 && exp.De == 2)
				return FloatObject.Sqrt(@base, context);
			return (RealObject)Multiply((FloatObject)@base.Log(context), exp, context.DefaultPrecision).Exp(context);
		}

		/// <summary>
		/// Doesn't preserve large number non-0 part
		/// </summary>
		internal static RealObject Power(FloatObject @base, FloatObject exp, ExecutionContext context)
		{
			BigDecimal normal = null;
			// Zero and negative bases follow the same rules as Power(FloatObject, Rational). A
			// negative base needs an exact integer-valued exponent, detected by trimming trailing
			// zeros, and the result's sign is taken from that integer's parity.
			switch(@base.NormalizedSign) {
				case 0:
					if(exp.NormalizedSign > 0) {
						var nd = exp.ToDouble();
						var p = nd * @base.AbsolutePrecision + (nd - 1) * Log10_2;
						return new FloatObject(BigDecimal.Zero, p);
					}
					return null;
				case -1:
					if(double.IsPositiveInfinity(exp.AbsolutePrecision)) {
						normal = BigDecimal.TrimTrailingZeros(exp.Value);
						if(normal.Exponent >= 0) {
							var pow = Power(@base.Abs(), exp, context);
							if(!((BigInt)normal).IsEven) return pow.Negate();
							return pow;
						}
					};
					return null;
			}
			// An exact integer-valued exponent uses PowerInt, for positive bases too.
			if(double.IsPositiveInfinity(exp.AbsolutePrecision)) {
				if(normal == null)
					normal = BigDecimal.TrimTrailingZeros(exp.Value);
				if(normal.Exponent >= 0)
					return PowerInt(@base, (int)normal, context);
			}
			// The working precision is raised only for an exact base with an inexact exponent
			// whose absolute precision exceeds it, and it is restored in finally.
			var pColBack = context.DefaultPrecision;
			if(double.IsPositiveInfinity(@base.AbsolutePrecision) && !double.IsPositiveInfinity(exp.AbsolutePrecision)
				&& exp.AbsolutePrecision > context.DefaultPrecision)
				context.DefaultPrecision = exp.AbsolutePrecision;
			try {
				return (RealObject)Multiply(exp, (FloatObject)@base.Log(context)).Exp(context);
			}
			finally {
				context.DefaultPrecision = pColBack;
			}
		}

		/// <summary>
		/// Preserves large number non-0 part
		/// </summary>
		private static RealObject PowerInt(FloatObject @base, int exp, ExecutionContext context)
		{
			// Exact base and non-negative exponent: the trimmed mantissa and decimal exponent are
			// raised separately, so 1.5 = 15·10^-1 squared gives 225·10^-2. The checked exponent
			// product throws OverflowException on int overflow.
			if(double.IsPositiveInfinity(@base.AbsolutePrecision) && exp >= 0) {
				var normal = BigDecimal.TrimTrailingZeros(@base.Value);
				int new_exponent = checked(normal.Exponent * exp);
				var new_mantissa = BigInt.Pow(normal.Mantissa, exp);
				return new FloatObject(new BigDecimal(new_mantissa, new_exponent));
			}
			else {
				// Otherwise binary exponentiation over 32 bits, from the most significant down.
				// Each step squares the running result and multiplies by the base when the bit is
				// set, so exponent 5 (binary 101) gives b, b², then b⁴·b = b⁵. A negative exponent
				// starts from the reciprocal of the base. All 32 steps run, each followed by
				// env.CheckCondition.
				var ret = FloatObject.One;
				var _base = @base;
				var _exp_abs = Math.AbsUInt(exp);
				var env = context.BaseContext.Environment;
				if(exp < 0)
					_base = Reciprocal(_base, context.DefaultPrecision);
				for(uint bit = 0x80000000U; bit != 0; bit >>= 1) {
					ret = Multiply(ret, ret);
					if((_exp_abs & bit) != 0)
						ret = Multiply(ret, _base);
					env.CheckCondition();
				}
				return ret;
			}
		}

		internal static RealObject Power(RealObject @base, RealObject exp, ExecutionContext context)
		{
			// Dispatch on base and exponent kinds. Integer bases with float exponents, and integer
			// exponents on float bases, are converted to rationals so the mixed overloads apply. A
			// null from an overload means an undefined real power, which RealPower maps to NaN or
			// complex infinity.
			var b_i = @base as IntegerObject;
			if(b_i != null) {
				var e_i = exp as IntegerObject;
				if(e_i != null) {
					var v = Power(b_i.Value, e_i.Value);
					return v.ToRealObject();
				}
				var e_r = exp as RationalObject;
				if(e_r != null) {
					return Power(b_i.Value, e_r, context);
				}
				var e_f = exp as FloatObject;
				if(e_f != null) {
					return Power((RationalObject.Rational)b_i.Value, e_f, context);
				}
			}
			var b_r = @base as RationalObject;
			if(b_r != null) {
				var e_i = exp as IntegerObject;
				if(e_i != null) {
					return Power(b_r, e_i.Value).ToRealObject();
				}
				var e_r = exp as RationalObject;
				if(e_r != null) {
					return Power(b_r.ToRational(), e_r.ToRational(), context);
				}
				var e_f = exp as FloatObject;
				if(e_f != null) {
					return Power((RationalObject.Rational)b_r, e_f, context);
				}
			}
			var b_f = @base as FloatObject;
			if(b_f != null) {
				var e_f = exp as FloatObject;
				if(e_f != null) {
					return Power(b_f, e_f, context);
				}
				var e_i = exp as IntegerObject;
				if(e_i != null) {
					return Power(b_f, e_i.ToRational(), context);
				}
				var e_r = exp as RationalObject;
				if(e_r != null) {
					return Power(b_f, e_r, context);
				}
			}
			throw new Exception();
		}

		internal static NumberObject Power(ComplexObject @base, RealObject exp, ExecutionContext context)
		{
			var ei = exp as IntegerObject;
			// An integer exponent always goes through complex PowerInt.
			if(ei != null) return PowerInt(@base, (int)ei.Value, context);
			// For a zero base and a positive exponent e, the result is exact complex zero when
			// both parts are exact. Otherwise both parts become a float zero with precision
			// e·min(p_re, p_im) + (e - 1)·log10 2, where an exact part counts as infinitely
			// precise. A negative exponent gives complex infinity and a zero exponent gives NaN.
			if(@base.IsZero) {
				switch(exp.NormalizedSign) {
					case 1:
						double re_abs, im_abs;
						if(IsNonFloat(@base.Re)) {
							if(IsNonFloat(@base.Im)) {
								return ComplexObject.Zero;
							}
							re_abs = double.PositiveInfinity;
							im_abs = ((FloatObject)@base.Im).AbsolutePrecision;
						}
						else {
							re_abs = ((FloatObject)@base.Re).AbsolutePrecision;
							if(IsNonFloat(@base.Im))
								im_abs = double.PositiveInfinity;
							else
								im_abs = ((FloatObject)@base.Im).AbsolutePrecision;
						}
						var exp_ = exp.ToDouble();
						var prec = exp_ * Constants.Min(re_abs, im_abs) + (exp_ - 1) * Log10_2;
						var ret = new FloatObject(BigDecimal.Zero, prec);
						return new ComplexObject(ret, ret);

					case -1:
						return ComplexInfinityObject.ComplexInfinity;
					default:
						return NaNObject.NaN;
				}
			}
			// Exact principal roots for a few rational exponents come before the exp-log route,
			// each followed by PowerInt with the numerator. For denominator 2, √(-x) = i√x for a
			// negative real base, and √(yi) = √(|y|/2)(1 ± i) for a purely imaginary one, the sign
			// following y.
			var er = exp as RationalObject;
			if(er != null) {
				if(er.Nu.Value == 0) {
					if(!@base.IsZero) return ComplexObject.One;
					else return NaNObject.NaN;
				}
				var exp_ = (int)er.Nu.Value;
				var den = er.De.Value;
				if(den == 2) {
					if(@base.Im.InternalSign == 0 && IsNonFloat(@base.Im)) {
						if(@base.Re.NormalizedSign < 0) {
							var p = @base.Re.Negate();
							var ret = PowerInt(new ComplexObject(IntegerObject.Zero, Power(p, RationalObject.Half, context)), exp_, context);
							return ret;
						}
					}
					else if(@base.Re.InternalSign == 0 && IsNonFloat(@base.Re)) {
						switch(@base.Im.NormalizedSign) {
							case 1:
								var _2_ = Power(Multiply(@base.Im, RationalObject.Half, context.DefaultPrecision), RationalObject.Half, context);
								return PowerInt(new ComplexObject(_2_, _2_), exp_, context);
							case -1:
								_2_ = Power(Multiply(@base.Im.Negate(), RationalObject.Half, context.DefaultPrecision), RationalObject.Half, context);
								return PowerInt(new ComplexObject(_2_, _2_.Negate()), exp_, context);
						}
					}
				}
				else if(den == 3) {
					// Denominator 3 with an exact base r + ri or r - ri where r < 0: the cube root
					// is c(1 ± i) with c = (r/-2)^(1/3), since (1 + i)³ = -2 + 2i. For -2 + 2i
					// this gives 1 + i.
					if(@base.Re.InternalSign < 0 && IsNonFloat(@base.Re) && IsNonFloat(@base.Im)) {
						var r = @base.Re.ToRational();
						var i = @base.Im.ToRational();
						if(BigInt.CompareAbs(r.De, i.De) == 0 && BigInt.CompareAbs(r.Nu, i.Nu) == 0) {
							if(!i.Nu.IsNegative) {
								var _2_ = Power(Divide(r, -2), RationalObject.Third, context);
								return PowerInt(new ComplexObject(_2_, _2_), exp_, context);
							}
							else {
								var _2_ = Power(Divide(r, -2), RationalObject.Third, context);
								return PowerInt(new ComplexObject(_2_, _2_.Negate()), exp_, context);
							}
						}
					}
				}
				else if(den == 4) {
					// Denominator 4 with a negative real base -x: the fourth root is a(1 + i) with
					// a = (x/4)^(1/4), since (1 + i)^4 = -4. For -4 this gives 1 + i.
					if(@base.Im.InternalSign == 0 && IsNonFloat(@base.Im) && @base.Re.NormalizedSign < 0) {
						var real = Power(Multiply(@base.Re.Negate(), RationalObject.Quarter, context.DefaultPrecision), RationalObject.Quarter, context);
						return PowerInt(new ComplexObject(real, real), exp_, context);
					}
				}
			}
			// All other cases use exp(exp · log(base)); a log result that is not complex gives
			// NaN.
			var log = @base.Log(context) as ComplexObject;
			if(log == null) return NaNObject.NaN;
			return Multiply(log, exp, context.DefaultPrecision).Exp(context);
		}

		/// <summary>
		/// Same binary exponentiation as the float PowerInt, with complex products at the default
		/// precision. Exponent zero gives 1 unless the base is zero, which gives NaN. A zero base
		/// with a negative exponent gives complex infinity through the null reciprocal.
		/// </summary>
		private static NumberObject PowerInt(ComplexObject @base, int exp, ExecutionContext context)
		{
			if(exp == 0) {
				if(!@base.IsZero) return ComplexObject.One;
				return NaNObject.NaN;
			}
			var ret = new ComplexObject(IntegerObject.One);
			var _base = @base;
			var _exp_abs = Math.AbsUInt(exp);
			var env = context.BaseContext.Environment;
			if(exp < 0) {
				_base = Reciprocal(_base, context.DefaultPrecision);
				if(_base == null)
					return ComplexInfinityObject.ComplexInfinity;
			}
			for(uint bit = 0x80000000U; bit != 0; bit >>= 1) {
				ret = Multiply(ret, ret, context.DefaultPrecision);
				if((_exp_abs & bit) != 0)
					ret = Multiply(ret, _base, context.DefaultPrecision);
				env.CheckCondition();
			}
			return ret;
		}

		internal static NumberObject Power(ComplexObject @base, ComplexObject exp, ExecutionContext context)
		{
			// An exactly zero imaginary exponent reduces to the real-exponent case. For a zero
			// base the real part of the exponent decides; a complex result is then multiplied by
			// FromPolar(1, im), a unit factor built from the exponent's imaginary part. Otherwise
			// exp(exp · log(base)).
			var im = exp.Im;
			if(im.InternalSign == 0 && IsNonFloat(im))
				return Power(@base, exp.Re, context);
			if(@base.IsZero) {
				var ret = Power(@base, exp.Re, context);
				var c = ret as ComplexObject;
				if(c != null)
					return Multiply(ComplexObject.FromPolar(IntegerObject.One, im, context), c, context.DefaultPrecision);
				return ret;
			}
			var log = @base.Log(context) as ComplexObject;
			if(log == null) return NaNObject.NaN;
			return Multiply(log, exp, context.DefaultPrecision).Exp(context);
		}

		internal static NumberObject Power(NumberObject @base, NumberObject exp, ExecutionContext context)
		{
			// Outer table for powers; real and complex bases with finite exponents go to the typed
			// overloads.
			var ra = @base as RealObject;
			var er = exp as RealObject;
			if(ra != null) {
				if(er != null) {
					return Power(ra, er, context);
				}
				var ece = exp as ComplexObject;
				if(ece != null)
					return Power(new ComplexObject(ra), ece, context);
				// A real base to ±infinity uses the limit helpers below.
				if(exp == SignedInfinityObject.PositiveInfinity)
					return ToPowerPositiveInfinity(ra);
				if(exp == SignedInfinityObject.NegativeInfinity)
					return ToPowerNegativeInfinity(ra);
				if(exp == ComplexInfinityObject.ComplexInfinity)
					return NaNObject.NaN;
			}
			var ca = @base as ComplexObject;
			if(ca != null) {
				if(er != null) {
					return Power(ca, er, context);
				}
				var ece = exp as ComplexObject;
				if(ece != null)
					return Power(ca, ece, context);
				// A complex base uses the limit helpers on the negated Abs2R value. When that
				// value is above 1, the result is complex infinity rather than +inf. Any base to
				// complex infinity is NaN.
				if(exp == SignedInfinityObject.PositiveInfinity)
					return ToPowerPositiveInfinity(ca.Abs2R(context.DefaultPrecision).Negate());
				if(exp == SignedInfinityObject.NegativeInfinity)
					return ToPowerNegativeInfinity(ca.Abs2R(context.DefaultPrecision).Negate());
				if(exp == ComplexInfinityObject.ComplexInfinity)
					return NaNObject.NaN;

			}
			else if(@base == SignedInfinityObject.PositiveInfinity) {
				if(er != null) {
					switch(er.NormalizedSign) {
						case 1: return SignedInfinityObject.PositiveInfinity;
						case -1: return IntegerObject.Zero;
						default: return NaNObject.NaN;
					}
				}
				var ece = exp as ComplexObject;
				if(ece != null) {
					switch(ece.Re.NormalizedSign) {
						case 1: return ComplexInfinityObject.ComplexInfinity;
						case -1: return IntegerObject.Zero;
						default: return NaNObject.NaN;
					}
				}
				if(exp == SignedInfinityObject.PositiveInfinity)
					return SignedInfinityObject.PositiveInfinity;
				if(exp == SignedInfinityObject.NegativeInfinity)
					return IntegerObject.Zero;
				if(exp == ComplexInfinityObject.ComplexInfinity)
					return NaNObject.NaN;
			}
			else if(@base == SignedInfinityObject.NegativeInfinity) {
				if(er != null) {
					return NegativeInfinityToPower(er);
				}
				var ece = exp as ComplexObject;
				if(ece != null) {
					return NaNObject.NaN;
				}
				if(exp == SignedInfinityObject.PositiveInfinity)
					return ComplexInfinityObject.ComplexInfinity;
				if(exp == SignedInfinityObject.NegativeInfinity)
					return IntegerObject.Zero;
				if(exp == ComplexInfinityObject.ComplexInfinity)
					return NaNObject.NaN;
			}
			else if(@base == ComplexInfinityObject.ComplexInfinity) {
				if(er != null) {
					switch(er.NormalizedSign) {
						case 1: return ComplexInfinityObject.ComplexInfinity;
						case -1: return IntegerObject.Zero;
						default: return NaNObject.NaN;
					}
				}
				var ece = exp as ComplexObject;
				if(ece != null) {
					return Power(@base, ece.Re, context);
				}
				if(exp == SignedInfinityObject.PositiveInfinity)
					return ComplexInfinityObject.ComplexInfinity;
				if(exp == SignedInfinityObject.NegativeInfinity)
					return IntegerObject.Zero;
				if(exp == ComplexInfinityObject.ComplexInfinity)
					return NaNObject.NaN;

			}
			// A NaN on either side ends here when no branch above has handled it.
			if(@base == NaNObject.NaN || exp == NaNObject.NaN)
				return NaNObject.NaN;
			throw new Exception();
		}

		/// <summary>
		/// (-inf)^v: an odd integer gives -inf, an even one gives +inf, a negative exponent gives 0
		/// and zero gives NaN. Fractions with an odd denominator take the parity of their numerator,
		/// those with an even denominator give NaN, and inexact floats give NaN.
		/// </summary>
		internal static NumberObject NegativeInfinityToPower(RealObject v)
		{
			// Integer exponents: a positive odd one gives -inf (as -inf³ does), a positive even
			// one +inf, a negative one 0 and zero NaN.
			var vInteger = v as IntegerObject;
			if(vInteger != null) {
				switch(vInteger.InternalSign) {
					case 1:
						if(!vInteger.Value.IsEven)
							return SignedInfinityObject.NegativeInfinity;
						return SignedInfinityObject.PositiveInfinity;
					case -1: return IntegerObject.Zero;
					default: return NaNObject.NaN;
				}
			}
			var vRational = v as RationalObject;
			if(vRational != null) {
				if(vRational.De.Value == 1)
					return NegativeInfinityToPower(vRational.De);
				else if(vRational.De.Value.IsEven)
					return NaNObject.NaN;
				// Positive rationals with an odd denominator take the parity of the numerator;
				// negative ones give 0.
				switch(vRational.InternalSign) {
					case 1:
						return NegativeInfinityToPower(vRational.Nu);
					case -1:
						return IntegerObject.Zero;
					default: return NaNObject.NaN;
				}
			}
			var vFloat = v as FloatObject;
			if(vFloat != null) {
				// Only exact floats qualify. After trimming trailing zeros, a non-negative decimal
				// exponent means an integer value, so non-positive integers give 0 or NaN. A
				// positive exponent means a multiple of ten, hence even, giving +inf (20 =
				// 2·10^1). Exponent 0 leaves the mantissa's parity (3.0 gives -inf). A negative
				// exponent after trimming means a fraction and gives NaN.
				if(!double.IsPositiveInfinity(vFloat.AbsolutePrecision))
					return NaNObject.NaN;
				var value = BigDecimal.TrimTrailingZeros(vFloat.Value);
				if(value.Exponent >= 0 && vFloat.InternalSign <= 0)
					return vFloat.InternalSign < 0 ? (NumberObject)IntegerObject.Zero : NaNObject.NaN;
				if(value.Exponent > 0)
					return SignedInfinityObject.PositiveInfinity;
				if(value.Exponent == 0)
					if(!value.Mantissa.IsEven)
						return SignedInfinityObject.NegativeInfinity;
					else
						return SignedInfinityObject.PositiveInfinity;
				return NaNObject.NaN;
			}
			throw new Exception();
		}

		internal static NumberObject ToPowerPositiveInfinity(RealObject v)
		{
			// Limit of v^n as n goes to +inf. |v| > 1 diverges: to +inf for positive v, and to
			// complex infinity for negative v, whose powers alternate in sign. |v| < 1 goes to 0,
			// and |v| = 1, as decided by the precision-aware Compare, gives NaN. Examples: 0.5
			// gives 0, -2 complex infinity, -1 NaN.
			switch(Compare(v.Abs(), IntegerObject.One)) {
				case 1:
					if(v.InternalSign < 0)
						return ComplexInfinityObject.ComplexInfinity;
					return SignedInfinityObject.PositiveInfinity;
				case -1: return IntegerObject.Zero;
				default: return NaNObject.NaN;
			}
		}

		internal static NumberObject ToPowerNegativeInfinity(RealObject v)
		{
			// Limit of v^n as n goes to -inf. |v| > 1 gives 0. |v| < 1 gives +inf for positive v,
			// and complex infinity for zero or negative v. |v| = 1 gives NaN. Examples: 0.5 gives
			// +inf and 0 gives complex infinity.
			switch(Compare(v.Abs(), IntegerObject.One)) {
				case 1: return IntegerObject.Zero;
				case -1:
					if(v.InternalSign <= 0)
						return ComplexInfinityObject.ComplexInfinity;
					return SignedInfinityObject.PositiveInfinity;
				default: return NaNObject.NaN;
			}
		}

		internal static Result RealPower(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					NumberObject pow = Power(l, r, context);
					// A null power from the real overloads is complex infinity for a zero base
					// with a negative exponent (0^-1) and NaN otherwise ((-8)^0.5). A complex
					// exponent promotes the base. Other numbers, such as infinities and NaN, go to
					// Power(NumberObject, NumberObject).
					if(pow == null)
						pow = (l.NormalizedSign == 0 && r.NormalizedSign < 0)
							? ComplexInfinityObject.ComplexInfinity : (NumberObject)NaNObject.NaN;
					return new Result(ResultType.Normal, pow);
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					return new Result(ResultType.Normal, Power(new ComplexObject(l), rc, context));
				}
				var n = rhss[0] as NumberObject;
				if(n != null) {
					return new Result(ResultType.Normal, Power(l, n, context));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static Result ComplexPower(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				// Finite real and complex exponents use the complex overloads directly; everything
				// else goes through the general table.
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					return new Result(ResultType.Normal, Power(l, r, context));
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					return new Result(ResultType.Normal, Power(l, rr, context));
				}
				var n = rhss[0] as NumberObject;
				if(n != null) {
					return new Result(ResultType.Normal, Power(l, n, context));
				}
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static Result NumberPower(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Generic power entry point: only checks that both operands are numbers.
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r != null) {
				try {
					return new Result(ResultType.Normal, Power(l, r, context));
				}
				catch(OverflowException) {
					return ThrowOverflowError(context);
				}
			}
			return Operation.ThrowTypeError(context);
		}

		// fundamental comparison
		internal static int Compare(RationalObject.Rational a, RationalObject.Rational b)
		{
			// Cheap decisions come first: different signs, then equal denominators (numerator
			// order decides). Equal numerators come next, where the larger denominator is closer
			// to zero, so 1/2 > 1/3 but -1/2 < -1/3. Last, numerator and denominator pointing in
			// directions that settle the order, such as 3/2 > 1/5.
			if(a.Nu.Sign != b.Nu.Sign) return (a.Nu.Sign < b.Nu.Sign) ? -1 : 1;
			int nu_cmp = a.Nu.CompareTo(b.Nu);
			int de_cmp = a.De.CompareTo(b.De);
			if(de_cmp == 0) return nu_cmp;
			if(nu_cmp == 0) return a.Nu.IsNegative ? de_cmp : -de_cmp;
			if(a.Nu.IsNegative == (nu_cmp == de_cmp)) return nu_cmp;
			// Then bit lengths, taking LongBitLength as the bit count: a value of L bits lies in
			// [2^(L-1), 2^L). So if sa exceeds sb by two or more, |a.Nu·b.De| is surely larger
			// than |b.Nu·a.De|, and the sign of a decides without multiplying. Example: 1000/7
			// against 3/2 gives sa = 10 + 2 = 12 and sb = 2 + 3 = 5, so the result is 1. Only
			// close cases pay for the full cross-multiplication.
			long sa = a.Nu.Abs().LongBitLength + b.De.LongBitLength;
			long sb = b.Nu.Abs().LongBitLength + a.De.LongBitLength;
			if(sa - 1 > sb) return a.Nu.Sign;
			if(sb - 1 > sa) return -a.Nu.Sign;
			return (a.Nu * b.De).CompareTo(b.Nu * a.De);
		}

		internal static int Compare(RationalObject.Rational a, FloatObject b)
		{
			// An exact float compares as a rational. Otherwise the rational is converted at the
			// float's absolute precision, and the float comparison, with its tolerance, decides.
			if(double.IsPositiveInfinity(b.AbsolutePrecision)) return Compare(a, b.ToRational());
			var prec = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, b.AbsolutePrecision);
			return Compare(a.ToFloat(double.NaN, prec), b);
		}

		internal static int Compare(FloatObject a, FloatObject b)
		{
			// Exact floats compare by value. Otherwise the difference is taken at the smaller
			// absolute precision p and counts as zero when log10|diff| + log10 2 ≤ -p, i.e.
			// 2·|diff| ≤ 10^-p. At p = 3 a difference of 0.0004 compares equal and 0.0006 does
			// not.
			double prec = Constants.Min(a.AbsolutePrecision, b.AbsolutePrecision);
			if(double.IsPositiveInfinity(prec)) return a.Value.CompareTo(b.Value);
			var p = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, prec);
			var sub = BigDecimal.Subtract(a.Value, b.Value, p.ToRounding());
			if(Log10Abs(sub) + Log10_2 <= -prec) return 0;
			return sub.Sign;
		}

		internal static int Compare(RealObject a, RealObject b)
		{
			// Integers take part as their BigInt values. Float against integer, and float against
			// rational, reuse the rational-first overloads with the result negated.
			var a_i = a as IntegerObject;
			if(a_i != null) {
				var b_i = b as IntegerObject;
				if(b_i != null)
					return a_i.Value.CompareTo(b_i.Value);
				var b_r = b as RationalObject;
				if(b_r != null)
					return Compare(a_i.Value, b_r);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Compare(a_i.Value, b_f);
			}
			var a_r = a as RationalObject;
			if(a_r != null) {
				var b_r = b as RationalObject;
				if(b_r != null)
					return Compare(a_r.ToRational(), b_r.ToRational());
				var b_i = b as IntegerObject;
				if(b_i != null)
					return Compare(a_r, b_i.Value);
				var b_f = b as FloatObject;
				if(b_f != null)
					return Compare(a_r, b_f);
			}
			var a_f = a as FloatObject;
			if(a_f != null) {
				var b_f = b as FloatObject;
				if(b_f != null)
					return Compare(a_f, b_f);
				var b_i = b as IntegerObject;
				if(b_i != null)
					return -Compare(b_i.Value, a_f);
				var b_r = b as RationalObject;
				if(b_r != null)
					return -Compare(b_r, a_f);
			}
			throw new Exception();
		}

		internal static int? Compare(NumberObject a, NumberObject b)
		{
			// An ordering exists only among reals and signed infinities: a real is below +inf and
			// above -inf, and two signed infinities compare by sign. Any pair with a complex
			// number, complex infinity or NaN returns null.
			var ra = a as RealObject;
			var rb = b as RealObject;
			if(ra != null) {
				if(rb != null)
					return Compare(ra, rb);
				var ib = b as SignedInfinityObject;
				if(ib != null)
					return -ib.Signum;
			}
			var ia = a as SignedInfinityObject;
			if(ia != null) {
				if(rb != null)
					return ia.Signum;
				var ib = b as SignedInfinityObject;
				if(ib != null)
					return ia.Signum.CompareTo(ib.Signum);
			}
			return null;
		}

		internal static Result NumberLess(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			// Compare yields null for unordered pairs, and the lifted < comparison is then false,
			// so complex or NaN operands give false instead of an error.
			try {
				return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) < 0));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		internal static Result RealLess(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Fast path for a real left operand against a real or a signed infinity; everything
			// else, including a left operand that is not real, goes to NumberLess.
			var l = lhs as RealObject;
			if(l != null) {
				if(rhss.Length != 1) {
					return Operation.ThrowNumberOfArgumentsError(context);
				}
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) < 0));
				}
				if(rhss[0] == SignedInfinityObject.PositiveInfinity) {
					return new Result(ResultType.Normal, BooleanObject.True);
				}
				if(rhss[0] == SignedInfinityObject.NegativeInfinity) {
					return new Result(ResultType.Normal, BooleanObject.False);
				}
			}
			return NumberLess(context, lhs, rhss);
		}

		internal static Result NumberLessEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}

			try {
				// The ?? 1 fallback makes an unordered pair false, matching NumberLess.
				return new Result(ResultType.Normal, BooleanObject.GetInstance((Compare(l, r) ?? 1) <= 0));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		internal static Result RealLessEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l != null) {
				if(rhss.Length != 1) {
					return Operation.ThrowNumberOfArgumentsError(context);
				}
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) <= 0));
				}
				if(rhss[0] == SignedInfinityObject.PositiveInfinity) {
					return new Result(ResultType.Normal, BooleanObject.True);
				}
				if(rhss[0] == SignedInfinityObject.NegativeInfinity) {
					return new Result(ResultType.Normal, BooleanObject.False);
				}
			}
			return NumberLessEqual(context, lhs, rhss);
		}

		internal static Result NumberGreater(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				// As in NumberLess, a null comparison makes the lifted > false.
				return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) > 0));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		internal static Result RealGreater(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Same fast path as RealLess, with the answers for the infinities reversed.
			var l = lhs as RealObject;
			if(l != null) {
				if(rhss.Length != 1) {
					return Operation.ThrowNumberOfArgumentsError(context);
				}
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) > 0));
				}
				if(rhss[0] == SignedInfinityObject.PositiveInfinity) {
					return new Result(ResultType.Normal, BooleanObject.False);
				}
				if(rhss[0] == SignedInfinityObject.NegativeInfinity) {
					return new Result(ResultType.Normal, BooleanObject.True);
				}
			}
			return NumberGreater(context, lhs, rhss);
		}

		internal static Result NumberGreaterEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				// The ?? -1 fallback makes an unordered pair false.
				return new Result(ResultType.Normal, BooleanObject.GetInstance((Compare(l, r) ?? -1) >= 0));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		internal static Result RealGreaterEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			var l = lhs as RealObject;
			if(l != null) {
				if(rhss.Length != 1) {
					return Operation.ThrowNumberOfArgumentsError(context);
				}
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) >= 0));
				}
				if(rhss[0] == SignedInfinityObject.PositiveInfinity) {
					return new Result(ResultType.Normal, BooleanObject.False);
				}
				if(rhss[0] == SignedInfinityObject.NegativeInfinity) {
					return new Result(ResultType.Normal, BooleanObject.True);
				}
			}
			return NumberGreaterEqual(context, lhs, rhss);
		}

		internal static bool Equal(NumberObject a, NumberObject b)
		{
			// Identical references are equal. Apart from that, NaN and infinities equal nothing. A
			// real equals a complex number only when the imaginary part's NormalizedSign is zero
			// and the real parts compare equal. Two complex numbers compare part by part. Float
			// parts use the precision-aware Compare, so an inexact 1.0 may equal 1.
			if(a == b) return true;
			if(a == NaNObject.NaN || b == NaNObject.NaN || a is InfinityObject || b is InfinityObject)
				return false;
			var ra = a as RealObject;
			var rb = b as RealObject;
			if(ra != null) {
				if(rb != null)
					return Compare(ra, rb) == 0;
				var l = (ComplexObject)b;
				return l.Im.NormalizedSign == 0 && Compare(ra, l.Re) == 0;
			}
			else {
				var l = (ComplexObject)a;
				if(rb != null)
					return l.Im.NormalizedSign == 0 && Compare(l.Re, rb) == 0;
				var r = (ComplexObject)b;
				return Compare(l.Re, r.Re) == 0 && Compare(l.Im, r.Im) == 0;
			}
		}

		internal static Result NumberEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Generic equality entry point built on Equal.
			var l = lhs as NumberObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			var r = rhss[0] as NumberObject;
			if(r == null) {
				return Operation.ThrowTypeError(context);
			}
			try {
				return new Result(ResultType.Normal, BooleanObject.GetInstance(Equal(l, r)));
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
		}

		internal static Result RealEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Real = x: against a complex number, the real parts must compare equal and the
			// imaginary part must compare equal to 0. NaN or an infinity on the right gives false,
			// and other types are a TypeError.
			var l = lhs as RealObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as RealObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, r) == 0));
				}
				var rc = rhss[0] as ComplexObject;
				if(rc != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l, rc.Re) == 0 && Compare(IntegerObject.Zero, rc.Im) == 0));
				}
				if(rhss[0] == NaNObject.NaN || rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, BooleanObject.False);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}

		internal static Result ComplexEqual(ExecutionContext context, ScriptObject lhs,
			params ScriptObject[] rhss)
		{
			// Complex = x, with the same rules as RealEqual seen from the complex side.
			var l = lhs as ComplexObject;
			if(l == null) {
				return Operation.ThrowTypeError(context);
			}
			if(rhss.Length != 1) {
				return Operation.ThrowNumberOfArgumentsError(context);
			}
			try {
				var r = rhss[0] as ComplexObject;
				if(r != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l.Re, r.Re) == 0 && Compare(l.Im, r.Im) == 0));
				}
				var rr = rhss[0] as RealObject;
				if(rr != null) {
					return new Result(ResultType.Normal, BooleanObject.GetInstance(Compare(l.Re, rr) == 0 && Compare(IntegerObject.Zero, l.Im) == 0));
				}
				if(rhss[0] == NaNObject.NaN || rhss[0] is InfinityObject)
					return new Result(ResultType.Normal, BooleanObject.False);
			}
			catch(OverflowException) {
				return ThrowOverflowError(context);
			}
			return Operation.ThrowTypeError(context);
		}
	}
}
