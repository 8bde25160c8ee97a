using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;

using Belravio.SMath;
using Belravio.SScript.Objects;
using Belravio.SScript.Statements;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Expressions
{
	/// <summary>
	/// Represents an expression in s-script language.
	/// This class is abstract.
	/// </summary>
	[Serializable]
	public abstract class Expression : IEvaluatable
	{
		internal abstract Priority Priority { get; }
		
		internal abstract Result Evaluate(ExecutionContext context);
		
		/// <summary>
		/// Gets the string representing the current expression.
		/// </summary>
		/// <returns>string representing the current expression.</returns>
		public abstract override string ToString();

		/// <summary>
		/// A read-only empty array of this type.
		/// </summary>
		public static readonly Expression[] EmptyArray = new Expression[0];

		/// <summary>
		/// A read-only empty list of this type.
		/// </summary>
		public static readonly ReadOnlyCollection<Expression> EmptyList = Array.AsReadOnly(EmptyArray);

		/// <summary>
		/// Evaluates the current expression.
		/// </summary>
		Result IEvaluatable.Evaluate(ExecutionContext context)
		{
			return Evaluate(context);
		}
	}

	/// <summary>
	/// Represents a primary expression in s-script language.
	/// This class is abstract.
	/// </summary>
	[Serializable]
	abstract class PrimaryExpression : Expression
	{
		internal override Priority Priority { get{ return Priority.Primary; } }
	}

	/// <summary>
	/// Represents the current execution context.
	/// </summary>
	[Serializable]
	sealed class ThisExpression : PrimaryExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ThisExpression" /> class.
		/// </summary>
		internal ThisExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, context.ThisValue);
		}
		public override string ToString() { return "@this"; }
	}

	/// <summary>
	/// Represents the reference of precision.
	/// </summary>
	[Serializable]
	sealed class PrecisionExpression : PrimaryExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionExpression" /> class.
		/// </summary>
		internal PrecisionExpression() { }
		
		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, PrecisionReference.Instance);
		}
		public override string ToString() { return "@prec"; }
	}

	/// <summary>
	/// Represents the void object.
	/// </summary>
	[Serializable]
	sealed class VoidExpression : PrimaryExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VoidExpression" /> class.
		/// </summary>
		internal VoidExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, VoidObject.Void);
		}
		public override string ToString() { return "@void"; }
	}

	/// <summary>
	/// Represents the null object.
	/// </summary>
	[Serializable]
	sealed class NullExpression : PrimaryExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NullExpression" /> class.
		/// </summary>
		internal NullExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, NullObject.Null);
		}
		public override string ToString() { return "@null"; }
	}
	
	/// <summary>
	/// Represents a boolean object in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="TrueExpression" />, <see cref="FalseExpression" />
	/// </summary>
	[Serializable]
	abstract class BooleanExpression : PrimaryExpression
	{
	}

	/// <summary>
	/// Represents the true boolean object.
	/// </summary>
	[Serializable]
	sealed class TrueExpression : BooleanExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TrueExpression" /> class.
		/// </summary>
		internal TrueExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, BooleanObject.True);
		}
		public override string ToString() { return "@true"; }
	}

	/// <summary>
	/// Represents the false boolean object.
	/// </summary>
	[Serializable]
	sealed class FalseExpression : BooleanExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FalseExpression" /> class.
		/// </summary>
		internal FalseExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, BooleanObject.False);
		}
		public override string ToString() { return "@false"; }
	}

	/// <summary>
	/// Represents a string expression in s-script language.
	/// </summary>
	[Serializable]
	sealed class StringExpression : PrimaryExpression
	{
		readonly string value;
		public string Value { get { return this.value; } }

		readonly StringObject obj;
		public StringObject Object { get { return this.obj; } }

		internal StringExpression(string value)
		{
			this.value = value;
			this.obj = new StringObject(value);
		}
		
		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, this.obj);
		}
		public override string ToString() { return ExpressionFormatter.Escape(this.Value); }
	}

	/// <summary>
	/// Represents a numerical expression in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="RealNumberExpression&lt;T>" />, <see cref="ImaginaryExpression" />,
	///                  <see cref="InfinityExpression" />, <see cref="NaNExpression" />
	/// </summary>
	[Serializable]
	abstract class NumberExpression : PrimaryExpression
	{
	}

	/// <summary>
	/// Represents a real number expression in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="IntegerExpression" />, <see cref="FloatExpression" />
	/// </summary>
	/// <typeparam name="T">Type of <see cref="RealObject" /> associated with the current expression.</typeparam>
	[Serializable]
	abstract class RealNumberExpression<T> : NumberExpression where T : RealObject
	{
		public abstract T Object { get; }

		public override string ToString()
		{
			T o = this.Object;
			return o == null ? string.Empty : o.ToString();
		}
	}

	/// <summary>
	/// Represents an expression of integer literal.
	/// </summary>
	[Serializable]
	sealed class IntegerExpression : RealNumberExpression<IntegerObject>
	{
		readonly IntegerObject obj;
		public BigInt Value { get { return this.obj.Value; } }
		public override IntegerObject Object { get { return this.obj; } }

		internal IntegerExpression(IntegerObject obj)
		{
			this.obj = obj;
		}

		internal IntegerExpression(BigInt value)
		{
			this.obj = IntegerObject.GetInstance(value);
		}

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, this.obj);
		}

		/// <summary>
		/// Represents 0.
		/// </summary>
		public static readonly IntegerExpression Zero = new IntegerExpression(IntegerObject.Zero);

		/// <summary>
		/// Represents 1.
		/// </summary>
		public static readonly IntegerExpression One = new IntegerExpression(IntegerObject.One);
	}

	/// <summary>
	/// Represents an expression of real literal.
	/// </summary>
	[Serializable]
	sealed class FloatExpression : RealNumberExpression<FloatObject>
	{
		readonly FloatObject obj;
		public BigDecimal Value { get { return this.obj == null? null: this.obj.Value; } }
		public override FloatObject Object { get { return this.obj; } }

		internal FloatExpression(FloatObject obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// A null decimal, which the parser gives for a literal too large to hold, keeps obj null
		/// so that evaluation reports an overflow error.
		/// </summary>
		internal FloatExpression(BigDecimal value) : this(value == null? null: new FloatObject(value)) { }

		internal override Result Evaluate(ExecutionContext context)
		{
			if(this.obj != null)
				return new Result(ResultType.Normal, this.obj);
			return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
		}
	}

	/// <summary>
	/// Represents an expression of imaginaly number literal.
	/// </summary>
	/// <typeparam name="T">Type of <see cref="RealNumberExpression&lt;T>" /> associated with the current expression.</typeparam>
	[Serializable]
	sealed class ImaginaryExpression<T> : NumberExpression where T : RealObject
	{
		readonly RealNumberExpression<T> @base;
		readonly ComplexObject obj;
		public RealNumberExpression<T> BaseValueExpression { get { return this.@base; } }
		public ComplexObject Object { get { return this.obj; } }

		internal ImaginaryExpression(RealNumberExpression<T> @base)
		{
			this.@base = @base;
			T o = @base.Object;
			// A null real part object carries the overflow on to evaluation, where the base
			// expression produces the error.
			this.obj = o == null ? null : new ComplexObject(IntegerObject.Zero, o);
		}

		internal override Result Evaluate(ExecutionContext context)
		{
			if(this.obj != null)
				return new Result(ResultType.Normal, this.obj);
			Result rs = this.@base.Evaluate(context);
			Debug.Assert(rs.Type != ResultType.Normal);
			Debug.Assert(rs.Value is ScriptObject);
			return rs;
		}

		public override string ToString()
		{
			return this.BaseValueExpression.Object + "i";
		}
	}

	/// <summary>
	/// Represents an expression of infinity literal.
	/// This class is abstract.
	/// derived classes: <see cref="PositiveInfinityExpression" />, <see cref="NegativeInfinityExpression" />, <see cref="ComplexInfinityExpression" />
	/// </summary>
	[Serializable]
	abstract class InfinityExpression : NumberExpression
	{
	}

	/// <summary>
	/// Represents an expression of positive infinity literal.
	/// </summary>
	[Serializable]
	sealed class PositiveInfinityExpression : InfinityExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PositiveInfinityExpression" /> class.
		/// </summary>
		internal PositiveInfinityExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, SignedInfinityObject.PositiveInfinity);
		}
		public override string ToString() { return "@inf"; }
	}

	/// <summary>
	/// Represents an expression of negative infinity literal.
	/// </summary>
	[Serializable]
	sealed class NegativeInfinityExpression : InfinityExpression
	{
		/// <summary>
		/// Written with a leading minus, so it has prefix priority and the formatter can add
		/// parentheses where needed.
		/// </summary>
		internal override Priority Priority { get { return Priority.Prefix; } }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NegativeInfinityExpression" /> class.
		/// </summary>
		internal NegativeInfinityExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, SignedInfinityObject.NegativeInfinity);
		}
		public override string ToString() { return "-@inf"; }
	}

	/// <summary>
	/// Represents an expression of complex infinity literal.
	/// </summary>
	[Serializable]
	sealed class ComplexInfinityExpression : InfinityExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ComplexInfinityExpression" /> class.
		/// </summary>
		internal ComplexInfinityExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, ComplexInfinityObject.ComplexInfinity);
		}
		public override string ToString() { return "@cinf"; }
	}

	/// <summary>
	/// Represents an expression of not-a-number literal.
	/// </summary>
	[Serializable]
	sealed class NaNExpression : NumberExpression
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NaNExpression" /> class.
		/// </summary>
		internal NaNExpression() { }

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, NaNObject.NaN);
		}
		public override string ToString() { return "@nan"; }
	}

	/// <summary>
	/// Represents an expression that refers to a variable value by name.
	/// </summary>
	[Serializable]
	sealed class IdentifierExpression : PrimaryExpression, IMemberReferenceExpression
	{
		readonly string id;
		/// <summary>
		/// Gets a string of identifier.
		/// </summary>
		/// <remarks>Note that this does not verify whether the returned value is an identifier.</remarks>
		public string Identifier { get { return this.id; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentifierExpression" /> class.
		/// </summary>
		/// <param name="id">String of identifier. <div class="caution">This must not be null.</div><remarks>Note that this does not verify whether the specified argument is an identifier.</remarks></param>
		/// <exception cref="ArgumentNullException"><paramref name="id" /> is null.</exception>
		internal IdentifierExpression(string id)
		{
			if(id == null) throw new ArgumentNullException("id");
			this.id = id;
		}

		/// <summary>
		/// Evaluates the value of this identifier on the variable domain in the specified execution information.
		/// </summary>
		/// <param name="context">Execution information.</param>
		/// <returns>Result of the evaluation.</returns>
		/// <remarks>This method will not return void reference value and error result,
		/// but will return <see cref="MemberReference" /> whose property <see cref="MemberReference.Value" /> is null
		/// and <see cref="Result" /> whose value is null.</remarks>
		internal override Result Evaluate(ExecutionContext context)
		{
			Debug.Assert(context != null);
			return new Result(ResultType.Normal, ((IMemberReferenceExpression)this).Evaluate(context));
		}
		
		MemberReference IMemberReferenceExpression.Evaluate(ExecutionContext context)
		{
			// Walks outward through parent contexts to the first domain holding the name; if none
			// holds it, the outermost domain is returned so an assignment creates the variable
			// there.
			for(;;)
			{
				ScriptObject domain = context.VariableDomain;
				if(domain[this.id] != null || context.ParentContext == null)
					return new MemberReference(domain, this.id);
				context = context.ParentContext;
			}
		}

		public override string ToString() { return this.Identifier; }
	}

	/// <summary>
	/// Represents a normal function literal in s-script language.
	/// </summary>
	[Serializable]
	sealed class FunctionExpression : PrimaryExpression
	{
		readonly IList<string> @params;
		readonly Statement body;
		public IList<string> Params { get { return this.@params; } }
		public Statement FunctionBody { get { return this.body; } }

		static readonly new IList<string> EmptyList = new string[0];
		
		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionExpression" /> class.
		/// </summary>
		/// <param name="params">Function parameters. If null, no parameter is used.</param>
		/// <param name="body">Function body.</param>
		internal FunctionExpression(IList<string> @params, Statement body)
		{
			// Unwraps nested single-statement blocks, so "{ { x } }" is stored as "x" and ToString
			// prints it with one pair of braces.
			while(true)
			{
				if(body is Block && ((Block)body).Statements.Count == 1)
				{
					body = ((Block)body).Statements[0];
					continue;
				}
				break;
			}
			
			this.@params = @params == null ? EmptyList : new ReadOnlyCollection<string>(@params);
			this.body = body;
		}

		internal override Result Evaluate(ExecutionContext context)
		{
			return new Result(ResultType.Normal, new NormalFunctionObject(@params, body, context));
		}

		public override string ToString()
		{
			StringBuilder b = new StringBuilder("@");
			if(this.Params.Count > 0)
			{
				b.Append("[");
				bool first = true;
				foreach(string param in this.Params)
				{
					if(first == false)
						b.Append(", ");
					first = false;
					b.Append(param);
				}
				b.Append("] ");
			}
			Block block = this.FunctionBody as Block;
			if(block != null)
			{
				b.Append(block);
			}
			else
			{
				ExpressionStatement es = this.FunctionBody as ExpressionStatement;
				b.Append("{ ");
				if(es != null)
					b.Append(es.Expression);
				else
					b.Append(this.FunctionBody);
				b.Append(" }");
			}
			return b.ToString();
		}
	}

	/// <summary>
	/// Represents a tensor expression in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="VectorExpression" />, <see cref="MatrixExpression" />
	/// </summary>
	[Serializable]
	abstract class TensorExpression : PrimaryExpression
	{
	}

	/// <summary>
	/// Represents a vector literal in s-script language.
	/// </summary>
	[Serializable]
	sealed class VectorExpression : TensorExpression
	{
		readonly IList<Expression> elements;
		public IList<Expression> Elements { get { return this.elements; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="VectorExpression" /> class.
		/// </summary>
		/// <param name="elements">Elements to the new <see cref="VectorExpression" /> instance. If null, an empty list is used. This must not contain null.</param>
		/// <seealso cref="Expression.EmptyList" />
		internal VectorExpression(IList<Expression> elements)
		{
			this.elements = elements == null ? EmptyList : new ReadOnlyCollection<Expression>(elements);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VectorExpression" /> class.
		/// </summary>
		/// <param name="elements">Elements to the new <see cref="VectorExpression" /> instance. If null, an empty list is used. This must not contain null.</param>
		/// <seealso cref="Expression.EmptyList" />
		internal VectorExpression(params Expression[] elements) : this((IList<Expression>)elements) { }

		internal override Result Evaluate(ExecutionContext context)
		{
			ScriptObject[] arr = new ScriptObject[this.elements.Count];
			for(int i = 0; i < arr.Length; i++)
			{
				// Elements are evaluated left to right, and the first error stops evaluation
				// without running the rest.
				Result rs = this.elements[i].Evaluate(context).GetReferenceValue(context);
				if(rs.Type != ResultType.Normal)
					return rs;
				arr[i] = (ScriptObject)rs.Value;
			}
			return new Result(ResultType.Normal, TensorObject.NewInstance(context.BaseContext.TensorPrototype, arr));
		}

		public override string ToString()
		{
			return string.Format("{{{0}}}", ExpressionFormatter.Join<Expression>(this.Elements));
		}
	}

	/// <summary>
	/// Represents a matrix literal in s-script language.
	/// </summary>
	[Serializable]
	sealed class MatrixExpression : TensorExpression
	{
		readonly Expression[,] elements;
		readonly int rowCount;
		readonly int colCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="MatrixExpression" /> class.
		/// </summary>
		/// <param name="elements">Array to the new <see cref="MatrixExpression" /> instance. This must not be null and must not contain null.</param>
		internal MatrixExpression(Expression[,] elements)
		{
			this.elements = elements;
			this.rowCount = elements.GetLength(0);
			this.colCount = elements.GetLength(1);
		}

		/// <summary>
		/// Gets the copy of the matrix containing the elements.
		/// </summary>
		public Expression[,] GetCopyOfElements()
		{
			return (Expression[,])elements.Clone();
		}

		internal override Result Evaluate(ExecutionContext context)
		{
			ScriptObject[,] arr = new ScriptObject[this.rowCount, this.colCount];
			for(int i = 0; i < this.rowCount; i++)
			{
				for(int j = 0; j < this.colCount; j++)
				{
					Result rs = this.elements[i, j].Evaluate(context).GetReferenceValue(context);
					if(rs.Type != ResultType.Normal)
						return rs;
					arr[i, j] = (ScriptObject)rs.Value;
				}
			}
			return new Result(ResultType.Normal, TensorObject.NewInstance(context.BaseContext.TensorPrototype, arr));
		}
		
		public override string ToString()
		{
			StringBuilder b = new StringBuilder("{");
			for(int i = 0; i < this.rowCount; i++)
			{
				if(i > 0)
					b.Append("; ");
				for(int j = 0; j < this.colCount; j++)
				{
					if(j > 0)
						b.Append(", ");
					b.Append(this.elements[i, j]);
				}
			}
			// A trailing semicolon marks a one-row matrix so it is not read back as a vector: {1,
			// 2;} versus {1, 2}.
			if(this.rowCount == 1)
				b.Append(";");
			return b.Append("}").ToString();
		}
	}

}
