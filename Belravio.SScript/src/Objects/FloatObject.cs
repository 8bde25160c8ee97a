namespace Belravio.SScript.Objects {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Text;
	
	using SMath;

	using Resources = Belravio.SScript.Properties.Resources;
	using Environment = Belravio.SScript.Environment;
	using Math = System.Math;

	/// <summary>
	/// Represents a floating-point number.
	/// </summary>
	[Serializable]
	public sealed class FloatObject : RealObject {
		#region Constants for script
		/// <summary>The type name of this class.</summary>
		public const string TypeNameFloat = "Float";

		/// <summary>Name of member getting absolute precision of value.</summary>
		public const string MemberNameAbsPrec = "absPrec";

		/// <summary>Name of member getting relative precision of value.</summary>
		public const string MemberNameRelPrec = "relPrec";

		/// <summary>Name of method setting absolute precision of value.</summary>
		public const string MemberNameSetAbsPrec = "setAbsPrec";

		/// <summary>Name of method setting relative precision of value.</summary>
		public const string MemberNameSetRelPrec = "setRelPrec";
		#endregion
		#region Fields/properties
		// Cache for E and Pi
		private static readonly List<BigDecimal> eCache = new List<BigDecimal>();
		private static readonly List<BigDecimal> piCache = new List<BigDecimal>();

		// Cache for log(1.024) and log(10 ^ 28 / 2 ^ 93)
		private static readonly BigDecimal value0024 = new BigDecimal(24, -3);
		private static readonly BigDecimal value0097 =
			BigDecimal.DivideExact(
				new BigDecimal(BigInt.One, 28),
				BigInt.One << 93) - BigDecimal.One;
		private static BigDecimal log1024Cache, log1097Cache;

		// Cache for log(2) and log(10)
		private static readonly List<BigDecimal> log2Cache = new List<BigDecimal>();
		private static readonly List<BigDecimal> log10Cache = new List<BigDecimal>();

		/// <summary>A <see cref="FloatObject"/> object that represents the
		/// number zero.</summary>
		/// <remarks>This field is read-only.</remarks>
		public static readonly FloatObject Zero = new FloatObject(BigDecimal.Zero);

		/// <summary>A <see cref="FloatObject"/> object that represents the
		/// number one.</summary>
		/// <remarks>This field is read-only.</remarks>
		public static readonly FloatObject One = new FloatObject(BigDecimal.One);

		/// <summary>A <see cref="FloatObject"/> object that represents the
		/// number negative one.</summary>
		/// <remarks>This field is read-only.</remarks>
		public static readonly FloatObject MinusOne =
			new FloatObject(BigDecimal.MinusOne);

		private static readonly char[] FloatCharacteristics = new[] { '.', 'e' };

		private static readonly Rounding RealToIntRounding =
			new Rounding(RoundingType.HalfUp, PrecisionStandard.Point, 0);

		private readonly BigDecimal value;

		/// <summary>Gets the precise value of this instance.</summary>
		/// <value>
		/// Precise value of this instance. This property never return <c>null</c>.
		/// </value>
		public BigDecimal Value { get { return this.value; } }

		private double absPrec = double.NaN;
		private double relPrec = double.NaN;

		/// <summary>
		/// Gets the absolute precision of the value of this instance.
		/// </summary>
		/// <value>
		/// A real number &delta; that indicates the absolute precision of the
		/// value of this instance.  ±&delta; yields the possible maximum &epsilon;
		/// so that |v + &epsilon;| &lt; 10<sup>n</sup> where n &lt; ±&delta;
		/// &lt; n + 1.
		/// </value>
		public double AbsolutePrecision {
			get {
				if (Double.IsNaN(this.absPrec))
					this.absPrec = this.ComputeAbsolutePrecision();
				return this.absPrec;
			}
		}

		/// <summary>
		/// Gets the relative precision of the value of this instance.
		/// </summary>
		/// <value>
		/// A real number &delta; that indicates the relative precision of the
		/// value of this instance.  ±&delta; yields the possible maximum &epsilon;
		/// so that |v + &epsilon;| &lt; 10<sup>n</sup> where
		/// n - &delta; ≤ {@link #Log10Abs log<sub>10</sub>|v|} &lt; n - &delta; + 1.
		/// </value>
		public double RelativePrecision {
			get {
				if (Double.IsNaN(this.relPrec))
					this.relPrec = this.ComputeRelativePrecision();
				return this.relPrec;
			}
		}

		/// <summary>
		/// Represents the type of a precision of a floating-point number.
		/// </summary>
		[Serializable]
		public enum PrecisionType {
			/// <summary>
			/// The precision is absolute.
			/// </summary>
			Absolute,
			/// <summary>
			/// The precision is relative.  The relative precision is defined when
			/// the value is zero, too.
			/// </summary>
			Relative,
		}

		/// <summary>
		/// Represents a precision of a floating-point number.
		/// </summary>
		[Serializable]
		public struct Precision {
			private readonly PrecisionType type;
			private readonly double value;

			/// <summary>
			/// Gets the type of this precision.
			/// </summary>
			/// <value>
			/// The type of this precision.
			/// </value>
			public PrecisionType Type { get { return this.type; } }

			/// <summary>
			/// Gets the precision value.
			/// </summary>
			/// <value>
			/// The precision value that satisfies  &epsilon;
			/// so that |v + &epsilon;| &lt; 10<sup>n</sup> where n - ±D ≤ X &lt; n - ±D + 1,
			/// D is the precision value and X is the absolute value when the precision is absolute,
			/// and the logarithmic absolute value when the precision is relative.
			/// </value>
			public double Value { get { return this.value; } }

			/// <summary>
			/// Initializes a new instance of the <see cref="Precision"/> structure
			/// with specified type and precision value.
			/// </summary>
			/// <param name="type">Type of precision.</param>
			/// <param name="precision">Precision value.</param>
			/// <exception cref="InvalidEnumArgumentException">
			/// <paramref name="type"/> is not a member of the <see cref="PrecisionType"/>
			/// enumeration.
			/// </exception>
			/// <exception cref="ArgumentOutOfRangeException">
			/// <para><paramref name="precision"/> is a NaN.</para>
			/// <para>Or <paramref name="precision"/> is negative infinity.</para>
			/// </exception>
			public Precision(PrecisionType type, double precision) {
				switch (type) {
					default:
						throw new InvalidEnumArgumentException(
							"type", (int) type, typeof(PrecisionType));
					case PrecisionType.Absolute:
					case PrecisionType.Relative:
						if (double.IsNaN(precision)
								|| double.IsNegativeInfinity(precision))
							throw new ArgumentOutOfRangeException("precision",
								Resources.FloatPrecErrCtorOutOfRange);
						this.type = type;
						this.value = precision;
						break;
				}
			}

			/// <summary>
			/// Returns a <see cref="string"/> that represents the current
			/// value of this <see cref="Precision"/>.
			/// </summary>
			/// <returns>
			/// A <see cref="string"/> that represents this value.
			/// </returns>
			public override string ToString() {
				return string.Format("{0}: {1}", this.type, this.value);
			}

			internal Rounding ToRounding() {
				return this.ToRounding(4);
			}

			internal Rounding ToRounding(int increment) {
				if (Double.IsPositiveInfinity(this.value))
					return new Rounding(RoundingType.HalfUp,
						PrecisionStandard.DigitCount, 0);
				PrecisionStandard standard;
				int prec;
				switch (this.type) {
					case PrecisionType.Absolute:
						standard = PrecisionStandard.Point;
						// Absolute precision δ maps to |δ| digits after the point, and the
						// increment adds guard digits. For example, δ = 10 with increment 4 rounds
						// at 14 digits after the point.
						prec = checked((int) -this.value - increment);
						break;
					case PrecisionType.Relative:
						standard = PrecisionStandard.DigitCount;
						// Relative precision gives significant figures, and never fewer than one.
						prec = checked((int)
							Math.Max(1, this.value + increment));
						break;
					default:
						throw new Exception();
				}
				return new Rounding(RoundingType.HalfToEven, standard, prec);
			}
		}
		#endregion
		#region Constructors

		static FloatObject() {
			ResetCache();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatObject"/> class
		/// with specified value.
		/// </summary>
		/// <param name="value">Precise value.</param>
		/// <param name="precision">Precision of <paramref name="value"/>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is
		/// <c>null</c>.</exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="precision"/> is {@link PrecisionType#Relative
		/// Relative} type but <paramref name="value"/> is zero.
		/// </exception>
		/// <remarks>
		/// Two SScript floating-point numbers are identical even if their scales
		/// differs.  However this constructor generates a value of which the scale
		/// corresponds the absolute precision.
		/// For example, 0.0 (relative precision = ±1) and 0.00 (relative
		/// precision = ±2) are same but new FloatObject(0.0, 1) is not same as
		/// new FloatObject(0.00, 2).
		/// </remarks>
		public FloatObject(BigDecimal value, Precision precision) {
			if (value == null)
				throw new ArgumentNullException("value");
			this.value = value;
			switch (precision.Type) {
				case PrecisionType.Absolute:
					this.absPrec = precision.Value;
					// Infinite absolute precision marks an exact value. An exact zero is
					// normalized to plain zero so that it prints as "0".
					if (Double.IsPositiveInfinity(precision.Value)) {
						if (value.Sign == 0) {
							// The value must be formatted in "0" regardless of exponent
							this.value = BigDecimal.Zero;
							this.relPrec = Double.NegativeInfinity;
						} else {
							this.relPrec = Double.PositiveInfinity;
						}
					} else {
						// A zero with finite absolute precision keeps that precision as its
						// exponent. For example, precision 3 stores 0e-3.
						if (value.Sign == 0) {
							// The value must be formatted in "0e###"
							this.value = new BigDecimal(BigInt.Zero,
								(int) Math.Round(-precision.Value,
								MidpointRounding.AwayFromZero));
						}
					}
					return;  // RelPrec will be computed on demand
				case PrecisionType.Relative:
					if (value.Sign == 0)
						throw new ArgumentException(
							Resources.FloatErrCtorRelWith0);
					this.relPrec = precision.Value;
					if (Double.IsPositiveInfinity(precision.Value))
						// Great value indicates that the decimal part is unrecognizable
						this.absPrec = Double.PositiveInfinity;
					// AbsPrec will be computed on demand
					return;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatObject"/> class
		/// with specified value and absolute precision.
		/// </summary>
		/// <param name="value">Precise value.</param>
		/// <param name="absolutePrecision">Absolute precision of
		/// <paramref name="value"/> in logarithmic scale.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is
		/// <c>null</c>.</exception>
		public FloatObject(BigDecimal value, double absolutePrecision)
			: this(value, new Precision(PrecisionType.Absolute, absolutePrecision)) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatObject"/> class
		/// with specified value and unlimited precision.
		/// </summary>/
		/// <param name="value">Precise value.</param>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is
		/// <c>null</c>.</exception>
		/// <remarks>
		/// This constructor is intended to convert integers. Do not use this
		/// method to express measured values.
		/// </remarks>
		public FloatObject(BigDecimal value)
			: this(value, double.PositiveInfinity) {
		}

		internal FloatObject(BigDecimal value, double absPrec, double relPrec) {
			this.value = value;
			this.absPrec = absPrec;
			this.relPrec = relPrec;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatObject"/> class
		/// with specified double value.
		/// </summary>
		/// <param name="value">Value as a double precision floating-point number.</param>
		public FloatObject(double value) {
			this.value = (BigDecimal) value;
			long bits = BitConverter.DoubleToInt64Bits(value);

			// Exponent
			int exp = (int) (bits >> 52) & 0x07ff;
			if (exp == 0) {
				// Absolute precision (2 ^ -1074)
				this.absPrec = 323.3062153431158;
			} else {
				// Relative precision (2 ^ -52)
				this.relPrec = 15.653559774527022;
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Gets the sign of this instance.
		/// </summary>
		/// <value>
		/// <para>-1: The sign of this instance is negative.</para>
		/// <para>0: This instance is a zero.</para>
		/// <para>+1: The sign of this instance is positive.</para>
		/// </value>
		public override int InternalSign { get { return this.value.Sign; } }

		/// <summary>
		/// Gets the sign of this instance for standard operations.
		/// </summary>
		/// <value>
		/// <para>-1: The sign of this instance is negative.</para>
		/// <para>0: This instance is a zero.</para>
		/// <para>+1: The sign of this instance is positive.</para>
		/// </value>
		/// <remarks>
		/// This property is nearly identical to <see cref="FloatObject.Value"/>.{@link
		/// BigDecimal#Sign}. But the exception is, a value that cannot be
		/// distinguished from zero within its precision has zero sign. <br />
		/// This property sometimes return zero when the value is not zero.
		/// You should call this method if you want to get desirable
		/// result in most cases.
		/// </remarks>
		public override int NormalizedSign {
			get {
				// Adding log10 2 (about 0.301) treats the value as zero when its magnitude is
				// within twice the precision step.
				if (0.30102999566398119521 + Operation.Log10Abs(this.value)
						<= -this.AbsolutePrecision)
					return 0;
				return this.value.Sign;
			}
		}

		/// <summary>
		/// Returns the absolute value of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="FloatObject"/> object which represents the absolute value
		/// of this instance.
		/// </returns>
		public FloatObject Abs() {
			if (this.InternalSign >= 0)
				return this;
			// Both precision will not change.
			return new FloatObject(-this.value, absPrec, relPrec);
		}

		/// <summary>
		/// Returns the negated value of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="FloatObject"/> object which represents the negated value
		/// of this instance.
		/// </returns>
		public FloatObject Negate() {
			if (this.InternalSign == 0)
				return this;  // To prevent negative 0
			// Both precision will not change.
			return new FloatObject(-this.value, absPrec, relPrec);
		}

		internal override RealObject NegateImpl() {
			return this.Negate();
		}

		/// <summary>
		/// Returns a value that indicates whether the specified object is
		/// identical to this instance.
		/// </summary>
		/// <param name="other">Target object to compare.</param>
		/// <returns>
		/// <c>true</c> if the objects are same; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(FloatObject other) {
			return other != null && Operation.Compare(this, other) == 0;
		}

		/// <summary>
		/// Compares this instance and a specified object.
		/// </summary>
		/// <param name="other">A <see cref="FloatObject"/> object to compare.
		/// </param>
		/// <returns>
		/// <para>1 if <paramref name="other"/> is <c>null</c>.</para>
		/// <para>Otherwise the result of comparing this instance with
		/// <paramref name="other"/>; 0 if they equal.</para>
		/// </returns>
		public int CompareTo(FloatObject other) {
			return other == null ? 1 : Operation.Compare(this, other);
		}

		/// <summary>
		/// Returns the prototype object of the <see cref="ScriptObject"/> class
		/// that is the direct base of this specified class.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// Prototype object of the <see cref="ScriptObject"/> class that is the
		/// direct base of this class.
		/// </returns>
		public override ScriptObject GetPrototype(ExecutionContext context) {
			return context.BaseContext.FloatPrototype;
		}

		/// <summary>
		/// Computes absolute precision of this instance.
		/// </summary>
		/// <returns>The computed precision.</returns>
		private double ComputeAbsolutePrecision() {
			if (Double.IsPositiveInfinity(this.relPrec))
				return double.PositiveInfinity;
			return this.relPrec - Operation.Log10Abs(this.value);
		}

		/// <summary>
		/// Computes relative precision of this instance.
		/// </summary>
		/// <returns>The computed precision.</returns>
		private double ComputeRelativePrecision() {
			if (this.value.Sign == 0)
				return double.NegativeInfinity;
			if (Double.IsPositiveInfinity(this.absPrec))
				return double.PositiveInfinity;
			return this.absPrec + Operation.Log10Abs(this.value);
		}

		/// <summary>
		/// Converts this instance to a big integer.
		/// </summary>
		/// <returns>This instance truncated towards zero.</returns>
		public override BigInt ToBigInt() {
			return (BigInt) this.value;
		}

		/// <summary>
		/// Converts this instance to a rational.
		/// </summary>
		/// <returns>Closest rational of this instance.</returns>
		public override RationalObject.Rational ToRational() {
			if (double.IsPositiveInfinity(this.absPrec)) {
				if (this.value.Exponent >= 0)
					return new RationalObject.Rational(this.ToBigInt());
				else
					return RationalObject.Rational.CreateInstance(
						this.value.Mantissa,
						BigInt.Pow(10, -this.value.Exponent));
			}
			// Expands the value as a continued fraction until the remainder falls within
			// precision. The fraction is then folded back from the innermost term outward.
			Stack<BigInt> stack = new Stack<BigInt>();
			FloatObject fracPart = this;
			BigInt intPart;
			while (true) {
				intPart = fracPart.ToBigInt();
				fracPart = Operation.Subtract(
					fracPart, new RationalObject.Rational(intPart), double.NaN);
				if (fracPart.NormalizedSign == 0)
					break;
				fracPart = Operation.Reciprocal(fracPart, double.NaN);
				stack.Push(intPart);
			}
			// ratio = [intPart, stack]
			RationalObject.Rational result = new RationalObject.Rational(intPart);
			while (stack.Count > 0) {
				// result = [stack.Pop(), result]
				result = Operation.Add(
					new RationalObject.Rational(stack.Pop()),
					Operation.Reciprocal(result));
			}
			return result;
		}

		/// <summary>
		/// Converts this instance to a floating-point number.
		/// </summary>
		/// <param name="defaultPrecision">Absolute precision if this instance
		/// has no precision.</param>
		/// <param name="precision">Requested precision to convert.</param>
		/// <returns>This instance.</returns>
		public override FloatObject ToFloat(double defaultPrecision, Precision precision) {
			return this;
		}

		/// <summary>
		/// Converts this instance to a big integer if this real number is
		/// an exact integer.
		/// </summary>
		/// <returns>
		/// <para>A big integer converted from this object if this real number
		/// is recognized an exact integer.</para>
		/// <para>Or <c>null</c> if this object isn't an exact integer.</para>
		/// </returns>
		public override BigInt RealToInt() {
			// A negative absolute precision means the units digit itself is uncertain, so no
			// integer is claimed.
			if (this.AbsolutePrecision < 0)
				return null;  // Too low precision to tell the integer
			try {
				BigInt result = (BigInt) BigDecimal.Round(value, RealToIntRounding);
				if (Operation.Compare(new RationalObject.Rational(result), this) == 0)
					return result;
			} catch (RoundingException) { }
			return null;
		}

		/// <summary>
		/// Converts this instance to a double precision floating-point number.
		/// </summary>
		/// <returns>
		/// Positive infinity if this instance is too greater than
		/// <see cref="Double.MaxValue"/>.<br />
		/// Negative infinity if this instance is too smaller than
		/// <see cref="Double.MinValue"/>.<br />
		/// A zero if this instance is smaller than 2 ^ -1074.<br />
		/// Otherwise conversion of this instance to double precision
		/// floating numbers.
		/// </returns>
		public override double ToDouble() {
			try {
				return (double) this.value;
			} catch (OverflowException) {
				return this.value.IsNegative ?
					Double.NegativeInfinity : Double.PositiveInfinity;
			}
		}
		#endregion
		#region Methods for script

		/// <summary>
		/// Represents the function whose name is expressed
		/// as <see cref="TypeNameFloat"/>.
		/// </summary>
		/// <param name="this">Object that this method is called through.</param>
		/// <param name="context">Context of code.</param>
		/// <param name="args">Arguments.</param>
		/// <returns>
		/// Specified number as a <see cref="FloatObject"/>.
		/// </returns>
		/// <remarks>This method supports script feature and is not intended to be
		/// called directly from .NET codes.</remarks>
		public static Result FloatAsFunction(ExecutionContext context,
				ScriptObject @this, params ScriptObject[] args) {
			if (args.Length != 1)
				return ErrorObject.ThrowNew(
					context.BaseContext.NumberOfArgumentsErrorPrototype,
					Resources.FloatErrAsFuncNotSingleArgs);
			if (args[0] is FloatObject)
				return new Result(ResultType.Normal, args[0]);
			RealObject realArg = args[0] as RealObject;
			if (realArg != null)
				return new Result(ResultType.Normal,
					realArg.ToFloat(context.DefaultPrecision));
			StringObject stringArg = args[0] as StringObject;
			if (stringArg != null) {
				BigDecimal value = BigDecimal.TryParse(
					stringArg.Value, NumberFormatInfo.InvariantInfo);
				if (value != null)
					return new Result(ResultType.Normal, new FloatObject(value));
				return ErrorObject.ThrowNew(
					context.BaseContext.ArgumentErrorPrototype,
					Resources.FloatErrAsFuncInvalidFmt);
			}
			return ErrorObject.ThrowNew(
				context.BaseContext.ArgumentErrorPrototype,
				Resources.FloatErrAsFuncInvalidArg);
		}

		internal static Result GetAbsPrec(ExecutionContext context,
				ScriptObject @this, params ScriptObject[] args) {
			FloatObject floatObj = @this as FloatObject;
			if (floatObj == null)
				return ErrorObject.ThrowNew(
					context.BaseContext.TypeErrorPrototype);
			double prec = floatObj.AbsolutePrecision;
			return new Result(ResultType.Normal,
				Double.IsPositiveInfinity(prec) ?
				(ScriptData) SignedInfinityObject.PositiveInfinity :
				new FloatObject(prec));
		}

		internal static Result GetRelPrec(ExecutionContext context,
				ScriptObject @this, params ScriptObject[] args) {
			FloatObject floatObj = @this as FloatObject;
			if (floatObj == null)
				return ErrorObject.ThrowNew(
					context.BaseContext.TypeErrorPrototype);
			double prec = floatObj.RelativePrecision;
			if (Double.IsNegativeInfinity(prec))
				return new Result(ResultType.Normal, NaNObject.NaN);
			if (Double.IsPositiveInfinity(prec))
				return new Result(ResultType.Normal,
					SignedInfinityObject.PositiveInfinity);
			return new Result(ResultType.Normal, new FloatObject(prec));
		}

		internal static Result SetAbsPrec(ExecutionContext context,
				ScriptObject @this, params ScriptObject[] args) {
			FloatObject floatObj = @this as FloatObject;
			if (floatObj == null)
				return ErrorObject.ThrowNew(
					context.BaseContext.TypeErrorPrototype);
			if (args.Length != 1)
				return ErrorObject.ThrowNew(
					context.BaseContext.NumberOfArgumentsErrorPrototype);
			RealObject realObj = args[0] as RealObject;
			if (realObj != null)
				return new Result(ResultType.Normal,
					new FloatObject(floatObj.Value, realObj.ToDouble()));
			if (args[0] == SignedInfinityObject.PositiveInfinity)
				return new Result(ResultType.Normal,
					new FloatObject(
						floatObj.Value, Double.PositiveInfinity));
			return ErrorObject.ThrowNew(
				context.BaseContext.ArgumentErrorPrototype,
				Resources.FloatErrSetAbsPrecOutOfRange);
		}

		internal static Result SetRelPrec(ExecutionContext context,
				ScriptObject @this, params ScriptObject[] args) {
			FloatObject floatObj = @this as FloatObject;
			if (floatObj == null)
				return ErrorObject.ThrowNew(
					context.BaseContext.TypeErrorPrototype);
			if (args.Length != 1)
				return ErrorObject.ThrowNew(
					context.BaseContext.NumberOfArgumentsErrorPrototype);
			if (floatObj.InternalSign == 0)
				return ErrorObject.ThrowNew(
					context.BaseContext.UnsupportedOperationErrorPrototype,
					Resources.FloatErrSetRelPrecFor0);  // prec(0) = -inf
			RealObject realObj = args[0] as RealObject;
			if (realObj != null)
				return new Result(ResultType.Normal,
					new FloatObject(floatObj.Value,
						new Precision(PrecisionType.Relative, realObj.ToDouble())));
			if (args[0] == SignedInfinityObject.PositiveInfinity)
				return new Result(ResultType.Normal,
					new FloatObject(
						floatObj.Value, Double.PositiveInfinity));
			return ErrorObject.ThrowNew(
				context.BaseContext.ArgumentErrorPrototype,
				Resources.FloatErrSetRelPrecOutOfRange);
		}
		#endregion
		#region Converters

		/// <summary>
		/// Returns a <see cref="String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="String"/> that represents this instance.</returns>
		public override string ToString() {
			bool infPrec = Double.IsPositiveInfinity(this.AbsolutePrecision);
			// Exact values print to their stored exponent. Inexact values print to the rounded
			// absolute precision. For example, precision 2.4 prints two decimals.
			long prec2 = infPrec ?
				this.value.Exponent :
				(long) Math.Round(
					-this.AbsolutePrecision, MidpointRounding.AwayFromZero);
			long index = this.value.Sign != 0 ?
				(long) this.value.Exponent + this.value.DigitCount - 1 :
				prec2;
			string format;
			// Scientific form is used when the leading digit is below 10^-5, or when the last
			// digit lies above the units place. For exact values that bound is 10^12.
			if (index < -5 || (infPrec ? 12 : 0) < prec2) {
				// A value whose leading digit is below its precision carries no reliable digit, so
				// only "0e" and the exponent are printed.
				if (!infPrec && index < prec2) {
					return string.Format(
						NumberFormatInfo.InvariantInfo, "0e{0:d3}", prec2);
				}
				format = "e" + Math.Max(0, index - prec2);
			} else
				format = "f" + Math.Max(0, -prec2);
			string result = this.value.ToString(format,
				NumberFormatInfo.InvariantInfo);
			StringBuilder buffer = new StringBuilder(result);
			if (result.IndexOfAny(FloatCharacteristics) < 0)
				buffer.Append(
					NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
			// The trailing "x" marks an exact value. A decimal separator is always added so the
			// text reads back as a float.
			if (infPrec)
				buffer.Append("x");
			return buffer.ToString();
		}
		#endregion
		#region Operations

		/// <summary>
		/// Gets the exponential of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Exponential of this instance.</returns>
		public override NumberObject Exp(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return new FloatObject(
					BigDecimal.One, this.AbsolutePrecision);
			// The output's relative precision equals the input's absolute precision, because
			// d(e^x) / e^x = dx.
			Precision prec = new Precision(
				PrecisionType.Relative,
				Double.IsPositiveInfinity(this.AbsolutePrecision) ?
				context.DefaultPrecision : this.AbsolutePrecision);
			BigDecimal value = Exp(this.Value, prec, context.BaseContext.Environment);
			return new FloatObject(value, prec);
		}

		/// <summary>
		/// Gets the ceiling of the 10-based logarithm of a number.
		/// </summary>
		/// <returns>The ceiling of log10 of <paramref name="x"/>, or zero
		/// if <paramref name="x"/> is less than one.</returns>
		internal static int Log10(double x) {
			return (int) Math.Ceiling(Math.Log10(Math.Max(1, x)));
		}

		/// <summary>
		/// Gets the natural logarithm of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Natural logarithm of this instance.</returns>
		public override NumberObject Log(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			switch (this.NormalizedSign) {
				case -1:
					return NaNObject.NaN;
				case 0:
					return SignedInfinityObject.NegativeInfinity;
			}
			if (this.Value == BigDecimal.One)
				return new FloatObject(BigDecimal.Zero, this.AbsolutePrecision);
			// The log's absolute error equals the input's relative error.
			Precision prec = new Precision(
				PrecisionType.Absolute, this.RelativePrecision);
			if (Double.IsPositiveInfinity(prec.Value))
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			BigDecimal value = Log(this.Value, prec, context.BaseContext.Environment);
			return new FloatObject(value, prec);
		}

		/// <summary>
		/// Gets the sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Sine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject SinF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				Precision prec =
					new Precision(PrecisionType.Relative, context.DefaultPrecision);
				return new FloatObject(
					FloatObject.Sin(this.Value, prec, context.BaseContext.Environment),
					prec);
			}
			// The sine's error is about dx·|cos x|. When a double cosine is reliable (|x| < 10^4
			// and |cos| >= 10^-4) it sets the precision. Otherwise the cosine is computed
			// precisely. The 2δ + log10 2 term bounds the quadratic error where the cosine
			// vanishes.
			if (FloatObject.IndexOf(this.Value) < 4) {
				double cosine = Math.Abs(Math.Cos(this.ToDouble()));
				if (cosine >= 0.0001) {
					Precision prec = new Precision(
						PrecisionType.Absolute,
						Math.Min(
							2 * this.AbsolutePrecision + 0.30102999566398119521,
							this.AbsolutePrecision - Math.Log10(cosine)
						));
					return new FloatObject(
						FloatObject.Sin(
							this.Value, prec, context.BaseContext.Environment), prec);
				}
			}
			BigDecimal cos = Cos(
				this.Value, Operation.InternalPrecision, context.BaseContext.Environment);
			Precision prec2 = new Precision(
				PrecisionType.Absolute,
				Math.Min(
					2 * this.AbsolutePrecision + 0.30102999566398119521,
					this.AbsolutePrecision - Operation.Log10Abs(cos)
				));
			return new FloatObject(
				Sin(this.Value, prec2, context.BaseContext.Environment), prec2);
		}

		/// <summary>
		/// Gets the sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Sine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Sin(ExecutionContext context) {
			return this.SinF(context);
		}

		/// <summary>
		/// Gets the position of the most significant digit of a number.
		/// </summary>
		/// <param name="value">Number.</param>
		/// <returns>Exponent of the most significant digit.</returns>
		internal static int IndexOf(BigDecimal value) {
			return checked(value.Exponent + value.DigitCount - 1);
		}

		/// <summary>
		/// Gets the cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Cosine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject CosF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return new FloatObject(
					BigDecimal.One, 2 * this.AbsolutePrecision + 0.30102999566398119521);
			BigDecimal result;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				Precision prec =
					new Precision(PrecisionType.Relative, context.DefaultPrecision);
				result = FloatObject.Cos(this.Value, prec, context.BaseContext.Environment);
				if (result.Sign == 0)
					throw new OverflowException();
				return new FloatObject(result, prec);
			}
			if (FloatObject.IndexOf(this.Value) < 4) {
				double sinValue = Math.Abs(Math.Sin(this.ToDouble()));
				if (sinValue >= 0.0001) {
					Precision prec = new Precision(
						PrecisionType.Absolute,
						Math.Min(
							2 * this.AbsolutePrecision + 0.30102999566398119521,
							this.AbsolutePrecision - Math.Log10(sinValue)));
					return new FloatObject(
						FloatObject.Cos(
							this.Value, prec, context.BaseContext.Environment), prec);
				}
			}
			BigDecimal sin = FloatObject.Sin(
				this.Value, Operation.InternalPrecision, context.BaseContext.Environment);
			Precision prec2 = new Precision(
				PrecisionType.Absolute,
				Math.Min(
					2 * this.AbsolutePrecision + 0.30102999566398119521,
					this.AbsolutePrecision - Operation.Log10Abs(sin)));
			return new FloatObject(
				FloatObject.Cos(this.Value, prec2, context.BaseContext.Environment),
				prec2);
		}

		/// <summary>
		/// Gets the cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Cosine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Cos(ExecutionContext context) {
			return this.CosF(context);
		}

		/// <summary>
		/// Gets the tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Tangent of this instance, positive infinity or negative
		/// infinity.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Tan(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(
					PrecisionType.Relative, context.DefaultPrecision);
			} else {
				BigDecimal cos = FloatObject.Cos(
					this.Value, Operation.InternalPrecision, context.BaseContext.Environment);
				// The error of tan grows as dx / cos². A cosine of exactly zero gives an infinite
				// log, and then precision 1 is used.
				double deltaX = this.AbsolutePrecision + 2 * Operation.Log10Abs(cos);
				if (Double.IsNegativeInfinity(deltaX))
					deltaX = 1;
				prec = new Precision(PrecisionType.Absolute, deltaX);
			}
			BigDecimal result;
			switch(FloatObject.Tan(this, prec, context.BaseContext.Environment, out result)) {
				case 1:
					return SignedInfinityObject.PositiveInfinity;
				case -1:
					return SignedInfinityObject.NegativeInfinity;
				default:
					return new FloatObject(result, prec);
			}
		}

		/// <summary>
		/// Gets the arc sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Value whose sine is this instance if this instance is in
		/// [-1, 1]; otherwise <see cref="NaNObject.NaN"/>.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Asin(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			// An imaginary number if out of range [-1, 1]
			if (this.Value.Abs() > BigDecimal.One)
				return NaNObject.NaN;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else {
				// Near ±1, asin's slope 1/sqrt(1-x²) blows up. Here w = 1 - x², and the error is
				// bounded both by that slope and by the square-root spread of δ/2.
				double w = 1 - this.ToDouble();
				w = 2 * w - w * w;
				prec = new Precision(PrecisionType.Absolute, Math.Max(
					this.AbsolutePrecision / 2 - 0.30102999566398119521,
					this.AbsolutePrecision + 0.5 * Math.Log10(w)));
			}
			return new FloatObject(
				FloatObject.Asin(
					this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the arc cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Value whose cosine is this instance if this instance is in
		/// [-1, 1]; otherwise <see cref="NaNObject.NaN"/>.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Acos(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			// An imaginary number if out of range [-1, 1]
			if (this.Value.Abs() > BigDecimal.One)
				return NaNObject.NaN;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else {
				double w = 1 - this.ToDouble();
				w = 2 * w - w * w;
				prec = new Precision(PrecisionType.Absolute, Math.Max(
					this.AbsolutePrecision / 2 - 0.30102999566398119521,
					this.AbsolutePrecision + 0.5 * Math.Log10(w)));
			}
			return new FloatObject(
				Acos(
					this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the arc tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Value whose tangent is this instance..</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Atan(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else {
				BigDecimal w = BigDecimal.Add(BigDecimal.One,
					BigDecimal.Multiply(this.Value, this.Value, Operation.InternalRounding),
					Operation.InternalRounding);
				prec = new Precision(
					PrecisionType.Absolute, this.AbsolutePrecision + Operation.Log10Abs(w));
			}
			return new FloatObject(
				Atan(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the hyperbolic sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic sine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject SinhF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else {
				double sinhDigits;
				// For |x| >= 10, sinh ≈ e^|x| / 2. Its digit count is |x|·log10 e - log10 2,
				// computed without overflow-prone cosh.
				if (FloatObject.IndexOf(this.Value) > 0) {
					// Clear sinh in sinh - cosh to prevent effect of cancellation
					sinhDigits = Math.Abs((double) this.Value)
						* 0.43429448190325182765 - 0.30102999566398119521;
				} else {
					sinhDigits = Math.Log10(Math.Cosh((double) this.Value));
				}
				prec = new Precision(PrecisionType.Absolute,
					this.AbsolutePrecision - sinhDigits);
			}
			return new FloatObject(
				FloatObject.Sinh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the hyperbolic sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic sine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Sinh(ExecutionContext context) {
			return this.SinhF(context);
		}

		/// <summary>
		/// Gets the hyperbolic cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic cosine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject CoshF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return new FloatObject(
					BigDecimal.One, 2 * this.AbsolutePrecision + 0.30102999566398119521);
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else if (FloatObject.IndexOf(this.Value) > 0) {
				// Clear sinh in sinh - cosh to prevent effect of cancellation
				prec = new Precision(PrecisionType.Absolute,
					this.AbsolutePrecision -
					Math.Abs((double) this.Value) * 0.43429448190325182765
					+ 0.30102999566398119521);
			} else {
				prec = new Precision(PrecisionType.Absolute, Math.Min(
					2 * this.AbsolutePrecision + 0.30102999566398119521,
					this.AbsolutePrecision -
					Math.Log10(Math.Sinh(Math.Abs((double) this.Value)))));
			}
			return new FloatObject(
				FloatObject.Cosh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the hyperbolic cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic cosine of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Cosh(ExecutionContext context) {
			return this.CoshF(context);
		}

		/// <summary>
		/// Gets the hyperbolic tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic tangent of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject TanhF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else {
				double sinhDigits;
				if (FloatObject.IndexOf(this.Value) > 0) {
					// Clear sinh in tanh to prevent effect of cancellation
					sinhDigits = Math.Abs((double) this.Value)
						* 0.43429448190325182765 - 0.30102999566398119521;
				} else {
					sinhDigits = Math.Log10(Math.Cosh((double) this.Value));
				}
				prec = new Precision(
					PrecisionType.Absolute, this.AbsolutePrecision + 2 * sinhDigits);
			}
			return new FloatObject(
				FloatObject.Tanh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the hyperbolic tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Hyperbolic tangent of this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Tanh(ExecutionContext context) {
			return this.TanhF(context);
		}

		/// <summary>
		/// Gets the arc hyperbolic sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Value whose hyperbolic sine is this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject AsinhF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else if (FloatObject.IndexOf(this.Value) >= 10) {
				// For |x| >= 10^10, asinh's slope is 1/|x|, so the absolute output error equals
				// the relative input error.
				prec = new Precision(PrecisionType.Absolute, this.RelativePrecision);
			} else {
				double x = (double) this.Value;
				x = 0.5 * Math.Log10(x * x + 1);
				prec = new Precision(PrecisionType.Absolute, this.AbsolutePrecision + x);
			}
			return new FloatObject(
				Asinh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the arc hyperbolic sine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>Value whose hyperbolic sine is this instance.</returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Asinh(ExecutionContext context) {
			return this.AsinhF(context);
		}

		/// <summary>
		/// Gets the arc hyperbolic cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// Non-negative value whose cosine is this instance if this instance is
		/// greater than or equal to 1; <c>null</c> if less than 1.
		/// </returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject AcoshF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			switch (this.Value.CompareTo(BigDecimal.One)) {
				case -1:
					return null;  // (< 1) -> NaN
				case 0:
					// At exactly 1, acosh has an infinite slope. The error follows sqrt(2·dx),
					// which gives the halved precision.
					return new FloatObject(
						BigDecimal.Zero,
						0.5 * (this.AbsolutePrecision - 0.30102999566398119521));
			}
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else if (FloatObject.IndexOf(this.Value) >= 10) {
				prec = new Precision(PrecisionType.Absolute, this.RelativePrecision);
			} else {
				double x = (double) this.Value;
				x = 0.5 * Math.Log10(x * x - 1);
				prec = new Precision(PrecisionType.Absolute, Math.Max(
					0.5 * (this.AbsolutePrecision - 0.30102999566398119521),
					this.AbsolutePrecision + x));
			}
			return new FloatObject(
				FloatObject.Acosh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the arc hyperbolic cosine of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// Non-negative value whose cosine is this instance if this instance is
		/// greater than 1; <see cref="NaNObject.NaN"/> if less than 1.
		/// </returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Acosh(ExecutionContext context) {
			return
				this.AcoshF(context) ??
				(NumberObject) NaNObject.NaN;
		}

		/// <summary>
		/// Gets the arc hyperbolic tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// Value whose tangent is this instance if this instance is in (-1, 1),
		/// <c>null</c> otherwise.
		/// </returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public FloatObject AtanhF(ExecutionContext context) {
			if (context == null)
				throw new ArgumentNullException();
			if (this.InternalSign == 0)
				return this;
			int index = FloatObject.IndexOf(this.Value);
			// Any |x| >= 1 is outside the open domain. ±1 is handled by the caller.
			if (index >= 0)
				return null;  // (-1, 1) -> (-inf, inf)
			Precision prec;
			if (Double.IsPositiveInfinity(this.AbsolutePrecision)) {
				prec = new Precision(PrecisionType.Relative, context.DefaultPrecision);
			} else if (index < -15) {
				prec = new Precision(PrecisionType.Absolute, this.AbsolutePrecision);
			} else {
				double w = (double) (BigDecimal.One - this.Value);
				w = Math.Log10(2 * w - w * w);
				prec = new Precision(
					PrecisionType.Absolute, this.AbsolutePrecision + w);
			}
			return new FloatObject(
				FloatObject.Atanh(this.Value, prec, context.BaseContext.Environment), prec);
		}

		/// <summary>
		/// Gets the arc hyperbolic tangent of this instance.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// Value whose tangent is this instance if this instance is in [-1, 1];
		/// <see cref="NaNObject.NaN"/> if greater than 1.
		/// </returns>
		/// <exception cref="OverflowException">
		/// Relative precision of this instance is a non-negative number.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		public override NumberObject Atanh(ExecutionContext context) {
			// Values indistinguishable from ±1 give signed infinity. NaN is used when their sign
			// is undetermined.
			if (Operation.Equal(this.Abs(), IntegerObject.One)) {
				switch (this.NormalizedSign) {
					case 1: return SignedInfinityObject.PositiveInfinity;
					case -1: return SignedInfinityObject.NegativeInfinity;
					default: return NaNObject.NaN;
				}
			}
			return
				this.AtanhF(context) ??
				(NumberObject) NaNObject.NaN;
		}

		/// <summary>
		/// Gets the largest integer less than or equal to this instance.
		/// </summary>
		/// <returns>The floor of this instance, or <c>null</c> if the
		/// precision is too low to judge it.</returns>
		public BigInt Floor() {
			if (this.AbsolutePrecision < 0)
				return null;  // Too low precision to judge the value is integral
			return (BigInt) BigDecimal.Round(this.Value, BigDecimal.IntFloorRounding);
		}

		/// <summary>
		/// Returns the largest integer less than or equal to this floating-point
		/// number.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// An integral part of this instance if this instance is recognized
		/// an integer; <see cref="NaNObject.NaN"/> otherwise.
		/// </returns>
		public override NumberObject Floor(ExecutionContext context) {
			return IntegerObject.GetInstance(this.Floor()) ??
				(NumberObject) NaNObject.NaN;
		}

		/// <summary>
		/// Gets the smallest integer greater than or equal to this instance.
		/// </summary>
		/// <returns>The ceiling of this instance, or <c>null</c> if the
		/// precision is too low to judge it.</returns>
		public BigInt Ceil() {
			if (this.AbsolutePrecision < 0)
				return null;  // Too low precision to judge the value is integral
			return (BigInt) BigDecimal.Round(this.Value, CeilRounding);
		}

		/// <summary>
		/// Returns the smallest integer greater than or equal to this floating-point
		/// number.
		/// </summary>
		/// <param name="context">Context of code.</param>
		/// <returns>
		/// An integral part of this instance if this instance is recognized
		/// an integer; <see cref="NaNObject.NaN"/> otherwise.
		/// </returns>
		public override NumberObject Ceil(ExecutionContext context) {
			return IntegerObject.GetInstance(this.Ceil()) ??
				(NumberObject) NaNObject.NaN;
		}

		internal static readonly Rounding CeilRounding =
			new Rounding(RoundingType.Ceiling, PrecisionStandard.Point, 0);

		/// <summary>
		/// Returns the square root of specified number.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="context">Context of code.</param>
		/// <returns><c>null</c> if the value is negative, square root of the
		/// value otherwise.</returns>
		internal static FloatObject Sqrt(FloatObject value, ExecutionContext context) {
			switch (value.NormalizedSign) {
				case -1:
					return null;  // NaN
				case 0:
					return new FloatObject(BigDecimal.Zero,
						value.AbsolutePrecision / 2 - 0.15051499783199059761);
			}
			BigDecimal result;
			Precision prec;
			if (Double.IsPositiveInfinity(value.AbsolutePrecision)) {
				result = FloatObject.SqrtExact(value.Value);
				if (result != null)
					return new FloatObject(result);
				prec = new Precision(
					PrecisionType.Relative,
					context.DefaultPrecision + 0.30102999566398119521);
			} else {
				prec = new Precision(
					PrecisionType.Relative,
					value.RelativePrecision + 0.30102999566398119521);
			}
			result = Sqrt(value.Value, prec, context.BaseContext.Environment);
			return new FloatObject(result, prec);
		}

		/// <summary>
		/// Gets the sine and cosine of specified value.
		/// </summary>
		/// <param name="value">Value whose sine and cosine should be get.</param>
		/// <param name="context">Context of code.</param>
		/// <param name="sin">Sine of <paramref name="value"/>.</param>
		/// <param name="cos">Cosine of <paramref name="value"/>.</param>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		internal static void SinAndCos(FloatObject value, ExecutionContext context,
				out FloatObject sin, out FloatObject cos) {
			// sin(x + dx) - sin(x) ≈ dx
			// cos(x) - cos(x + dx) ≈ dx sin(x) / sqrt(1 - sin(x)^2)
			//                      ≤ dx / sqrt(dx)  if sin(x) ≈ 1
			//                      = sqrt(dx).
			if (value.InternalSign == 0) {
				sin = value;
				cos = new FloatObject(
					BigDecimal.One, 2 * value.AbsolutePrecision + 0.30102999566398119521);
				return;
			}
			bool negative;
			Precision sinPrec;
			if (Double.IsPositiveInfinity(value.AbsolutePrecision)) {
				sinPrec = new Precision(
					PrecisionType.Relative, context.DefaultPrecision);
				sin = new FloatObject(
					FloatObject.Sin(
						value.Value,
						sinPrec,
						context.BaseContext.Environment, out negative),
					sinPrec);
			} else {
				double cosine = FloatObject.IndexOf(value.Value) < 4 ?
					Math.Abs(Math.Cos(value.ToDouble())) : 0;
				if (cosine >= 0.0001) {
					sinPrec = new Precision(
						PrecisionType.Absolute,
						Math.Min(
							2 * value.AbsolutePrecision + 0.30102999566398119521,
							value.AbsolutePrecision - Math.Log10(cosine)));
				} else {
					BigDecimal cosValuePrecise = FloatObject.Cos(
						value.Value, Operation.InternalPrecision,
						context.BaseContext.Environment);
					sinPrec = new Precision(
						PrecisionType.Absolute,
						Math.Min(
							2 * value.AbsolutePrecision + 0.30102999566398119521,
							value.AbsolutePrecision -
								Operation.Log10Abs(cosValuePrecise)));
				}
				sin = new FloatObject(
					FloatObject.Sin(
						value.Value,
						sinPrec,
						context.BaseContext.Environment, out negative),
					sinPrec);
				// Precision for the cosine
				sinPrec = new Precision(
					PrecisionType.Absolute, Math.Min(
						2 * value.AbsolutePrecision + 0.30102999566398119521,
						value.AbsolutePrecision - Operation.Log10Abs(sin.Value)));
			}
			// The cosine is derived from sin² and taken positive. The sign comes from the flag
			// that Sin returns, and the direct cosine is computed only when the derived one loses
			// more than about 0.3 digit.
			cos = FloatObject.Sqrt(
				Operation.Subtract(FloatObject.One, Operation.Multiply(sin, sin)),
				context);
			bool preciseEnough;
			switch (sinPrec.Type) {
				case PrecisionType.Absolute:
					preciseEnough = !(cos.AbsolutePrecision < sinPrec.Value - 0.3);
					break;
				case PrecisionType.Relative:
					preciseEnough = cos.InternalSign != 0 &&
						!(cos.RelativePrecision < sinPrec.Value - 0.3);
					break;
				default:
					throw new Exception();
			}
			if (preciseEnough) {
				cos = new FloatObject(
					negative ? -cos.Value : cos.Value, sinPrec);
				return;
			}
			BigDecimal exactValue = FloatObject.Cos(
				value.Value, sinPrec, context.BaseContext.Environment);
			// A relative precision cannot describe a zero result, so an exact cosine of zero is an
			// overflow.
			if (sinPrec.Type == PrecisionType.Relative
					&& exactValue.Sign == 0)
				throw new OverflowException();
			cos = new FloatObject(exactValue, sinPrec);
		}

		/// <summary>
		/// Gets the sine and cosine of specified value.
		/// </summary>
		/// <param name="value">Value whose sine and cosine should be get.</param>
		/// <param name="context">Context of code.</param>
		/// <param name="sin">Sine of <paramref name="value"/>.</param>
		/// <param name="cos">Cosine of <paramref name="value"/>.</param>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		internal static void SinAndCos(RealObject value, ExecutionContext context,
				out RealObject sin, out RealObject cos) {
			FloatObject floatValue = value as FloatObject;
			FloatObject sinFloat, cosFloat;
			if (floatValue == null) {
				IntegerObject intValue = value as IntegerObject;
				if (intValue != null) {
					if (intValue.Value == 0) {
						sin = IntegerObject.Zero;
						cos = IntegerObject.One;
						return;
					}
					floatValue = intValue.ToFloat();
				}
				RationalObject ratValue = value as RationalObject;
				if (ratValue != null) {
					if (ratValue.Nu.Value == 0) {
						sin = IntegerObject.Zero;
						cos = IntegerObject.One;
						return;
					}
					// Rationals with |value| >= 1 convert with absolute precision, others with
					// relative precision, each with four guard digits. The sine is recomputed if
					// it comes out less precise than the default.
					floatValue = ratValue.ToFloat(
						context.DefaultPrecision,
						new Precision(
							BigInt.CompareAbs(ratValue.Nu.Value, ratValue.De.Value) >= 0 ?
								PrecisionType.Absolute : PrecisionType.Relative,
							context.DefaultPrecision + 4));
					SinAndCos(
						floatValue, context, out sinFloat, out cosFloat);
					Precision prec = new Precision(
						PrecisionType.Relative, context.DefaultPrecision);
					if (sinFloat.RelativePrecision < prec.Value) {
						floatValue = ratValue.ToFloat(
							context.DefaultPrecision - FloatObject.IndexOf(sinFloat.Value) + 2);
						sinFloat = floatValue.SinF(context);
					}
					sin = new FloatObject(sinFloat.Value, prec);
					if (cosFloat.InternalSign == 0 ||
							cosFloat.RelativePrecision < prec.Value - 0.3)
						cos = (RealObject) value.Cos(context);
					else
						cos = new FloatObject(cosFloat.Value, prec);
					return;
				}
			}
			FloatObject.SinAndCos(floatValue, context, out sinFloat, out cosFloat);
			sin = sinFloat;
			cos = cosFloat;
		}

		/// <summary>
		/// Gets the hyperboilc sine and cosine of specified value.
		/// </summary>
		/// <param name="value">Value whose hyperboilc sine and cosine should be get.</param>
		/// <param name="context">Context of code.</param>
		/// <param name="sinh">Hyperboilc sine of <paramref name="value"/>.</param>
		/// <param name="cosh">Hyperboilc cosine of <paramref name="value"/>.</param>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		internal static void SinhAndCosh(FloatObject value, ExecutionContext context,
				out FloatObject sinh, out FloatObject cosh) {
			// sinh(x + dx) - sinh x ≈ dx cosh x
			if (value.InternalSign == 0) {
				sinh = value;
				cosh = new FloatObject(
					BigDecimal.One, 2 * value.AbsolutePrecision + 0.30102999566398119521);
				return;
			}
			Precision sinhPrec, coshPrec;
			int index = FloatObject.IndexOf(value.Value);
			if (Double.IsPositiveInfinity(value.AbsolutePrecision)) {
				coshPrec = new Precision(
					PrecisionType.Relative, context.DefaultPrecision);
				sinhPrec = coshPrec;
			} else if (index > 0) {
				// Clear sinh in sinh - cosh to prevent effect of cancellation
				double digit = Math.Abs((double) value.Value)
					* 0.43429448190325182765 - 0.30102999566398119521;
				coshPrec = new Precision(PrecisionType.Absolute,
					value.AbsolutePrecision - digit);
				sinhPrec = coshPrec;
			} else {
				double x = (double) value.Value;
				sinhPrec = new Precision(PrecisionType.Absolute,
					value.AbsolutePrecision - Math.Log10(Math.Cosh(x)));
				coshPrec = new Precision(PrecisionType.Absolute, Math.Min(
					2 * value.AbsolutePrecision + 0.30102999566398119521,
					value.AbsolutePrecision - Math.Log10(Math.Sinh(x))));
			}
			if (index > 0) {
				BigDecimal sinhPrecise, coshPrecise;
				FloatObject.SinhAndCoshL(value.Value, sinhPrec, context.BaseContext.Environment,
					out sinhPrecise, out coshPrecise);
				sinh = new FloatObject(sinhPrecise, sinhPrec);
				cosh = new FloatObject(coshPrecise, coshPrec);
				return;
			}
			sinh = new FloatObject(
				FloatObject.Sinh(value.Value, sinhPrec, context.BaseContext.Environment), sinhPrec);
			// Derives cosh from sqrt(1 + sinh²) unless sinh is so small (index < -1 and far below
			// the precision) that the square vanishes. Then cosh is computed directly.
			if (index >= -1 || FloatObject.IndexOf(sinh.Value) * -70 < coshPrec.Value) {
				cosh = FloatObject.Sqrt(
					Operation.Add(FloatObject.One, Operation.Multiply(sinh, sinh)),
					context);
				bool preciseEnough;
				switch (coshPrec.Type) {
					case PrecisionType.Absolute:
						preciseEnough = !(cosh.AbsolutePrecision < coshPrec.Value);
						break;
					case PrecisionType.Relative:
						preciseEnough = !(cosh.RelativePrecision < coshPrec.Value);
						break;
					default:
						throw new Exception();
				}
				if (preciseEnough)
					cosh = new FloatObject(cosh.Value, coshPrec);
				else
					cosh = value.CoshF(context);
			} else {
				BigDecimal coshPrecise = FloatObject.Cosh(
					value.Value, coshPrec, context.BaseContext.Environment);
				cosh = new FloatObject(coshPrecise, coshPrec);
			}
		}

		/// <summary>
		/// Gets the hyperboilc sine and cosine of specified value.
		/// </summary>
		/// <param name="value">Value whose hyperboilc sine and cosine should be get.</param>
		/// <param name="context">Context of code.</param>
		/// <param name="sinh">Hyperboilc sine of <paramref name="value"/>.</param>
		/// <param name="cosh">Hyperboilc cosine of <paramref name="value"/>.</param>
		/// <exception cref="ScriptRuntimeException">
		/// This operation has been aborted by the user.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// This operation needs too many memories.
		/// </exception>
		internal static void SinhAndCosh(RealObject value, ExecutionContext context,
				out RealObject sinh, out RealObject cosh) {
			FloatObject floatValue = value as FloatObject;
			if (floatValue == null) {
				IntegerObject intValue = value as IntegerObject;
				if (intValue != null) {
					if (intValue.Value == 0) {
						sinh = IntegerObject.Zero;
						cosh = IntegerObject.One;
						return;
					}
					floatValue = intValue.ToFloat();
				}
				RationalObject ratValue = value as RationalObject;
				if (ratValue != null) {
					if (ratValue.Nu.Value == 0) {
						sinh = IntegerObject.Zero;
						cosh = IntegerObject.One;
						return;
					}
					floatValue = ratValue.ToFloat(
						context.DefaultPrecision + 2
							+ Operation.Log10Abs(ratValue.ToRational()));
					// The float is made exact so that the computation runs at the default
					// precision rather than at the rational's conversion precision.
					floatValue = new FloatObject(floatValue.Value);
				}
			}
			FloatObject sinhFloat, coshFloat;
			FloatObject.SinhAndCosh(floatValue, context, out sinhFloat, out coshFloat);
			sinh = sinhFloat;
			cosh = coshFloat;
		}
		#endregion
		#region Precise computations

		private static Rounding MakeRoundingForExp(int exp) {
			return new Rounding(RoundingType.HalfToEven, PrecisionStandard.Point, exp);
		}

		private static Rounding MakeRoundingForPrecision(int precision) {
			return new Rounding(
				RoundingType.HalfToEven, PrecisionStandard.DigitCount, precision);
		}

		/// <summary>
		/// Divides a number by a power of two, rounding the last bit.
		/// </summary>
		/// <param name="value">Dividend.</param>
		/// <param name="exp">Exponent of the power of two.</param>
		/// <returns>The quotient.</returns>
		internal static BigDecimal DividePow2(BigDecimal value, int exp) {
			if (exp == 0)
				return value;
			BigInt mantissa = value.Mantissa;
			// The bit just below the cut decides rounding. exp must be positive, since GetBit(exp
			// - 1) needs an index of at least 0.
			bool roundUp = mantissa.GetBit(exp - 1);
			mantissa >>= exp;
			if (roundUp)
				mantissa++;
			return new BigDecimal(mantissa, value.Exponent);
		}

		/// <summary>
		/// Resets the caches of constants to their initial values.
		/// </summary>
		public static void ResetCache() {
			lock (eCache) {
				eCache.Clear();
				eCache.Add(BigDecimal.Parse(
					"2.71828182845904523536028747135266",
					NumberFormatInfo.InvariantInfo));
			}
			lock (piCache) {
				piCache.Clear();
				piCache.Add(BigDecimal.Parse(
					"3.14159265358979323846264338327950",
					NumberFormatInfo.InvariantInfo));
			}
			lock (log2Cache) {
				log2Cache.Clear();
				log2Cache.Add(BigDecimal.Parse(
					"0.693147180559945309417232121458177",
					NumberFormatInfo.InvariantInfo));
				log10Cache.Clear();
				log10Cache.Add(BigDecimal.Parse(
					"2.30258509299404568401799145468436",
					NumberFormatInfo.InvariantInfo));
				log1024Cache = BigDecimal.Parse(
					"0.0237165266173160421183468505286731",
					NumberFormatInfo.InvariantInfo);
				log1097Cache = BigDecimal.Parse(
					"0.00969481175836537670117343555177698",
					NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		/// Gets the Napier's constant.
		/// </summary>
		/// <param name="exp">Exponent of the last digit required.</param>
		/// <param name="env">Environment.</param>
		/// <returns>The constant e.</returns>
		internal static BigDecimal E(int exp, Environment env) {
			lock (eCache) {
				// FindIndex returns the first entry whose last digit is at least as fine as
				// requested. Entries are kept ordered from coarse to fine by the Insert calls
				// below, so the first match is the cheapest one.
				int index = eCache.FindIndex(v => v.Exponent <= exp);
				BigDecimal result;
				if (index < 0) {
					Rounding rounding = MakeRoundingForExp(exp);
					BigDecimal term = result = BigDecimal.RoundStrict(BigDecimal.One, rounding);
					uint n = 1;
					do {
						env.CheckCondition();
						result = BigDecimal.Add(result, term);
						n++;
						term = BigDecimal.Divide(term, (BigDecimal) n, rounding);
					} while (term.Sign > 0);
					eCache.Add(result);
				} else {
					result = eCache[index];
					// Cached values are refined downward: each step halves the exponent (e.g. -40
					// to -20 to -10) and inserts the coarser copy at the same index, so later
					// FindIndex calls hit the cheapest entry that is still fine enough. The loop
					// stops once the exponent is -9 or above.
					while (result.Exponent / 2 < exp && result.Exponent < -9) {
						env.CheckCondition();
						result = BigDecimal.Round(result, MakeRoundingForExp(result.Exponent / 2));
						eCache.Insert(index, result);
					}
				}
				return result;
			}
		}

		private static BigDecimal Sqrt(BigDecimal value, int exp, Environment env) {
			// Rounds the radicand to twice the target exponent, or otherwise makes its exponent
			// even so that the integer square root gives an exponent of half. For example, 1.25e-1
			// becomes 12.5e-2 before the root.
			if (value.Exponent >> 1 >= exp) {
				value = BigDecimal.RoundStrict(value,
					new Rounding(RoundingType.HalfUp, PrecisionStandard.Point, exp * 2));
			} else if ((value.Exponent & 1) != 0) {
				value = new BigDecimal(value.Mantissa * 10u, checked(value.Exponent - 1));
			}
			BigInt remainder = default(BigInt);
			BigInt root = BigInt.Sqrt(value.Mantissa, out remainder);
			// Round to nearest
			if (0u < remainder && root < remainder)
				root++;
			return BigDecimal.Round(
				new BigDecimal(root, value.Exponent >> 1), MakeRoundingForExp(exp));
		}

		private static BigDecimal Sqrt(BigDecimal value, Precision precision, Environment env) {
			switch (precision.Type) {
				case PrecisionType.Absolute:
					return Sqrt(value, precision.ToRounding().Precision, env);
				case PrecisionType.Relative:
					if (value.Sign == 0)
						return BigDecimal.Zero;
					// A root has about half the index of its radicand, so the exponent is half the
					// index minus the digits requested, minus three guard digits.
					int exp = checked(IndexOf(value) / 2 - (int) precision.Value - 3);
					return Sqrt(value, exp, env);
				default:
					throw new Exception();
			}
		}

		private static BigDecimal SqrtExact(BigDecimal value) {
			if ((value.Exponent & 1) != 0)
				value = new BigDecimal(value.Mantissa * 10u, checked(value.Exponent - 1));
			BigInt remainder = default(BigInt);
			BigInt root = BigInt.Sqrt(value.Mantissa, out remainder);
			// Only perfect squares give an exact root. Anything else returns null so the caller
			// falls back to a rounded root.
			if (remainder != 0u)
				return null;
			return new BigDecimal(root, value.Exponent >> 1);
		}

		/// <summary>
		/// Gets the circular constant.
		/// </summary>
		/// <param name="exp">Exponent of the last digit required.</param>
		/// <param name="env">Environment.</param>
		/// <returns>The constant pi.</returns>
		internal static BigDecimal Pi(int exp, Environment env) {
			lock (piCache) {
				int index = piCache.FindIndex(v => v.Exponent <= exp);
				BigDecimal result;
				if (index < 0) {
					Rounding rounding = MakeRoundingForExp(exp);
					// Each loop pass halves iterations, so the loop runs about log2(-exp / 19) + 1
					// times. For exp = -1000 that gives iterations = 52 and 6 passes, which also
					// leaves shift = 8.
					uint iterations = (uint) (-exp) / 19u;
					BigDecimal z = Sqrt(new BigDecimal((BigInt) 125u, -3), exp, env);
					BigDecimal x = BigDecimal.One + 3u * z;
					BigDecimal y = Sqrt(x, exp, env);
					BigDecimal w = y - new BigDecimal((BigInt) 625u, -3);
					y = new BigDecimal(y.Mantissa << 1, y.Exponent);
					z = w - z;
					x += w;
					int shift = 2;
					do {
						env.CheckCondition();
						shift++;
						w = DividePow2(x + y, 1);
						y = Sqrt(x * y, exp, env);
						w -= y;
						y = new BigDecimal(y.Mantissa << 1, y.Exponent);
						z -= w;
						x = y + w;
						iterations >>= 1;
					} while (iterations != 0);
					w = DividePow2(BigDecimal.Multiply(w, w, rounding), 2);
					x += y;
					y = BigDecimal.Multiply(x, x, rounding) - w - DividePow2(w, 1);
					result = DividePow2(
						BigDecimal.Divide(y, BigDecimal.Multiply(x, z, rounding) - w, rounding),
						shift);
					piCache.Add(result);
				} else {
					result = piCache[index];
					while (result.Exponent / 2 < exp && result.Exponent < -9) {
						env.CheckCondition();
						result = BigDecimal.Round(result, MakeRoundingForExp(result.Exponent / 2));
						piCache.Insert(index, result);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Sums the Taylor series x + s·x³/3 + s·x⁵/5 + ..., where s is -1 for atan and +1 for
		/// atanh. It stops at the first term that rounds to zero at the given exponent, so it needs
		/// |x| well below 1 to finish quickly.
		/// </summary>
		private static BigDecimal AtanOrAtanh(
				BigDecimal value, bool hyperbolic, int exp, Environment env) {
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal power = BigDecimal.RoundStrict(value, rounding);
			BigDecimal square = BigDecimal.Multiply(power, power, rounding);
			BigDecimal sum = power;
			uint n = 1;
			if (!hyperbolic)
				square = -square;
			while (true) {
				power = BigDecimal.Multiply(power, square, rounding);
				n += 2;
				BigDecimal term = BigDecimal.Divide(power, (BigDecimal) n, rounding);
				if (term.Sign == 0)
					return sum;
				sum += term;
				env.CheckCondition();
			}
		}

		internal static BigDecimal Atanh(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int exp;
			int index = IndexOf(value);
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = (int) -precision.Value;
					break;
				case PrecisionType.Relative:
					exp = checked(index - (int) precision.Value);
					break;
				default:
					throw new Exception();
			}
			precision = new Precision(PrecisionType.Absolute, -exp);
			// Here abs is first rounded to the working exponent. When 1 ± x is not positive, or is
			// below 10^-15 after rounding, the two logs are taken separately on exact operands.
			// Otherwise (1+x)/(1-x) is formed with as many significant digits as the working
			// exponent allows.
			exp = checked(exp - Log10(exp / (2 * index)) - 3);
			if (exp >= 0)
				return BigDecimal.Zero;
			bool negative = value.IsNegative;
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal one = BigDecimal.RoundStrict(BigDecimal.One, rounding);
			BigDecimal abs = BigDecimal.RoundStrict(value, rounding).Abs();
			BigDecimal onePlus = one + abs;
			BigDecimal oneMinus = one - abs;
			BigDecimal result;
			if (onePlus.Sign <= 0 || oneMinus.Sign <= 0
					|| IndexOf(onePlus) < -15 || IndexOf(oneMinus) < -15) {
				abs = value.Abs();
				BigDecimal.MatchExponents(ref abs, ref one);
				result = Log(one + abs, precision, env) - Log(one - abs, precision, env);
			} else {
				result = BigDecimal.Divide(onePlus, oneMinus,
					MakeRoundingForPrecision(checked(-rounding.Precision)));
				env.CheckCondition();
				result = Log(result, precision, env);
			}
			// atanh x = ½ log((1+x)/(1-x)). The halving is applied after the log.
			result = DividePow2(result, 1);
			if (negative)
				result = -result;
			return result;
		}

		private static double Log1Plus(double x) {
			x /= 2 + x;
			double square = x * x;
			double previous;
			double sum = x;
			int n = 1;
			do {
				previous = sum;
				x *= square;
				n += 2;
				sum += x / n;
			} while (previous != sum);
			return 2 * sum;
		}

		private static BigDecimal Log1Plus(BigDecimal x, int exp, Environment env) {
			return Log1Plus(x, (BigDecimal) null, exp, env);
		}

		private static BigDecimal Log1Plus(
				BigDecimal x, BigDecimal estimate, int exp, Environment env) {
			if (x.Sign == 0)
				return BigDecimal.Zero;
			int index = IndexOf(x);
			// Extra guard digits are added, growing with the ratio of the target exponent to the
			// input's magnitude, plus three more. For example, exp = -100 with index = -2 gives
			// Log10(25) = 2, so exp becomes -105.
			exp = checked(exp - (Log10(exp / (2 * index)) + 3));
			int digits = checked(index - exp);
			if (digits <= 0)
				return BigDecimal.Zero;
			Rounding rounding = MakeRoundingForPrecision(digits);
			bool useEstimate = true;
			// For very high precision the estimate is computed recursively at one thousandth of
			// the precision, and it is reused when it is already fine enough (exponent at most exp
			// / 5000). This makes the final series converge in few terms.
			if (exp < -100000) {
				if (estimate == null || estimate.Exponent > exp / 5000)
					estimate = Log1Plus(x, estimate, exp / 1000, env);
			} else {
				double xDouble = (double) x;
				// For small |x| at high precision, a double estimate would add only about 16
				// digits. In that case the series is run directly on x instead of reducing x
				// first.
				if (exp < -250 && Math.Abs(xDouble) < 0.18) {
					estimate = null;
					useEstimate = false;
				} else if (estimate == null) {
					estimate = (BigDecimal) (decimal) Log1Plus(xDouble);
				}
			}
			BigDecimal reduced;
			if (useEstimate) {
				BigDecimal expEstimate = ExpMinus1(estimate, exp, env);
				// Reduces x by the estimate: (1+x) / e^estimate - 1 = (x - (e^est - 1)) / (1 +
				// (e^est - 1)). The remaining log is then small.
				reduced = BigDecimal.Divide(x - expEstimate,
					BigDecimal.Add(BigDecimal.One, expEstimate, rounding), rounding);
			} else {
				reduced = x;
			}
			// log(1+r) = 2 atanh(r / (2+r)). The shift on the next line supplies the factor two.
			BigDecimal result = AtanOrAtanh(
				BigDecimal.Divide(reduced,
					BigDecimal.Add((BigDecimal) 2u, reduced, rounding), rounding),
				true, exp, env);
			result = new BigDecimal(result.Mantissa << 1, result.Exponent);
			if (estimate != null)
				result += estimate;
			return result;
		}

		private static void Log2AndLog10(int exp, Environment env,
				out BigDecimal log2, out BigDecimal log10) {
			// The results are stored back into the static fields, so the next request can start
			// from a closer estimate. These fields are only touched under the log2Cache lock,
			// because Log2 and Log10 both lock log2Cache.
			BigDecimal log1024 = log1024Cache =
				Log1Plus(value0024, log1024Cache, exp, env);
			BigDecimal log1097 = log1097Cache =
				Log1Plus(value0097, log1097Cache, exp, env);
			// Here value0024 gives 1.024 and value0097 gives 10^28 / 2^93. From 1.024 = 2^10 /
			// 10^3 and the second ratio, the two logarithms form a 2x2 linear system whose
			// solution is log 2 = 28a + 3b and log 10 = 93a + 10b.
			log2 = 28u * log1024 + 3u * log1097;
			log10 = 93u * log1024 + 10u * log1097;
		}

		private static BigDecimal Log2(int exp, Environment env) {
			lock (log2Cache) {
				int index = log2Cache.FindIndex(v => v.Exponent <= exp);
				BigDecimal log2, log10;
				if (index < 0) {
					Log2AndLog10(exp, env, out log2, out log10);
					log2Cache.Add(log2);
					log10Cache.Add(log10);
				} else {
					log2 = log2Cache[index];
					while (log2.Exponent / 2 < exp && log2.Exponent < -9) {
						env.CheckCondition();
						log2 = BigDecimal.Round(log2, MakeRoundingForExp(log2.Exponent / 2));
						log2Cache.Insert(index, log2);
					}
				}
				return log2;
			}
		}

		private static BigDecimal Log10(int exp, Environment env) {
			// This locks log2Cache, not log10Cache, because both lists and the log1024/log1097
			// fields are filled together by Log2AndLog10. Using one lock keeps the two lists in
			// step.
			lock (log2Cache) {
				int index = log10Cache.FindIndex(v => v.Exponent <= exp);
				BigDecimal log2, log10;
				if (index < 0) {
					Log2AndLog10(exp, env, out log2, out log10);
					log2Cache.Add(log2);
					log10Cache.Add(log10);
				} else {
					log10 = log10Cache[index];
					while (log10.Exponent / 2 < exp && log10.Exponent < -9) {
						env.CheckCondition();
						log10 = BigDecimal.Round(log10, MakeRoundingForExp(log10.Exponent / 2));
						log10Cache.Insert(index, log10);
					}
				}
				return log10;
			}
		}

		/// <summary>
		/// Gets the natural logarithm of a positive number.
		/// </summary>
		/// <param name="value">Positive number.</param>
		/// <param name="precision">Required precision.</param>
		/// <param name="env">Environment.</param>
		/// <returns>The natural logarithm of <paramref name="value"/>.</returns>
		internal static BigDecimal Log(BigDecimal value, Precision precision, Environment env) {
			// The exponent is at least -1, and five more guard digits go into the rounding used
			// for the log 2 and log 10 terms.
			int exp = Math.Min(-1, (int) -precision.Value);
			Rounding rounding = MakeRoundingForExp(checked(exp - 5));
			int index = IndexOf(value);
			// Scales value so that its leading digit is in the units place (1 <= value < 10). The
			// removed power of ten is added back later as index * log 10.
			value = value.SetExponent(checked(value.Exponent - index));
			int pow2 = ((BigInt) value).BitLength - 1;
			// Dividing by 2^pow2 is done as multiplying by 5^pow2 * 10^-pow2, which keeps it exact
			// in decimal. After this step the value lies in [1, 2).
			value *= new BigDecimal(BigInt.Pow((BigInt) 5u, pow2), -pow2);
			// If the value is above sqrt(2) (about 1.414213562), one more halving moves it into
			// roughly [0.707, 1.414]. This keeps log1p's argument within about ±0.41.
			if (value > new BigDecimal((BigInt) 1414213562u, -9)) {
				pow2++;
				value *= new BigDecimal((BigInt) 5u, -1);
			}
			value -= BigDecimal.One;
			// With relative precision, and a value close to 1 that had no scaling, the digits lost
			// to cancellation near zero are recovered by moving exp by the index of value - 1.
			if (value.Sign != 0 && precision.Type == PrecisionType.Relative
					&& pow2 == 0 && index == 0)
				exp = checked(exp + IndexOf(value));
			BigDecimal result = Log1Plus(value, exp, env);
			if (index != 0) {
				// Multiplying log 10 by a large index magnifies its error, so 15 extra digits are
				// requested when |index| >= 100.
				if (index <= -100 || 100 <= index) {
					exp = checked(exp - 15);
					rounding = MakeRoundingForExp(exp);
				}
				result += index * BigDecimal.Round(Log10(rounding.Precision, env), rounding);
			}
			if (pow2 != 0)
				result += pow2 * BigDecimal.Round(Log2(rounding.Precision, env), rounding);
			return result;
		}

		internal static BigDecimal Log1Plus(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int exp;
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = (int) -precision.Value;
					break;
				case PrecisionType.Relative:
					exp = checked(IndexOf(value) - (int) precision.Value);
					break;
				default:
					throw new Exception();
			}
			return Log1Plus(value, Math.Min(-1, exp), env);
		}

		private static BigDecimal ExpMinus1(BigDecimal value, int exp, Environment env) {
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal sum = BigDecimal.Zero;
			BigDecimal x = BigDecimal.RoundStrict(value, rounding);
			BigDecimal term = x;
			uint n = 1;
			while (term.Sign != 0) {
				env.CheckCondition();
				sum += term;
				n++;
				term = BigDecimal.Divide(term * x, (BigDecimal) n, rounding);
			}
			return sum;
		}

		/// <summary>
		/// Gets the exponential of a number.
		/// </summary>
		/// <param name="value">Number.</param>
		/// <param name="precision">Required precision.</param>
		/// <param name="env">Environment.</param>
		/// <returns>The exponential of <paramref name="value"/>.</returns>
		internal static BigDecimal Exp(BigDecimal value, Precision precision, Environment env) {
			bool negative;
			switch (value.Sign) {
				case -1:
					negative = true;
					value = -value;
					break;
				case 0:
					return BigDecimal.One;
				default:
					negative = false;
					break;
			}
			// value / log(10)
			decimal quotient = (decimal) value /
				new decimal(-1616472270, 336900640, 1248233880, false, 28);
			if (quotient > int.MaxValue)
				throw new OverflowException();
			int exp, pow10;
			Rounding rounding;
			BigDecimal log10Value;
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = (int) -precision.Value;
					exp = checked(exp - Math.Max(0, IndexOf(value)) - Log10(-exp) - 3);
					if (negative)
						quotient = -quotient;
					// For negative input the result is about 10^-quotient. Lowering the rounding
					// exponent by that amount keeps the absolute target after the final
					// reciprocal.
					rounding = MakeRoundingForExp(checked(exp - (int) quotient));
					log10Value = Log10(Math.Min(rounding.Precision, -1), env);
					log10Value = BigDecimal.Round(log10Value, rounding);
					// Splits value into pow10 * ln 10 + remainder. e^value is then e^remainder
					// with the exponent shifted by pow10, as done below.
					pow10 = (int) BigDecimal.DivRem(value, log10Value, out value);
					exp = Math.Min(negative ? checked(exp + pow10) : checked(exp - pow10), -1);
					rounding = MakeRoundingForExp(exp);
					break;
				case PrecisionType.Relative:
					exp = Math.Min(-1, (int) -precision.Value);
					exp = checked(exp - Math.Max(0, IndexOf(value)) - Log10(-exp) - 3);
					rounding = MakeRoundingForExp(exp);
					log10Value = Log10(exp, env);
					log10Value = BigDecimal.Round(log10Value, rounding);
					pow10 = (int) BigDecimal.DivRem(value, log10Value, out value);
					break;
				default:
					throw new Exception();
			}
			value = BigDecimal.RoundStrict(value, rounding);
			BigDecimal one = BigDecimal.RoundStrict(BigDecimal.One, rounding);
			int squarings;
			// The remainder is below ln 10 (about 2.3). Halving it once or twice brings it to <= 1
			// so the series converges fast, and the same number of squarings below undoes this.
			if (value <= one) {
				squarings = 0;
			} else {
				squarings = value <= one * 2u ? 1 : 2;
				value = DividePow2(value, squarings);
			}
			BigDecimal result;
			// An argument of exactly one reuses the cached e instead of summing the series.
			if (value == one)
				result = E(exp, env);
			else
				result = ExpMinus1(value, exp, env) + one;
			while (--squarings >= 0)
				result = BigDecimal.Multiply(result, result, rounding);
			result = result.SetExponent(checked(result.Exponent + pow10));
			// With negative input, e^-x is formed as the reciprocal, rounded to the caller's
			// precision.
			if (negative)
				result = BigDecimal.Divide(one, result, precision.ToRounding());
			return result;
		}

		internal static BigDecimal ExpMinus1(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int exp;
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = (int) -precision.Value;
					break;
				case PrecisionType.Relative:
					exp = checked(IndexOf(value) - (int) precision.Value);
					break;
				default:
					throw new Exception();
			}
			// Guard digits grow with the number of target digits, plus three. For example, exp =
			// -50 becomes -50 - 2 - 3 = -55.
			exp = checked(exp - Log10(-exp) - 3);
			return ExpMinus1(value, Math.Min(-1, exp), env);
		}

		private static BigDecimal Sin(BigDecimal value, int exp, Environment env) {
			return SinOrSinh(value, false, exp, env);
		}

		private static BigDecimal SinOrSinh(
				BigDecimal value, bool hyperbolic, int exp, Environment env) {
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal term = BigDecimal.RoundStrict(value, rounding);
			BigDecimal sum = term;
			BigDecimal square = BigDecimal.Multiply(term, term, rounding);
			int n = 1;
			if (!hyperbolic)
				square = -square;
			while (true) {
				env.CheckCondition();
				BigDecimal numerator = term * square;
				term = BigDecimal.Divide(
					numerator, (BigDecimal) Math.BigMul(n + 1, n + 2), rounding);
				n += 2;
				if (term.Sign == 0)
					return sum;
				sum += term;
			}
		}

		private static BigDecimal Cos(BigDecimal value, int exp, Environment env) {
			return CosOrCosh(value, false, exp, env);
		}

		private static BigDecimal CosOrCosh(
				BigDecimal value, bool hyperbolic, int exp, Environment env) {
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal x = BigDecimal.RoundStrict(value, rounding);
			BigDecimal square = BigDecimal.Multiply(x, x, rounding);
			BigDecimal term = BigDecimal.One;
			BigDecimal sum = term;
			int n = 0;
			if (!hyperbolic)
				square = -square;
			while (true) {
				env.CheckCondition();
				BigDecimal numerator = term * square;
				term = BigDecimal.Divide(
					numerator, (BigDecimal) Math.BigMul(n + 1, n + 2), rounding);
				n += 2;
				if (term.Sign == 0)
					return sum;
				sum += term;
			}
		}

		internal static BigDecimal Sin(BigDecimal value, Precision precision, Environment env) {
			bool cosNeg;
			return Sin(value, precision, env, out cosNeg);
		}

		private static BigDecimal Sin(BigDecimal value, Precision precision,
				Environment env, out bool cosNeg) {
			if (value.Sign == 0) {
				cosNeg = false;
				return BigDecimal.Zero;
			}
			int index = IndexOf(value);
			// The working exponent is lowered by the integer digits of the argument, because
			// reducing modulo 2π loses about that many digits. It is also lowered by guard digits.
			int exp = checked(Math.Min(0, (int) -precision.Value) - Math.Max(0, index));
			exp = checked(exp - Log10(-exp) - 3);
			// Arguments below 0.1 in magnitude skip range reduction, since the Taylor series
			// already converges fast.
			if (index < -1) {
				if (precision.Type == PrecisionType.Relative)
					exp = checked(exp + index);
				cosNeg = false;
				return Sin(value, exp, env);
			}
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal pi = BigDecimal.Round(Pi(exp, env), rounding);
			BigDecimal twoPi = new BigDecimal(pi.Mantissa << 1, pi.Exponent);
			BigDecimal halfPi = DividePow2(pi, 1);
			BigDecimal quarterPi = DividePow2(pi, 2);
			// Reduces into (-2π, 2π), then into [-π, π], then folds into [0, π/2] with cosNeg
			// recording the sign of the cosine. Above π/4 it switches to cos(π/2 - x) so the
			// series stays short.
			value = BigDecimal.Remainder(value, twoPi);
			exp = Math.Min(0, (int) -precision.Value);
			exp = checked(exp - Log10(-exp) - 3);
			if (BigDecimal.CompareAbs(value, pi) > 0) {
				if (!value.IsNegative)
					value -= twoPi;
				else
					value += twoPi;
			}
			BigDecimal result;
			if (!value.IsNegative) {
				if (BigDecimal.CompareAbs(value, halfPi) > 0) {
					cosNeg = true;
					value = pi - value;
				} else {
					cosNeg = false;
				}
				if (value <= quarterPi) {
					// With relative precision near zero, the absolute target shifts by the
					// magnitude of the argument so that the significant digits are kept.
					if (precision.Type == PrecisionType.Relative)
						exp = checked(exp + IndexOf(value));
					result = Sin(value, exp, env);
				} else {
					result = Cos(halfPi - value, exp, env);
				}
			} else {
				if (BigDecimal.CompareAbs(value, halfPi) > 0) {
					cosNeg = true;
					value = -pi - value;
				} else {
					cosNeg = false;
				}
				if (-value <= quarterPi) {
					if (precision.Type == PrecisionType.Relative)
						exp = checked(exp + IndexOf(value));
					result = Sin(value, exp, env);
				} else {
					result = -Cos(halfPi + value, exp, env);
				}
			}
			return result;
		}

		internal static BigDecimal Cos(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.One;
			int index = IndexOf(value);
			int exp = checked(Math.Min(0, (int) -precision.Value) - Math.Max(0, index));
			exp = checked(exp - Log10(-exp) - 3);
			if (index < -1)
				return Cos(value, exp, env);
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal pi = BigDecimal.Round(Pi(exp, env), rounding);
			BigDecimal twoPi = new BigDecimal(pi.Mantissa << 1, pi.Exponent);
			BigDecimal halfPi = DividePow2(pi, 1);
			BigDecimal quarterPi = DividePow2(pi, 2);
			value = BigDecimal.Remainder(value, twoPi);
			exp = Math.Min(0, (int) -precision.Value);
			exp = checked(exp - Log10(-exp) - 3);
			// Cosine is even, so after reduction modulo 2π the value is mirrored into [0, π] and
			// then into [0, π/2] with a sign flag.
			if (value > pi)
				value = twoPi - value;
			bool negative;
			if (value <= halfPi) {
				negative = false;
			} else {
				value = pi - value;
				negative = true;
			}
			BigDecimal result;
			if (value <= quarterPi) {
				result = Cos(value, exp, env);
			} else {
				if (precision.Type == PrecisionType.Relative)
					exp = checked(exp + IndexOf(value));
				result = Sin(halfPi - value, exp, env);
			}
			return negative ? -result : result;
		}

		/// <summary>
		/// Gets the tangent of a number.
		/// </summary>
		/// <param name="arg">Number.</param>
		/// <param name="precision">Required precision.</param>
		/// <param name="env">Environment.</param>
		/// <param name="result">The tangent, or <c>null</c> if it is infinite.</param>
		/// <returns>1 or -1 if the tangent is positive or negative infinity,
		/// 0 otherwise.</returns>
		internal static int Tan(FloatObject arg, Precision precision, Environment env,
				out BigDecimal result) {
			BigDecimal value = arg.Value;
			if (value.Sign == 0) {
				result = BigDecimal.Zero;
				return 0;
			}
			double absPrec = arg.AbsolutePrecision;
			int index = IndexOf(value);
			// A finite input precision caps the useful output. The larger of the requested and
			// input precision decides the working exponent, and six guard digits are used, three
			// more than sin and cos use.
			int exp = checked(Math.Min(0, (int) -(double.IsPositiveInfinity(absPrec) ?
				precision.Value : Math.Max(precision.Value, absPrec))) - Math.Max(0, index));
			exp = checked(exp - Log10(-exp) - 6);
			BigDecimal reduced;
			int sinExp;
			bool inverted;
			if (index < -1) {
				reduced = value;
				sinExp = exp;
				if (precision.Type == PrecisionType.Relative)
					sinExp = checked(sinExp + index);
				inverted = false;
			} else {
				bool retried = false;
				while (true) {
					Rounding rounding = MakeRoundingForExp(exp);
					BigDecimal pi = BigDecimal.Round(Pi(exp, env), rounding);
					BigDecimal halfPi = DividePow2(pi, 1);
					BigDecimal quarterPi = DividePow2(pi, 2);
					// Reduction is modulo π, because tangent has period π. A reduced value that
					// cannot be told apart from ±π/2 within the input's precision gives an
					// infinite result.
					reduced = BigDecimal.Remainder(value, pi);
					if (!reduced.IsNegative) {
						int comparison = Operation.Compare(
							new FloatObject(reduced, absPrec), new FloatObject(halfPi));
						if (comparison == 0) {
							result = null;
							return 1;
						}
						// A reduced value beyond ±π/2 is moved back by π into (-π/2, π/2].
						if (comparison > 0)
							reduced -= pi;
					} else {
						int comparison = Operation.Compare(
							new FloatObject(reduced, absPrec), new FloatObject(-halfPi));
						if (comparison == 0) {
							result = null;
							return -1;
						}
						if (comparison < 0)
							reduced += pi;
					}
					if (reduced.Abs() <= quarterPi) {
						inverted = false;
					} else {
						inverted = true;
						reduced = (!reduced.IsNegative ? halfPi : -halfPi) - reduced;
					}
					index = IndexOf(reduced);
					// If the reduced value is tiny (index below -3), cancellation lost digits. The
					// loop retries once with the exponent lowered by that amount.
					if (index >= -3 || retried)
						break;
					exp = checked(Math.Min(exp + index, value.Exponent - 3));
					retried = true;
				}
				switch (precision.Type) {
					case PrecisionType.Absolute:
						sinExp = exp;
						break;
					case PrecisionType.Relative:
						sinExp = checked(index + (int) -precision.Value);
						sinExp = checked(sinExp - Log10(-sinExp) - 3);
						break;
					default:
						throw new Exception();
				}
			}
			BigDecimal sin = Sin(reduced, sinExp, env);
			// The cosine precision follows the number of sine digits. Clamping |sin| to 1 keeps 1
			// - sin² from going negative after rounding.
			int cosExp = checked(-sin.DigitCount - 1);
			if (BigDecimal.CompareAbs(sin, BigDecimal.One) > 0)
				sin = sin.IsNegative ? BigDecimal.MinusOne : BigDecimal.One;
			BigDecimal cos = Sqrt(BigDecimal.One - sin * sin, cosExp, env);
			if (!inverted) {
				// When not inverted the result is sin/cos. When inverted it is the cotangent of
				// the complementary angle, cos/sin, which is the tangent of the original angle. A
				// zero sine there means an infinite tangent.
				result = BigDecimal.Divide(sin, cos, precision.ToRounding());
				return 0;
			}
			try {
				result = BigDecimal.Divide(cos, sin, precision.ToRounding());
				return 0;
			} catch (DivideByZeroException ex) {
				throw new OverflowException(Resources.MathErrTanOverflow, ex);
			}
		}

		internal static BigDecimal Atan(BigDecimal x, Precision precision, Environment env) {
			return Atan(x, null, precision, env);
		}

		private static BigDecimal Atan(BigDecimal x, BigDecimal estimate,
				Precision precision, Environment env) {
			if (x.Sign == 0)
				return BigDecimal.Zero;
			int exp;
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = Math.Min(-1, (int) -precision.Value);
					break;
				case PrecisionType.Relative:
					exp = checked(Math.Min(0, IndexOf(x)) - (int) precision.Value);
					break;
				default:
					throw new Exception();
			}
			exp = checked(exp - Log10(-exp) - 3);
			Rounding rounding = MakeRoundingForExp(exp);
			bool negative = x.IsNegative;
			// For |x| >= 1, atan(x) = ±π/2 - atan(1/x). This keeps the series argument at most 1.
			bool inverted = IndexOf(x) >= 0;
			if (inverted)
				x = BigDecimal.Divide(BigDecimal.One, x, rounding);
			bool useEstimate = true;
			// The estimate scheme mirrors Log1Plus: a recursive estimate at one thousandth of the
			// precision, or a double estimate. The estimate is skipped for tiny x at high
			// precision. The reduction uses the tangent subtraction formula.
			if (exp < -100000) {
				if (estimate == null || estimate.Exponent > exp / 5000)
					estimate = Atan(x, estimate,
						new Precision(PrecisionType.Absolute, -exp / 1000), env);
			} else if (exp < -250 && IndexOf(x) < -2) {
				estimate = null;
				useEstimate = false;
			} else if (estimate == null) {
				estimate = (BigDecimal) (decimal) Math.Atan((double) x);
			}
			BigDecimal reduced;
			if (useEstimate) {
				BigDecimal tanEstimate;
				Tan(new FloatObject(estimate),
					new Precision(PrecisionType.Absolute, -exp), env, out tanEstimate);
				reduced = BigDecimal.Divide(
					x - tanEstimate, BigDecimal.One + x * tanEstimate, rounding);
			} else {
				reduced = x;
			}
			BigDecimal result = AtanOrAtanh(reduced, false, exp, env);
			if (estimate != null)
				result += estimate;
			if (inverted) {
				BigDecimal halfPi = BigDecimal.Divide(Pi(exp, env), (BigDecimal) 2u, rounding);
				result = (!negative ? halfPi : -halfPi) - result;
			}
			return result;
		}

		private static BigDecimal AsinOrAsinh(
				BigDecimal value, bool hyperbolic, int exp, Environment env) {
			Rounding rounding = MakeRoundingForExp(exp);
			BigDecimal term = BigDecimal.RoundStrict(value, rounding);
			BigDecimal square = BigDecimal.Multiply(term, term, rounding);
			BigDecimal sum = term;
			uint n = 1;
			if (hyperbolic)
				square = -square;
			while (true) {
				term = BigDecimal.Multiply(term, square, rounding);
				// The term follows the asin series coefficients (1·3·…·(n)) / (2·4·…·(n+1))
				// x^(n+2) / (n+2). The hyperbolic form flips the sign of the square.
				term = BigDecimal.Divide(term * n, (BigDecimal) (n + 1), rounding);
				n += 2;
				BigDecimal addend = BigDecimal.Divide(term, (BigDecimal) n, rounding);
				if (addend.Sign == 0)
					return sum;
				sum += addend;
				env.CheckCondition();
			}
		}

		internal static BigDecimal Asin(BigDecimal x, Precision precision, Environment env) {
			if (x.Sign == 0)
				return BigDecimal.Zero;
			int exp;
			int index = IndexOf(x);
			switch (precision.Type) {
				case PrecisionType.Absolute:
					exp = Math.Min(-1, (int) -precision.Value);
					break;
				case PrecisionType.Relative:
					exp = checked(index - (int) precision.Value);
					break;
				default:
					throw new Exception();
			}
			// For |x| < 0.01 the series is used directly. Otherwise asin x is obtained through
			// atan(x / sqrt(1-x²)), or the complement form when |x| exceeds the root (about |x| >
			// 0.707), to avoid the steep region near ±1.
			if (index < -2) {
				exp = checked(exp - Log10(exp / (2 * index)) - 3);
				return AsinOrAsinh(x, false, exp, env);
			}
			exp = checked(exp - 3);
			Rounding rounding = MakeRoundingForExp(exp);
			bool complement;
			BigDecimal result;
			if (x.Abs() == BigDecimal.One) {
				complement = true;
				result = BigDecimal.Zero;
			} else {
				BigDecimal root = Sqrt(
					BigDecimal.One - BigDecimal.Multiply(x, x, rounding), precision, env);
				switch (BigDecimal.CompareAbs(x, root)) {
					case 1:
						complement = true;
						result = Atan(BigDecimal.Divide(root, x, rounding), precision, env);
						break;
					case -1:
						complement = false;
						result = Atan(BigDecimal.Divide(x, root, rounding), precision, env);
						break;
					default:
						complement = false;
						result = DividePow2(Pi(exp, env), 2);
						break;
				}
			}
			if (complement) {
				BigDecimal halfPi = BigDecimal.Divide(Pi(exp, env), (BigDecimal) 2u, rounding);
				result = (!x.IsNegative ? halfPi : -halfPi) - BigDecimal.Round(result, rounding);
			}
			return result;
		}

		internal static BigDecimal Acos(BigDecimal x, Precision precision, Environment env) {
			int exp = checked(Math.Min(-1, (int) -precision.Value) - 4);
			bool negative = x.IsNegative;
			bool complement;
			BigDecimal result;
			Rounding rounding = precision.ToRounding(4);
			x = x.Abs();
			// Inputs too small to affect the result at the working exponent return π/2 directly.
			if (x.Sign == 0 || IndexOf(x) < exp) {
				complement = false;
				result = DividePow2(Pi(exp, env), 1);
			} else if (x == BigDecimal.One) {
				complement = false;
				result = BigDecimal.Zero;
			} else {
				BigDecimal root = Sqrt(BigDecimal.One - x * x, precision, env);
				// For x >= root, acos x = atan(root/x). For negative input this is later taken as
				// π minus it. Otherwise the complement with π/2 is used.
				switch (BigDecimal.Compare(x, root)) {
					case 1:
						complement = false;
						if (negative)
							precision = new Precision(PrecisionType.Absolute, -exp);
						result = Atan(BigDecimal.Divide(root, x, rounding), precision, env);
						break;
					case -1:
						complement = true;
						result = Atan(BigDecimal.Divide(x, root, rounding),
							new Precision(PrecisionType.Absolute, -exp), env);
						break;
					default:
						complement = false;
						result = DividePow2(Pi(exp, env), 2);
						break;
				}
			}
			rounding = MakeRoundingForExp(exp);
			if (complement) {
				BigDecimal halfPi = BigDecimal.Divide(Pi(exp, env), (BigDecimal) 2u, rounding);
				result = BigDecimal.Round(result, rounding);
				result = !negative ? halfPi - result : halfPi + result;
			} else if (negative) {
				BigDecimal pi = BigDecimal.Round(Pi(exp, env), rounding);
				result = BigDecimal.Round(result, rounding);
				result = pi - result;
			}
			return result;
		}

		private static BigDecimal Sinh(BigDecimal value, int exp, Environment env) {
			return SinOrSinh(value, true, exp, env);
		}

		private static BigDecimal Cosh(BigDecimal value, int exp, Environment env) {
			return CosOrCosh(value, true, exp, env);
		}

		internal static BigDecimal Sinh(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int index = IndexOf(value);
			// For |x| >= 10 the exponential form (e^|x| - e^-|x|) / 2 is used. The series would
			// need many terms and would suffer cancellation.
			if (index > 0) {
				BigDecimal expValue = Exp(value.Abs(), precision, env);
				Rounding rounding = MakeRoundingForExp(expValue.Exponent);
				expValue -= BigDecimal.Divide(BigDecimal.One, expValue, rounding);
				expValue = DividePow2(expValue, 1);
				return !value.IsNegative ? expValue : -expValue;
			}
			int exp = Math.Min(-1, (int) -precision.Value);
			if (precision.Type == PrecisionType.Relative)
				exp = checked(exp + index);
			exp = checked(exp - Log10(-exp) - 3);
			return Sinh(value, exp, env);
		}

		internal static BigDecimal Cosh(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.One;
			int index = IndexOf(value);
			if (index > 0) {
				BigDecimal expValue = Exp(value.Abs(), precision, env);
				Rounding rounding = MakeRoundingForExp(expValue.Exponent);
				expValue += BigDecimal.Divide(BigDecimal.One, expValue, rounding);
				expValue = DividePow2(expValue, 1);
				return expValue;
			}
			int exp = Math.Min(-1, (int) -precision.Value);
			exp = checked(exp - Log10(-exp) - 3);
			return Cosh(value, exp, env);
		}

		private static void SinhAndCoshL(BigDecimal value, Precision precision, Environment env,
				out BigDecimal sinh, out BigDecimal cosh) {
			BigDecimal expValue = Exp(value.Abs(), precision, env);
			Rounding rounding = MakeRoundingForExp(expValue.Exponent);
			BigDecimal inverse = BigDecimal.Divide(BigDecimal.One, expValue, rounding);
			if (inverse.Sign != 0) {
				sinh = DividePow2(expValue - inverse, 1);
				cosh = DividePow2(expValue + inverse, 1);
			} else {
				// When e^-x rounds to zero at the scale of e^x, both results equal e^x / 2.
				sinh = cosh = DividePow2(expValue, 1);
			}
			if (value.IsNegative)
				sinh = -sinh;
		}

		internal static BigDecimal Tanh(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int index = IndexOf(value);
			if (index >= 0) {
				bool negative = value.IsNegative;
				BigDecimal x = value.Abs();
				// For x at or above int.MaxValue, tanh is ±1 to any representable precision, and
				// Exp would overflow.
				if (x >= (BigDecimal) int.MaxValue)
					return !negative ? BigDecimal.One : BigDecimal.MinusOne;
				x = Exp(x, new Precision(PrecisionType.Relative, precision.Value), env);
				int digits = (int) precision.Value;
				digits = checked(digits + Log10(digits) + 3);
				// Squaring gives e^2x, so tanh = (e^2x - 1) / (e^2x + 1). The added digits cover
				// the doubling of error when squaring.
				x = BigDecimal.Multiply(x, x, MakeRoundingForPrecision(digits));
				BigDecimal one = BigDecimal.RoundStrict(
					BigDecimal.One, MakeRoundingForExp(x.Exponent));
				return BigDecimal.Divide(
					!negative ? x - one : one - x, x + one, precision.ToRounding());
			}
			int exp = (int) -precision.Value;
			if (precision.Type == PrecisionType.Relative)
				exp = checked(exp + index);
			exp = checked(exp - Log10(-exp) - 3);
			BigDecimal sinh = Sinh(value, exp, env);
			exp = -sinh.DigitCount;
			BigDecimal cosh = Sqrt(BigDecimal.One + sinh * sinh, exp, env);
			return BigDecimal.Divide(sinh, cosh, precision.ToRounding());
		}

		internal static BigDecimal Asinh(BigDecimal value, Precision precision, Environment env) {
			if (value.Sign == 0)
				return BigDecimal.Zero;
			int digits = Math.Max(0, (int) precision.Value);
			int index = IndexOf(value);
			// For tiny arguments, below 0.01 and small next to the requested digits, the series is
			// used. Otherwise the log(x + sqrt(x²+1)) form is used.
			if (index < -1 && index < digits / -3000) {
				digits = checked(digits - index + Log10(-digits / (2 * index)) + 3);
				return AsinOrAsinh(value, true, -digits, env);
			}
			if (precision.Type == PrecisionType.Absolute)
				digits = checked(digits + Log10(index));
			digits = checked(digits + Log10(digits) + 3);
			Rounding rounding = MakeRoundingForPrecision(digits);
			bool negative = value.IsNegative;
			BigDecimal x = BigDecimal.RoundStrict(value, rounding).Abs();
			BigDecimal root = Sqrt(BigDecimal.Add(x * x, BigDecimal.One, rounding),
				new Precision(PrecisionType.Relative, digits), env);
			BigDecimal result = Log(BigDecimal.Add(x, root, rounding), precision, env);
			return negative ? -result : result;
		}

		internal static BigDecimal Acosh(BigDecimal value, Precision precision, Environment env) {
			int digits = Math.Max(0, (int) precision.Value);
			if (precision.Type == PrecisionType.Absolute)
				digits = checked(digits + Log10(IndexOf(value)));
			digits = checked(digits + Log10(digits) + 3);
			Rounding rounding = MakeRoundingForPrecision(digits);
			BigDecimal x = BigDecimal.RoundStrict(value, rounding);
			BigDecimal root;
			// For values with a fractional part, x² - 1 is formed as (x-1)² + 2(x-1) to avoid
			// cancellation near 1.
			if (value.Exponent <= 0) {
				BigDecimal xMinusOne = BigDecimal.Subtract(value, BigDecimal.One, rounding);
				BigDecimal square = BigDecimal.Add(
					BigDecimal.Multiply(xMinusOne, xMinusOne, rounding), 2u * xMinusOne, rounding);
				root = Sqrt(square, new Precision(PrecisionType.Relative, digits), env);
			} else {
				root = Sqrt(BigDecimal.Subtract(x * x, BigDecimal.One, rounding),
					new Precision(PrecisionType.Relative, digits), env);
			}
			// When the root is small, below 0.001, log1p of (x - 1 + root) keeps precision that
			// log(x + root) would lose.
			return root.Sign == 0 || IndexOf(root) < -2 ?
				Log1Plus(BigDecimal.Add(x - BigDecimal.One, root, rounding), precision, env) :
				Log(BigDecimal.Add(x, root, rounding), precision, env);
		}
		#endregion
	}
}
