using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Belravio.SScript.Expressions;
using rp = Belravio.SScript.Properties.Resources;

namespace Belravio.SScript.Objects
{
	partial class ListObject {
		
		/// <summary>
		/// A <see cref="Reference"/> class representing element of a
		/// <see cref="ListObject"/>.
		/// </summary>
		[Serializable]
		public sealed class ListElementReference : Reference {
			
			/// <summary>
			/// A value that specifies <see cref="Index"/> is less than 0.
			/// </summary>
			public const int NegativeIndex = -1;
			
			/// <summary>
			/// A value that specifies <see cref="Index"/> is not integral.
			/// </summary>
			public const int NonIntegralIndex = -2;
			
			/// <summary>
			/// A value that specifies <see cref="Index"/> is greater than int.MaxValue.
			/// </summary>
			public const int HugeIndex = -3;
			
			
			readonly ListObject list;
			readonly int index;
			
			/// <summary>
			/// Gets the list that the referenced element belongs to.
			/// </summary>
			public ListObject List {
				[System.Diagnostics.DebuggerStepThrough]
				get {
					return this.list;
				}
			}
			
			/// <summary>
			/// Gets the index of the referenced element.
			/// </summary>
			public int Index {
				[System.Diagnostics.DebuggerStepThrough]
				get {
					return this.index;
				}
			}
			
			
			/// <summary>
			/// Creates a new reference.
			/// </summary>
			/// <param name="list">A list which the element to refer belongs to.</param>
			/// <param name="index">Index of the element to refer. See remarks for details.</param>
			/// <remarks>
			/// 	<para>When index is greater or equal to 0, the reference indicates an element of the list which has the index.</para>
			/// 	<para>Index -1 is a reference to an invalid element and getting it returns VoidObject.</para>
			/// 	<para>Index -2 and -3 indicates a special reference which is invalid and even if you try to retrieve its value, the value is invalid. but if you assign an object to this reference, an error is raised. These two indexes are used only when converting a real number to the original index.</para>
			/// 	<para>As for index -1, you cannot get a value nor assign a value to this reference.</para>
			/// </remarks>
			public ListElementReference(ListObject list, int index) {
				if (list == null)
					throw new ArgumentNullException("list");
				// Only -1, -2 and -3 are allowed as negative indexes. They are the codes from
				// NormalizeIndex.
				if (index < -3)
					throw new ArgumentOutOfRangeException("index");
				this.list = list;
				this.index = index;
			}
			
			
			/// <summary>
			/// Determines whether the value of this reference is valid or not.
			/// If ok, returns true.
			/// </summary>
			public override Result CheckReferenceValue(ExecutionContext context) {
				if (context == null)
					throw new ArgumentNullException("context");
				// An index in [0, Count) is valid even when its slot is null.
				return new Result(ResultType.Normal, BooleanObject.GetInstance(0 <= index && index < list.Count));
			}
			
			/// <summary>
			/// Gets the value of this reference.
			/// </summary>
			public override Result GetReferenceValue(ExecutionContext context) {
				if (context == null)
					throw new ArgumentNullException("context");
				// All three negative codes read as Void, and so do null slots.
				if (index < 0)
					return new Result(ResultType.Normal, VoidObject.Void);
				return new Result(ResultType.Normal, list[index] ?? VoidObject.Void);
			}
			
			/// <summary>
			/// Assigns a value to this reference.
			/// </summary>
			public override Result SetReferenceValue(ScriptObject o, ExecutionContext context) {
				if (o == null)
					throw new ArgumentNullException("o");
				if (context == null)
					throw new ArgumentNullException("context");
				if (list.IsReadOnly)
					return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
				// Negative and non-integral indexes are range errors. HugeIndex, and an index + 1
				// that overflows, both fall through to the overflow error.
				if (index == ListElementReference.NegativeIndex || index == ListElementReference.NonIntegralIndex)
					return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, rp.ListErrIndexOutOfRange);
				if (index != ListElementReference.HugeIndex) {
					try {
						this.list[index] = o;
						return new Result(ResultType.Normal, o);
					} catch (OverflowException) {
					}
				}
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			}
			
			/// <summary>
			/// Deletes this reference. Actually, if index is a valid value,
			/// the corresponding element is removed from the associated list and the value is returned.
			/// Otherwise VoidObject is returned and do nothing.
			/// </summary>
			/// <remarks>
			/// When this reference is not valid, VoidObject is returned by the return value.
			/// </remarks>
			public override Result DeleteReferenceValue(ExecutionContext context) {
				if (list.IsReadOnly)
					return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrDelRefReadOnly);
				
				// Outside the list, deleting changes nothing, and the result is Void, not an
				// error.
				if (0 <= index && index < list.Count) {
					var ret = list[index];
					list.RemoveAt(index);
					return new Result(ResultType.Normal, ret);
				} else {
					return new Result(ResultType.Normal, VoidObject.Void);
				}
			}
		}
		
		
		/// <summary>
		/// A <see cref="Reference"/> class representing sub-list of a <see cref="ListObject"/>.
		/// </summary>
		[Serializable]
		public sealed class ListRangeReference : Reference {
			
			readonly ListObject list;
			readonly IntervalObject.Interval range;
			
			/// <summary>
			/// Gets the list that the referenced element belongs to.
			/// </summary>
			public ListObject List {
				[System.Diagnostics.DebuggerStepThrough]
				get { return this.list; }
			}

			/// <summary>
			/// Gets the range of the referenced list.
			/// </summary>
			public IntervalObject.Interval Range {
				[System.Diagnostics.DebuggerStepThrough]
				get { return this.range; }
			}

			
			/// <summary>
			/// The range should already be normalized by NormalizeIndex, so -1 and int.MaxValue act
			/// as markers.
			/// </summary>
			internal ListRangeReference(ListObject list, IntervalObject.Interval range) {
				this.list = list;
				this.range = range;
			}
			
			IntervalObject.Interval TrimRange(ListObject list, IntervalObject.Interval range) {
				// Clamps the range to [0, Count-1]. The result is empty when the range lies past
				// the end.
				int min = Math.Max(0, range.Minimum);
				int max = Math.Min(list.Count - 1, range.Maximum);
				return new IntervalObject.Interval(min, max);
			}
			
			/// <summary>
			/// Determines whether the value of this reference is valid or not.
			/// </summary>
			public override Result CheckReferenceValue(ExecutionContext context) {
				return new Result(ResultType.Normal, BooleanObject.True);
			}
			
			/// <summary>
			/// Gets the value of this reference.
			/// </summary>
			public override Result GetReferenceValue(ExecutionContext context) {
				var range = this.TrimRange(this.List, this.Range);
				if (range.IsEmpty)
					return new Result(ResultType.Normal, new ListObject(List));
				var array = List.array;
				var count = range.Maximum - range.Minimum + 1;
				// Only the stored part is copied. The rest of the range stays virtual through the
				// count argument, so trailing nulls are kept.
				var l = range.Minimum >= array.Count ?
				        new List<ScriptObject>() :
				        array.GetRange(range.Minimum, Math.Min(array.Count - range.Minimum, count));
				return new Result(ResultType.Normal, new ListObject(List, l, count));
			}
			
			/// <summary>
			/// Assigns a value to this reference.
			/// </summary>
			public override Result SetReferenceValue(ScriptObject o, ExecutionContext context) {
				if (o == null)
					throw new ArgumentNullException("o");
				if (context == null)
					throw new ArgumentNullException("context");
				if (this.list.IsReadOnly)
					return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
				
				if (!this.Range.IsEmpty) {
					
					if (this.Range.Minimum < 0)
						return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, rp.ListErrIndexOutOfRange);
					if (this.Range.Maximum == int.MaxValue)
						return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
					
					var v = o;
					// Assigning a list to a range of itself works on a clone, so the items are
					// read before RemoveRange changes them.
					if ((object) this.List == v)
						v = ((ListObject) v).Clone();
					// The current items in the range are replaced, whatever their number. A list
					// value can make the list longer or shorter.
					if (this.Range.Minimum < this.List.Count)
						this.List.RemoveRange(this.Range.Minimum, Math.Min(this.Range.Maximum + 1, this.List.Count) - this.Range.Minimum);
					this.List.InsertRange(
						this.Range.Minimum,
						v as IEnumerable<ScriptObject> ?? EnumObject.MakeRepeater(v, this.Range.Maximum - this.Range.Minimum + 1));
				}
				return new Result(ResultType.Normal, o);
			}
			
			/// <summary>
			/// Deletes this reference.
			/// </summary>
			public override Result DeleteReferenceValue(ExecutionContext context) {
				if (this.list.IsReadOnly)
					return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrDelRefReadOnly);
				
				var r = this.TrimRange(this.List, this.Range);
				if (r.IsEmpty)
					return new Result(ResultType.Normal, new ListObject(List));

				var a = this.List.array;
				var c = r.Maximum - r.Minimum + 1;
				var l = r.Minimum >= a.Count ?
				        new List<ScriptObject>() :
				        a.GetRange(r.Minimum, Math.Min(a.Count - r.Minimum, c));
				// The items are copied before they are removed, so the returned sub-list holds the
				// deleted items.
				this.List.RemoveRange(r.Minimum, c);
				return new Result(ResultType.Normal, new ListObject(List, l, c));
			}
		}
		
	}
}
