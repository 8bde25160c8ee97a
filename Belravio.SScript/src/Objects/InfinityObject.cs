using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Belravio.SScript.Properties;
using Belravio.SScript.Objects.Internal;
using FD = Belravio.SScript.Objects.FloatObject.Precision;
using FP = Belravio.SScript.Objects.FloatObject.PrecisionType;

namespace Belravio.SScript.Objects {

	/// <summary>Represents an infinity object.</summary>
	[Serializable]
	public abstract class InfinityObject : NumberObject {

        /// <summary>The name of the type of this class.</summary>
        public const string TypeNameInfinity = "Infinity";

		/// <summary>The member name corresponding to the signed infinity which represents the +∞ value.</summary>
        public const string MemberNamePositiveInfinity = "positiveInfinity";
		/// <summary>The member name corresponding to the signed infinity which represents the -∞ value.</summary>
        public const string MemberNameNegativeInfinity = "negativeInfinity";
		/// <summary>The member name corresponding to the complex infinity.</summary>
        public const string MemberNameComplexInfinity = "complexInfinity";

		/// <summary>The member name corresponding to the signum object.</summary>
		public const string MemberNameSign = "sign";

        /// <summary>
        /// Only -1, 0 and 1 are allowed. 0 is reserved for complex infinity, whose sign object is
        /// NaN.
        /// </summary>
        private readonly int sign;
		private readonly NumberObject signObject;

		/// <summary>Gets the signum of this value, which is either -1, 0 or 1.</summary>
		/// <value>The signum of this value.</value>
		public int Signum {
		    get { return sign; }
		}

		/// <summary>Gets the signum of this value.</summary>
		/// <value>The signum of this value.</value>
		/// <see cref="MemberNameSign"/>
		public NumberObject SignObject {
			get { return signObject; }
		}

		#region Script properties

		/// <summary>Gets a member of the object.</summary>
		/// <param name="name">The name of the member.</param>
		/// <returns>The signum of this value if it equals <see cref="MemberNameSign"/>; otherwise the member of the base object.</returns>
        public override ScriptObject this[string name] {
		    get { return name == MemberNameSign ? signObject : base[name]; }
        }

		#endregion

		/// <summary>
		/// Each sign is paired with a singleton sign object, and any other value throws.
		/// </summary>
		internal InfinityObject(int sign) {
			switch (sign) {
				case 0:
					signObject = NaNObject.NaN;
					break;
				case 1:
					signObject = IntegerObject.One;
					break;
				case -1:
					signObject = IntegerObject.MinusOne;
					break;
				default:
					throw new ArgumentOutOfRangeException(MemberNameSign, sign, Resources.InfErrCtorArgOutOfRange);
			}
			this.sign = sign;
		}

		/// <summary>Returns the same value as <see cref="ScriptObject.Type()"/>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>The head prototype of this object, that is, the prototype object of <c>Infinity</c>.</returns>
		public sealed override ScriptObject GetPrototype(ExecutionContext context) {
			return context.BaseContext.InfinityPrototype;
		}

        /// <summary>Returns the absolute value.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="SignedInfinityObject.PositiveInfinity"/>.</returns>
		public override NumberObject Abs(ExecutionContext context) {
			return SignedInfinityObject.PositiveInfinity;
		}

		/// <summary>Returns the square of the absolute value.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="SignedInfinityObject.PositiveInfinity"/>.</returns>
		public override NumberObject Abs2(ExecutionContext context) {
			return SignedInfinityObject.PositiveInfinity;
		}

		/// <summary>Returns the complex conjugate.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c>.</returns>
		public override NumberObject Conj(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns the sign of this object.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>-1, 1 or NaN.</returns>
		public override NumberObject Sign(ExecutionContext context) {
			return SignObject;
		}
		
		/// <summary>Returns e<sup>this</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c> if <see cref="Signum"/> is 1; 0 if <see cref="Signum"/> is -1; otherwise <see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Exp(ExecutionContext context) {
			// exp(+∞) is +∞ and exp(-∞) is 0. Complex infinity has no limit, so it gives NaN.
			switch (Signum) {
				case 1:
					return this;
				case -1:
					return IntegerObject.Zero;
				default:
					return NaNObject.NaN;
			}
		}

		/// <summary>Returns log(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c> if <see cref="Signum"/> is 1; otherwise <see cref="ComplexInfinityObject.ComplexInfinity"/>.</returns>
		public override NumberObject Log(ExecutionContext context) {
			// log(+∞) stays +∞. For -∞ and complex infinity the result has an infinite modulus
			// without a fixed direction, so complex infinity is returned.
			switch (Signum) {
				case 1:
					return this;
				default:
					return ComplexInfinityObject.ComplexInfinity;
			}
		}

		/// <summary>Returns sin(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Sin(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns cos(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Cos(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns tan(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Tan(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns Sin<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="ComplexInfinityObject.ComplexInfinity"/>.</returns>
		public override NumberObject Asin(ExecutionContext context) {
			return ComplexInfinityObject.ComplexInfinity;
		}

		/// <summary>Returns Cos<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="ComplexInfinityObject.ComplexInfinity"/>.</returns>
		public override NumberObject Acos(ExecutionContext context) {
			return ComplexInfinityObject.ComplexInfinity;
		}

		/// <summary>Returns tanh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="SignObject"/>.</returns>
		public override NumberObject Tanh(ExecutionContext context) {
			// tanh tends to ±1 for signed infinities. For complex infinity the sign object is NaN,
			// so NaN is returned.
			return SignObject;
		}

		/// <summary>Returns sinh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c>.</returns>
		public override NumberObject Asinh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns cosh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c> if <see cref="Signum"/> is 1; otherwise <see cref="ComplexInfinityObject.ComplexInfinity"/>.</returns>
		public override NumberObject Acosh(ExecutionContext context) {
			switch (Signum) {
				case 1:
					return this;
				default:
					return ComplexInfinityObject.ComplexInfinity;
			}
		}

		/// <summary>Returns the greatest integer less than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c>.</returns>
		public override NumberObject Floor(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns the least integer greater than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><c>this</c>.</returns>
		public override NumberObject Ceil(ExecutionContext context) {
			return this;
		}
	}

	/// <summary>Represents an signed infinity object.</summary>
	[Serializable]
	public sealed class SignedInfinityObject : InfinityObject, ISerializable {
		
		private SignedInfinityObject(int sign) : base(sign) {}

		/// <summary>Returns the additive inverse.</summary>
		/// <returns><see cref="PositiveInfinity"/> if this is -∞; otherwise <see cref="NegativeInfinity"/>.</returns>
		public SignedInfinityObject Negate() {
			// Only the two signed singletons exist, so this always returns the opposite singleton
			// and never allocates.
			if (Signum < 0)
				return PositiveInfinity;
			else
				return NegativeInfinity;
		}

		/// <summary>Returns a string representation.</summary>
		/// <returns>A string represents this object: depends on the property settings of <see cref="T:System.Globalization.CultureInfo.CurrentCulture"/>; the string "-∞" or "+∞".</returns>
		public override string ToString() {
			if (Signum < 0)
				return Resources.InfNegInfToStr;
			else
				return Resources.InfPosInfToStr;
		}

		/// <summary>Returns a real number whose value is -π &lt; arg ≤ π and can express <c>this</c> as no<sup>i·arg</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>The result of calling the static method <c>Atan</c> of <see cref="MathObject"/> with the sign of this value and 0, or <see cref="NaNObject.NaN"/> if that returns null.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is null.</exception>
		public override NumberObject Arg(ExecutionContext context) {
			#region Argument checking

			if (context == null)
				throw new ArgumentNullException();

			#endregion

			// arg(±∞) is taken as atan2(sign, 0), which gives 0 for +∞ and π for -∞.
			NumberObject ret = MathObject.Atan((RealObject)SignObject, IntegerObject.Zero, context);
			if (ret == null)
				ret = NaNObject.NaN;
			return ret;
		}

		/// <summary>Used in <c>Atan</c> and <c>Atanh</c> functions</summary>
		public FloatObject AtanF(ExecutionContext context) {
			double p = context.DefaultPrecision;
			// π is computed to the context precision, with extra digits from the log10 term and 3
			// more for the halving and rounding.
			var pi = FloatObject.Pi((int)-p - FloatObject.Log10(p) - 3, context.BaseContext.Environment);
			// Halving gives π/2, and the sign flip below gives -π/2 for -∞.
			pi = FloatObject.DividePow2(pi, 1);
			if (Signum < 0) pi = -pi;
			return new FloatObject(pi, new FD(FP.Relative, p));
		}

		/// <summary>Returns Tan<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>+π/2 if this is +∞; otherwise -π/2.</returns>
		public override NumberObject Atan(ExecutionContext context) {
			return AtanF(context);
		}

		/// <summary>Returns sinh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>+∞ if this is +∞; otherwise -∞.</returns>
		public override NumberObject Sinh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns cosh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>+∞.</returns>
		public override NumberObject Cosh(ExecutionContext context) {
			return PositiveInfinity;
		}

		/// <summary>Returns tanh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>-i·tan<sup>-1</sup>(this).</returns>
		public override NumberObject Atanh(ExecutionContext context) {
			// atanh(±∞) has a zero real part and an imaginary part of ∓π/2, which is the negated
			// atan value.
			return new ComplexObject(IntegerObject.Zero, AtanF(context).Negate());
		}

		/// <summary>Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.</summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			// Serialization records a helper type instead of instance data. When deserialized, the
			// helper returns the matching singleton, so reference comparisons with
			// PositiveInfinity and NegativeInfinity keep working.
			if (Signum >= 0)
				info.SetType(typeof(PositiveInfinitySerializationHelper));
			else
				info.SetType(typeof(NegativeInfinitySerializationHelper));
		}

		#region Singleton

		/// <summary>Returns the singleton object which represents the +∞ value.</summary>
		public static readonly SignedInfinityObject PositiveInfinity = new SignedInfinityObject(1);
		/// <summary>Returns the singleton object which represents the -∞ value.</summary>
		public static readonly SignedInfinityObject NegativeInfinity = new SignedInfinityObject(-1);

		[Serializable]
		private sealed class PositiveInfinitySerializationHelper : IObjectReference {
			#region IObjectReference メンバ

			/// <summary>
			/// Replaces the deserialized placeholder with the +∞ singleton.
			/// </summary>
			object IObjectReference.GetRealObject(StreamingContext context) {
				return SignedInfinityObject.PositiveInfinity;
			}

			#endregion
		}

		[Serializable]
		private sealed class NegativeInfinitySerializationHelper : IObjectReference {
			#region IObjectReference メンバ

			/// <summary>
			/// Replaces the deserialized placeholder with the -∞ singleton.
			/// </summary>
			object IObjectReference.GetRealObject(StreamingContext context) {
				return SignedInfinityObject.NegativeInfinity;
			}

			#endregion
		}

		#endregion
	}

	/// <summary>Represents a complex infinity object.</summary>
	[Serializable]
	public sealed class ComplexInfinityObject : InfinityObject, ISerializable {
		/// <summary>
		/// Sign 0 marks an infinity without direction. Its Sign, Tanh and SignObject all give NaN.
		/// </summary>
		private ComplexInfinityObject() : base(0) { }
		
		/// <summary>Returns a string representation.</summary>
		/// <returns>A string represents this object: depends on the property settings of <see cref="T:System.Globalization.CultureInfo.CurrentCulture"/>; the string "Æ".</returns>
		public override string ToString() {
			return Resources.InfCInfToStr;
		}

		/// <summary>Returns a real number whose value is -π &lt; arg ≤ π and can express <c>this</c> as no<sup>i·arg</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Arg(ExecutionContext context) {
			// Complex infinity has no defined direction, so its argument is NaN.
			return NaNObject.NaN;
		}

		/// <summary>Returns Tan<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Atan(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns sinh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Sinh(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns cosh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Cosh(ExecutionContext context) {
			return NaNObject.NaN;
		}

		/// <summary>Returns tanh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns><see cref="NaNObject.NaN"/>.</returns>
		public override NumberObject Atanh(ExecutionContext context) {
			return NaNObject.NaN;
		}
		
		/// <summary>Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.</summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			// As with the signed infinities, deserialization resolves to the single
			// ComplexInfinity instance.
			info.SetType(typeof(ComplexInfinitySerializationHelper));
		}

		#region Singleton

		/// <summary>Returns the singleton object which represents the complex infinity value.</summary>
		public static readonly ComplexInfinityObject ComplexInfinity = new ComplexInfinityObject();

		[Serializable]
		private sealed class ComplexInfinitySerializationHelper : IObjectReference {
			#region IObjectReference メンバ

			object IObjectReference.GetRealObject(StreamingContext context) {
				return ComplexInfinityObject.ComplexInfinity;
			}

			#endregion
		}

		#endregion
	}
}
