using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Belravio.SMath;
using Belravio.SScript.Expressions;
using Belravio.SScript.Parsing;
using Belravio.SScript.Properties;
using Belravio.SScript.Statements;

namespace Belravio.SScript.Objects
{
	/// <summary>
	/// Represents a reference value, a normal value, a signal which indicates exception or the like.
	/// This class is abstract.
	/// </summary>
	/// <remarks>
	/// Please derive only this library.
	/// </remarks>
	[Serializable]
	public abstract class ScriptData
	{
		internal ScriptData() { }

		/// <summary>
		/// Gets the value of the current script data.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>Result of this execution.</returns>
		public abstract Result GetReferenceValue(ExecutionContext context);
	}

	/// <summary>
	/// Represents a normal object to be evaluated.
	/// </summary>
	/// <remarks>
	/// All objects except error object must be derived from this class.
	/// Please derive only this library.
	/// </remarks>
	[Serializable]
	public abstract class ScriptObject : ScriptData
	{
		internal ScriptObject() { }

		/// <summary>
		/// Static name of <see cref="ObjectObject" />.
		/// </summary>
		public const string TypeNameObject = "Object";

		/// <summary>
		/// Name of member stores the prototype of the current object.
		/// </summary>
		public const string MemberNamePrototype = "$prototype";

		/// <summary>
		/// Name of member stores the bool value indicates whether the current object is immutable.
		/// </summary>
		public const string MemberNameIsImmutable = "$isImmutable";

		/// <summary>
		/// Static array of <see cref="ScriptObject" /> that has no element.
		/// </summary>
		public static readonly ScriptObject[] EmptyArray = new ScriptObject[0];

		/// <summary>
		/// Gets and sets the member of the specified name.
		/// </summary>
		/// <param name="name">Name of the member. This must not be null.</param>
		/// <returns>The member. If the specified member is not found, returns null.</returns>
		[System.Runtime.CompilerServices.IndexerName("Members")]
		public abstract ScriptObject this[string name] { get; set; }

		/// <summary>
		/// Gets the prototype of the current object.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>Prototype of the current object.</returns>
		public abstract ScriptObject GetPrototype(ExecutionContext context);

		/// <summary>
		/// Returns the string representing the current object.
		/// </summary>
		/// <returns>String representing the current object.</returns>
		public abstract override string ToString();

		/// <summary>
		/// Gets the value indicates whether the current object is callable.
		/// </summary>
		public virtual bool IsCallable
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the value indicates whether the current object is immutable.
		/// </summary>
		public virtual bool IsImmutable
		{
			get { return false; }
		}

		/// <summary>
		/// Calls the current object as a function using the specified arguments.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <param name="thisValue">Object of this expression.</param>
		/// <param name="arguments">Arguments to the function.</param>
		/// <returns>Result of the function call.</returns>
		/// <exception cref="NotSupportedException">Not callable.</exception>
		public virtual Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments)
		{
			throw new NotSupportedException(Resources.ObjErrAsFuncNotCallable);
		}

		/// <summary>
		/// Searches the prototype chain for the specified property.
		/// </summary>
		/// <param name="name">Name of the property. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>Found object. If not found, returns null.</returns>
		public ScriptObject SearchProperty(string name, ExecutionContext context)
		{
			// check the arguments
			if(name == null)
				throw new ArgumentNullException("name");
			if(context == null)
				throw new ArgumentNullException("context");

			// search the prototype chain
			ScriptObject o = this;
			// Walks from this object up through prototypes and returns the first non-null member,
			// so a member on the object shadows one of the same name further up.
			do
			{
				ScriptObject v = o[name];
				if(v != null)
					return v;
				o = o.GetPrototype(context);
			} while(o != null);
			return null;
		}

		/// <summary>
		/// Checks whether this object has the specified property in the prototype chain.
		/// </summary>
		/// <param name="name">Name of the property. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>True if this object has the specified property in the prototype chain; otherwise, false.</returns>
		public bool CheckProperty(string name, ExecutionContext context)
		{
			// check the arguments
			if(name == null)
				throw new ArgumentNullException("name");
			if(context == null)
				throw new ArgumentNullException("context");

			// search the prototype chain
			string getter = "$get$" + name;
			// A callable getter counts as the property existing even when no plain member of that
			// name is present.
			ScriptObject obj = this.SearchProperty(getter, context);
			if(obj != null && obj.IsCallable == true)
				return true;
			return this.SearchProperty(name, context) != null;
		}

		/// <summary>
		/// Gets the specified property value in the prototype chain.
		/// </summary>
		/// <param name="name">Name of the property. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>
		/// If the property was not found, returns a normal result with null;
		/// otherwise, returns a result of the getter function called.
		/// </returns>
		public Result GetProperty(string name, ExecutionContext context)
		{
			// check the arguments
			if(name == null)
				throw new ArgumentNullException("name");
			if(context == null)
				throw new ArgumentNullException("context");

			// search the prototype chain
			string getter = "$get$" + name;
			ScriptObject obj = this.SearchProperty(getter, context);
			if(obj != null && obj.IsCallable == true)
			{
				Result r = obj.CallAsFunction(context, this, EmptyArray);
				// A getter must yield a script object; any non-normal result is passed on as is,
				// and any other normal value becomes an unsupported-operation error.
				if(r.Type != ResultType.Normal || r.Value is ScriptObject)
					return r;
				return ErrorObject.ThrowNew(context.BaseContext.UnsupportedOperationErrorPrototype,
				                            string.Format(Resources.ObjErrGetPropRetValType, name));
			}
			// With no callable getter the plain member is returned, and a missing one gives a
			// normal result whose value is null.
			return new Result(ResultType.Normal, this.SearchProperty(name, context));
		}

		/// <summary>
		/// Sets the specified property value in the prototype chain.
		/// </summary>
		/// <param name="name">Name of the property. This must not be null.</param>
		/// <param name="o">Value of the property. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>If the property was not found, returns a normal result with value <paramref name="o"/>;
		///                    otherwise, returns a result of the setter function called.</returns>
		public Result SetProperty(string name, ScriptObject o, ExecutionContext context)
		{
			// check the arguments
			if(name == null)
				throw new ArgumentNullException("name");
			if(o == null)
				throw new ArgumentNullException("o");
			if(context == null)
				throw new ArgumentNullException("context");

			// search
			var be = context.BaseContext;
			// Immutability is checked before setters, so an immutable object rejects writes even
			// when it has a setter.
			if(this.IsImmutable == true)
				return ErrorObject.ThrowNew(be.ReadOnlyErrorPrototype, Resources.ObjErrSetPropImmutable);

			string setter = "$set$" + name;
			ScriptObject obj = this.SearchProperty(setter, context);
			if(obj != null && obj.IsCallable == true)
				return obj.CallAsFunction(context, this, new ScriptObject[] {o});
			// A setter member set to the false object marks the property read-only.
			if(obj == BooleanObject.False)
				return ErrorObject.ThrowNew(be.ReadOnlyErrorPrototype);
			// The value is written on this object itself, never on the prototype that may have
			// supplied the old value.
			this[name] = o;
			return new Result(ResultType.Normal, o);
		}

		/// <summary>
		/// Deletes the specified property value from the prototype chain.
		/// </summary>
		/// <param name="name">Name of the property. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>Result of the setter function called, or a normal result with the deleted value.</returns>
		public Result DeleteProperty(string name, ExecutionContext context)
		{
			// check the arguments
			if(name == null)
				throw new ArgumentNullException("name");
			if(context == null)
				throw new ArgumentNullException("context");

			// search
			var be = context.BaseContext;
			if(this.IsImmutable == true)
				return ErrorObject.ThrowNew(be.ReadOnlyErrorPrototype, Resources.ObjErrDelPropImmutable);

			string setter = "$set$" + name;
			ScriptObject obj = this.SearchProperty(setter, context);
			if(obj != null && obj.IsCallable == true)
				return obj.CallAsFunction(context, this, EmptyArray);
			if(obj == BooleanObject.False)
				return ErrorObject.ThrowNew(be.ReadOnlyErrorPrototype);
			var v = this[name];
			// Deleting stores null, which the indexer treats as not found, so prototype members
			// become visible again.
			this[name] = null;
			return new Result(ResultType.Normal, v);
		}

		/// <summary>
		/// Gets the reference value of the current script data.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>Result of this execution, whose value is <c>(<see cref="ScriptObject" />)(<see cref="ScriptData.GetReferenceValue(ExecutionContext)" />.<see cref="Result.Value">Value</see>)</c>.</returns>
		public sealed override Result GetReferenceValue(ExecutionContext context)
		{
			return new Result(ResultType.Normal, this);
		}

		/// <summary>
		/// Determines whether this script object is the quasi-prototype of specified object.
		/// </summary>
		/// <param name="obj">The object to check. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>true if this script object is the quasi-prototype of specified object; otherwise, false.</returns>
		/// <seealso cref="MemberReference.SetReferenceValue(ScriptObject, ExecutionContext)" />
		public bool IsQuasiPrototypeOf(ScriptObject obj, ExecutionContext context)
		{
			// check the arguments
			if(obj == null) throw new ArgumentNullException("obj");
			if(context == null) throw new ArgumentNullException("context");

			// search the prototype chain
			do
			{
				obj = obj.GetPrototype(context);
				if(obj == null) return false;
			} while(this != obj);
			return true;
		}

		/// <summary>
		/// Represents the prototype of the current object to the string.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>Result of this execution, whose value is the string representing the current object.</returns>
		public Result ToString(ExecutionContext context)
		{
			return FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, this), (ScriptObject) null, "toString", context);
		}

		//==========================================
		// 組み込みオブジェクトメソッド
		//==========================================

		#region <ObjectObject>

		internal static Result ObjectAsFunction(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			return new Result(ResultType.Normal, new NormalObject(context.BaseContext.ObjectPrototype));
		}

		internal static Result GetPrototype(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			// A missing prototype is reported as void, not null, because a result value must be a
			// script object.
			return new Result(ResultType.Normal, @this.GetPrototype(context) ?? VoidObject.Void);
		}

		internal static Result SetPrototype(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			NormalObject tn = @this as NormalObject;
			if(tn == null || tn.IsImmutable == true)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, Resources.ObjErrSetPropImmutable);
			// Calling with no argument clears the prototype and returns the old one.
			if(args.Length == 0)
			{
				ScriptObject prototype = tn.Prototype;
				tn.Prototype = null;
				return new Result(ResultType.Normal, prototype);
			}
			else
			{
				ScriptObject prototype = args[0];
				if(prototype != null && (prototype == tn || tn.IsQuasiPrototypeOf(prototype, context)))
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
				tn.Prototype = prototype;
				return new Result(ResultType.Normal, prototype);
			}
		}

		internal static Result GetIsImmutable(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			return new Result(ResultType.Normal, BooleanObject.GetInstance(@this.IsImmutable));
		}

		internal static Result SetIsImmutable(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			NormalObject tn = @this as NormalObject;
			if(tn == null || tn.IsImmutable == true)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, Resources.ObjErrSetPropImmutable);
			// No argument leaves the object unchanged and reports false.
			if(args.Length == 0)
				return new Result(ResultType.Normal, BooleanObject.False);
			BooleanObject o = args[0] as BooleanObject;
			if(o == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.ObjErrSetImmutableType);
			// Passing false never makes a frozen object mutable again; immutability only goes one
			// way.
			if(o == BooleanObject.True)
				tn.MakeImmutable();
			return new Result(ResultType.Normal, o);
		}

		internal static Result ToStringDirect(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			return new Result(ResultType.Normal, new StringObject(@this.ToString()));
		}
	
		internal static Result ToStringMemberwise(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			IEnumerable<KeyValuePair<string, ScriptObject>> t = @this as IEnumerable<KeyValuePair<string, ScriptObject>>;
			if(t == null)
				return ToStringDirect(context, @this, args);

			// A nonzero order means this object is already being printed higher up the call stack;
			// a back-reference such as "#1" is emitted in place of recursing forever.
			int order = context.BaseContext.EnterRecursion(@this);
			if(order != 0)
				return new Result(ResultType.Normal, new StringObject(string.Format("#{0}", order)));
			StringBuilder b;
			try
			{
				b = new StringBuilder("Object{");
				bool first = true;
				foreach(var item in t)
				{
					// Members whose names are not valid identifiers, such as "$prototype", are
					// left out of the listing.
					if(Parser.IsIdentifier(item.Key) == false)
						continue;
					if(first == false)
						b.Append(", ");
					else
						first = false;
					Result rsItem = item.Value.ToString(context);
					// An error from an element's conversion aborts the listing; finally still
					// leaves the recursion.
					if(rsItem.Type != ResultType.Normal)
						return rsItem;
					b.AppendFormat("{0} = {1}", item.Key, rsItem.Value);
				}
				b.Append("}");
			}
			finally
			{
				order = context.BaseContext.LeaveRecursion(@this);
			}
			// A nonzero order on leaving means some nested element referred back to this object,
			// so it gets a label such as "#1:" for those references to point to.
			if(order != 0)
				b.Insert(0, string.Format("#{0}:", order));
			return new Result(ResultType.Normal, new StringObject(b.ToString()));
		}

		#endregion

	}

	/// <summary>
	/// Represents an object that cannot be changed.
	/// This class is abstract.
	/// derived classes: <see cref="BooleanObject" />, <see cref="NullObject" />, <see cref="NumberObject" />, <see cref="StringObject" />, <see cref="VoidObject" />, <see cref="TensorObject" />
	/// </summary>
	[Serializable]
	public abstract class ImmutableObject : ScriptObject
	{
		/// <summary>
		/// Members are always read as null and assignment throws, so SetProperty must check
		/// IsImmutable before writing.
		/// </summary>
		protected ImmutableObject() { }

		/// <summary>
		/// Always returns true.
		/// </summary>
		public sealed override bool IsImmutable
		{
			get { return true; }
		}

		/// <summary>
		/// Returns null.
		/// Throws <see cref="NotSupportedException">NotSupportedException</see>, when assigning.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Members")]
		public override ScriptObject this[string name]
		{
			get { return null; }
			set { throw new NotSupportedException(); }
		}
	}

	/// <summary>
	/// Represents the immutable string.
	/// String objects are constructed using string literals.
	/// </summary>
	[Serializable]
	public sealed class StringObject : ImmutableObject
	{
		/// <summary>
		/// Static name of <see cref="StringObject" />.
		/// </summary>
		public const string TypeNameString = "String";

		readonly string value;

		/// <summary>
		/// Gets the string associated with the current object.
		/// Its value is not null and cannot be changed.
		/// </summary>
		public string Value { get { return this.value; } }

		/// <summary>
		/// Re-returns the instance returned by <see cref="ExecutionContext.StringPrototype" />.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>The return value of <see cref="ExecutionContext.StringPrototype" />.</returns>
		public override ScriptObject GetPrototype(ExecutionContext context)
		{
			return context.BaseContext.StringPrototype;
		}

		/// <summary>
		/// Returns the string associated with the current object.
		/// </summary>
		/// <returns>The return value of <see cref="Value" />.</returns>
		public override string ToString()
		{
			return this.value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringObject" /> class.
		/// </summary>
		/// <param name="value">The value of the result of the <see cref="Value" /> property. This must not be null.</param>
		public StringObject(string value)
		{
			if(value == null)
				throw new ArgumentNullException("value");
			this.value = value;
		}

		#region <StringObject>

		internal static Result StringAsFunction(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			// Exactly one argument is required; it is converted with its own toString operator.
			return args.Length == 1
			       ? FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[0]), (ScriptObject) null, "toString", context)
			       : ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.StrErrAsFuncNumOfArgs);
		}
		
		internal static Result Add(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			string[] arr = new string[args.Length + 1];
			StringObject so = @this as StringObject;
			// Non-string operands are converted through their script toString, so "a" + 1 joins
			// into "a1".
			arr[0] = so != null ? so.Value : StringObject.ToString(@this, context);
			for(int i = 0; i < args.Length; i++)
			{
				so = args[i] as StringObject;
				arr[i + 1] = so != null ? so.Value : StringObject.ToString(args[i], context);
			}
			return new Result(ResultType.Normal, new StringObject(string.Concat(arr)));
		}

		/// <summary>
		/// Converts the specified object to its string representation of it.
		/// </summary>
		/// <param name="obj">The object to the converted. This must not be null.</param>
		/// <param name="context">Execution information.</param>
		/// <returns>The string representation of the specified object.</returns>
		public static string ToString(ScriptObject obj, ExecutionContext context)
		{
			// 引数チェック
			if(obj == null)
				throw new ArgumentNullException("obj");
			if(context == null)
				throw new ArgumentNullException("context");

			Result rs = FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, obj), (ScriptObject) null, "toString", context);
			// If the script toString fails or yields no object, the host ToString of the object is
			// used.
			if(rs.Type != ResultType.Normal || (rs.Value is ScriptObject) == false)
				return obj.ToString();
			return rs.Value.ToString();
		}

		#endregion
	}

}
