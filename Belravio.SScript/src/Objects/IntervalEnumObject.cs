/*
 * Steps an integer through a range for the script engine, one value at a time. Script reads the
 * current value as "item" and the step function as "toNext" through the indexer. The constructors
 * set Current one step outside the start, so the first call to toNext yields the start value. Each
 * call to toNext moves Current by one and returns the enumerator, or returns false once the next
 * value would pass the goal. A null goal means no bound.
 */
using System;

using Belravio.SMath;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Objects
{

	[Serializable]
	internal class IntervalEnumObject : ImmutableObject
	{

		private ScriptObject toNext;
		private IntegerObject current;

		public ScriptObject ToNext
		{
			get { return this.toNext; }
		}

		public IntegerObject Current
		{
			get { return this.current; }
			set
			{
				// Current must stay non-null, because both step functions read its Successor or
				// Predecessor.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.current = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Members")]
		public override ScriptObject this[string name]
		{
			get
			{
				switch (name)
				{
					// These two names shadow any base member of the same name; every other name
					// falls through to the base lookup.
					case "toNext": return this.ToNext;
					case "item": return this.Current;
				}
				return base[name];
			}
		}


		internal IntervalEnumObject(bool reverse, IntervalObject.Interval range)
		{
			// Rejects a range whose starting value cannot be stepped back inside Int32, such as an
			// ascending range from Int32.MinValue.
			if (reverse ? range.Maximum == Int32.MaxValue : range.Minimum == Int32.MinValue)
			{
				throw new ArgumentOutOfRangeException();
			}

			if (!reverse)  // {Current <- Minimum - 1} until the value is Maximum.
			{
				// For the range 3..5, Current starts at 2, so calls to toNext give 3, 4 and 5, and
				// then false.
				this.current = IntegerObject.GetInstance(range.Minimum - 1);
				// A Maximum of Int32.MaxValue is passed as a null goal, which the step function
				// treats as having no upper limit.
				this.toNext = new AscendingToNextFunction(
					range.Maximum == Int32.MaxValue ? (BigInt)null : range.Maximum);
			}
			else  // {Current <- Maximum + 1} until the value is Minimum.
			{
				this.current = IntegerObject.GetInstance(range.Maximum + 1);
				this.toNext = new DescendingToNextFunction(
					range.Minimum == Int32.MinValue ? (BigInt)null : range.Minimum);
			}
		}

		internal IntervalEnumObject(bool reverse, BigInt start, BigInt goal)
		{
			if (!reverse)  // {Current <- start - 1} until the value is goal.
			{
				this.current = IntegerObject.GetInstance(start).Predecessor;
				this.toNext = new AscendingToNextFunction(goal);
			}
			else  // {Current <- start + 1} until the value is goal.
			{
				this.current = IntegerObject.GetInstance(start).Successor;
				this.toNext = new DescendingToNextFunction(goal);
			}
		}


		[Serializable]
		private class AscendingToNextFunction : ImmutableObject
		{
			private readonly BigInt goal;

			public override bool IsCallable { get { return true; } }

			public AscendingToNextFunction(BigInt goal)
			{
				this.goal = goal;
			}

			public override ScriptObject GetPrototype(ExecutionContext context)
			{
				return context.BaseContext.FunctionPrototype;
			}

			/// <summary>Moves the enumerator given as this up by one; false once past the goal.</summary>
			public override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments)
			{
				// A this value that is not an interval enumerator gives a TypeError instead of a
				// step.
				var e = thisValue as IntervalEnumObject;
				if (e == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
				var next = e.Current.Successor;
				// Current is left unchanged when the goal is passed, so any later call returns
				// false again.
				if ((object)this.goal != null && next.Value > this.goal)
					return new Result(ResultType.Normal, BooleanObject.False);
				e.Current = next;
				return new Result(ResultType.Normal, e);
			}

			public override string ToString()
			{
				return String.Format("Function(up to {0})", (object)this.goal ?? "inf");
			}
		}

		[Serializable]
		private class DescendingToNextFunction : ImmutableObject
		{
			private readonly BigInt goal;

			public override bool IsCallable { get { return true; } }

			public DescendingToNextFunction(BigInt goal)
			{
				this.goal = goal;
			}

			public override ScriptObject GetPrototype(ExecutionContext context)
			{
				return context.BaseContext.FunctionPrototype;
			}

			/// <summary>Moves the enumerator given as this down by one; false once past the goal.</summary>
			public override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments)
			{
				var e = thisValue as IntervalEnumObject;
				if (e == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
				var next = e.Current.Predecessor;
				// This mirrors the ascending check. With a goal of 3 and Current at 3, next is 2,
				// which is below 3, so the call returns false.
				if ((object)this.goal != null && next.Value < this.goal)
					return new Result(ResultType.Normal, BooleanObject.False);
				e.Current = next;
				return new Result(ResultType.Normal, e);
			}

			public override string ToString()
			{
				return String.Format("Function(down to {0})", (object)this.goal ?? "-inf");
			}
		}


		public override ScriptObject GetPrototype(ExecutionContext context)
		{
			return context.BaseContext.EnumPrototype;
		}

		public override string ToString()
		{
			// Shows only the current item and leaves out the step function.
			return String.Format("Enum{{item = {0}}}", this.Current);
		}

	}
}
