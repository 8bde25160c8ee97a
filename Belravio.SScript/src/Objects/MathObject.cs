/*
 * Provides the script's Math functions: the constants e and pi computed to the context's default
 * precision, logarithms with an optional base, and a two-argument arc tangent that picks the
 * quadrant. Each script-callable method takes a context, an ignored receiver and an argument
 * array, rejects a null context, and turns OverflowException into an overflow error Result. With
 * one argument, log and atan are passed to the operator named by InterfacePrefixMath plus the
 * member name. The two-argument logarithm first looks for an exact rational answer and only then
 * divides logarithms computed at the default precision.
 */
using System;
using System.Collections.Generic;
using Belravio.SMath;
using Belravio.SScript.Expressions;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// Represents the built-in object 'Math' in SScript.
    /// </summary>
    public static class MathObject
    {
        /// <summary>The name of the object 'Math'.</summary>
        public const string ObjectNameMath = "Math";
        
        /// <summary>
        /// Joined to a member name to form an operator name, such as the ones Log and Atan pass to
        /// FunctionCallExpression.EvaluateOperator for a single argument.
        /// </summary>
        public const string InterfacePrefixMath = "Math$";
        /// <summary>
        /// Names of the members of Math as scripts see them; MemberNameLog and MemberNameAtan are
        /// also joined to InterfacePrefixMath below.
        /// </summary>
        public const string MemberNameE = "e";
        public const string MemberNamePi = "pi";
        public const string MemberNameAbs = "abs";
        public const string MemberNameAbs2 = "abs2";
        public const string MemberNameMin = "min";
        public const string MemberNameMax = "max";
        public const string MemberNameRe = "re";
        public const string MemberNameIm = "im";
        public const string MemberNameConj = "conj";
        public const string MemberNameArg = "arg";
        public const string MemberNameSign = "sign";
        public const string MemberNameExp = "exp";
        public const string MemberNameLog = "log";
        public const string MemberNameLog10 = "log10";
        public const string MemberNameSqrt = "sqrt";
        public const string MemberNameCbrt = "cbrt";
        public const string MemberNameSin = "sin";
        public const string MemberNameCos = "cos";
        public const string MemberNameTan = "tan";
        public const string MemberNameAsin = "asin";
        public const string MemberNameAcos = "acos";
        public const string MemberNameAtan = "atan";
        public const string MemberNameSinh = "sinh";
        public const string MemberNameCosh = "cosh";
        public const string MemberNameTanh = "tanh";
        public const string MemberNameAsinh = "asinh";
        public const string MemberNameAcosh = "acosh";
        public const string MemberNameAtanh = "atanh";
        public const string MemberNameSum = "sum";
        public const string MemberNameProd = "prod";
        public const string MemberNameAnd = "and";
        public const string MemberNameOr = "or";
        public const string MemberNameXor = "xor";
        public const string MemberNameNot = "not";
        public const string MemberNameFloor = "floor";
        public const string MemberNameCeil = "ceil";
        
        /// <summary>Calculates the number <c>e</c>.</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to calculate using.</param>
        /// <param name="this">Ignored.</param>
        /// <param name="args">Ignored.</param>
        /// <returns>Number <c>e</c>. If the context overflows, an overflow error is returned.</returns>
        /// <remarks><para>This method never returns <see cref="ResultType.Break"/>, <see cref="ResultType.Continue"/>, nor
        /// <see cref="ResultType.Return"/> in the result <see cref="Result.Type"/>.</para>
        /// <para>This method can be called with no arguments.</para></remarks>
        /// <exception cref="System.ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
        public static Result GetE(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            
            // FloatObject.E receives minus the precision, less FloatObject.Log10 of the precision
            // and 3 more. Under checked, a precision too large for int, in the cast or in the
            // subtraction, throws OverflowException, which is returned as the overflow error.
            double precision = context.DefaultPrecision;
            BigDecimal value;
            try {
                value = FloatObject.E(checked((int)(-precision) - FloatObject.Log10(precision) - 3),
                                      context.BaseContext.Environment);
            }
            catch (OverflowException) {
                return Operation.ThrowOverflowError(context);
            }
            
            return new Result(ResultType.Normal,
                              new FloatObject(value, precision + 0.43429448190325176, precision));
        }
        
        /// <summary>Calculates the number <c>pi</c> (π).</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to calculate using.</param>
        /// <param name="this">Ignored.</param>
        /// <param name="args">Ignored.</param>
        /// <returns>Number <c>pi</c>. If the context overflows, an overflow error is returned.</returns>
        /// <remarks><para>This method never returns <see cref="ResultType.Break"/>, <see cref="ResultType.Continue"/>, nor
        /// <see cref="ResultType.Return"/> in the result <see cref="Result.Type"/>.</para>
        /// <para>This method can be called with no arguments.</para></remarks>
        /// <exception cref="System.ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
        public static Result GetPi(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            
            // Same steps as GetE with FloatObject.Pi in place of FloatObject.E, including the
            // checked exponent and its overflow error.
            double precision = context.DefaultPrecision;
            BigDecimal value;
            try {
                value = FloatObject.Pi(checked((int)(-precision) - FloatObject.Log10(precision) - 3),
                                       context.BaseContext.Environment);
            }
            catch (OverflowException) {
                return Operation.ThrowOverflowError(context);
            }
            
            return new Result(ResultType.Normal,
                              new FloatObject(value, precision + 0.49714987269413385, precision));
        }
        
        
        /// <summary>
        /// Returns log_base(value) as an exact rational. It returns NaN when base is at most 1,
        /// when value is not positive, or when no rational answer is found; a value of 1 skips the
        /// loop and gives 0. previousValues holds the orders collected before each swap of base and
        /// value.
        /// </summary>
        internal static RationalObject.Rational Log(BigInt @base, BigInt value)
        {
            Stack<long> previousValues = new Stack<long>();
            
            if (@base <= 1 || value <= 0)
                return RationalObject.Rational.NaN;
            
            long currentOrder = 0;
            BigInt remainder = default(BigInt);
            for (; value > 1; )
            {
                // The shift is value's bit length divided by one more than base's bit length,
                // raised to at least 1, so one division can remove several factors of base.
                int shift = Belravio.SMath.Math.Reduce(value.LongBitLength / (@base.LongBitLength + 1));
                shift = System.Math.Max(shift, 1);
                value = BigInt.DivRem(value, BigInt.Pow(@base, shift), out remainder);
                
                // An inexact division with a nonzero quotient means value is not a power of base,
                // so the result is NaN. With a zero quotient, the remainder is the whole value and
                // is smaller than base^shift. Since log_b(v) equals 1/log_v(b), the order so far
                // is pushed and the search restarts with the old base as value and that remainder
                // as base.
                if (remainder != 0)
                {
                    if (value != 0)
                        return RationalObject.Rational.NaN;
                    
                    previousValues.Push(currentOrder);
                    currentOrder = 0;
                    value = @base;
                    @base = remainder;
                }
                else
                {
                    currentOrder += shift;
                }
            }
            
            // Unwinding the stack rebuilds the fraction: at each step the result is inverted and
            // the popped order is added. For example, when every shift is 1, log_4(8) runs as
            // follows. 8/4=2 gives order 1. Then 2/4 leaves 2, so 1 is pushed and log_2(4)
            // follows, giving order 2. Finally 1/2 + 1 = 3/2.
            RationalObject.Rational result = (BigInt)currentOrder;
            while (previousValues.Count > 0)
                result = Operation.Add(Operation.Reciprocal(result), previousValues.Pop());
            return result;
        }
        /// <summary>
        /// Exact logarithm of rationals, built from the integer overload on numerators and
        /// denominators. A non-positive base numerator, a base numerator equal to its denominator,
        /// and a non-positive value numerator all give NaN. A value whose numerator equals its
        /// denominator gives 0.
        /// </summary>
        internal static RationalObject.Rational Log(RationalObject.Rational @base, RationalObject.Rational value)
        {
            if (@base.Nu <= 0 || @base.Nu == @base.De || value.Nu <= 0)
                return RationalObject.Rational.NaN;
            if (value.Nu == value.De)
                return (BigInt)0;
            
            // With base 1/d, log(n) = -log_d(n) and log(1/m) = log_d(m). A value that is neither
            // an integer nor a unit fraction cannot have a rational logarithm to such a base, so
            // the result is NaN.
            if (@base.Nu == 1)
            {
                if (value.De == 1)
                    return Log(@base.De, value.Nu).Negate();
                if (value.Nu == 1)
                    return Log(@base.De, value.De);
                return RationalObject.Rational.NaN;
            }
            // An integer base n works the same way, with the sign flipped for a unit-fraction
            // value.
            if (@base.De == 1)
            {
                if (value.De == 1)
                    return Log(@base.Nu, value.Nu);
                if (value.Nu == 1)
                    return Log(@base.Nu, value.De).Negate();
                return RationalObject.Rational.NaN;
            }
            
            // In the general case of base a/b and value c/d, the answer is p when log_a(c) and
            // log_b(d) are the same rational p; if both exist and differ, the result is NaN at
            // once. Example: for log_{4/9}(8/27), log_4(8) = 3/2 and log_9(27) = 3/2, so the
            // result is 3/2.
            RationalObject.Rational result = Log(@base.Nu, value.Nu);
            if (!result.IsNaN)
            {
                var otherResult = Log(@base.De, value.De);
                if (result.Nu == otherResult.Nu && result.De == otherResult.De)
                    return result;
                if (!otherResult.IsNaN)
                    return RationalObject.Rational.NaN;
            }
            // Otherwise, when log_a(d) equals log_b(c), the answer is minus that value. For
            // example, log_{4/9}(27/8) gets here because log_4(27) is NaN; log_4(8) and log_9(27)
            // are both 3/2, which gives -3/2.
            result = Log(@base.Nu, value.De);
            if (!result.IsNaN)
            {
                var otherResult = Log(@base.De, value.Nu);
                if (result.Nu == otherResult.Nu && result.De == otherResult.De)
                    return result.Negate();
            }
            return RationalObject.Rational.NaN;
        }
        /// <summary>
        /// Logarithm of one real by another. Integer and rational pairs first go through the exact
        /// rational overloads and return a real made from the rational when one exists. Every other
        /// pair, including a failed exact attempt, goes on to the sign analysis below.
        /// </summary>
        internal static NumberObject Log(RealObject @base, RealObject value, ExecutionContext context)
        {
            IntegerObject integerBase = @base as IntegerObject;
            if (integerBase != null)
            {
                IntegerObject integerValue = value as IntegerObject;
                if (integerValue != null)
                {
                    RationalObject.Rational result = Log(integerBase.Value, integerValue.Value);
                    if (!result.IsNaN)
                        return result.ToRealObject();
                }
                RationalObject rationalValue = value as RationalObject;
                if (rationalValue != null)
                {
                    RationalObject.Rational result
                        = Log(integerBase.Value, rationalValue);
                    if (!result.IsNaN)
                        return result.ToRealObject();
                }
            }
            RationalObject rationalBase = @base as RationalObject;
            if (rationalBase != null)
            {
                RationalObject rationalValue = value as RationalObject;
                if (rationalValue != null)
                {
                    RationalObject.Rational result = Log(rationalBase, rationalValue);
                    if (!result.IsNaN)
                        return result.ToRealObject();
                }
                else
                {
                    IntegerObject integerValue = value as IntegerObject;
                    if (integerValue != null)
                    {
                        RationalObject.Rational result = Log(rationalBase, integerValue.Value);
                        if (!result.IsNaN)
                            return result.ToRealObject();
                }   }
            }
            
            // Without an exact answer, the signs decide. A negative base, or a negative value with
            // a positive base, gives NaN. Base zero gives 0 for a positive value and NaN
            // otherwise. A zero value gives negative infinity divided by the base's logarithm. Any
            // other pair gives value.Log divided by base.Log at the default precision.
            switch (@base.NormalizedSign)
            {
                case -1: return NaNObject.NaN;
                case  0:
                    if (value.NormalizedSign > 0)   return IntegerObject.Zero;
                    else                            return NaNObject.NaN;
                default:
                    switch (value.NormalizedSign)
                    {
                        case -1:    return NaNObject.NaN;
                        case  0:    return Operation.Divide(SignedInfinityObject.NegativeInfinity,
                                                            @base.Log(context),
                                                            context.DefaultPrecision);
                        default:    return Operation.Divide(value.Log(context), @base.Log(context), context.DefaultPrecision);
            }   }   }
        /// <summary>
        /// A positive real base divides the value's complex logarithm by the base's own logarithm;
        /// if that complex logarithm is not a ComplexObject, complex infinity is returned. A zero
        /// or negative base is promoted to a ComplexObject and handled by the complex overload.
        /// </summary>
        internal static NumberObject Log(RealObject @base, ComplexObject value, ExecutionContext context)
        {
            if (@base.NormalizedSign > 0)
            {
                ComplexObject numerator = value.Log(context) as ComplexObject;
                if (numerator == null)
                    return ComplexInfinityObject.ComplexInfinity;
                NumberObject denominator = @base.Log(context);
                return Operation.Divide(numerator, denominator, context.DefaultPrecision);
            }
            return Log(new ComplexObject(@base), value, context);
        }
        /// <summary>
        /// The ratio of the two logarithms at the default precision; no special cases are tested
        /// here.
        /// </summary>
        internal static NumberObject Log(ComplexObject @base, ComplexObject value, ExecutionContext context)
        {
            NumberObject denominator = @base.Log(context);
            NumberObject numerator = value.Log(context);
            return Operation.Divide(numerator, denominator, context.DefaultPrecision);
        }
        /// <summary>
        /// Rejects null arguments and returns NaN when either side is the NaN object, then
        /// dispatches on the kinds of base and value. Real and complex pairs go to the overloads
        /// above. With a real base, negative infinity or complex infinity as the value gives
        /// complex infinity for a positive base and NaN otherwise. With a complex base, any
        /// infinite value gives complex infinity unless the base is zero.
        /// </summary>
        public static NumberObject Log(NumberObject @base, NumberObject value, ExecutionContext context)
        {
            if (@base == null)
                throw new ArgumentNullException("base");
            if (value == null)
                throw new ArgumentNullException("value");
            if (context == null)
                throw new ArgumentNullException("context");
            
            if (@base == NaNObject.NaN || value == NaNObject.NaN)
                return NaNObject.NaN;
            
            RealObject realBase = @base as RealObject;
            if (realBase != null)
            {
                RealObject realValue = value as RealObject;
                if (realValue != null)
                    return Log(realBase, realValue, context);
                
                ComplexObject complexValue = value as ComplexObject;
                if (complexValue != null)
                    return Log(realBase, complexValue, context);
                
                if (value == SignedInfinityObject.NegativeInfinity ||
                    value == ComplexInfinityObject.ComplexInfinity)
                {
                    if (realBase.NormalizedSign > 0)
                        return ComplexInfinityObject.ComplexInfinity;
                    else
                        return NaNObject.NaN;
            }   }
            
            ComplexObject complexBase = @base as ComplexObject;
            if (complexBase != null)
            {
                ComplexObject complexValue = value as ComplexObject;
                if (complexValue != null)
                    return Log(complexBase, complexValue, context);
                
                RealObject realValue = value as RealObject;
                if (realValue != null)
                    return Log(complexBase, new ComplexObject(realValue), context);
                
                if (value is InfinityObject)
                {
                    if (!complexBase.IsZero)
                        return ComplexInfinityObject.ComplexInfinity;
                    else
                        return NaNObject.NaN;
            }   }
            
            // An infinite base gives 0 for a positive real value, complex 0 for a nonzero complex
            // value, and NaN for a zero complex or non-positive real value. Any pair not matched
            // above ends in the ratio of logarithms on the last line.
            if (@base is InfinityObject)
            {
                RealObject r = value as RealObject;
                if (r != null)
                {
                    if (r.NormalizedSign > 0)   return IntegerObject.Zero;
                    else                        return NaNObject.NaN;
                }
                
                ComplexObject c = value as ComplexObject;
                if (c != null)
                {
                    if (!c.IsZero)  return ComplexObject.Zero;
                    else            return NaNObject.NaN;
            }   }
            
            return Operation.Divide(value.Log(context), @base.Log(context), context.DefaultPrecision);
        }
        
        /// <summary>Calculates the logarithm of the specified number or the logarithm by the specified base.</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to calculate using.</param>
        /// <param name="this">Ignored.</param>
        /// <param name="args">One or two <see cref="NumberObject"/>s. (If two, the logarithm by the first object
        /// of the second one.)</param>
        /// <returns>A logarithm. If the context overflows, an overflow error is returned.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> or <paramref name="args"/> is a null
        /// reference.</exception>
        /// <remarks><para>This method never returns <see cref="ResultType.Break"/>, <see cref="ResultType.Continue"/>
        /// nor <see cref="ResultType.Return"/> in the result <see cref="Result.Type"/>.</para>
        /// <para>This method can be called with both one and two arguments. With one argument, the logarithm operator
        /// of the argument is evaluated. With any other number of arguments, a number-of-arguments error is returned,
        /// and if two arguments are not both <see cref="NumberObject"/>s, a type error is returned.</para></remarks>
        public static Result Log(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (args == null)
                throw new ArgumentNullException("args");
            
            // OverflowException from any branch, including the operator call, becomes an overflow
            // error Result.
            try {
                // Zero or more than two arguments give the number-of-arguments error. Two
                // arguments that are not both NumberObjects, a null element included, break out to
                // the type error below.
                switch (args.Length)
                {
                    case 1:
                        // A single argument is given to the operator InterfacePrefixMath +
                        // MemberNameLog with a null receiver.
                        return FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[0]), (ScriptObject) null,
                                                                       InterfacePrefixMath + MemberNameLog, context);
                    case 2:
                        NumberObject numBase = args[0] as NumberObject;
                        NumberObject numVal  = args[1] as NumberObject;
                        if (numBase != null && numVal != null)
                            return new Result(ResultType.Normal, Log(numBase, numVal, context));
                        break;
                    default:
                        return Operation.ThrowNumberOfArgumentsError(context);
            }   }
            catch (OverflowException) {
                return Operation.ThrowOverflowError(context);
            }
            
            return Operation.ThrowTypeError(context);
        }
        
        /// <summary>
        /// Arc tangent of the point (x, y) by quadrant. Null stands for an undefined angle, as at
        /// the origin, and callers turn it into NaN.
        /// </summary>
        internal static RealObject Atan(RealObject x, RealObject y, ExecutionContext context)
        {
            // On the y axis, the answer is plus or minus pi/2, following the sign of y.
            if (x.NormalizedSign == 0)
            {
                bool isNegative;
                switch (y.NormalizedSign)
                {
                    case -1:
                        isNegative = true;
                        break;
                    case  0:
                        return null;
                    case  1:
                        isNegative = false;
                        break;
                    default:
                        return null;
                }
                
                // The error bound is x's absolute precision when x is a FloatObject with a finite
                // one, shifted by Operation.Log10Abs of y read as an 18-digit float. Otherwise the
                // default precision is used. The bound becomes an absolute FloatObject.Precision.
                double errorBound = double.PositiveInfinity;
                FloatObject floatX = x as FloatObject;
                if (floatX != null)
                {
                    errorBound = floatX.AbsolutePrecision;
                }
                if (double.IsPositiveInfinity(errorBound))
                    errorBound = context.DefaultPrecision;
                else
                    errorBound += Operation.Log10Abs(y.ToFloat(18).Value);
                var precision = new FloatObject.Precision(FloatObject.PrecisionType.Absolute, errorBound);
                errorBound += FloatObject.Log10(errorBound) + 4;
                
                // Pi is computed at the position given by that precision, divided by 2 through
                // DividePow2 with exponent 1, and negated for a negative y.
                BigDecimal pi
                    = FloatObject.Pi((int)-precision.Value, context.BaseContext.Environment);
                pi = FloatObject.DividePow2(pi, 1);
                if (isNegative)
                    pi = -pi;
                return new FloatObject(pi, precision);
            }
            
            // Off the axis, atan(y/x) lies between -pi/2 and pi/2, which is already the answer
            // when x's internal sign is not negative.
            RealObject result = (RealObject)Operation.Divide(y, x, context.DefaultPrecision).Atan(context);
            if (x.InternalSign >= 0)
                return result;
            
            // For a negative x, pi must be added or subtracted, so the result is made a
            // FloatObject with a finite absolute error; the default precision is used when none is
            // available.
            var floatResult = result as FloatObject;
            double error;
            if (floatResult == null)
            {
                floatResult = result.ToFloat(context.DefaultPrecision);
                error = context.DefaultPrecision;
            }
            else
            {
                error = floatResult.AbsolutePrecision;
                if (double.IsPositiveInfinity(error))
                    error = context.DefaultPrecision;
            }
            if (error != floatResult.AbsolutePrecision)
                floatResult = new FloatObject(floatResult.Value, error);
            // Pi is computed at the error extended by its FloatObject.Log10 plus 4. A negative y
            // subtracts pi and any other y adds it; for x = -1 and y = 1, atan(-1) = -pi/4 becomes
            // 3pi/4.
            error += FloatObject.Log10(error) + 4;
            
            BigDecimal piValue = FloatObject.Pi((int)-error, context.BaseContext.Environment);
            if (y.NormalizedSign < 0)
                return Operation.Subtract(floatResult, new FloatObject(piValue));
            else
                return Operation.Add(floatResult, new FloatObject(piValue));
        }
        
        /// <summary>Calculate the inverse of trigonometric function tangent.</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to calculate using.</param>
        /// <param name="this">Ignored.</param>
        /// <param name="args">Two <see cref="RealObject"/>s in which the first one is x and the second is y. Use
        /// one <see cref="NumberObject"/> to calculate without quadrants specified.</param>
        /// <returns>An arc tangent. If the context overflows, an overflow error is returned.</returns>
        /// <remarks><para>This method never returns <see cref="ResultType.Break"/>, <see cref="ResultType.Continue"/>
        /// nor <see cref="ResultType.Return"/> in the result <see cref="Result.Type"/>.</para>
        /// <para>This method can be called with both one and two arguments. If <paramref name="args"/> consists of two
        /// <see cref="RealObject"/>s (<c>x</c> and <c>y</c>), then this method calculates the polar angle <c>θ</c> of
        /// (<c>x</c>, <c>y</c>) such that:
        /// <br/>→ <c>sinθ</c> has the same sign as <c>y</c>
        /// <br/>→ <c>cosθ</c> has the same sign as <c>x</c>
        /// <br/>If both <c>x</c> and <c>y</c> are zero, the result is NaN.
        /// <br/>With one <see cref="NumberObject"/>, this method returns the result of normal arc tangent.
        /// <br/>If <paramref name="args"/> has two <see cref="NumberObject"/>s which are not both real and not handled
        /// as infinities, then this method returns NaN.</para></remarks>
        public static Result Atan(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (args == null)
                throw new ArgumentNullException("args");
            
            try {
                switch (args.Length)
                {
                    // A single argument goes to the operator InterfacePrefixMath + MemberNameAtan
                    // with a null receiver.
                    case 1:
                        return FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[0]),
                                                                       (ScriptObject) null,
                                                                       InterfacePrefixMath + MemberNameAtan, context);
                    case 2:
                        // Two reals go to the internal Atan, and its null for an undefined angle
                        // becomes NaN.
                        RealObject x = args[0] as RealObject, y = args[1] as RealObject;
                        if (x != null && y != null)
                        {
                            return new Result(ResultType.Normal, (NumberObject)Atan(x, y, context) ?? NaNObject.NaN);
                        }
                        else
                        {
                            // Otherwise signed infinities are replaced by their SignObject. An
                            // infinite x with a real y uses Atan(sign, 0), so x = -infinity gets
                            // pi added. An infinite y with a real x gives plus or minus pi/2.
                            // Complex infinity on either side, two infinities, or any other pair
                            // of NumberObjects give NaN. Non-numbers fall to the type error.
                            var signX = args[0] as InfinityObject;
                            var signY = args[1] as InfinityObject;
                            if (signX != null)
                            {
                                if (signX == ComplexInfinityObject.ComplexInfinity)
                                {
                                    return new Result(ResultType.Normal, NaNObject.NaN);
                                }
                                else if (y != null)
                                {
                                    RealObject result
                                        = Atan((RealObject)signX.SignObject, IntegerObject.Zero, context);
                                    // A negative y takes the lower half-plane, so the angle is negated.
                                    if (y.NormalizedSign < 0)
                                        result = result.Negate();
                                    return new Result(ResultType.Normal, result);
                                }
                                else if (signY != null)
                                {
                                    return new Result(ResultType.Normal, NaNObject.NaN);
                                }
                            }
                            else if (signY != null)
                            {
                                if (signY == ComplexInfinityObject.ComplexInfinity)
                                {
                                    return new Result(ResultType.Normal, NaNObject.NaN);
                                }
                                else if (x != null)
                                {
                                    RealObject result
                                        = Atan(IntegerObject.Zero, (RealObject)signY.SignObject, context);
                                    return new Result(ResultType.Normal, result);
                            }   }
                            
                            if (args[0] is NumberObject && args[1] is NumberObject)
                            {
                                return new Result(ResultType.Normal, NaNObject.NaN);
                            }
                        }
                        break;
                    default:
                        return Operation.ThrowNumberOfArgumentsError(context);
            }   }
            catch (OverflowException) {
                return Operation.ThrowOverflowError(context);
            }
            
            return Operation.ThrowTypeError(context);
        }
    }
}
