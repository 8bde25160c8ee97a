/*
 * Builds new script execution contexts. It makes a tree of prototype objects and callable type
 * objects, fills them with native functions, and then runs a shared initialization script. The
 * script is parsed once in the static constructor, and its statements are reused for every
 * context. CreateNewContext first creates all prototypes and types and links the built-in scope
 * according to the execution type. It then calls the private Init methods to store members,
 * executes the script, caches two interval functions and finally calls the virtual Customize hook.
 * The Init methods read context properties set earlier, so the creation steps must come before
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Belravio.SScript.Objects;
using Belravio.SScript.Parsing;
using Belravio.SScript.Statements;
using Belravio.SScript.Properties;

namespace Belravio.SScript
{
	/// <summary>
	/// 組み込みの型とオブジェクトを備えた新しい実行コンテクストを作成するオブジェクトを表します。
	/// </summary>
	[Serializable]
	public class BaseExecutionContextBuilder
	{
		#region static

		/// <summary>
		/// Runs once when the type is initialized, before any instance is used. The parsed
		/// statements go into the static initCode list, so each CreateNewContext call executes the
		/// same statement objects instead of parsing the resource text again. If parsing throws
		/// here, the runtime wraps the exception in a TypeInitializationException and the class
		/// cannot be used.
		/// </summary>
		static BaseExecutionContextBuilder()
		{
			// This Parser is only used for this one parse and is not kept afterwards.
			Parser initCodeParser = new Parser();
			// Resources.BecInitSource supplies the script text, and ParseStatementCode turns it
			// into the statement list stored in initCode.
			initCode = initCodeParser.ParseStatementCode(Belravio.SScript.Properties.Resources.BecInitSource);
		}

		#endregion

		#region public

		#region function

		/// <summary>
		/// この<b>BaseExecutionContextBuilder</b>を使用して新しいコンテクストを 1 つ作成します。
		/// </summary>
		/// <param name="environment">コンテクストの実行時環境を表す <b>Environment</b> オブジェクト。</param>
		public BaseExecutionContext CreateNewContext(Environment environment, ExecutionType executionType)
		{
			#region 初期化

			// The built-in scope starts with no prototype. The global scope takes it as its
			// prototype, so the built-in scope sits one step up the global scope's chain.
			NormalObject builtInVariableDomain = new NormalObject(null);
			ScriptObject globalVariableDomain = new NormalObject(builtInVariableDomain);
			// The context is given the global scope, not the built-in one; the built-in scope is
			// handed over separately below.
			BaseExecutionContext context = new BaseExecutionContext(globalVariableDomain, VoidObject.Void, environment);
			
			// Every prototype made in this method descends from objectPrototype. typePrototype,
			// which itself derives from objectPrototype, becomes the prototype of each type
			// object.
			ScriptObject objectPrototype = new NormalObject(null);
			ScriptObject typePrototype = new NormalObject(objectPrototype);

			// The context keeps the built-in scope in its own property as well, since the global
			// scope reaches it only as its prototype.
			context.BuiltinVariableDomain = builtInVariableDomain;
			context.ObjectPrototype    = objectPrototype;
			context.TypePrototype      = typePrototype;
			// The value prototypes form a tree. Real descends from Number; Integer, Rational and
			// Float from Real; Complex, NaN and Infinity directly from Number; Interval, List and
			// Tensor from Enum. A parent must be assigned before a child reads it; for example,
			// RealPrototype is set on one line and read on the next.
			context.VoidPrototype      = new NormalObject(objectPrototype);
			context.NullPrototype      = new NormalObject(objectPrototype);
			context.BooleanPrototype   = new NormalObject(objectPrototype);
			context.NumberPrototype    = new NormalObject(objectPrototype);
			context.RealPrototype      = new NormalObject(context.NumberPrototype);
			context.IntegerPrototype   = new NormalObject(context.RealPrototype);
			context.RationalPrototype  = new NormalObject(context.RealPrototype);
			context.FloatPrototype     = new NormalObject(context.RealPrototype);
			context.ComplexPrototype   = new NormalObject(context.NumberPrototype);
			context.NaNPrototype       = new NormalObject(context.NumberPrototype);
			context.StringPrototype    = new NormalObject(objectPrototype);
			// FunctionPrototype must exist before any Init method runs, because each of them
			// passes bec.FunctionPrototype as the prototype of the native functions it creates.
			context.FunctionPrototype  = new NormalObject(objectPrototype);
			context.EnumPrototype      = new NormalObject(objectPrototype);
			context.IntervalPrototype  = new NormalObject(context.EnumPrototype);
			context.ListPrototype      = new NormalObject(context.EnumPrototype);
			context.TensorPrototype    = new NormalObject(context.EnumPrototype);
			context.InfinityPrototype  = new NormalObject(context.NumberPrototype);

			// Every type object is callable and has typePrototype as its prototype; its body
			// decides what calling the type does. Void, Null, Boolean, Number, Real, Infinity,
			// NaN, Function and Type are bound to ThrowUnsupportedOperationError. The other types
			// get bodies of their own. No argument count is given here, unlike most members
			// created later.
			context.ObjectType   = new InternalCallableObject(typePrototype, new FunctionBody(ScriptObject.ObjectAsFunction));
			context.TypeType     = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.VoidType     = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.NullType     = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.BooleanType  = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.NumberType   = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.RealType     = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.IntegerType  = new InternalCallableObject(typePrototype, new FunctionBody(IntegerObject.IntegerAsFunction));
			context.RationalType = new InternalCallableObject(typePrototype, new FunctionBody(RationalObject.RationalAsFunction));
			context.FloatType    = new InternalCallableObject(typePrototype, new FunctionBody(FloatObject.FloatAsFunction));
			context.ComplexType  = new InternalCallableObject(typePrototype, new FunctionBody(ComplexObject.ComplexAsFunction));
			context.InfinityType = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.NaNType      = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.IntervalType = new InternalCallableObject(typePrototype, new FunctionBody(IntervalObject.CreateNewInterval));
			context.StringType   = new InternalCallableObject(typePrototype, new FunctionBody(StringObject.StringAsFunction));
			context.FunctionType = new InternalCallableObject(typePrototype, new FunctionBody(FunctionObject.ThrowUnsupportedOperationError));
			context.EnumType     = new InternalCallableObject(typePrototype, new FunctionBody(EnumObject.CreateNewEnum));
			context.ListType     = new InternalCallableObject(typePrototype, new FunctionBody(ListObject.CreateNewList));
			context.TensorType   = new InternalCallableObject(typePrototype, new FunctionBody(TensorObject.CreateNewTensor));
			
			// MathObject is created before the switch so that interactive mode can link it, even
			// though InitMathObject adds its members later. The link is a reference, so those
			// later additions are visible through it.
			context.MathObject    = new NormalObject(objectPrototype);


			// Interactive mode puts MathObject on the built-in scope's prototype chain, one step
			// beyond it. Batch mode ends the chain at the built-in scope. Any other value throws
			// InvalidEnumArgumentException after the context object exists but before anything is
			// populated, so no partly built context is returned.
			switch (executionType) {

				case ExecutionType.Interactive:
					builtInVariableDomain.Prototype = context.MathObject;
					break;

				case ExecutionType.Batch:
					// Set explicitly to null, which is the same value the built-in scope was given
					// at construction.
					builtInVariableDomain.Prototype = null;
					break;

				default:
					throw new InvalidEnumArgumentException("executionType", (int)executionType, typeof(ExecutionType));
			}

			#endregion

			#region プロパティ作成

			// Each Init call stores keys on its own type and prototype objects and reads only
			// context properties set above; none of them reads keys written by another.
			// InitErrorTypes also creates the error prototypes and types, so it must run before
			// Execute.
			this.InitObjectType(context);
			this.InitTypeType(context);

			this.InitVoidType(context);

			this.InitNullType(context);

			this.InitBooleanType(context);

			this.InitNumberType(context);
			this.InitRealType(context);
			this.InitIntegerType(context);
			this.InitRationalType(context);
			this.InitFloatType(context);
			this.InitComplexType(context);

			this.InitInfinityType(context);
			this.InitNaNType(context);

			this.InitIntervalType(context);
			this.InitMathObject(context);

			this.InitStringType(context);
			this.InitFunctionType(context);

			this.InitEnumType(context);
			this.InitListType(context);
			this.InitTensorType(context);

			this.InitErrorTypes(context);

			#endregion

			#region 標準 SScript コード実行
			// The shared statements run inside this context only after every native member above
			// has been stored, so anything the script looks up finds those members.
			context.Execute(initCode);
			#endregion

			#region プロパティ作成後処理

			// No Init method stores "$get$minInt" or "$get$maxInt" on IntervalPrototype or
			// EnumPrototype. These reads therefore sit after Execute and must stay there.
			context.IntervalMinFunction = context.IntervalPrototype["$get$minInt"];
			context.IntervalMaxFunction = context.IntervalPrototype["$get$maxInt"];

			// Customize runs last, after the script, so a subclass sees a fully populated context.
			// Anything it stores replaces what the earlier steps put under the same key.
			this.Customize(context);

			// The builder keeps no reference to the context, so each call returns an independent
			// context with its own prototypes and types.
			return context;
			#endregion
		}

		#endregion
		#endregion

		#region virtual

		/// <summary>
		/// Extension point for subclasses; the base version does nothing. It receives the same
		/// context that CreateNewContext then returns.
		/// </summary>
		protected virtual void Customize(BaseExecutionContext context)
		{}

		#endregion


		#region private

		#region フィールド

		/// <summary>
		/// Static and readonly, so it is assigned only in the static constructor and shared by all
		/// builders. Because it is static, it is also not part of any serialized instance state.
		/// </summary>
		private static readonly List<Statement> initCode;

		#endregion

		#region メソッド

		/// <summary>
		/// The Object prototype gets accessor pairs for $isImmutable and $prototype, plus toString.
		/// Every prototype in the context descends from ObjectPrototype, so these members sit at
		/// the end of each value's chain.
		/// </summary>
		private void InitObjectType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.ObjectType;
			ScriptObject prototype = bec.ObjectPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			// Each Init method follows the same pattern: the type's "prototype" key points to its
			// prototype object, and "name" holds the type's display string.
			type["prototype"] = prototype;
			type["name"] = new StringObject("Object");

			// "$get$" and "$set$" keys come in pairs for one property name; here that name itself
			// begins with "$", giving "$get$$isImmutable". The trailing 0 and 1 mean the getter
			// takes no argument and the setter takes one.
			prototype["$get$$isImmutable"] = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.GetIsImmutable), 0);
			prototype["$set$$isImmutable"] = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.SetIsImmutable), 1);
			prototype["$get$$prototype"] = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.GetPrototype), 0);
			prototype["$set$$prototype"] = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.SetPrototype), 1);
			prototype["toString"] = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.ToStringMemberwise), 0);
		}

		/// <summary>
		/// The Type prototype gains only isTypeOf. Every type object, including the error types,
		/// has TypePrototype as its prototype, so this one entry serves all of them.
		/// </summary>
		private void InitTypeType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.TypeType;
			ScriptObject prototype = bec.TypePrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"] = prototype;
			type["name"] = new StringObject("Type");

			prototype["isTypeOf"] = new InternalCallableObject(funcProto, new FunctionBody(TypeObject.IsTypeOf), 1);
		}

		/// <summary>
		/// Void and Null each store their singleton value on the type under a key of the same name;
		/// no prototype entries are added.
		/// </summary>
		private void InitVoidType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.VoidType;
			ScriptObject prototype = bec.VoidPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Void");

			type["void"]       = VoidObject.Void;
		}

		private void InitNullType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.NullType;
			ScriptObject prototype = bec.NullPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Null");

			type["null"]       = NullObject.Null;
		}

		/// <summary>
		/// Boolean gets its two singletons, two-argument operations on the type, and prototype
		/// forms of the same operations.
		/// </summary>
		private void InitBooleanType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.BooleanType;
			ScriptObject prototype = bec.BooleanPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Boolean");

			type["true"]       = BooleanObject.True;
			type["false"]      = BooleanObject.False;

			type["and"]  = new InternalCallableObject(funcProto, new FunctionBody(BooleanObject.And), 2);
			type["or"]   = new InternalCallableObject(funcProto, new FunctionBody(BooleanObject.Or), 2);
			type["xor"]  = new InternalCallableObject(funcProto, new FunctionBody(BooleanObject.Xor), 2);
			type["not"]  = new InternalCallableObject(funcProto, new FunctionBody(BooleanObject.Not), 1);

			// toString converts the receiver with ToBoolean, maps it to the shared instance via
			// GetInstance, and returns that instance's AsString. The text therefore depends only
			// on the truth value, not on anything stored on the receiver.
			prototype["toString"]           = new InternalCallableObject(funcProto, new FunctionBody((ExecutionContext context, ScriptObject that, ScriptObject[] args) => new Result(ResultType.Normal, BooleanObject.GetInstance(BooleanObject.ToBoolean(that)).AsString)), 0);
			// Each chained assignment stores one function instance under both the plain key and
			// the "Math$" key. The prototype forms wrap the same bodies as the type-level
			// functions but declare one argument fewer: 1 for and, or and xor, and 0 for not,
			// against 2 and 1 on the type.
			prototype["and"] = prototype["Math$and"] = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(BooleanObject.And), 1);
			prototype["or"]  = prototype["Math$or"]  = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(BooleanObject.Or),  1);
			prototype["xor"] = prototype["Math$xor"] = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(BooleanObject.Xor), 1);
			prototype["not"] = prototype["Math$not"] = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(BooleanObject.Not), 0);
		}

		/// <summary>
		/// Number holds the generic operator bodies. Real and Complex later store keys of the same
		/// names on their own prototypes, which lie closer on their values' chains.
		/// </summary>
		private void InitNumberType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.NumberType;
			ScriptObject prototype = bec.NumberPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Number");

			// Unary hooks ($plus, $increment, $decrement, $reciprocal) declare 0 arguments, and
			// binary hooks declare 1.
			prototype["$plus"]           = new InternalCallableObject(funcProto, new FunctionBody(Operation.Identity), 0);
			prototype["$increment"]      = new InternalCallableObject(funcProto, new FunctionBody(Operation.Increment), 0);
			prototype["$decrement"]      = new InternalCallableObject(funcProto, new FunctionBody(Operation.Decrement), 0);
			prototype["$reciprocal"]     = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberReciprocal), 0);
			prototype["$add"]            = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberAdd), 1);
			prototype["$subtract"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberSubtract), 1);
			prototype["$multiply"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberMultiply), 1);
			prototype["$juxtapose"]      = new InternalCallableObject(funcProto, new FunctionBody(Operation.Juxtapose), 1);
			prototype["$power"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberPower), 1);
			prototype["$divide"]         = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberDivide), 1);
			prototype["$quotient"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberQuotient), 1);
			prototype["$mod"]            = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberMod), 1);
			prototype["$less"]           = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberLess), 1);
			prototype["$lessEqual"]      = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberLessEqual), 1);
			prototype["$greater"]        = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberGreater), 1);
			prototype["$greaterEqual"]   = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberGreaterEqual), 1);
			prototype["$equal"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.NumberEqual), 1);
			prototype["toString"]        = new InternalCallableObject(funcProto, new FunctionBody(ScriptObject.ToStringDirect), 0);

			// Math$zero and Math$one are plain values, not functions: the shared IntegerObject
			// constants. Every number kind therefore gets the integer zero and one here unless a
			// closer prototype stores its own.
			prototype["Math$zero"]       = IntegerObject.Zero;
			prototype["Math$one"]        = IntegerObject.One;
			// Each mathematical function is stored twice, as a "$get$" property getter and under a
			// "Math$" key, using one instance. It declares 0 arguments because the receiver is its
			// only input.
			prototype["$get$abs"] = prototype["Math$abs"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Abs), 0);
			prototype["$get$abs2"] = prototype["Math$abs2"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Abs2), 0);
			prototype["$get$conj"] = prototype["Math$conj"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Conj), 0);
			prototype["$get$arg"] = prototype["Math$arg"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Arg), 0);
			prototype["$get$sign"] = prototype["Math$sign"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Sign), 0);
			prototype["$get$exp"] = prototype["Math$exp"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Exp), 0);
			prototype["$get$log"] = prototype["Math$log"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Log), 0);
			prototype["$get$sin"] = prototype["Math$sin"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Sin), 0);
			prototype["$get$cos"] = prototype["Math$cos"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Cos), 0);
			prototype["$get$tan"] = prototype["Math$tan"]         = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Tan), 0);
			prototype["$get$asin"] = prototype["Math$asin"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Asin), 0);
			prototype["$get$acos"] = prototype["Math$acos"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Acos), 0);
			prototype["$get$atan"] = prototype["Math$atan"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Atan), 0);
			prototype["$get$sinh"] = prototype["Math$sinh"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Sinh), 0);
			prototype["$get$cosh"] = prototype["Math$cosh"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Cosh), 0);
			prototype["$get$tanh"] = prototype["Math$tanh"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Tanh), 0);
			prototype["$get$asinh"] = prototype["Math$asinh"]     = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Asinh), 0);
			prototype["$get$acosh"] = prototype["Math$acosh"]     = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Acosh), 0);
			prototype["$get$atanh"] = prototype["Math$atanh"]     = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Atanh), 0);
			prototype["$get$floor"] = prototype["Math$floor"]     = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Floor), 0);
			prototype["$get$ceil"] = prototype["Math$ceil"]       = new InternalCallableObject(funcProto, new FunctionBody(NumberObject.Ceil), 0);
		}

		/// <summary>
		/// Real stores Real-specific arithmetic and comparisons, and adds $minus, which
		/// NumberPrototype lacks. $plus, $increment, $decrement, $juxtapose, $quotient and $mod are
		/// not stored here and stay with NumberPrototype.
		/// </summary>
		private void InitRealType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.RealType;
			ScriptObject prototype = bec.RealPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Real");

			prototype["$minus"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealMinus), 0);
			prototype["$reciprocal"]     = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealReciprocal), 0);
			prototype["$add"]            = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealAdd), 1);
			prototype["$subtract"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealSubtract), 1);
			prototype["$multiply"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealMultiply), 1);
			prototype["$divide"]         = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealDivide), 1);
			prototype["$power"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealPower), 1);			
			prototype["$less"]           = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealLess), 1);
			prototype["$lessEqual"]      = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealLessEqual), 1);
			prototype["$greater"]        = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealGreater), 1);
			prototype["$greaterEqual"]   = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealGreaterEqual), 1);
			prototype["$equal"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.RealEqual), 1);

			// Math$re reuses the Identity body, the same one Number uses for $plus.
			prototype["Math$re"] = new InternalCallableObject(funcProto, new FunctionBody(Operation.Identity), 0);

		}

		/// <summary>
		/// Integer offers the bitwise and shift operations twice: as two-argument functions on the
		/// type and as one-argument prototype forms. and, or, xor and not also get "Math$" aliases,
		/// but shiftLeft and shiftRight do not.
		/// </summary>
		private void InitIntegerType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.IntegerType;
			ScriptObject prototype = bec.IntegerPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Integer");

			// These are Integer constants, the same objects that NumberPrototype uses for
			// Math$zero and Math$one.
			type["zero"]       = IntegerObject.Zero;
			type["one"]        = IntegerObject.One;

			type["and"]        = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.And), 2);
			type["or"]         = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.Or), 2);
			type["xor"]        = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.Xor), 2);
			type["not"]        = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.Not), 1);
			type["shiftLeft"]  = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.ShiftLeft), 2);
			type["shiftRight"] = new InternalCallableObject(funcProto, new FunctionBody(IntegerObject.ShiftRight), 2);

			prototype["$quotient"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.IntegerQuotient), 1);
			prototype["$mod"]            = new InternalCallableObject(funcProto, new FunctionBody(Operation.IntegerMod), 1);
			prototype["and"] = prototype["Math$and"]           = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.And), 1);
			prototype["or"] = prototype["Math$or"]             = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.Or),  1);
			prototype["xor"] = prototype["Math$xor"]           = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.Xor), 1);
			prototype["not"] = prototype["Math$not"]           = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.Not), 0);
			prototype["shiftLeft"]  = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.ShiftLeft), 1);
			prototype["shiftRight"] = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(IntegerObject.ShiftRight), 1);
		}

		/// <summary>
		/// Rational gets only its two constants; nothing is stored on its prototype here, so its
		/// values rely on RealPrototype and NumberPrototype above it.
		/// </summary>
		private void InitRationalType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.RationalType;
			ScriptObject prototype = bec.RationalPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Rational");

			type["zero"]       = RationalObject.Zero;
			type["one"]        = RationalObject.One;
		}

		/// <summary>
		/// Float exposes precision reads as "$get$" property getters, but the writes are ordinary
		/// methods, setAbsPrec and setRelPrec, rather than "$set$" keys.
		/// </summary>
		private void InitFloatType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.FloatType;
			ScriptObject prototype = bec.FloatPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Float");

			type["zero"]       = FloatObject.Zero;
			type["one"]        = FloatObject.One;

			prototype["$get$absPrec"] = new InternalCallableObject(funcProto, new FunctionBody(FloatObject.GetAbsPrec), 0);
			prototype["$get$relPrec"] = new InternalCallableObject(funcProto, new FunctionBody(FloatObject.GetRelPrec), 0);
			prototype["setAbsPrec"] = new InternalCallableObject(funcProto, new FunctionBody(FloatObject.SetAbsPrec), 1);
			prototype["setRelPrec"] = new InternalCallableObject(funcProto, new FunctionBody(FloatObject.SetRelPrec), 1);
		}

		/// <summary>
		/// Complex stores its own arithmetic and $equal, but no ordering keys such as $less are
		/// stored on ComplexPrototype.
		/// </summary>
		private void InitComplexType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.ComplexType;
			ScriptObject prototype = bec.ComplexPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"] = prototype;
			type["name"] = new StringObject("Complex");

			type["zero"]         = ComplexObject.Zero;
			type["one"]          = ComplexObject.One;
			// Besides zero and one, the type holds the imaginary unit under "i".
			type["i"]            = ComplexObject.ImaginaryUnit;

			prototype["$minus"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexMinus), 0);
			prototype["$reciprocal"]     = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexReciprocal), 0);
			prototype["$add"]            = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexAdd), 1);
			prototype["$subtract"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexSubtract), 1);
			prototype["$multiply"]       = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexMultiply), 1);
			prototype["$divide"]         = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexDivide), 1);
			prototype["$power"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexPower), 1);			
			prototype["$equal"]          = new InternalCallableObject(funcProto, new FunctionBody(Operation.ComplexEqual), 1);
		}

		/// <summary>
		/// The Infinity type carries three singletons, two signed and one complex; its prototype
		/// defines only $minus.
		/// </summary>
		private void InitInfinityType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.InfinityType;
			ScriptObject prototype = bec.InfinityPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]      = prototype;
			type["name"] = new StringObject("Infinity");

			type["positiveInfinity"] = SignedInfinityObject.PositiveInfinity;
			type["negativeInfinity"] = SignedInfinityObject.NegativeInfinity;
			type["complexInfinity"]  = ComplexInfinityObject.ComplexInfinity;

			prototype["$minus"] = new InternalCallableObject(funcProto, new FunctionBody(Operation.InfinityMinus), 0);
		}

		/// <summary>
		/// NaN's $minus uses Identity, the same body that Number uses for $plus.
		/// </summary>
		private void InitNaNType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.NaNType;
			ScriptObject prototype = bec.NaNPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("NaN");

			type["nan"]        = NaNObject.NaN;

			prototype["$minus"] = new InternalCallableObject(funcProto, new FunctionBody(Operation.Identity), 0);
		}

		/// <summary>
		/// Interval gets two enumeration methods. The min and max accessors that CreateNewContext
		/// reads back later are not stored here.
		/// </summary>
		private void InitIntervalType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.IntervalType;
			ScriptObject prototype = bec.IntervalPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]    = prototype;
			type["name"] = new StringObject("Interval");

			prototype["getEnum"] = new InternalCallableObject(funcProto, new FunctionBody(IntervalObject.GetEnum), 0);
			prototype["getRevEnum"] = new InternalCallableObject(funcProto, new FunctionBody(IntervalObject.GetRevEnum), 0);
		}

		/// <summary>
		/// MathObject collects free functions: e and pi as getters, log and atan with one declared
		/// argument, and sum and prod. and, or, xor and not are built from a name string and an
		/// argument count instead of a body; these names match the "Math$" keys stored on the
		/// Boolean and Integer prototypes.
		/// </summary>
		private void InitMathObject(BaseExecutionContext bec)
		{
			ScriptObject mathObject = bec.MathObject;
			ScriptObject funcProto = bec.FunctionPrototype;

			mathObject["$get$e"]               = new InternalCallableObject(funcProto, new FunctionBody(MathObject.GetE), 0);
			mathObject["$get$pi"]              = new InternalCallableObject(funcProto, new FunctionBody(MathObject.GetPi), 0);

			mathObject["log"]        = new InternalCallableObject(funcProto, new FunctionBody(MathObject.Log), 1);
			mathObject["atan"]       = new InternalCallableObject(funcProto, new FunctionBody(MathObject.Atan), 1);

			// sum and prod are the only entries in this method created without an argument count.
			mathObject["sum"]        = new InternalCallableObject(funcProto, new FunctionBody(OperatorFunction.Sum));
			mathObject["prod"]       = new InternalCallableObject(funcProto, new FunctionBody(OperatorFunction.Prod));

			mathObject["and"]       = new DynamicShiftingFunctionObject(funcProto, "and", 2);
			mathObject["or"]        = new DynamicShiftingFunctionObject(funcProto, "or", 2);
			mathObject["xor"]       = new DynamicShiftingFunctionObject(funcProto, "xor", 2);
			mathObject["not"]       = new DynamicShiftingFunctionObject(funcProto, "not", 1);
		}

		/// <summary>
		/// The String prototype stores $equal and $unequal as inline lambdas. Each lambda first
		/// checks that exactly one argument was passed.
		/// </summary>
		private void InitStringType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.StringType;
			ScriptObject prototype = bec.StringPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("String");

			prototype["$equal"] = new InternalCallableObject(funcProto, new FunctionBody((ExecutionContext context, ScriptObject that, ScriptObject[] args) => {
				// With zero, two or more arguments, the lambda returns a thrown
				// NumberOfArgumentsError, found through the context's BaseContext, instead of
				// comparing.
				if (args.Length != 1) {
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
				}

				// The "as" casts turn any non-string operand into null, so comparing with a
				// non-string gives False without an error. For example, with "a" and 1, asStrArg
				// is null and the result is False.
				StringObject asStrThat = that     as StringObject;
				StringObject asStrArg  = args[0] as StringObject;

				return new Result(ResultType.Normal, BooleanObject.GetInstance(asStrThat != null && asStrArg != null && asStrThat.Value == asStrArg.Value));
			}
			), 1);

			prototype["$unequal"] = new InternalCallableObject(funcProto, new FunctionBody((ExecutionContext context, ScriptObject that, ScriptObject[] args) => {
				if (args.Length != 1) {
					return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
				}

				StringObject asStrThat = that     as StringObject;
				StringObject asStrArg  = args[0] as StringObject;

				// The exact negation of $equal: True whenever either side is not a string or the
				// Value properties differ. For example, "a" and 1 give True.
				return new Result(ResultType.Normal, BooleanObject.GetInstance(asStrThat == null || asStrArg == null || asStrThat.Value != asStrArg.Value));
			}
			), 1);

			// $add is the only native string operator besides the comparisons. toString reuses
			// Identity.
			prototype["$add"] = new InternalCallableObject(funcProto, new FunctionBody(StringObject.Add), 1);

			prototype["toString"] = new InternalCallableObject(funcProto, new FunctionBody(Operation.Identity), 0);
		}

		/// <summary>
		/// prototype and funcProto are the same object here. The members stored below therefore
		/// also reach every native function created with FunctionPrototype, including these
		/// functions themselves.
		/// </summary>
		private void InitFunctionType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.FunctionType;
			ScriptObject prototype = bec.FunctionPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Function");

			// id and compose live on the type, with 1 and 2 declared arguments. $juxtapose,
			// toString and the code getter are stored on the prototype that all functions share.
			type["id"]      = new InternalCallableObject(funcProto, new FunctionBody(FunctionObject.Identity), 1);
			type["compose"] = new InternalCallableObject(funcProto, new FunctionBody(FunctionObject.Compose), 2);
			prototype["$juxtapose"] = new InternalCallableObject(funcProto, new FunctionBody(FunctionObject.Juxtapose), 1);
			prototype["toString"] = new InternalCallableObject(funcProto, new FunctionBody(FunctionObject.ToString), 0);
			prototype["$get$code"] = new InternalCallableObject(funcProto, new FunctionBody(FunctionObject.GetCode), 0);
		}

		/// <summary>
		/// Enum gets only prototype and name. Interval, List and Tensor prototypes all descend from
		/// EnumPrototype, so anything stored on it is shared by all three.
		/// </summary>
		private void InitEnumType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.EnumType;
			ScriptObject prototype = bec.EnumPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Enum");
		}

		private void InitListType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.ListType;
			ScriptObject prototype = bec.ListPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("List");

			// "of" is created without an argument count, unlike concat, which declares 2.
			type["of"]   = new InternalCallableObject(funcProto, new FunctionBody(ListObject.NewListOfArgs));

			type["concat"]   = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Concat), 2);

			// count and isReadOnly are accessor pairs with 0-argument getters and 1-argument
			// setters, both handled by ListObject.
			prototype["$get$count"]    = new InternalCallableObject(funcProto, new FunctionBody(ListObject.GetCount), 0);
			prototype["$set$count"]    = new InternalCallableObject(funcProto, new FunctionBody(ListObject.SetCount), 1);
			prototype["$get$isReadOnly"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.GetIsReadOnly), 0);
			prototype["$set$isReadOnly"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.SetIsReadOnly), 1);
			prototype["insert"]  = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Insert), 2);
			// The chained assignments make append and push one function instance, and likewise
			// prepend and unshift.
			prototype["append"]  = prototype["push"]    = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Append), 1);
			prototype["prepend"] = prototype["unshift"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Prepend), 1);
			prototype["pop"]     = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Pop), 0);
			prototype["shift"]   = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Shift), 0);
			prototype["reverse"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.Reverse), 0);
			// The prototype concat wraps the same body as the type-level concat but declares 1
			// argument instead of 2.
			prototype["concat"]  = new StaticUnshiftingFunctionObject(funcProto, new FunctionBody(ListObject.Concat), 1);

			prototype["findIndex"]     = new InternalCallableObject(funcProto, new FunctionBody(ListObject.FindIndex), 1);
			prototype["findLastIndex"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.FindLastIndex), 1);

			prototype["getEnum"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.GetEnum), 0);
			prototype["getCyclicEnum"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.GetCyclicEnum), 0);

			prototype["toString"] = new InternalCallableObject(funcProto, new FunctionBody(ListObject.ToString), 0);

		}

		/// <summary>
		/// Tensor stores its own versions of the Number operator hooks, including $quotient, $mod
		/// and $juxtapose, and adds map, contractWith (3 declared arguments) and copy.
		/// </summary>
		private void InitTensorType(BaseExecutionContext bec)
		{
			ScriptObject type = bec.TensorType;
			ScriptObject prototype = bec.TensorPrototype;
			ScriptObject funcProto = bec.FunctionPrototype;

			type["prototype"]  = prototype;
			type["name"] = new StringObject("Tensor");

			prototype["$get$count"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.GetCount), 0);
			// The count and dims setter keys hold the Boolean False object rather than a callable,
			// unlike List, whose count setter is a function. isReadOnly still has a callable
			// setter.
			prototype["$set$count"] = BooleanObject.False;
			prototype["$get$dims"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.GetDims), 0);
			prototype["$set$dims"] = BooleanObject.False;
			prototype["$get$isReadOnly"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.GetIsReadOnly), 0);
			prototype["$set$isReadOnly"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.SetIsReadOnly), 1);
			
			prototype["map"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Map), 1);
			prototype["contractWith"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.ContractWith), 3);

			// Unary hooks ($plus, $increment, $minus, $decrement, $reciprocal) declare 0 arguments
			// and binary hooks declare 1, the same split used on NumberPrototype.
			prototype["$plus"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Plus), 0);
			prototype["$add"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Add), 1);
			prototype["$increment"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Increment), 0);
			prototype["$minus"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Minus), 0);
			prototype["$subtract"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Subtract), 1);
			prototype["$decrement"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Decrement), 0);
			prototype["$multiply"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Multiply), 1);
			prototype["$reciprocal"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Reciprocal), 0);
			prototype["$divide"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Divide), 1);
			prototype["$quotient"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Quotient), 1);
			prototype["$mod"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Mod), 1);
			prototype["$power"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Power), 1);
			prototype["$less"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Less), 1);
			prototype["$greater"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Greater), 1);
			prototype["$lessEqual"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.LessEqual), 1);
			prototype["$greaterEqual"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.GreaterEqual), 1);
			prototype["$equal"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Equal), 1);
			prototype["$juxtapose"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Juxtapose), 1);
			prototype["copy"]  = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.Copy), 0);
			prototype["toString"] = new InternalCallableObject(funcProto, new FunctionBody(TensorObject.ToString), 0);
		}

		/// <summary>
		/// Builds the error prototypes as a tree under ObjectPrototype. TypeError has the children
		/// NotExists, NotAssignable, NotDeletable and NotCallable; ArgumentError has
		/// NumberOfArgumentsError; UnsupportedOperationError has ReadOnlyError; OutOfRange,
		/// Dimension, Calculation, Overflow and Syntax sit directly under Error. Each parent is
		/// assigned before its children read it, so reordering these pairs would read a parent
		/// before it is set.
		/// </summary>
		private void InitErrorTypes(BaseExecutionContext bec)
		{
			ScriptObject typePrototype = bec.TypePrototype;

			// All error prototypes are created per context, so error objects from one context
			// share no prototype with another context's.
			bec.ErrorPrototype           = new NormalObject(bec.ObjectPrototype);
			// The prototype created on the line above is passed in and receives its default
			// description inside CreateErrorType.
			bec.ErrorType                = this.CreateErrorType(typePrototype, bec.ErrorPrototype,           "Error",                   Resources.ErrorProtoDefaultMsg);

			bec.TypeErrorPrototype       = new NormalObject(bec.ErrorPrototype);
			bec.TypeErrorType            = this.CreateErrorType(typePrototype, bec.TypeErrorPrototype,       "TypeError",               Resources.ErrorProtoTypeDefaultMsg);

			bec.NotExistsErrorPrototype  = new NormalObject(bec.TypeErrorPrototype);
			bec.NotExistsErrorType       = this.CreateErrorType(typePrototype, bec.NotExistsErrorPrototype,  "NotExistsError",          Resources.ErrorProtoNotExistsDefaultMsg);

			bec.NotAssignableErrorPrototype = new NormalObject(bec.TypeErrorPrototype);
			bec.NotAssignableErrorType   = this.CreateErrorType(typePrototype, bec.NotAssignableErrorPrototype, "NotAssignableError",    Resources.ErrorProtoNotAssignableDefaultMsg);

			bec.NotDeletableErrorPrototype = new NormalObject(bec.TypeErrorPrototype);
			bec.NotDeletableErrorType    = this.CreateErrorType(typePrototype, bec.NotDeletableErrorPrototype, "NotDeletableError",    Resources.ErrorProtoNotDeletableDefaultMsg);

			bec.NotCallableErrorPrototype = new NormalObject(bec.TypeErrorPrototype);
			bec.NotCallableErrorType     = this.CreateErrorType(typePrototype, bec.NotCallableErrorPrototype,  "NotCallableError",     Resources.ErrorProtoNotCallableDefaultMsg);

			bec.OutOfRangeErrorPrototype = new NormalObject(bec.ErrorPrototype);
			bec.OutOfRangeErrorType      = this.CreateErrorType(typePrototype, bec.OutOfRangeErrorPrototype,  "OutOfRangeError",        Resources.ErrorProtoOutOfRangeDefaultMsg);

			bec.ArgumentErrorPrototype   = new NormalObject(bec.ErrorPrototype);
			bec.ArgumentErrorType        = this.CreateErrorType(typePrototype, bec.ArgumentErrorPrototype,  "ArgumentError",            Resources.ErrorProtoArgumentDefaultMsg);

			// This is the prototype the String $equal and $unequal lambdas throw. Those lambdas
			// read it at call time through context.BaseContext rather than capturing it here.
			bec.NumberOfArgumentsErrorPrototype = new NormalObject(bec.ArgumentErrorPrototype);
			bec.NumberOfArgumentsErrorType = this.CreateErrorType(typePrototype, bec.NumberOfArgumentsErrorPrototype,  "NumberOfArgumentsError",     Resources.ErrorProtoNumOfArgsDefaultMsg);

			bec.UnsupportedOperationErrorPrototype = new NormalObject(bec.ErrorPrototype);
			bec.UnsupportedOperationErrorType = this.CreateErrorType(typePrototype, bec.UnsupportedOperationErrorPrototype,  "UnsupportedOperationError",  Resources.ErrorProtoUnsupportedDefaultMsg);

			bec.ReadOnlyErrorPrototype = new NormalObject(bec.UnsupportedOperationErrorPrototype);
			bec.ReadOnlyErrorType = this.CreateErrorType(typePrototype, bec.ReadOnlyErrorPrototype,  "ReadOnlyError",  Resources.ErrorProtoReadOnlyDefaultMsg);

			bec.DimensionErrorPrototype  = new NormalObject(bec.ErrorPrototype);
			bec.DimensionErrorType       = this.CreateErrorType(typePrototype, bec.DimensionErrorPrototype,  "DimensionError",         Resources.ErrorProtoDimensionDefaultMsg);

			bec.CalculationErrorPrototype = new NormalObject(bec.ErrorPrototype);
			bec.CalculationErrorType = this.CreateErrorType(typePrototype, bec.CalculationErrorPrototype,  "CalculationError",  Resources.ErrorProtoCalculationDefaultMsg);

			bec.OverflowErrorPrototype   = new NormalObject(bec.ErrorPrototype);
			bec.OverflowErrorType        = this.CreateErrorType(typePrototype, bec.OverflowErrorPrototype,  "OverflowError",           Resources.ErrorProtoOverflowDefaultMsg);

			bec.SyntaxErrorPrototype     = new NormalObject(bec.ErrorPrototype);
			bec.SyntaxErrorType          = this.CreateErrorType(typePrototype, bec.SyntaxErrorPrototype,  "SyntaxError",           Resources.ErrorProtoSyntaxDefaultMsg);

		}

		/// <summary>
		/// Builds one callable error type. Calling it ignores both the receiver and the arguments
		/// and returns a fresh NormalObject whose prototype is errorPrototype. The new error
		/// therefore has no description of its own and finds the default one level up.
		/// </summary>
		private ScriptObject CreateErrorType(ScriptObject typePrototype, ScriptObject errorPrototype, string name, string defaultDescription)
		{
			// The description string object is created once per error type, not once per error
			// instance.
			ScriptObject defaultDescriptionObj = new StringObject(defaultDescription);

			ScriptObject type = new InternalCallableObject(
				typePrototype,
				new FunctionBody((ExecutionContext context, ScriptObject that, ScriptObject[] arg) => new Result(ResultType.Normal, new NormalObject(errorPrototype)))
			);

			// Uses the same prototype and name pattern as the built-in types. The type object's
			// own prototype is typePrototype, so error types also reach isTypeOf.
			type["prototype"] = errorPrototype;
			type["name"] = new StringObject(name);

			// description is written on the prototype, not on the type, so it applies to the
			// objects the type returns when called.
			errorPrototype["description"] = defaultDescriptionObj;

			return type;
		}


		#endregion
		#endregion
	}
}
