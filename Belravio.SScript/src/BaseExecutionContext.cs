using System;
using System.Collections.Generic;
using Belravio.SScript.Objects;
using Belravio.SScript.Properties;

namespace Belravio.SScript
{
	/// <summary>
	/// S-Script における 基底実行コンテキスト を所有します。
	/// </summary>
	[Serializable]
	public sealed class BaseExecutionContext : ExecutionContext
	{
		/// <summary>
		/// 再帰参照を含むオブジェクトのインスペクションを行ったときに再帰参照を指し示す識別子の書式を現します。
		/// </summary>
		public const string RecursionObjectReplacementFormat = "#{0}";

		#region スコープ変数
		/// <summary>
		/// Every type setter below writes into this domain, so it must be assigned before any of
		/// them runs or the indexer call fails.
		/// </summary>
		private ScriptObject builtinVariableDomain;

		/// <summary>
		/// <c>Object</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <returns><c>Object</c> 型のオブジェクト。</returns>
		public ScriptObject ObjectType
		{
			get { return objectType; }
			internal set
			{
				// The setter updates both the field and the script-visible variable of the same
				// name, so scripts and host code see the same object. Prototype setters further
				// down only update their field.
				this.builtinVariableDomain["Object"] = this.objectType = value;
			}
		}
		private ScriptObject objectType;

		/// <summary>
		/// <c>Type</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Type</c> 型のオブジェクト。</value>
		public ScriptObject TypeType
		{
			get { return this.typeType; }
			internal set { this.builtinVariableDomain["Type"] = this.typeType = value; }
		}
		private ScriptObject typeType;

		/// <summary>
		/// <c>Void</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Void</c> 型のオブジェクト。</value>
		public ScriptObject VoidType
		{
			get { return this.voidType; }
			internal set { this.builtinVariableDomain["Void"] = this.voidType = value; }
		}
		private ScriptObject voidType;

		/// <summary>
		/// <c>Null</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Null</c> 型のオブジェクト。</value>
		public ScriptObject NullType
		{
			get { return nullType; }
			internal set { this.builtinVariableDomain["Null"] = this.nullType = value; }
		}
		private ScriptObject nullType;

		/// <summary>
		/// <c>Boolean</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Boolean</c> 型のオブジェクト。</value>
		public ScriptObject BooleanType
		{
			get { return this.booleanType; }
			internal set { this.builtinVariableDomain["Boolean"] = this.booleanType = value; }
		}
		private ScriptObject booleanType;

		/// <summary>
		/// <c>Number</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Number</c> 型のオブジェクト。</value>
		public ScriptObject NumberType
		{
			get { return numberType; }
			internal set { this.builtinVariableDomain["Number"] = this.numberType = value; }
		}
		private ScriptObject numberType;

		/// <summary>
		/// <c>Real</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Real</c> 型のオブジェクト。</value>
		public ScriptObject RealType
		{
			get { return this.realType; }
			internal set { this.builtinVariableDomain["Real"] = this.realType = value; }
		}
		private ScriptObject realType;

		/// <summary>
		/// <c>Integer</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Integer</c> 型のオブジェクト。</value>
		public ScriptObject IntegerType
		{
			get { return this.integerType; }
			internal set { this.builtinVariableDomain["Integer"] = this.integerType = value; }
		}
		private ScriptObject integerType;

		/// <summary>
		/// <c>Rational</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Rational</c> 型のオブジェクト。</value>
		public ScriptObject RationalType
		{
			get { return this.rationalType; }
			internal set { this.builtinVariableDomain["Rational"] = this.rationalType = value; }
		}
		private ScriptObject rationalType;

		/// <summary>
		/// <c>Float</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Float</c> 型のオブジェクト。</value>
		public ScriptObject FloatType
		{
			get { return this.floatType; }
			internal set { this.builtinVariableDomain["Float"] = this.floatType = value; }
		}
		private ScriptObject floatType;

		/// <summary>
		/// <c>Complex</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Complex</c> 型のオブジェクト。</value>
		public ScriptObject ComplexType
		{
			get { return this.complexType; }
			internal set { this.builtinVariableDomain["Complex"] = this.complexType = value; }
		}
		private ScriptObject complexType;

		/// <summary>
		/// <c>Infinity</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Infinity</c> 型のオブジェクト。</value>
		public ScriptObject InfinityType
		{
			get { return this.infinityType; }
			internal set { this.builtinVariableDomain["Infinity"] = this.infinityType = value; }
		}
		private ScriptObject infinityType;

		/// <summary>
		/// <c>NaN</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NaN</c> 型のオブジェクト。</value>
		public ScriptObject NaNType
		{
			get { return this.nanType; }
			internal set { this.builtinVariableDomain["NaN"] = this.nanType = value; }
		}
		private ScriptObject nanType;

		/// <summary>
		/// <c>Interval</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Interval</c> 型のオブジェクト。</value>
		public ScriptObject IntervalType
		{
			get { return this.intervalType; }
			internal set { this.builtinVariableDomain["Interval"] = this.intervalType = value; }
		}
		private ScriptObject intervalType;

		/// <summary>
		/// <c>Math</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <returns><c>Math</c> オブジェクト。</returns>
		public ScriptObject MathObject
		{
			get { return this.mathObject; }
			internal set { this.builtinVariableDomain["Math"] = this.mathObject = value; }
		}
		private ScriptObject mathObject;

		/// <summary>
		/// <c>String</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>String</c> 型のオブジェクト。</value>
		public ScriptObject StringType
		{
			get { return this.stringType; }
			internal set { this.builtinVariableDomain["String"] = this.stringType = value; }
		}
		private ScriptObject stringType;

		/// <summary>
		/// <c>Function</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Function</c> 型のオブジェクト。</value>
		public ScriptObject FunctionType
		{
			get { return this.functionType; }
			internal set { this.builtinVariableDomain["Function"] = this.functionType = value; }
		}
		private ScriptObject functionType;

		/// <summary>
		/// <c>Enum</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Enum</c> 型のオブジェクト。</value>
		public ScriptObject EnumType
		{
			get { return this.enumType; }
			internal set { this.builtinVariableDomain["Enum"] = this.enumType = value; }
		}
		private ScriptObject enumType;

		/// <summary>
		/// <c>List</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>List</c> 型のオブジェクト。</value>
		public ScriptObject ListType
		{
			get { return this.listType; }
			internal set { this.builtinVariableDomain["List"] = this.listType = value; }
		}
		private ScriptObject listType;

		/// <summary>
		/// <c>Tensor</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Tensor</c> 型のオブジェクト。</value>
		public ScriptObject TensorType
		{
			get { return this.tensorType; }
			internal set { this.builtinVariableDomain["Tensor"] = this.tensorType = value; }
		}
		private ScriptObject tensorType;

		/// <summary>
		/// <c>Error</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Error</c> 型のオブジェクト。</value>
		public ScriptObject ErrorType
		{
			get { return this.errorType; }
			internal set { this.builtinVariableDomain["Error"] = this.errorType = value; }
		}
		private ScriptObject errorType;

		/// <summary>
		/// <c>TypeError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>TypeError</c> 型のオブジェクト。</value>
		public ScriptObject TypeErrorType
		{
			get { return typeErrorType; }
			internal set { this.builtinVariableDomain["TypeError"] = this.typeErrorType = value; }
		}
		private ScriptObject typeErrorType;

		/// <summary>
		/// <c>NotExistsError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotExistsError</c> 型のオブジェクト。</value>
		public ScriptObject NotExistsErrorType
		{
			get { return this.notExistsErrorType; }
			internal set { this.builtinVariableDomain["NotExistsError"] = this.notExistsErrorType = value; }
		}
		private ScriptObject notExistsErrorType;

		/// <summary>
		/// <c>NotAssignableError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotAssignableError</c> 型のオブジェクト。</value>
		public ScriptObject NotAssignableErrorType
		{
			get { return this.notAssignableErrorType; }
			internal set { this.builtinVariableDomain["NotAssignableError"] = this.notAssignableErrorType = value; }
		}
		private ScriptObject notAssignableErrorType;

		/// <summary>
		/// <c>NotDeletableError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotDeletableError</c> 型のオブジェクト。</value>
		public ScriptObject NotDeletableErrorType
		{
			get { return this.notDeletableErrorType; }
			internal set { this.builtinVariableDomain["NotDeletableError"] = this.notDeletableErrorType = value; }
		}
		private ScriptObject notDeletableErrorType;

		/// <summary>
		/// <c>NotCallableError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotCallableError</c> 型のオブジェクト。</value>
		public ScriptObject NotCallableErrorType
		{
			get { return this.notCallableErrorType; }
			internal set { this.builtinVariableDomain["NotCallableError"] = this.notCallableErrorType = value; }
		}
		private ScriptObject notCallableErrorType;

		/// <summary>
		/// <c>OutOfRangeError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>OutOfRangeError</c> 型のオブジェクト。</value>
		public ScriptObject OutOfRangeErrorType
		{
			get { return this.outOfRangeErrorType; }
			internal set { this.builtinVariableDomain["OutOfRangeError"] = this.outOfRangeErrorType = value; }
		}
		private ScriptObject outOfRangeErrorType;

		/// <summary>
		/// <c>ArgumentError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>ArgumentError</c> 型のオブジェクト。</value>
		public ScriptObject ArgumentErrorType
		{
			get { return this.argumentErrorType; }
			internal set { this.builtinVariableDomain["ArgumentError"] = this.argumentErrorType = value; }
		}
		private ScriptObject argumentErrorType;

		/// <summary>
		/// <c>NumberOfArgumentsError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NumberOfArgumentsError</c> 型のオブジェクト。</value>
		public ScriptObject NumberOfArgumentsErrorType
		{
			get { return this.numberOfArgumentsErrorType; }
			internal set { this.builtinVariableDomain["NumberOfArgumentsError"] = this.numberOfArgumentsErrorType = value; }
		}
		private ScriptObject numberOfArgumentsErrorType;

		/// <summary>
		/// <c>UnsupportedOperationError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>UnsupportedOperationError</c> 型のオブジェクト。</value>
		public ScriptObject UnsupportedOperationErrorType
		{
			get { return this.unsupportedOperationErrorType; }
			internal set { this.builtinVariableDomain["UnsupportedOperationError"] = this.unsupportedOperationErrorType = value; }
		}
		private ScriptObject unsupportedOperationErrorType;

		/// <summary>
		/// <c>ReadOnlyError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>ReadOnlyError</c> 型のオブジェクト。</value>
		public ScriptObject ReadOnlyErrorType
		{
			get { return this.readOnlyErrorType; }
			internal set { this.builtinVariableDomain["ReadOnlyError"] = this.readOnlyErrorType = value; }
		}
		private ScriptObject readOnlyErrorType;

		/// <summary>
		/// <c>DimensionError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>DimensionError</c> 型のオブジェクト。</value>
		public ScriptObject DimensionErrorType
		{
			get { return this.dimensionErrorType; }
			internal set { this.builtinVariableDomain["DimensionError"] = this.dimensionErrorType = value; }
		}
		private ScriptObject dimensionErrorType;

		/// <summary>
		/// <c>CalculationError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>CalculationError</c> 型のオブジェクト。</value>
		public ScriptObject CalculationErrorType
		{
			get { return this.calculationErrorType; }
			internal set { this.builtinVariableDomain["CalculationError"] = this.calculationErrorType = value; }
		}
		private ScriptObject calculationErrorType;

		/// <summary>
		/// <c>OverflowError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>OverflowError</c> 型のオブジェクト。</value>
		public ScriptObject OverflowErrorType
		{
			get { return overflowErrorType; }
			internal set { this.builtinVariableDomain["OverflowError"] = this.overflowErrorType = value; }
		}
		private ScriptObject overflowErrorType;

		/// <summary>
		/// <c>SyntaxError</c> 型のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>SyntaxError</c> 型のオブジェクト。</value>
		public ScriptObject SyntaxErrorType
		{
			get { return this.syntaxErrorType; }
			internal set { this.builtinVariableDomain["SyntaxError"] = this.syntaxErrorType = value; }
		}
		private ScriptObject syntaxErrorType;

		/// <summary>
		/// S-Script の組み込み変数領域の <see cref="ScriptObject"/> オブジェクトを取得します。
		/// </summary>
		/// <returns><see cref="ScriptObject"/> オブジェクト。</returns>
		public ScriptObject BuiltinVariableDomain
		{
			get { return builtinVariableDomain; }
			internal set { builtinVariableDomain = value; }
		}

		/// <summary>
		/// <c>Object</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <returns><c>Object.prototype</c> オブジェクト。</returns>
		public ScriptObject ObjectPrototype
		{
			get { return objectPrototype; }
			internal set { objectPrototype = value; }
		}
		private ScriptObject objectPrototype;

		/// <summary>
		/// <c>Type</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Type.prototype</c> オブジェクト。</value>
		public ScriptObject TypePrototype
		{
			get { return typePrototype; }
			internal set { typePrototype = value; }
		}
		private ScriptObject typePrototype;

		/// <summary>
		/// <c>Void</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Void.prototype</c> オブジェクト。</value>
		public ScriptObject VoidPrototype
		{
			get { return voidPrototype; }
			internal set { voidPrototype = value; }
		}
		private ScriptObject voidPrototype;

		/// <summary>
		/// <c>Null</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Null.prototype</c> オブジェクト。</value>
		public ScriptObject NullPrototype
		{
			get { return nullPrototype; }
			internal set { nullPrototype = value; }
		}
		private ScriptObject nullPrototype;

		/// <summary>
		/// <c>Boolean</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Boolean.prototype</c> オブジェクト。</value>
		public ScriptObject BooleanPrototype
		{
			get { return booleanPrototype; }
			internal set { booleanPrototype = value; }
		}
		private ScriptObject booleanPrototype;

		/// <summary>
		/// <c>Number</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Number.prototype</c> オブジェクト。</value>
		public ScriptObject NumberPrototype
		{
			get { return numberPrototype; }
			internal set { numberPrototype = value; }
		}
		private ScriptObject numberPrototype;

		/// <summary>
		/// <c>Real</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Real.prototype</c> オブジェクト。</value>
		public ScriptObject RealPrototype
		{
			get { return realPrototype; }
			internal set { realPrototype = value; }
		}
		private ScriptObject realPrototype;

		/// <summary>
		/// <c>Integer</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Integer.prototype</c> オブジェクト。</value>
		public ScriptObject IntegerPrototype
		{
			get { return integerPrototype; }
			internal set { integerPrototype = value; }
		}
		private ScriptObject integerPrototype;

		/// <summary>
		/// <c>Rational</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Rational.prototype</c> オブジェクト。</value>
		public ScriptObject RationalPrototype
		{
			get { return rationalPrototype; }
			internal set { rationalPrototype = value; }
		}
		private ScriptObject rationalPrototype;

		/// <summary>
		/// <c>Float</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Float.prototype</c> オブジェクト。</value>
		public ScriptObject FloatPrototype
		{
			get { return floatPrototype; }
			internal set { floatPrototype = value; }
		}
		private ScriptObject floatPrototype;

		/// <summary>
		/// <c>Complex</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Complex.prototype</c> オブジェクト。</value>
		public ScriptObject ComplexPrototype
		{
			get { return complexPrototype; }
			internal set { complexPrototype = value; }
		}
		private ScriptObject complexPrototype;

		/// <summary>
		/// <c>Infinity</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Infinity.prototype</c> オブジェクト。</value>
		public ScriptObject InfinityPrototype
		{
			get { return infinityPrototype; }
			internal set { infinityPrototype = value; }
		}
		private ScriptObject infinityPrototype;

		/// <summary>
		/// <c>NaN</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NaN.prototype</c> オブジェクト。</value>
		public ScriptObject NaNPrototype
		{
			get { return nanPrototype; }
			internal set { nanPrototype = value; }
		}
		private ScriptObject nanPrototype;

		/// <summary>
		/// <c>Interval</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Interval.prototype</c> オブジェクト。</value>
		public ScriptObject IntervalPrototype
		{
			get { return intervalPrototype; }
			internal set { intervalPrototype = value; }
		}
		private ScriptObject intervalPrototype;

		/// <summary>
		/// <c>String</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <returns><c>String.prototype</c> オブジェクト。</returns>
		public ScriptObject StringPrototype
		{
			get { return stringPrototype; }
			internal set { stringPrototype = value; }
		}
		private ScriptObject stringPrototype;

		/// <summary>
		/// <c>Function</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <returns><c>Function.prototype</c> オブジェクト。</returns>
		public ScriptObject FunctionPrototype
		{
			get { return functionPrototype; }
			internal set { functionPrototype = value; }
		}
		private ScriptObject functionPrototype;

		/// <summary>
		/// <c>Enum</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Enum.prototype</c> オブジェクト。</value>
		public ScriptObject EnumPrototype
		{
			get { return enumPrototype; }
			internal set { enumPrototype = value; }
		}
		private ScriptObject enumPrototype;

		/// <summary>
		/// <c>List</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>List.prototype</c> オブジェクト。</value>
		public ScriptObject ListPrototype
		{
			get { return listPrototype; }
			internal set { listPrototype = value; }
		}
		private ScriptObject listPrototype;

		/// <summary>
		/// <c>Tensor</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Tensor.prototype</c> オブジェクト。</value>
		public ScriptObject TensorPrototype
		{
			get { return tensorPrototype; }
			internal set { tensorPrototype = value; }
		}
		private ScriptObject tensorPrototype;

		/// <summary>
		/// <c>Error</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>Error.prototype</c> オブジェクト。</value>
		public ScriptObject ErrorPrototype
		{
			get { return this.errorPrototype; }
			internal set { this.errorPrototype = value; }
		}
		private ScriptObject errorPrototype;

		/// <summary>
		/// <c>TypeError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>TypeError.prototype</c> オブジェクト。</value>
		public ScriptObject TypeErrorPrototype
		{
			get { return typeErrorPrototype; }
			internal set { typeErrorPrototype = value; }
		}
		private ScriptObject typeErrorPrototype;

		/// <summary>
		/// <c>NotExistsError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotExistsError.prototype</c> オブジェクト。</value>
		public ScriptObject NotExistsErrorPrototype
		{
			get { return notExistsErrorPrototype; }
			internal set { notExistsErrorPrototype = value; }
		}
		private ScriptObject notExistsErrorPrototype;

		/// <summary>
		/// <c>NotAssignableError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotAssignableError.prototype</c> オブジェクト。</value>
		public ScriptObject NotAssignableErrorPrototype
		{
			get { return notAssignableErrorPrototype; }
			internal set { notAssignableErrorPrototype = value; }
		}
		private ScriptObject notAssignableErrorPrototype;

		/// <summary>
		/// <c>NotDeletableError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotDeletableError.prototype</c> オブジェクト。</value>
		public ScriptObject NotDeletableErrorPrototype
		{
			get { return notDeletableErrorPrototype; }
			internal set { notDeletableErrorPrototype = value; }
		}
		private ScriptObject notDeletableErrorPrototype;

		/// <summary>
		/// <c>NotCallableError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NotCallableError.prototype</c> オブジェクト。</value>
		public ScriptObject NotCallableErrorPrototype
		{
			get { return notCallableErrorPrototype; }
			internal set { notCallableErrorPrototype = value; }
		}
		private ScriptObject notCallableErrorPrototype;

		/// <summary>
		/// <c>OutOfRangeError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>OutOfRangeError.prototype</c> オブジェクト。</value>
		public ScriptObject OutOfRangeErrorPrototype
		{
			get { return outOfRangeErrorPrototype; }
			internal set { outOfRangeErrorPrototype = value; }
		}
		private ScriptObject outOfRangeErrorPrototype;

		/// <summary>
		/// <c>ArgumentError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>ArgumentError.prototype</c> オブジェクト。</value>
		public ScriptObject ArgumentErrorPrototype
		{
			get { return argumentErrorPrototype; }
			internal set { argumentErrorPrototype = value; }
		}
		private ScriptObject argumentErrorPrototype;

		/// <summary>
		/// <c>NumberOfArgumentsError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>NumberOfArgumentsError.prototype</c> オブジェクト。</value>
		public ScriptObject NumberOfArgumentsErrorPrototype
		{
			get { return numberOfArgumentsErrorPrototype; }
			internal set { numberOfArgumentsErrorPrototype = value; }
		}
		private ScriptObject numberOfArgumentsErrorPrototype;

		/// <summary>
		/// <c>UnsupportedOperationError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>UnsupportedOperationError.prototype</c> オブジェクト。</value>
		public ScriptObject UnsupportedOperationErrorPrototype
		{
			get { return unsupportedOperationErrorPrototype; }
			internal set { unsupportedOperationErrorPrototype = value; }
		}
		private ScriptObject unsupportedOperationErrorPrototype;

		/// <summary>
		/// <c>ReadOnlyError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>ReadOnlyError.prototype</c> オブジェクト。</value>
		public ScriptObject ReadOnlyErrorPrototype
		{
			get { return readOnlyErrorPrototype; }
			internal set { readOnlyErrorPrototype = value; }
		}
		private ScriptObject readOnlyErrorPrototype;

		/// <summary>
		/// <c>DimensionError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>DimensionError.prototype</c> オブジェクト。</value>
		public ScriptObject DimensionErrorPrototype
		{
			get { return dimensionErrorPrototype; }
			internal set { dimensionErrorPrototype = value; }
		}
		private ScriptObject dimensionErrorPrototype;

		/// <summary>
		/// <c>CalculationError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>CalculationError.prototype</c> オブジェクト。</value>
		public ScriptObject CalculationErrorPrototype
		{
			get { return calculationErrorPrototype; }
			internal set { calculationErrorPrototype = value; }
		}
		private ScriptObject calculationErrorPrototype;

		/// <summary>
		/// <c>OverflowError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>OverflowError.prototype</c> オブジェクト。</value>
		public ScriptObject OverflowErrorPrototype
		{
			get { return overflowErrorPrototype; }
			internal set { overflowErrorPrototype = value; }
		}
		private ScriptObject overflowErrorPrototype;

		/// <summary>
		/// <c>SyntaxError</c> 型の <c>prototype</c> オブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>SyntaxError.prototype</c> オブジェクト。</value>
		public ScriptObject SyntaxErrorPrototype
		{
			get { return syntaxErrorPrototype; }
			internal set { syntaxErrorPrototype = value; }
		}
		private ScriptObject syntaxErrorPrototype;
		#endregion

		/// <summary>
		/// <c>intervalMin</c> 関数のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>intervalMin</c> 関数のオブジェクト。</value>
		public ScriptObject IntervalMinFunction
		{
			get { return intervalMinFunction; }
			internal set { intervalMinFunction = value; }
		}
		private ScriptObject intervalMinFunction;

		/// <summary>
		/// <c>intervalMax</c> 関数のオブジェクトを取得または設定します。
		/// </summary>
		/// <value><c>intervalMax</c> 関数のオブジェクト。</value>
		public ScriptObject IntervalMaxFunction
		{
			get { return intervalMaxFunction; }
			internal set { intervalMaxFunction = value; }
		}
		private ScriptObject intervalMaxFunction;

		private readonly Environment environment;

		/// <summary>
		/// S-Script の実行環境を取得します。
		/// </summary>
		/// <returns>実行環境。</returns>
		public Environment Environment
		{
			get { return environment; }
		}

		/// <summary>
		/// State for cycle detection. The stack holds objects currently being inspected. The
		/// dictionary maps each object found to re-enter itself to an id numbered from 1. All three
		/// are cleared together once the outermost object is left.
		/// </summary>
		private int recursionIdCount;
		private readonly Stack<ScriptObject> recursionStack = new Stack<ScriptObject>();
		private readonly Dictionary<ScriptObject, int> recursionIds = new Dictionary<ScriptObject, int>();

		internal BaseExecutionContext(ScriptObject variableDomain, ScriptObject thisValue, Environment environment)
			: base(variableDomain, thisValue)
		{
			this.environment = environment;
		}

		/// <summary>
		/// 一連のコマンドを順に実行します。
		/// </summary>
		/// <typeparam name="T">このメソッドがコマンドとして受け付ける型。</typeparam>
		/// <param name="list">実行をするコマンドの一連。</param>
		/// <returns>実行をした後に得られた <see cref="Result"/> 構造体。</returns>
		public new Result Execute<T>(IEnumerable<T> list)
			where T : Belravio.SScript.Statements.ExecutorIndependentCommand
		{
			return base.Execute<T>(list);
		}

		/// <summary>
		/// 再帰参照されているオブジェクトを再入場する間の特徴値の取得を開始します。
		/// </summary>
		/// <param name="obj">再帰参照されているオブジェクト。</param>
		/// <returns>オブジェクトを再帰参照しないときは <c>0</c> 。そうでなく、再入場したときはオブジェクトの特徴値。</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> が null のとき。</exception>
		public int EnterRecursion(ScriptObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			// この再帰参照ハンドラに記録があるとき
			int id;
			// An object already given an id returns that same id each time it is met again, so
			// repeated back-references share one marker.
			if (this.recursionIds.TryGetValue(obj, out id))
				return id;

			// 同じオブジェクトが既に再帰参照を行っているとき
			if (this.recursionStack.Contains(obj))
			{
				id = ++this.recursionIdCount;
				this.recursionIds.Add(obj, id);
				return id;
			}

			this.recursionStack.Push(obj);
			return 0;
		}

		/// <summary>
		/// 再帰参照されているオブジェクトからの退出を記録し、特徴値の取得を終了します。
		/// </summary>
		/// <param name="obj">再帰参照されているオブジェクト。</param>
		/// <returns>再入場が重複したオブジェクトの特徴値。そうでないとき 0 。</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj"/> が null のとき。</exception>
		/// <exception cref="ArgumentException">登録した順番が逆順でないとき。</exception>
		/// <exception cref="ArgumentException">スタック上が空のとき。</exception>
		public int LeaveRecursion(ScriptObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			if (this.recursionStack.Count == 0)
				throw new ArgumentException(Resources.BecErrLeaveRecEmptyStack);

			// The pop happens before the check, so a mismatch has already removed an entry. The
			// whole state is then reset so that a later inspection does not start from a corrupt
			// stack.
			if (obj != this.recursionStack.Pop())
			{
				this.ResetRecursionHelper();
				throw new ArgumentException(Resources.BecErrLeaveRecUnmatchedObj);
			}

			int id;
			this.recursionIds.TryGetValue(obj, out id);

			// Ids stay valid while any outer object is still being inspected, and numbering
			// restarts at 1 for the next top-level inspection.
			if (this.recursionStack.Count == 0)
				this.ResetRecursionHelper();

			return id;
		}

		private void ResetRecursionHelper()
		{
			this.recursionStack.Clear();
			this.recursionIds.Clear();
			this.recursionIdCount = 0;
		}
	}
}
