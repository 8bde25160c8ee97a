using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Belravio.SScript.Properties;
using BigInt = Belravio.SMath.BigInt;
using BigDecimal = Belravio.SMath.BigDecimal;
using Math = System.Math;
using Belravio.SScript.Objects.Internal;

namespace Belravio.SScript.Objects {
	/// <summary>Represents a rational number.</summary>
    [Serializable]
    public sealed class RationalObject : RealObject {

        #region Type

        /// <summary>The name of the type of this class.</summary>
        public const string TypeNameRational = "Rational";

        /// <summary>The member name corresponding to the numerator.</summary>
        public const string MemberNameNu = "nu";
        /// <summary>The member name corresponding to the denominator.</summary>
        public const string MemberNameDe = "de";

        #endregion

        #region Fields

        /// <summary>The numerator and the denominator.</summary>
        private readonly IntegerObject nu, de;

        #endregion

        #region Properties

        /// <summary>Gets the numerator of this object.</summary>
        /// <value>The numerator of this object.</value>
        public IntegerObject Nu {
            get {
                return nu;
            }
        }
        /// <summary>Gets the denominator of this object.</summary>
        /// <value>The denominator of this object.</value>
        public IntegerObject De {
            get {
                return de;
            }
        }
		/// <summary>Gets the result of calling <c>Sign()</c> on the numerator.</summary>
        public override int InternalSign {
            get {
                return nu.InternalSign;
            }
        }
		/// <summary>Gets the result of calling <c>NormalizedSign()</c> on the numerator.</summary>
        public override int NormalizedSign {
            get {
                return nu.NormalizedSign;
            }
        }

        #endregion

        #region Methods

		/// <summary>Returns the absolute value.</summary>
		/// <returns>A new object whose value is the absolute value of this object.</returns>
        public RationalObject Abs() {
            if (InternalSign >= 0)
                return this;
            else
                return new RationalObject(nu.Negate(), de);
        }
		
		/// <summary>Returns the additive inverse.</summary>
		/// <returns>A new object whose value is the additive inverse of this object.</returns>
        public RationalObject Negate() {
            if (InternalSign == 0)
                return this;
            else
                return new RationalObject(nu.Negate(), de);
        }
		
		internal override RealObject NegateImpl() {
			return Negate();
		}

		/// <summary>Returns the same value as <see cref="ScriptObject.Type()"/>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>The head prototype of this object, that is, the prototype object of <c>Rational</c>.</returns>
        public override ScriptObject GetPrototype(ExecutionContext context) {
            return context.BaseContext.RationalPrototype;
        }

        #endregion

        #region Script properties

		/// <summary>Returns a string representation.</summary>
		/// <returns>A string represents this object.</returns>
        public override string ToString() {
            return String.Format("{0}/{1}", nu, de);
        }

		/// <summary>Gets a member of the object.</summary>
		/// <param name="name">The name of the member.</param>
		/// <returns>The numerator for MemberNameNu, the denominator for MemberNameDe; otherwise the member of the base object.</returns>
        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")]
        public override ScriptObject this[string name] {
            get {
                switch (name) {
                    case MemberNameNu:
                        return nu;
                    case MemberNameDe:
                        return de;
                    default:
                        return base[name];
                }
            }
        }

        #endregion

        /// <summary>
        /// Stores the parts as given, with no reduction, no sign normalization and no
        /// zero-denominator check. Callers must pass a reduced pair with a positive denominator, or
        /// go through CreateInstance. InternalSign, Abs and Negate read the sign from the numerator
        /// alone, so a negative denominator would give wrong results.
        /// </summary>
        internal RationalObject(IntegerObject nu, IntegerObject de) {
            this.nu = nu;
            this.de = de;
		}

		#region Conversions

		/// <summary>Represents the result of <c>ToBigInt()</c>.</summary>
        public override BigInt ToBigInt() {
            return nu.Value / de.Value;
        }

		/// <summary>Converts this object to a <see cref="Rational"/> value.</summary>
		/// <returns>A <see cref="Rational"/> value with the same numerator and denominator.</returns>
		public override Rational ToRational() {
			return new Rational(nu.Value, de.Value);
		}

		/// <summary>Converts this object to a <see cref="FloatObject"/>.</summary>
		/// <param name="defaultPrecision">The precision of the result if it cannot be represented exactly.</param>
		/// <param name="precision">The precision of the result.</param>
		/// <returns>A <see cref="FloatObject"/> whose value is equal to or approximate to this value.</returns>
		public override FloatObject ToFloat(double defaultPrecision, FloatObject.Precision precision) {
			return ToRational().ToFloat(defaultPrecision, precision);
		}

		/// <summary>Returns the value as an integer if the denominator is 1.</summary>
		/// <returns>The numerator if the denominator is 1; otherwise null.</returns>
		public override BigInt RealToInt() {
			if (de.Value == 1)
				return nu.Value;
			return null;
		}

		/// <summary>Converts the value to a nearest Double-precision floating-point number.</summary>
		/// <returns>A Double-precision floating-point number represents this value.</returns>
		public override double ToDouble() {
			return ToRational().ToDouble();
		}

		/// <summary>Represents a rational number in the C# level.</summary>
		[Serializable]
		[StructLayout(LayoutKind.Auto)]
		public struct Rational {
		
			/// <summary>Represents an invalid value: 0/0.</summary>
			public static readonly Rational NaN = default(Rational);
			
			#region Fields
			
			/// <summary>A structure holding the numerator and denominator.</summary>
		    private readonly BigInt nu, de;
		    
			#endregion
			
			#region Properties
			
			/// <summary>Gets the numerator.</summary>
			/// <value>The numerator.</value>
			public BigInt Nu { get { return nu; } }
			/// <summary>Gets the denominator.</summary>
			/// <value>The denominator.</value>
			public BigInt De { get { return de; } }
			/// <summary>Determines whether this is <see cref="NaN"/>.</summary>
			/// <value>Determines whether this is <see cref="NaN"/>.</value>
			public bool IsNaN { get { return nu == null; } }
			
			#endregion
			
			internal Rational(BigInt nu, BigInt de) {
				this.nu = nu;
				this.de = de;
			}
			
			/// <summary>
			/// A null value gives NaN, because the denominator stays null along with the numerator
			/// instead of becoming 1.
			/// </summary>
			internal Rational(BigInt v) : this(v, v == null ? null : BigInt.One) {}
			
			#region Methods
			
			/// <summary>Creates a new value by specifying numerator and denominator.</summary>
			/// <param name="nu">Numerator.</param>
			/// <param name="de">Denominator.</param>
			/// <returns>A new value.</returns>
			/// <exception cref="ArgumentNullException"><paramref name="nu"/> or <paramref name="de"/> is null.</exception>
			/// <exception cref="DivideByZeroException"><paramref name="de"/> is 0.</exception>
			public static Rational CreateInstance(BigInt nu, BigInt de) {
				if (nu == null)
					throw new ArgumentNullException("nu");
				if (de == null)
					throw new ArgumentNullException("de");
				if (de == 0)
					throw new DivideByZeroException(Resources.RationalErrCreateDe0);
				// Dividing both parts by the gcd gives the lowest terms, for example 6/-4 has gcd
				// 2 and becomes 3/-2, then -3/2 after the sign flip below. The d == 1 branch skips
				// the two divisions when the pair is already reduced.
				BigInt d = BigInt.Gcd(nu, de);
				// When nothing needs to change, the original BigInt instances are returned.
				// RationalObject.CreateInstance depends on this, since it compares by reference to
				// decide whether it can reuse the IntegerObjects it was given.
				if (d == 1) {
					if (!de.IsNegative)
						return new Rational(nu, de);
					else // de is negative
						return new Rational(-nu, -de);
				}
				nu /= d;
				de /= d;
				// The sign is moved onto the numerator so that the denominator is always positive,
				// which is the invariant the sign properties rely on.
				if (de.IsNegative) {
					nu = -nu;
					de = -de;
				}
				return new Rational(nu, de);
			}
			
			/// <summary>Converts an object of this type to a <see cref="RationalObject"/>.</summary>
			/// <returns>A new <see cref="RationalObject"/> that is semantically equivalent to this value, or null if this is <see cref="NaN"/>.</returns>
			public RationalObject ToRationalObject() {
				if (IsNaN)
					return null;
				return new RationalObject(IntegerObject.GetInstance(nu), IntegerObject.GetInstance(de));
			}
			
			/// <summary>Converts a <see cref="RationalObject"/> to an instance of this type.</summary>
			/// <returns>A new object that is semantically equivalent to this object, or <see cref="NaN"/> if this is null.</returns>
			public static explicit operator RationalObject(Rational r) {
				return r.ToRationalObject();
			}
			
			/// <summary>Converts a <see cref="RationalObject"/> to an instance of this type.</summary>
			/// <returns>A new object that is semantically equivalent to this object, or <see cref="NaN"/> if this is null.</returns>
			public static implicit operator Rational(RationalObject r) {
				if (r == null)
					return NaN;
				else
					return new Rational(r.Nu.Value, r.De.Value);
			}
			
			/// <summary>Converts a <see cref="RationalObject"/> to an instance of this type.</summary>
			/// <returns>A new object that is semantically equivalent to this object, or <see cref="NaN"/> if this is null.</returns>
			public static implicit operator Rational(BigInt i) {
				return new Rational(i);
			}
			
			/// <summary>Converts an object of this type to a <see cref="RealObject"/>.</summary>
			/// <returns>A new <see cref="RealObject"/> that is semantically equivalent to this value, or null if this is <see cref="NaN"/>.</returns>
			public RealObject ToRealObject() {
				if (IsNaN)
					return null;
				// A value whose denominator is 1 collapses to an IntegerObject, so integral
				// results never reach scripts as n/1 rationals.
				if (de == 1)
					return IntegerObject.GetInstance(nu);
				return new RationalObject(IntegerObject.GetInstance(nu), IntegerObject.GetInstance(de));
			}
			
			/// <summary>Converts a <see cref="RealObject"/> to an instance of this type.</summary>
			/// <returns>A new object that is semantically equivalent to this object, or <see cref="NaN"/> if this is null.</returns>
			public static explicit operator RealObject(Rational r) {
				return r.ToRealObject();
			}
			
			/// <summary>Returns a string representation.</summary>
			/// <returns>A string represents this object: "nu/de" or "NaN".</returns>
			public override string ToString() {
				if (!IsNaN)
					return String.Format("{0}/{1}", nu, de);
				else
					return "NaN";
			}
			
			/// <summary>Returns the absolute value.</summary>
			/// <returns>A new object whose value is the absolute value of this object; <see cref="NaN"/> if this is <see cref="NaN"/>.</returns>
			public Rational Abs() {
				if (IsNaN)
					return this;
				return new Rational(nu.Abs(), de);
			}
			
			/// <summary>Returns the additive inverse.</summary>
			/// <returns>A new object whose value is the additive inverse of this object; <see cref="NaN"/> if this is <see cref="NaN"/>.</returns>
			public Rational Negate() {
				if (IsNaN)
					return this;
				return new Rational(-nu, de);
			}
			
			/// <summary>Test for equality against the specified object.</summary>
			/// <param name="other">The object to be compared to this object.</param>
			/// <returns>true if <paramref name="other"/> is equal to this, otherwise false. If both objects are <see cref="NaN"/> then this method will return true.</returns>
			public bool Equals(Rational other) {
				if (IsNaN)
					return other.IsNaN;
				return Operation.Compare(this, other) == 0;
			}
			
			/// <summary>Test for equality against the specified object.</summary>
			/// <param name="other">The object to be compared to this object.</param>
			/// <returns>true if <paramref name="other"/> is equal to this, otherwise false. If both objects are <see cref="NaN"/> then this method will return true.</returns>
			public bool Equals(FloatObject other) {
				// A null FloatObject plays the role of NaN here, so NaN equals only null.
				if (IsNaN)
					return other == null;
				return Operation.Compare(this, other) == 0;
			}
			
			/// <summary>Comparison against the specified object.</summary>
			/// <param name="other">The object to compare to this object.</param>
			/// <returns>1 if this is greater than <paramref name="other"/>, -1 if this is less than <paramref name="other"/>, and 0 if they are equal.</returns>
			public int CompareTo(Rational other) {
				// NaN is ordered below every other value and equal to itself, so that sorting
				// stays total.
				if (IsNaN)
					return other.IsNaN ? 0 : -1;
				if (other.IsNaN)
					return 1;
				return Operation.Compare(this, other);
			}
			
			/// <summary>Comparison against the specified object.</summary>
			/// <param name="other">The object to compare to this object.</param>
			/// <returns>1 if this is greater than <paramref name="other"/>, -1 if this is less than <paramref name="other"/>, and 0 if they are equal.</returns>
			public int CompareTo(FloatObject other) {
				if (IsNaN)
					return other == null ? 0 : -1;
				if (other == null)
					return 1;
				return Operation.Compare(this, other);
			}
			
			/// <summary>Returns the integer part of the result.</summary>
			/// <returns>The integer part of the result; null if is <see cref="NaN"/>.</returns>
			public BigInt ToBigInt() {
				if (!IsNaN)
					return nu / de;
				return null;
			}
			
			/// <summary>Converts the value to a <see cref="FloatObject"/>.</summary>
			/// <param name="defaultPrecision">The precision of the result if it cannot be represented exactly.</param>
			/// <param name="precision">The precision of the result.</param>
			/// <returns>A <see cref="FloatObject"/> whose value is equal to or approximate to this value; null if this value is <see cref="NaN"/>.</returns>
			public FloatObject ToFloat(double defaultPrecision, FloatObject .Precision precision) {
				if (IsNaN)
					return null;
				// Integers convert exactly, whatever precision is requested.
				if (de == 1)
					return new FloatObject((BigDecimal)nu);
				// An infinite precision asks for an exact result. If the quotient has no finite
				// decimal expansion, for example 1/3, the code falls back to a relative precision
				// of defaultPrecision. That value must then be finite and non-negative.
				if (double.IsPositiveInfinity(precision.Value)) {
					BigDecimal d = BigDecimal.DivideExact(nu, de);
					if (d != null)
						return new FloatObject(d);
					if (!(0 <= defaultPrecision && defaultPrecision < double.PositiveInfinity)) {
						throw new ArgumentOutOfRangeException("defaultPrecision");
					}
					precision = new FloatObject.Precision(FloatObject.PrecisionType.Relative, defaultPrecision);
				}
				BigDecimal result = BigDecimal.Divide(nu, de, precision.ToRounding());
				return new FloatObject(result, precision);
			}
			
			/// <summary>Converts the value to a <see cref="FloatObject"/>.</summary>
			/// <param name="defaultPrecision">The precision of the result if it cannot be represented exactly.</param>
			/// <returns>A <see cref="FloatObject"/> whose value is equal to or approximate to this value; null if this value is <see cref="NaN"/>.</returns>
			public FloatObject ToFloat(double defaultPrecision) {
				return ToFloat(defaultPrecision, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, Double.PositiveInfinity));
			}
			
			/// <summary>Converts the value to a nearest Double-precision floating-point number.</summary>
			/// <returns>A Double-precision floating-point number represents this value.</returns>
			public double ToDouble() {
				// Uses 18 digits as the fallback precision, which is more than a double can hold.
				return ToFloat(18, Operation.InternalPrecision).ToDouble();
			}
			
			#endregion
		}

		#endregion

		#region Functions

		/// <summary>Returns e<sup>this</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>e<sup>this</sup>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Exp(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (InternalSign == 0)
				return IntegerObject.One;
			// The extra digits scale with log10 of the magnitude, because a larger exponent
			// amplifies the relative error in the input. For example, with a default precision of
			// 20 and a value around 100, this asks for 20 + 2 + 2 = 24 digits.
			FloatObject y = ToFloat(context.DefaultPrecision + Operation.Log10Abs(ToRational()) + 2);
			return new FloatObject(y.Value).Exp(context);
		}

		/// <summary>Returns log(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>log(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Log(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 1 && De.Value == 1)
				return IntegerObject.Zero;
			// The input needs fewer digits when |ln x| is large, since the relative error of log
			// shrinks by that factor. Multiplying by 2.302585092994046 (ln 10) turns log10 into
			// ln. For example, with x near 10, ln x is about 2.3, so about 0.36 digits are saved.
			FloatObject y = ToFloat(context.DefaultPrecision + 2 - Math.Log10(Math.Abs(Operation.Log10Abs((Rational)this) * 2.302585092994046)));
			return new FloatObject(y.Value).Log(context);
		}

		/// <summary>Returns sin(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>sin(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Sin(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			// An absolute precision is used once |x| >= 1, because sine's error tracks absolute
			// input error. Below 1, a relative precision keeps significant digits for tiny
			// arguments. Four guard digits are added.
			FloatObject y = ToFloat(context.DefaultPrecision, new FloatObject.Precision(Nu.Value.Abs() >= De.Value ? FloatObject.PrecisionType.Absolute : FloatObject.PrecisionType.Relative, context.DefaultPrecision + 4));
			FloatObject r = y.SinF(context);
			// A result near a zero of sine loses relative digits. The retry adds as many digits as
			// the result's leading position falls below 1, then 2 more.
			if (r.RelativePrecision < context.DefaultPrecision) {
				y = ToFloat(context.DefaultPrecision - FloatObject.IndexOf(r.Value) + 2);
				r = y.SinF(context);
			}
			return new FloatObject(r.Value, new FloatObject.Precision(FloatObject.PrecisionType.Relative, context.DefaultPrecision));
		}

		/// <summary>Returns cos(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>cos(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Cos(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.One;
			FloatObject y = ToFloat(context.DefaultPrecision, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, context.DefaultPrecision + 4));
			FloatObject r = y.CosF(context);
			// Same retry as Sin: a result near a zero of cosine loses relative digits, so the
			// input is recomputed with extra digits and evaluated again.
			if (r.RelativePrecision < context.DefaultPrecision) {
				y = ToFloat(context.DefaultPrecision - FloatObject.IndexOf(r.Value) + 2);
				r = y.CosF(context);
			}
			return new FloatObject(r.Value, new FloatObject.Precision(FloatObject.PrecisionType.Relative, context.DefaultPrecision));
		}

		/// <summary>Returns tan(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>tan(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Tan(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			FloatObject y = ToFloat(context.DefaultPrecision, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, context.DefaultPrecision + 4));
			NumberObject result = y.Tan(context);
			FloatObject f = result as FloatObject;
			// A non-float result, such as an infinity at a pole, is passed through unchanged.
			// Otherwise the loss is estimated from the derivative of tan, and the input is
			// recomputed with enough digits to recover the requested relative precision.
			if (f != null && f.RelativePrecision < context.DefaultPrecision) {
				double d = f.ToDouble();
				// With t = tan(x), v = 1/(1+t²) is cos² x, so sqrt(v(1-v)) = |sin x cos x|.
				// Dividing by |x| converts this into the relative sensitivity of tan.
				double v = 1 / (1 + d * d);
				y = ToFloat(context.DefaultPrecision + 4 - Math.Log10(Math.Sqrt(v * (1 - v)) / Abs().ToDouble()));
				result = y.Tan(context);
				f = result as FloatObject;
			}
			if (f != null)
				return new FloatObject(f.Value, new FloatObject.Precision(FloatObject.PrecisionType.Relative, context.DefaultPrecision));
			else
				return result;
		}

		/// <summary>Returns Sin<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>Sin<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Asin(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			// Values with |x| > 1 lie outside the real domain, so they return NaN instead of a
			// complex result.
			if (BigInt.CompareAbs(Nu.Value, De.Value) > 0)
				return NaNObject.NaN;
			FloatObject y = ToFloat(context.DefaultPrecision + 2);
			return new FloatObject(y.Value).Asin(context);
		}

		/// <summary>Returns Cos<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>Cos<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Acos(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 1 && De.Value == 1)
				return IntegerObject.Zero;
			// Same real-domain rule as Asin. The only exact shortcut is acos(1) = 0.
			if (BigInt.CompareAbs(Nu.Value, De.Value) > 0)
				return NaNObject.NaN;
			FloatObject y = ToFloat(context.DefaultPrecision + 2);
			return new FloatObject(y.Value).Acos(context);
		}

		/// <summary>Returns Tan<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>Tan<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Atan(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			FloatObject y = ToFloat(context.DefaultPrecision);
			return new FloatObject(y.Value).Atan(context);
		}

		/// <summary>Returns sinh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>sinh(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Sinh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			// Sinh and cosh grow exponentially, so the input gets extra digits in proportion to
			// log10 of its magnitude, as in Exp.
			FloatObject y = ToFloat(context.DefaultPrecision + 2 + Operation.Log10Abs(ToRational()));
			return new FloatObject(y.Value).Sinh(context);
		}

		/// <summary>Returns cosh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>cosh(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Cosh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.One;
			FloatObject y = ToFloat(context.DefaultPrecision + 2 + Operation.Log10Abs(ToRational()));
			return new FloatObject(y.Value).Cosh(context);
		}

		/// <summary>Returns tanh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>tanh(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Tanh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			FloatObject y = ToFloat(context.DefaultPrecision + 2);
			return new FloatObject(y.Value).Tanh(context);
		}

		/// <summary>Returns sinh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>sinh<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Asinh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			FloatObject y = ToFloat(context.DefaultPrecision + 2);
			return new FloatObject(y.Value).Asinh(context);
		}

		/// <summary>Returns cosh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>cosh<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Acosh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			// The numerator is compared with the positive denominator, which is the same as
			// comparing x with 1. Below 1 the result is NaN, and exactly 1 gives 0.
			switch (Nu.Value.CompareTo(De.Value)) {
				case -1:
					return NaNObject.NaN;
				case 0:
					return IntegerObject.Zero;
				default:
					FloatObject y = ToFloat(context.DefaultPrecision + 2);
					FloatObject r = y.AcoshF(context);
					if (r.RelativePrecision < context.DefaultPrecision) {
						//// Theory: precision p requires each input to be calculated with precision
						////   p + log10(derivative at the input value)
						//// derivative of acosh is 1 / sqrt(x^2 - 1)
						//// According to test, I decided to increase the precision twice as much
						double log10deriv = Operation.Log10Abs(Operation.Subtract((Rational)this, BigInt.One));
						// Near x = 1 the derivative 1/sqrt(x²-1) blows up. log10(x-1) is negative
						// there, so subtracting it raises the absolute precision; the default
						// precision is then doubled on top of that.
						y = ToFloat(context.DefaultPrecision, new FloatObject.Precision(FloatObject.PrecisionType.Absolute, 2 * context.DefaultPrecision - log10deriv + 2));
						r = y.AcoshF(context);
					}
					return new FloatObject(r.Value, new FloatObject.Precision(FloatObject.PrecisionType.Relative, context.DefaultPrecision));
			}
		}

		/// <summary>Returns tanh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>tanh<sup>-1</sup>(this).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Atanh(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			if (Nu.Value == 0)
				return IntegerObject.Zero;
			// When |x| = 1 the result is a signed infinity whose sign follows the sign of the
			// numerator.
			switch (BigInt.CompareAbs(nu.Value, de.Value)) {
				case 1:
					return NaNObject.NaN;
				case 0:
					// cannot just return infinity, the sign is affected by direction
					if (!Nu.Value.IsNegative)
						return SignedInfinityObject.PositiveInfinity;
					else
						return SignedInfinityObject.NegativeInfinity;
				default:
					FloatObject y = ToFloat(context.DefaultPrecision + 2);
					return new FloatObject(y.Value).Atanh(context);
			}
		}

		/// <summary>Returns the greatest integer less than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>The greatest integer less than or equal to this.</returns>
		public override NumberObject Floor(ExecutionContext context) {
			// An integral value is already its own floor and ceiling, so the numerator is returned
			// as it is.
			if (De.Value == 1)
				return Nu;
			// The run time of the algorithm seems to be O(n^2) etc.,
			// but actually less if the difference from fraction point is large.
			return IntegerObject.GetInstance(BigInt.DivFloor(Nu.Value, De.Value));
		}

		/// <summary>Returns the least integer greater than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>The least integer greater than or equal to this.</returns>
		public override NumberObject Ceil(ExecutionContext context) {
			if (De.Value == 1)
				return Nu;
			// The run time of the algorithm seems to be O(n^2) etc.,
			// but actually less if the difference from fraction point is large.
			return IntegerObject.GetInstance(-BigInt.DivFloor(-Nu.Value, De.Value));
		}

		#endregion

		#region Creation

		/// <summary>Creates a new reduced rational object by specifying numerator and denominator.</summary>
		/// <param name="nu">Numerator.</param>
		/// <param name="de">Denominator.</param>
		/// <returns>A new object whose value is <paramref name="nu"/>/<paramref name="de"/>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="nu"/> or <paramref name="de"/> is null.</exception>
		public static RationalObject CreateInstance(IntegerObject nu, IntegerObject de) {
			if (nu == null)
				throw new ArgumentNullException(MemberNameNu);
			if (de == null)
				throw new ArgumentNullException(MemberNameDe);
			Rational r = Rational.CreateInstance(nu.Value, de.Value);
			// Both references are unchanged only when Rational.CreateInstance returned the inputs
			// as they were, meaning already reduced with a positive denominator. In that case the
			// caller's IntegerObjects are wrapped directly instead of allocating new ones.
			if (Object.ReferenceEquals(nu.Value, r.Nu) && Object.ReferenceEquals(de.Value, r.De))
				return new RationalObject(nu, de);
			return r.ToRationalObject();
		}

		/// <summary>Converts the arguments to a rational number when <c>Rational</c> is called as a function.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <param name="this">The object on which the function is called.</param>
		/// <param name="args">A rational, integer or float value, or a numerator and a denominator.</param>
		/// <returns>The rational number, or an error.</returns>
		public static Result RationalAsFunction(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			switch (args.Length) {
				case 0:
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.RationalErrAsFuncNoArgs);
				case 1: {
					RationalObject r = args[0] as RationalObject;
					if (r != null)
						return new Result(ResultType.Normal, r);
					IntegerObject i = args[0] as IntegerObject;
					if (i != null)
						return new Result(ResultType.Normal, new RationalObject(i, IntegerObject.One));
					FloatObject f = args[0] as FloatObject;
					if (f != null)
						return new Result(ResultType.Normal, f.ToRational().ToRationalObject());
					break;
				}
				case 2: {
					IntegerObject n = args[0] as IntegerObject;
					IntegerObject d = args[1] as IntegerObject;
					if (n != null && d != null) {
						// A zero denominator is reported as a script OutOfRange error here, rather
						// than surfacing the DivideByZeroException from CreateInstance.
						if (d.Value.Sign == 0)
							return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, Resources.RationalErrAsFuncDe0);
						return new Result(ResultType.Normal, CreateInstance(n, d));
					}
					break;
				}
				default:
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.RationalErrAsFuncTooManyArgs);
			}
			// Reached when one or two arguments were given but their types did not match any
			// accepted form.
			return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype);
		}

		#endregion

		#region Constants

		/// <summary>Represents 0/1.</summary>
		public static readonly RationalObject Zero = new RationalObject(IntegerObject.Zero, IntegerObject.One);
		/// <summary>Represents 1/1.</summary>
		public static readonly RationalObject One = new RationalObject(IntegerObject.One, IntegerObject.One);
		/// <summary>Represents -1/1.</summary>
		public static readonly RationalObject MinusOne = new RationalObject(IntegerObject.MinusOne, IntegerObject.One);
		/// <summary>Represents 1/2.</summary>
		public static readonly RationalObject Half = new RationalObject(IntegerObject.One, IntegerObject.Two);
		/// <summary>Represents 1/3.</summary>
		public static readonly RationalObject Third = new RationalObject(IntegerObject.One, IntegerObject.Three);
		/// <summary>Represents 1/4.</summary>
		public static readonly RationalObject Quarter = new RationalObject(IntegerObject.One, IntegerObject.Four);

		#endregion
    }
}
