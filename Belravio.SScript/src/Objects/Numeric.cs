/*
 * Defines the script-level number types. NumberObject declares the math operations every number
 * kind must supply, plus static script-callable wrappers; each wrapper checks the receiver's type,
 * calls the virtual operation and turns an OverflowException into a script overflow error.
 * ComplexObject holds two RealObject parts. Most of its transcendental functions reduce to
 * hyperbolic forms, logarithms and square roots through Operation, passing
 * context.DefaultPrecision along. RealObject is the abstract base for real kinds: it supplies
 * sign-based Abs and Negate, comparison through Operation, and the real forms of Abs, Abs2, Conj,
 * Arg and Sign, leaving conversions and NegateImpl to subclasses. No operation alters its
 * receiver; each returns a new object or an existing one.
 */
using System;
using Belravio.Generic;
using Belravio.SMath;

namespace Belravio.SScript.Objects
{
    using BigInt=Belravio.SMath.BigInt;
	
	/// <summary>Number</summary>
	[Serializable]
	public abstract class NumberObject : ImmutableObject
	{
		public const string TypeNameNumber="Number";
		public const string MemberNameZero="zero";
		public const string MemberNameOne="one";
		/// <summary>
		/// The internal constructor means only code in this assembly can derive new number kinds.
		/// </summary>
		internal
		NumberObject()
			: base()
		{}
		
		/// <summary>
		/// A null argument gives false without calling Operation.Equal; otherwise equality is
		/// whatever Operation.Equal decides for the pair.
		/// </summary>
		public bool Equals(NumberObject other)
		{
			return other!=null && Operation.Equal(this,other);
		}
		/// <summary>
		/// A null argument yields null rather than an ordering, unlike RealObject.CompareTo, which
		/// returns 1 for null.
		/// </summary>
		public Int32? CompareTo(NumberObject other)
		{
			return other!=null ? Operation.Compare(this,other) : default(Int32?)
			;
		}
		
		#region Function
		#region Members
		/// <summary>
		/// Results are typed NumberObject because an operation may change kind: for a
		/// ComplexObject, Abs yields a RealObject, and Log can yield ComplexInfinityObject.
		/// </summary>
		public
		abstract NumberObject Abs(ExecutionContext context);
		public
		abstract NumberObject Abs2(ExecutionContext context);
		public
		abstract NumberObject Conj(ExecutionContext context);
		public
		abstract NumberObject Arg(ExecutionContext context);
		public
		abstract NumberObject Sign(ExecutionContext context);
		
		public
		abstract NumberObject Exp(ExecutionContext context);
		public
		abstract NumberObject Log(ExecutionContext context);
		public
		abstract NumberObject Sin(ExecutionContext context);
		public
		abstract NumberObject Cos(ExecutionContext context);
		public
		abstract NumberObject Tan(ExecutionContext context);
		public
		abstract NumberObject Asin(ExecutionContext context);
		public
		abstract NumberObject Acos(ExecutionContext context);
		public
		abstract NumberObject Atan(ExecutionContext context);
		
		public
		abstract NumberObject Sinh(ExecutionContext context);
		public
		abstract NumberObject Cosh(ExecutionContext context);
		public
		abstract NumberObject Tanh(ExecutionContext context);
		public
		abstract NumberObject Asinh(ExecutionContext context);
		public
		abstract NumberObject Acosh(ExecutionContext context);
		public
		abstract NumberObject Atanh(ExecutionContext context);
		
		public
		abstract NumberObject Floor(ExecutionContext context);
		public
		abstract NumberObject Ceil(ExecutionContext context);
		#endregion
		#region Script functions
		/// <summary>
		/// Like every wrapper below, this ignores args. A receiver that is not a NumberObject,
		/// including null, produces a type error. Only OverflowException is caught and mapped; any
		/// other exception propagates to the caller.
		/// </summary>
		internal
		static Result Abs(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			// Cannot be null here, because the type test above has already passed.
			NumberObject instance=@this as NumberObject;
			try
			{
				return new Result(ResultType.Normal,instance.Abs(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// For a ComplexObject receiver this returns re² + im² without a square root, so 3+4i gives
		/// 25.
		/// </summary>
		internal
		static Result Abs2(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{
				return new Result(ResultType.Normal,instance.Abs2(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Conj(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{
				return new Result(ResultType.Normal,instance.Conj(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// A real receiver has its argument computed as MathObject.Atan of the value and zero; a
		/// complex one uses both parts.
		/// </summary>
		internal
		static Result Arg(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Arg(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Sign(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Sign(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Exp(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Exp(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// For a complex receiver the result may be ComplexInfinityObject instead of an error when
		/// the modulus or argument is not real.
		/// </summary>
		internal
		static Result Log(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Log(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Sin(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Sin(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Cos(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{
				return new Result(ResultType.Normal,instance.Cos(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Tan(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Tan(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Asin(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Asin(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Acos(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Acos(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Atan(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Atan(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Sinh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Sinh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Cosh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Cosh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Tanh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Tanh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Asinh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Asinh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Acosh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Acosh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// For a complex receiver, 1 gives ComplexInfinityObject rather than a thrown exception.
		/// </summary>
		internal
		static Result Atanh(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Atanh(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// A complex receiver yields NaN when the floor of either part is not a RealObject.
		/// </summary>
		internal
		static Result Floor(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Floor(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		internal
		static Result Ceil(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			if(@this is NumberObject==false)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			NumberObject instance=@this as NumberObject;
			try
			{				
				return new Result(ResultType.Normal,instance.Ceil(context));
			}
			catch(OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		#endregion
		#endregion
	}
	/// <summary>Complex</summary>
	[Serializable]
	public sealed class ComplexObject : NumberObject
	{
		#region Fields
		/// <summary>
		/// These are shared instances built with an exact integer zero as the missing imaginary
		/// part; this relies on IntegerObject's statics being initialised first.
		/// </summary>
		public static readonly ComplexObject Zero=new ComplexObject(IntegerObject.Zero);
		public static readonly ComplexObject One=new ComplexObject(IntegerObject.One);
		/// <summary>
		/// 0 + 1i, used by ComplexAsFunction to scale a second non-real argument.
		/// </summary>
		public static readonly ComplexObject ImaginaryUnit=new ComplexObject(IntegerObject.Zero,IntegerObject.One);
		
		public const string TypeNameComplex="Complex";
		public const string MemberNameI="i";
		public const string MemberNameRe="re";
		public const string MemberNameIm="im";
		/// <summary>
		/// Both parts are readonly and never null, because the constructor rejects null.
		/// </summary>
		readonly RealObject re;
		readonly RealObject im;
		#endregion
		public
		ComplexObject(RealObject re,RealObject im)
			: base()
		{
			// The exception parameter names come from the member-name constants, so they read "re"
			// and "im".
			if(re==null) throw new ArgumentNullException(ComplexObject.MemberNameRe);
			if(im==null) throw new ArgumentNullException(ComplexObject.MemberNameIm);
			this.re=re;
			this.im=im;
		}
		/// <summary>
		/// The imaginary part becomes the exact integer zero, not a float zero.
		/// </summary>
		public
		ComplexObject(RealObject re)
			: this(re,IntegerObject.Zero)
		{}
		
		
		#region Properties
		public
		override ScriptObject GetPrototype(ExecutionContext context)
		{
			return context.BaseContext.ComplexPrototype;
		}
		public RealObject Re { get{return this.re;} }
		public RealObject Im { get{return this.im;} }
		/// <summary>
		/// Zero only when both parts report NormalizedSign 0; InternalSign is not consulted here.
		/// </summary>
		public bool IsZero { get{return Re.NormalizedSign==0 && Im.NormalizedSign==0;} }
		#endregion
		
		#region Methods
		/// <summary>
		/// (a+bi)·i = −b + ai, so 3+4i becomes −4+3i; DivideByI undoes this.
		/// </summary>
		public ComplexObject MultiplyI()
		{
			return new ComplexObject(Im.Negate(),Re);
		}
		/// <summary>
		/// (a+bi)/i = b − ai, so 3+4i becomes 4−3i.
		/// </summary>
		public ComplexObject DivideByI()
		{
			return new ComplexObject(Im,Re.Negate());
		}
		public ComplexObject Negate()
		{
			return new ComplexObject(Re.Negate(), Im.Negate());
		}
		public ComplexObject Conj()
		{
			return new ComplexObject(Re, Im.Negate());
		}
		/// <summary>
		/// This equals −conj(z): 3+4i becomes −3+4i.
		/// </summary>
		public ComplexObject NegateConjugate()
		{
			return new ComplexObject(Re.Negate(), Im);
		}
		/// <summary>
		/// The sign is taken from Im's InternalSign and the magnitude is printed after it. When the
		/// magnitude's text contains '/', it is parenthesised, so a negative imaginary part
		/// printing as 1/2 gives "{re} - (1/2)i".
		/// </summary>
		public override string ToString()
		{
			string impart=Im.Abs().ToString();
			string formatString=impart.IndexOf('/')<0
				? Im.InternalSign<0 ? "{0} - {1}i" : "{0} + {1}i"
				: Im.InternalSign<0 ? "{0} - ({1})i" : "{0} + ({1})i"
			;
			return string.Format(formatString,Re,impart);
		}
		#endregion
		
		#region IndexerMethods
		/// <summary>
		/// The attribute names the compiled indexer property "Members" instead of the default
		/// "Item".
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Members")]
		public override ScriptObject this[string name]
		{
			get
			{
				// Only re and im are resolved here; every other name falls through to the base
				// indexer.
				switch(name)
				{
					case ComplexObject.MemberNameRe: return Re;
					case ComplexObject.MemberNameIm: return Im;
				}
				return base[name];
			}
		}
		#endregion
		#region Function
		/// <summary>
		/// |z| is the 1/2 power of re²+im², so 3+4i gives 25^(1/2) = 5. The null check guards the
		/// DefaultPrecision read.
		/// </summary>
		public RealObject AbsR(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return Operation.Power(Abs2R(context.DefaultPrecision), RationalObject.Half, context);
		}
		public
		override NumberObject Abs(ExecutionContext context)
		{
			return AbsR(context);
		}
		
		/// <summary>
		/// NaN, negative and infinite precisions all fail this test. The sum re·re + im·im gives 25
		/// for 3+4i.
		/// </summary>
		public RealObject Abs2R(double defaultPrecision)
		{
			if(!(0.0<=defaultPrecision && defaultPrecision<double.PositiveInfinity)) throw new ArgumentOutOfRangeException("defaultPrecision");
			return Operation.Add(
				Operation.Multiply(Re,Re,defaultPrecision),
				Operation.Multiply(Im,Im,defaultPrecision),
				defaultPrecision
			);
		}
		public
		override NumberObject Abs2(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return Abs2R(context.DefaultPrecision);
		}
		
		public
		override NumberObject Conj(ExecutionContext context)
		{
			return Conj();
		}
		
		/// <summary>
		/// The real part is passed first and the imaginary part second. A null from MathObject.Atan
		/// becomes NaN instead of a null result.
		/// </summary>
		public
		override NumberObject Arg(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return (NumberObject) MathObject.Atan(Re, Im, context) ?? NaNObject.NaN;
		}
		
		/// <summary>
		/// Zero maps to the integer zero instead of dividing by a zero modulus. Otherwise z/|z|, so
		/// 3+4i gives 3/5 + 4/5·i in value.
		/// </summary>
		public
		override NumberObject Sign(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return IsZero ? (NumberObject)IntegerObject.Zero : Operation.Divide(this, Abs(context), context.DefaultPrecision);
		}
		
		/// <summary>
		/// e^(a+bi) = e^a(cos b + i sin b): the real exponential becomes the modulus and Im becomes
		/// the angle passed to FromPolar.
		/// </summary>
		public
		override NumberObject Exp(ExecutionContext context)
		{
			return FromPolar((RealObject)Re.Exp(context),Im, context);
		}
		/// <summary>
		/// The principal log is computed as ln(|z|²)/2 + i·Arg, which equals ln|z| without first
		/// taking a square root. For 3+4i that is ln 25 / 2 = ln 5 ≈ 1.609, with imaginary part ≈
		/// 0.927. If either the argument or the real log is not a RealObject, the result is
		/// ComplexInfinityObject.
		/// </summary>
		public
		override NumberObject Log(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			
			RealObject arg=Arg(context) as RealObject;
			if(arg==null) return ComplexInfinityObject.ComplexInfinity;
			RealObject re=Abs2(context).Log(context) as RealObject;
			if(re==null) return ComplexInfinityObject.ComplexInfinity;
			
			re=Operation.Divide(re, IntegerObject.Two, context.DefaultPrecision);
			return new ComplexObject(re,arg);
		}
		/// <summary>
		/// Uses sin z = sinh(iz)/i.
		/// </summary>
		public
		ComplexObject SinC(ExecutionContext context)
		{
			return MultiplyI().SinhC(context).DivideByI();
		}
		public
		override NumberObject Sin(ExecutionContext context)
		{
			return SinC(context);
		}
		/// <summary>
		/// Uses cos z = cosh(iz).
		/// </summary>
		public
		ComplexObject CosC(ExecutionContext context)
		{
			return MultiplyI().CoshC(context);
		}
		public
		override NumberObject Cos(ExecutionContext context)
		{
			return CosC(context);
		}
		/// <summary>
		/// Uses tan z = tanh(iz)/i.
		/// </summary>
		public
		ComplexObject TanC(ExecutionContext context)
		{
			return MultiplyI().TanhC(context).DivideByI();
		}
		public
		override NumberObject Tan(ExecutionContext context)
		{
			return TanC(context);
		}
		
		/// <summary>
		/// Uses asin z = asinh(iz)/i.
		/// </summary>
		public
		ComplexObject AsinC(ExecutionContext context)
		{
			return MultiplyI().AsinhC(context).DivideByI();
		}
		public
		override NumberObject Asin(ExecutionContext context)
		{
			return AsinC(context);
		}
		/// <summary>
		/// Uses acos z = π/2 − asin z. π is built at the absolute precision of asin's real part
		/// when that is a FloatObject, or at the default precision otherwise. The digit count is
		/// computed inside a checked conversion, so an out-of-range precision raises
		/// OverflowException, which the script wrappers report as an overflow error. The value is
		/// halved with DividePow2(pi, 1) before asin is subtracted.
		/// </summary>
		public
		ComplexObject AcosC(ExecutionContext context)
		{
			ComplexObject asin=AsinC(context);
			double real=(asin.Re as FloatObject)?.AbsolutePrecision ?? double.PositiveInfinity;
			if(double.IsPositiveInfinity(real)) real=context.DefaultPrecision;
			BigDecimal pi=FloatObject.Pi(checked((int)(-real)-FloatObject.Log10(real)-3), context.BaseContext.Environment);
			pi=FloatObject.DividePow2(pi, 1);
			return Operation.Subtract(new FloatObject(pi,real), asin, context.DefaultPrecision);
		}
		public
		override NumberObject Acos(ExecutionContext context)
		{
			return AcosC(context);
		}
		/// <summary>
		/// Uses atan z = atanh(iz)/i. A NaN or ComplexInfinityObject from Atanh is returned
		/// unchanged, since only a ComplexObject can be divided by i.
		/// </summary>
		public
		override NumberObject Atan(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			NumberObject ret=MultiplyI().Atanh(context);
			return ret is ComplexObject ? (ret as ComplexObject).DivideByI() : ret;
		}
		
		/// <summary>
		/// sinh(a+bi) = sinh a·cos b + i·cosh a·sin b. With a = 0 this gives i·sin b, matching
		/// sinh(ib) = i·sin b.
		/// </summary>
		public
		ComplexObject SinhC(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			RealObject sinh,cosh;
			FloatObject.SinhAndCosh(Re, context, out sinh,out cosh);
			RealObject sin,cos;
			FloatObject.SinAndCos(Im, context, out sin,out cos);

			return new ComplexObject(
				Operation.Multiply(sinh,cos, context.DefaultPrecision),
				Operation.Multiply(cosh,sin, context.DefaultPrecision)
			);
		}
		public
		override NumberObject Sinh(ExecutionContext context)
		{
			return SinhC(context);
		}
		/// <summary>
		/// cosh(a+bi) = cosh a·cos b + i·sinh a·sin b. The real and imaginary factors differ from
		/// SinhC only in which of sinh and cosh goes where.
		/// </summary>
		public
		ComplexObject CoshC(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			RealObject sinh,cosh;
			FloatObject.SinhAndCosh(Re, context, out sinh,out cosh);
			RealObject sin,cos;
			FloatObject.SinAndCos(Im, context, out sin,out cos);

			return new ComplexObject(
				Operation.Multiply(cosh,cos, context.DefaultPrecision),
				Operation.Multiply(sinh,sin, context.DefaultPrecision)
			);
		}
		public
		override NumberObject Cosh(ExecutionContext context)
		{
			return CoshC(context);
		}
		/// <summary>
		/// Uses tanh(a+bi) = (sinh 2a + i·sin 2b)/(cosh 2a + cos 2b), whose denominator is real.
		/// For b = 0 this reduces to sinh 2a/(cosh 2a + 1) = tanh a.
		/// </summary>
		public
		ComplexObject TanhC(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			ComplexObject z=Operation.Multiply(this,IntegerObject.Two, context.DefaultPrecision);
			RealObject sinh,cosh;
			FloatObject.SinhAndCosh(z.Re, context, out sinh,out cosh);
			RealObject sin,cos;
			FloatObject.SinAndCos(z.Im, context, out sin,out cos);
			return Operation.Divide(new ComplexObject(sinh,sin), Operation.Add(cosh, cos, context.DefaultPrecision), context.DefaultPrecision);
		}
		public
		override NumberObject Tanh(ExecutionContext context)
		{
			return TanhC(context);
		}
		
		/// <summary>
		/// Uses asinh z = log(z + (z²+1)^(1/2)); at z = 0 this gives log 1 = 0. The casts require
		/// that Operation returns ComplexObject for these complex operands.
		/// </summary>
		public
		ComplexObject AsinhC(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return (ComplexObject)Operation.Add(
				(ComplexObject)Operation.Power(
					Operation.Add(Operation.Multiply(this, this, context.DefaultPrecision), IntegerObject.One, context.DefaultPrecision),
					RationalObject.Half, context
				),
				this, context.DefaultPrecision
			).Log(context);
		}
		public
		override NumberObject Asinh(ExecutionContext context)
		{
			return AsinhC(context);
		}
		/// <summary>
		/// Uses acosh z = log(z + (z+1)^(1/2)·(z−1)^(1/2)). Taking the product of two square roots
		/// instead of (z²−1)^(1/2) is the standard principal-value form. At z = 1 the second root
		/// is 0 and the result is log 1 = 0.
		/// </summary>
		public
		ComplexObject AcoshC(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			ComplexObject z1=(ComplexObject)Operation.Power(Operation.Add(this, IntegerObject.One, context.DefaultPrecision), RationalObject.Half, context);
			ComplexObject z2=(ComplexObject)Operation.Power(Operation.Subtract(this, IntegerObject.One, context.DefaultPrecision), RationalObject.Half, context);
			return (ComplexObject)Operation.Add(this, Operation.Multiply(z1, z2, context.DefaultPrecision), context.DefaultPrecision).Log(context);
		}
		public
		override NumberObject Acosh(ExecutionContext context)
		{
			return AcoshC(context);
		}
		/// <summary>
		/// Uses atanh z = (log(1+z) − log(1−z))/2. At z = 1 the numerator 1−z is zero and the
		/// result is ComplexInfinityObject. A logarithm that is not a ComplexObject also gives
		/// ComplexInfinityObject.
		/// </summary>
		public
		override NumberObject Atanh(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			ComplexObject num=Operation.Subtract(IntegerObject.One, this, context.DefaultPrecision);
			ComplexObject den=Operation.Add(this, IntegerObject.One, context.DefaultPrecision);
			if(num.IsZero) return den.IsZero ? NaNObject.NaN : (NumberObject)ComplexInfinityObject.ComplexInfinity;
			den=den.Log(context) as ComplexObject; if(den==null) return ComplexInfinityObject.ComplexInfinity;
			num=num.Log(context) as ComplexObject; if(num==null) return ComplexInfinityObject.ComplexInfinity;
			return Operation.Multiply(Operation.Subtract(den, num, context.DefaultPrecision), RationalObject.Half, context.DefaultPrecision);
		}
		
		/// <summary>
		/// Works part by part, so 2.5 − 1.5i gives 2 − 2i. A non-real floor of either part gives
		/// NaN.
		/// </summary>
		public override NumberObject Floor(ExecutionContext context)
		{
			RealObject re=Re.Floor(context) as RealObject;
			if(re==null) return NaNObject.NaN;
			RealObject im=Im.Floor(context) as RealObject;
			if(im==null) return NaNObject.NaN;
			return new ComplexObject(re,im);
		}
		
		/// <summary>
		/// Works part by part, so 2.5 − 1.5i gives 3 − 1i.
		/// </summary>
		public override NumberObject Ceil(ExecutionContext context)
		{
			RealObject re=Re.Ceil(context) as RealObject;
			if(re==null) return NaNObject.NaN;
			RealObject im=Im.Ceil(context) as RealObject;
			if(im==null) return NaNObject.NaN;
			return new ComplexObject(re,im);
		}
		/// <summary>
		/// Behaviour depends on the argument count: zero arguments or more than two raise a
		/// number-of-arguments error. One or two arguments of unsupported kinds fall through to the
		/// argument error at the end.
		/// </summary>
		public
		static Result ComplexAsFunction(ExecutionContext context,ScriptObject @this,params ScriptObject[] args)
		{
			switch(args.Length)
			{
				case 1:
					// A complex value is returned as is, and a real one gets an exact zero
					// imaginary part.
					ComplexObject complex=args[0] as ComplexObject;
					if(complex!=null) return new Result(ResultType.Normal,complex);
					RealObject re=args[0] as RealObject;
					if(re!=null) return new Result(ResultType.Normal,new ComplexObject(re));
					if(args[0] is InfinityObject)
						return new Result(ResultType.Normal,ComplexInfinityObject.ComplexInfinity);
					// NaN is matched by reference to the shared NaN instance.
					if(args[0]==NaNObject.NaN)
						return new Result(ResultType.Normal,NaNObject.NaN);
					break;
				case 2:
					// Two reals are paired directly, without going through Operation.
					if(args[0] is RealObject && args[1] is RealObject)
						return new Result(ResultType.Normal,new ComplexObject(args[0] as RealObject, args[1] as RealObject));
						// Any other pair of numbers is combined as num1 + num2·i, so (1+2i, 3)
						// gives 1 + 5i.
						NumberObject num1=args[0] as NumberObject,num2=args[1] as NumberObject;
					if(num1!=null && num2!=null)
						return new Result(ResultType.Normal,Operation.Add(num1, Operation.Multiply(num2, ImaginaryUnit, context.DefaultPrecision), context.DefaultPrecision));
					break;
				case 0:
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,Properties.Resources.ComplexErrAsFuncNoArgs);
				default:
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,Properties.Resources.ComplexErrAsFuncTooManyArgs);
			}
			// Reached only through the breaks above, when no argument kind matched.
			return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype, Properties.Resources.ComplexErrAsFuncArgError);
		}
		
		/// <summary>
		/// Computes abs·(cos arg + i·sin arg), so abs 2 and arg 0 give 2 + 0i. The multiplications
		/// read context.DefaultPrecision.
		/// </summary>
		public static ComplexObject FromPolar(RealObject abs,RealObject arg, ExecutionContext context)
		{
			if(abs==null) throw new ArgumentNullException("abs");
			if(arg==null) throw new ArgumentNullException("arg");
			RealObject re,im;
			// SinAndCos writes sin first and then cos, so im receives the sine and re the cosine.
			FloatObject.SinAndCos(arg, context, out im, out re);
			re=Operation.Multiply(abs, re, context.DefaultPrecision);
			im=Operation.Multiply(abs, im, context.DefaultPrecision);
			return new ComplexObject(re,im);
		}
		#endregion
	}
	/// <summary>Real</summary>
	[Serializable]
	public abstract class RealObject : NumberObject
	{
		public const string TypeNameReal="Real";
		internal
		RealObject()
			: base()
		{}
		public
		abstract BigInt ToBigInt();
		public
		abstract RationalObject.Rational ToRational();
		public
		abstract FloatObject ToFloat(double defaultPrecision, FloatObject.Precision precision);
		public
		abstract BigInt RealToInt();
		/// <summary>
		/// This overload supplies an Absolute precision specification of positive infinity to the
		/// abstract overload.
		/// </summary>
		public FloatObject ToFloat(double defaultPrecision)
		{
			return ToFloat(defaultPrecision, new FloatObject.Precision(FloatObject.PrecisionType.Absolute,double.PositiveInfinity));
		}
		public
		abstract double ToDouble();
		/// <summary>
		/// Abs and ComplexObject.ToString test InternalSign, while IsZero and Sign use
		/// NormalizedSign.
		/// </summary>
		public
		abstract int InternalSign {get;}
		public
		abstract int NormalizedSign {get;}
		/// <summary>
		/// Only a negative InternalSign triggers negation; otherwise the same instance is returned,
		/// so −3 becomes 3 and 5 stays the same object.
		/// </summary>
		public RealObject Abs()
		{
			if(InternalSign<0)
				return NegateImpl();
			else
				return this;
		}
		public
		RealObject Negate()
		{
			return NegateImpl();
		}
		/// <summary>
		/// Equality means Operation.Compare returns 0; null is never equal.
		/// </summary>
		public
		bool Equals(RealObject other)
		{
			return other!=null && Operation.Compare(this,other)==0;
		}
		/// <summary>
		/// Null is ordered below every real, so it returns 1.
		/// </summary>
		public
		int CompareTo(RealObject other)
		{
			return other==null ? 1 : Operation.Compare(this,other);
		}
		
		#region Function
		public
		override NumberObject Abs(ExecutionContext context)
		{
			return Abs();
		}
		/// <summary>
		/// Computes x·x, so −3 gives 9, at the context's default precision.
		/// </summary>
		public
		override NumberObject Abs2(ExecutionContext context)
		{
			if(context==null) throw new ArgumentNullException();
			return Operation.Multiply(this,this, context.DefaultPrecision);
		}
		
		public
		override NumberObject Conj(ExecutionContext context)
		{
			return this;
		}
		/// <summary>
		/// Treats the value as a complex number with a zero imaginary part; a null from
		/// MathObject.Atan becomes NaN.
		/// </summary>
		public
		override NumberObject Arg(ExecutionContext context)
		{
			return (NumberObject) MathObject.Atan(this, IntegerObject.Zero, context) ?? NaNObject.NaN;
		}
		
		/// <summary>
		/// The result is the integer equal to NormalizedSign, so zero maps to the integer zero.
		/// </summary>
		public
		override NumberObject Sign(ExecutionContext context)
		{
			return IntegerObject.GetInstance(NormalizedSign);
		}
		
		
		/// <summary>
		/// Both Abs and Negate route through this, so each real subclass defines negation once.
		/// </summary>
		internal
		abstract RealObject NegateImpl();
		#endregion
	}
}
