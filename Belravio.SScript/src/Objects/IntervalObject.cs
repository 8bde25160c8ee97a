using System;
using Belravio.SScript.Properties;
using Belravio.SMath;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// Methods that create/handle the <see cref="Interval" />s.
    /// </summary>
    public static class IntervalObject
    {
        /// <summary>
        /// The name of Interval-type objects in unary operations.
        /// </summary>
        public const string TypeNameInterval = "Interval";

        /// <summary>
        /// The name of the infimum property of interval objects. This is constant.
        /// </summary>
        public const string MemberNameInf = "inf";
        /// <summary>
        /// The name of the supremum property of interval objects. This is constant.
        /// </summary>
        public const string MemberNameSup = "sup";
        /// <summary>
        /// The name of the property that tells whether the infimum is contained. This is constant.
        /// </summary>
        public const string MemberNameContainsInf = "containsInf";
        /// <summary>
        /// The name of the property that tells whether the supremum is contained.  This is constant.
        /// </summary>
        public const string MemberNameContainsSup = "containsSup";

        /// <summary>
        /// The name of the <see cref="GetEnum" /> method. This is constant.
        /// </summary>
        public const string MemberNameGetEnum = "getEnum";
        /// <summary>
        /// The name of the <see cref="GetRevEnum" /> method. This is constant.
        /// </summary>
        public const string MemberNameGetRevEnum = "getRevEnum";

        /// <summary>
        /// Creates a new interval object.
        /// </summary>
        /// <param name="context">The execution context to create the new instance at.</param>
        /// <param name="this">Ignored.</param>
        /// <param name="args">The first and second arguments are the new interval's infimum
        /// and supremum. The number of arguments must not be less than two.
        /// The third and fourth (optional) arguments are booleans that tell whether the
        /// infimum and the supremum are contained; both default to true.</param>
        /// <returns>The resultant interval.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="context" /> or
        /// <paramref name="args" /> is a null reference.
        /// </exception>
        public static Result CreateNewInterval(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null) throw new ArgumentNullException("args");

            // Fewer than two arguments is a script-level error and not an exception, because both
            // bounds are required.
            if (args.Length < 2) return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);

            var newInterval = new NormalObject(context.BaseContext.IntervalPrototype);

            // The bounds are stored as given, without type checks; validation happens later when
            // the interval is enumerated or converted.
            newInterval[MemberNameInf] = args[0];
            newInterval[MemberNameSup] = args[1];

            if (args.Length >= 3)
            {
                // Only an actual BooleanObject is accepted; truthy values of other types are
                // rejected instead of being coerced.
                var containsInf = args[2] as BooleanObject;
                if (containsInf == null)
                    return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype, Resources.InterErrArg3Type);

                newInterval[MemberNameContainsInf] = containsInf;
            }
            else
            {
                // An omitted flag defaults to true, so new Interval(a, b) behaves as the closed
                // interval [a, b].
                newInterval[MemberNameContainsInf] = BooleanObject.True;
            }

            // The fourth argument is checked separately from the third, so a wrong type in either
            // position is reported with its own message.
            if (args.Length >= 4)
            {
                var containsSup = args[3] as BooleanObject;
                if (containsSup == null)
                    return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype, Resources.InterErrArg4Type);

                newInterval[MemberNameContainsSup] = containsSup;
            }
            else
            {
                newInterval[MemberNameContainsSup] = BooleanObject.True;
            }

            return new Result(ResultType.Normal, newInterval);
        }

        /// <summary>
        /// Gets the enumerator of the specified <see cref="ScriptObject" />.
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="this">The interval itself.</param>
        /// <param name="args">Ignored.</param>
        /// <returns>A <see cref="IntervalEnumObject" /> that enumerates numbers from
        /// this interval's minimum to maximum. Returns an out-of-range error
        /// if the minimum is negative infinity.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> or
        /// <paramref name="this"/> is a null reference.</exception>
        public static Result GetEnum(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (@this == null) throw new ArgumentNullException("this");
            // The receiver may be any object whose prototype chain reaches the interval prototype;
            // other receivers give a type error.
            if (!context.BaseContext.IntervalPrototype.IsQuasiPrototypeOf(@this, context))
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);

            // The min function runs before the max function, and any non-normal result (such as a
            // thrown error) is passed to the caller unchanged, so the max function never runs if
            // the min function fails.
            var minResult = context.BaseContext.IntervalMinFunction.CallAsFunction(context, @this);
            if (minResult.Type != ResultType.Normal)
                return minResult;
            var maxResult = context.BaseContext.IntervalMaxFunction.CallAsFunction(context, @this);
            if (maxResult.Type != ResultType.Normal)
                return maxResult;

            var min = minResult.Value as IntegerObject;
            var max = maxResult.Value as IntegerObject;
            // Each bound must be an integer or a signed infinity; any other value the min/max
            // functions yield is a type error rather than a silent empty interval.
            if ((min == null && !(minResult.Value is SignedInfinityObject)) ||
                    (max == null && !(maxResult.Value is SignedInfinityObject)))

                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);

            // An interval that starts at +∞ or ends at −∞ holds no integers, so an empty
            // enumerator is returned before the infinity checks; this lets such intervals
            // enumerate without an out-of-range error.
            if (minResult.Value == SignedInfinityObject.PositiveInfinity
                    || maxResult.Value == SignedInfinityObject.NegativeInfinity)

                return new Result(ResultType.Normal, new IntervalEnumObject(false, Interval.Empty));
            
            BigInt end = max == null ? null : max.Value;
            // Forward enumeration begins at the minimum, so only a −∞ minimum is rejected; an
            // infinite maximum is carried as a null end, which the enumerator receives as an
            // unbounded upper limit.
            if (minResult.Value == SignedInfinityObject.NegativeInfinity)

                return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, Resources.InterErrEnumInf);

            // min is non-null here: the type check admits only integers or signed infinities, and
            // both infinite cases for the minimum have already returned.
            BigInt start = min.Value;
            return new Result(ResultType.Normal, new IntervalEnumObject(false, start, end));
        }

        /// <summary>
        /// Gets the reversed enumerator of the specified <see cref="ScriptObject" />.
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="this">The interval itself.</param>
        /// <param name="args">Ignored.</param>
        /// <returns>A <see cref="IntervalEnumObject" /> that enumerates numbers from
        /// this interval's maximum to minimum. Returns an out-of-range error
        /// if the maximum is positive infinity.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> or
        /// <paramref name="this"/> is a null reference.</exception>
        public static Result GetRevEnum(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (@this == null) throw new ArgumentNullException("this");
            if (!context.BaseContext.IntervalPrototype.IsQuasiPrototypeOf(@this, context))
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);

            var minResult = context.BaseContext.IntervalMinFunction.CallAsFunction(context, @this);
            if (minResult.Type != ResultType.Normal)
                return minResult;
            var maxResult = context.BaseContext.IntervalMaxFunction.CallAsFunction(context, @this);
            if (maxResult.Type != ResultType.Normal)
                return maxResult;

            var min = minResult.Value as IntegerObject;
            var max = maxResult.Value as IntegerObject;
            if ((max == null && !(maxResult.Value is SignedInfinityObject)) ||
                    (min == null && !(minResult.Value is SignedInfinityObject)))

                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);

            if (minResult.Value == SignedInfinityObject.PositiveInfinity
                    || maxResult.Value == SignedInfinityObject.NegativeInfinity)

                return new Result(ResultType.Normal, new IntervalEnumObject(true, Interval.Empty));

            // The −∞ test must precede reading min.Value, because an infinite minimum leaves min
            // null.
            BigInt start = minResult.Value == SignedInfinityObject.NegativeInfinity ? null :
                    min.Value;
            // Reverse enumeration begins at the maximum, so only a +∞ maximum is rejected; a −∞
            // minimum becomes a null start, letting the walk run downward without a lower limit.
            if (maxResult.Value == SignedInfinityObject.PositiveInfinity)

                return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, Resources.InterErrEnumInf);

            BigInt end = max.Value;
            // The bounds are passed as (end, start): the reversed enumerator takes the maximum
            // first as its starting point and the minimum, possibly null, as its stopping point.
            return new Result(ResultType.Normal, new IntervalEnumObject(true, end, start));
        }


        /// <summary>
        /// Converts a <see cref="ScriptObject" />s to a <see cref="Interval" /> value.
        /// </summary>
        /// <param name="min">The minimum (inclusive) of the new interval.</param>
        /// <param name="max">The maximum (inclusive) of the new interval.</param>
        /// <returns>A <see cref="Interval" /> value that has the specified
        /// <paramref name="min" /> and <paramref name="max" />. If the values cannot
        /// be represented by a <see cref="Interval" />, a default value is returned.</returns>
        public static Interval? MakeInterval(ScriptObject min, ScriptObject max)
        {
            // These cases are checked first because they hold no integers whatever the other bound
            // is; the result is the empty interval, not null.
            if (min == SignedInfinityObject.PositiveInfinity
                    || max == SignedInfinityObject.NegativeInfinity)

                return Interval.Empty;

            var minInt = min as IntegerObject;
            var maxInt = max as IntegerObject;
            int minInt32;
            if (minInt != null)
            {
                // An integer outside the Int32 range is clamped instead of failing: for example,
                // 2^40 becomes int.MaxValue and −2^40 becomes int.MinValue, so the interval is
                // bounded but may be narrower than the script value.
                try { minInt32 = (int) minInt.Value; }
                catch (OverflowException) { minInt32 = minInt.Value.IsNegative ? int.MinValue : int.MaxValue; }
            }
            else if (min == SignedInfinityObject.NegativeInfinity)
                minInt32 = int.MinValue;
            else return null;
            int maxInt32;
            if (maxInt != null)
            {
                try { maxInt32 = (int) maxInt.Value; }
                catch (OverflowException) { maxInt32 = maxInt.Value.IsNegative ? int.MinValue : int.MaxValue; }
            }
            else if (max == SignedInfinityObject.PositiveInfinity)
                maxInt32 = int.MaxValue;
            else return null;

            // No ordering is enforced here; a minimum above the maximum yields an interval whose
            // IsEmpty is true.
            return new Interval(minInt32, maxInt32);
        }


        /// <summary>
        /// Represents a limited integral interval.
        /// </summary>
        public struct Interval
        {
            readonly int min;
            readonly int max;

            /// <summary>
            /// Gets the smallest element of this <see cref="Interval" />.
            /// I.e. the minimum integer contained in this interval.
            /// </summary>
            public int Minimum { get { return min; } }

            /// <summary>
            /// Gets the largest element of this <see cref="Interval" />.
            /// I.e. the maximum integer contained in this interval.
            /// </summary>
            public int Maximum { get { return max; } }

            /// <summary>
            /// Checks if this instance is an empty interval.
            /// </summary>
            public bool IsEmpty { get { return Maximum < Minimum; } }

            /// <summary>
            /// An empty interval.
            /// </summary>
            public static readonly Interval Empty = new Interval(0, -1);

            /// <summary>
            /// Creates a new interval with the specified bounds.
            /// </summary>
            /// <param name="min">The minimum (inclusive).</param>
            /// <param name="max">The maximum (inclusive).</param>
            public Interval(int min, int max)
            {
                this.min = min;
                this.max = max;
            }

            /// <summary>
            /// Returns the representation of this instance as string.
            /// The format is:
            /// <blockquote>
            /// <c>[</c> <see cref="Minimum" /> <c>,</c> <see cref="Maximum" /> <c>]</c>
            /// </blockquote>
            /// </summary>
            /// <returns>The string representation of this instance.</returns>
            public override string ToString()
            {
                return string.Format("[{0}, {1}]", Minimum, Maximum);
            }
        }
    }
}
