using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects {

	/// <summary>Represents an undefined numeric value of the "not a number" <c>NaN</c>.</summary>
	[Serializable]
	public sealed class NaNObject : NumberObject, ISerializable {
	    
		/// <summary>The name of the type of this class.</summary>
		public const string TypeNameNaN = "NaN";

		/// <summary>The member name corresponding to the "not a number" object.</summary>
		public const string MemberNameNan = "nan";

		#region Script properties

        /// <summary>Returns the same value as <see cref="ScriptObject.Type()"/>.</summary>
        /// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
        /// <returns>The head prototype of this object, that is, the prototype object of <c>NaN</c>.</returns>
        public override ScriptObject GetPrototype(ExecutionContext context) {
            return context.BaseContext.NaNPrototype;
        }

		/// <summary>Returns the string "NaN".</summary>
		/// <returns>The string "NaN".</returns>
		public override string ToString() {
		    return Resources.NanToStr;
		}

		#endregion
		
		#region Functions
		
		/// <summary>Returns the absolute value.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Abs(ExecutionContext context) {
			// Every operation on NaN propagates NaN, returning the receiver itself instead of
			// building a new object.
			return this;
		}
		
		/// <summary>Returns the square of the absolute value.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Abs2(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns the complex conjugate.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Conj(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns a real number whose value is -π &lt; arg ≤ π and can express <c>this</c> as no<sup>i·arg</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Arg(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns the sign function.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Sign(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns e<sup>this</sup>.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Exp(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns log(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Log(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns sin(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Sin(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns cos(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Cos(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns tan(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Tan(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns Sin<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Asin(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns Cos<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Acos(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns Tan<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Atan(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns sinh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Sinh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns cosh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Cosh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns tanh(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Tanh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns sinh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Asinh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns cosh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Acosh(ExecutionContext context) {
			return this;
		}

		/// <summary>Returns tanh<sup>-1</sup>(this).</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Atanh(ExecutionContext context) {
			return this;
		}
		
		/// <summary>Returns the greatest integer less than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Floor(ExecutionContext context) {
			// Returns the shared singleton instead of this. The two are the same object unless an
			// instance was created through the public constructor.
			return NaN;
		}
		
		/// <summary>Returns the least integer greater than or equal to this.</summary>
		/// <param name="context">An <see cref="ExecutionContext"/> object that contains contextual information.</param>
		/// <returns>NaN.</returns>
		public override NumberObject Ceil(ExecutionContext context) {
			return NaN;
		}
		
		#endregion
		
		/// <summary>Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.</summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			// Serialization records the helper type instead of instance data, so deserializing
			// always yields the NaN singleton and never a second instance.
			info.SetType(typeof(NaNSerializationHelper));
		}

		#region Singleton

		/// <summary>Returns the singleton object which represents the NaN value.</summary>
		public static readonly NaNObject NaN = new NaNObject();

		/// <summary>Initializes a new NaN object.</summary>
		public NaNObject() {}

		[Serializable]
		private sealed class NaNSerializationHelper : IObjectReference {
			#region IObjectReference メンバ

			object IObjectReference.GetRealObject(StreamingContext context) {
				// Returns the shared instance, so that reference checks against NaNObject.NaN stay
				// valid after a round trip.
				return NaNObject.NaN;
			}

			#endregion
		}

		#endregion
	}
}
