using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belravio.SMath;
using Belravio.SScript.Expressions;
using rp = Belravio.SScript.Properties.Resources;

namespace Belravio.SScript.Objects
{
	partial class ListObject {
		
		#region List Constructor
		
		/// <summary>
		/// Creates a new list.
		/// </summary>
		/// <param name="args">Items of the new list, or its count and an optional item to repeat.</param>
		public static Result CreateNewList(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			// Each script-facing member below takes the receiver in @this and returns errors as a
			// Result instead of throwing, except for a null context.
			if (context == null)
				throw new ArgumentNullException("context");
			
			var ret = new ListObject(context.BaseContext.ListPrototype);
			
			if (args != null && args.Length > 0) {
				// A collection argument is copied item by item and then also becomes the new
				// list's prototype.
				var col = args[0] as IEnumerable<ScriptObject>;
				if (col != null) {
					ret.AddRange(col);
					ret.Prototype = args[0];
					return new Result(ResultType.Normal, ret);
				}
				
				var rObj = args[0] as RealObject;
				if (rObj != null) {
					// A numeric first argument is a length. It must be integral, at least 0 and at
					// most int.MaxValue.
					var count = rObj.RealToInt();
					if (count == null || count.IsNegative)
						return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, rp.ListErrCntOutOfRange);
					if (count > int.MaxValue)
						return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
					int x = (int) count;
					// With a second argument, the list is filled with x copies of it. Capacity is
					// set first, so the list is allocated once.
					if (args.Length >= 2) {
						ret.array.Capacity = x;
						ret.AddRange(EnumObject.MakeRepeater(args[1], x));
					} else {
						// Without a fill value, only the logical length is set, and every slot
						// reads as null.
						ret.Count = x;
					}
					
					return new Result(ResultType.Normal, ret);
				}
				
				return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype);
			}
			
			return new Result(ResultType.Normal, ret);
		}

		/// <summary>
		/// Creates a list using args and returns it.
		/// </summary>
		/// <param name="args">Elements of the new list</param>
		public static Result NewListOfArgs(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			
			var ret = new ListObject(context.BaseContext.ListPrototype);
			
			if (args != null)
				ret.AddRange(args);
			
			return new Result(ResultType.Normal, ret);
		}
		
		#endregion
		
		
		#region List Members
		
		#region Structure
		
		/// <summary>
		/// Concatenates listed object.
		/// This cannot insert NaN.
		/// </summary>
		/// <param name="args">Objects to concatenate. Object other than list is inserted as new element.</param>
		public static Result Concat(ExecutionContext context, ScriptObject @this,
		                            params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			
			var ret = new ListObject(context.BaseContext.ListPrototype);
			
			if (args != null) {
				foreach (var a in args) {
					// A list or other collection argument is flattened one level. Any other
					// argument becomes a single element.
					var col = a as IEnumerable<ScriptObject>;
					if (col != null)
						ret.AddRange(col);
					else
						ret.Add(a);
				}
			}
			
			return new Result(ResultType.Normal, ret);
		}
		
		/// <summary>
		/// Gets the number of items in this list.
		/// </summary>
		public static Result GetCount(ExecutionContext context, ScriptObject @this,
		                              params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			// Builds the boxed count lazily and keeps it until the count next changes.
			return new Result(ResultType.Normal, list.countCache ?? (list.countCache = IntegerObject.GetInstance(list.count)));
		}
		
		/// <summary>
		/// Sets the number of items in this list.
		/// </summary>
		public static Result SetCount(ExecutionContext context, ScriptObject @this,
		                              params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			if (args == null)
				throw new ArgumentNullException("args");
			
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			// A call with no argument is the delete form of the property, and count cannot be
			// deleted.
			if (args.Length == 0)
				return ErrorObject.ThrowNew(context.BaseContext.UnsupportedOperationErrorPrototype, rp.ErrorProtoReadOnlyMsgDel);
			if (args.Length != 1)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
			
			var lObj = args[0] as RealObject;
			if (lObj == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, rp.ListErrCountOutOfRange);
			var val = lObj.RealToInt();
			// A null result from RealToInt means the value is not integral, which is treated as
			// out of range.
			if (val == null || val.IsNegative)
				return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, rp.ListErrCountOutOfRange);
			
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrCountReadOnly);
			if (val > int.MaxValue)
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			
			// The setter clears countCache, and the given IntegerObject is then reused as the
			// cache. It stays null when the argument is a non-integral RealObject.
			list.Count = (int)val;
			if (list.countCache == null)
				list.countCache = lObj as IntegerObject;
			
			return new Result(ResultType.Normal, lObj);
		}
		
		/// <summary>
		/// Gets whether the list can be modified or not.
		/// </summary>
		public static Result GetIsReadOnly(ExecutionContext context, ScriptObject @this,
		                                   params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			return new Result(ResultType.Normal, BooleanObject.GetInstance(list.IsReadOnly));
		}
		
		/// <summary>
		/// Sets the value which indicates that this list cannot be modified when set to true,
		/// or indicates that this list can be modified when set to false.
		/// </summary>
		/// <remarks>
		/// If args has no items, this property is set to false.
		/// If false is specified and this object is read-only,
		/// an ArgumentException object is thrown.
		/// </remarks>
		public static Result SetIsReadOnly(ExecutionContext context, ScriptObject @this,
		                                   params ScriptObject[] args) {
			if (context == null)
				throw new ArgumentNullException("context");
			if (args == null)
				throw new ArgumentNullException("args");
			
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (1 < args.Length)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
			
			BooleanObject o;
			if (args.Length == 0) {
				o = BooleanObject.False;
			} else {
				o = args[0] as BooleanObject;
				if (o == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, rp.ListErrIsroType);
			}
			
			// Read-only can only be turned on. Asking for false is accepted only when the list is
			// already writable, and then nothing changes.
			if (o.Value) {
				list.IsReadOnly = true;
			} else {
				if (list.IsReadOnly)
					return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrIsroReadOnly);
			}
			return new Result(ResultType.Normal, o);
		}
		
		#endregion
		
		
		#region Modification
		
		/// <summary>
		/// Insert items to the list.
		/// </summary>
		/// <param name="args">
		///   <para>The first argument: an index at which objects will be insert.</para>
		///   <para>Other arguments: items to insert.</para>
		/// </param>
		internal static Result Insert(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			if (args == null || args.Length < 1)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
			
			// The script index is one-based and rounded up. Values of 0 or less insert at the
			// front.
			var r = FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[0]), (ScriptObject) null, "Math$ceil", context);
			r = r.GetReferenceValue(context);
			if (r.Type != ResultType.Normal)
				return r;
			var index = r.Value as IntegerObject;
			if (index == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (index.Value >= int.MaxValue)
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			int idx = index.Value <= 0 ? 0 : (int) index.Value - 1;
			
			try {
				// Up to three items are inserted one at a time after padding Count to idx. More
				// items are copied once and go through InsertRange.
				if (args.Length <= 4) {
					if (list.Count < idx)
						list.Count = idx;
					for (int i = 1; i < args.Length; i++) {
						// Each item goes one place after the one before, so the argument order is
						// kept. The checked addition turns an index overflow into
						// OverflowException.
						list.Insert(checked(idx + i) - 1, args[i]);
					}
				} else {
					var argList = new ScriptObject[args.Length - 1];
					Array.Copy(args, 1, argList, 0, argList.Length);
					list.InsertRange(idx, argList);
				}
			} catch (OverflowException) {
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			}
			
			return new Result(ResultType.Normal, list);
		}
		
		/// <summary>
		/// Adds items to the end of the list.
		/// </summary>
		/// <param name="args">Items to add.</param>
		internal static Result Append(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			try {
				// A null args throws ArgumentNullException inside InsertRange. It is not caught
				// here.
				list.AddRange(args);
			} catch (OverflowException) {
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			}
			
			return new Result(ResultType.Normal, list);
		}
		
		/// <summary>
		/// Prepend objects to the list.
		/// </summary>
		/// <param name="args">Objects to prepend. The order of args is preserved in the result.</param>
		internal static Result Prepend(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			try {
				list.InsertRange(0, args);
			} catch (OverflowException) {
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype, rp.ListErrOverflow);
			}
			
			return new Result(ResultType.Normal, list);
		}
		
		/// <summary>
		/// Removes and returns the last element of the list.
		/// If there's no element, null is returned.
		/// </summary>
		internal static Result Pop(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			// An empty list gives Void rather than null. A stored null slot is also returned as
			// null, not as Void.
			if (list.Count == 0)
				return new Result(ResultType.Normal, VoidObject.Void);
			
			var index = list.Count - 1;
			var ret = list[index];
			list.RemoveAt(index);
			
			return new Result(ResultType.Normal, ret);
		}
		
		/// <summary>
		/// Removes and returns the first element of the list.
		/// If there's no element, null is returned.
		/// </summary>
		internal static Result Shift(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			if (list.Count == 0)
				return new Result(ResultType.Normal, VoidObject.Void);
			
			var ret = list[0];
			list.RemoveAt(0);
			
			return new Result(ResultType.Normal, ret);
		}
		
		/// <summary>
		/// Reverse the order of items in this list.
		/// Original list is changed
		/// </summary>
		internal static Result Reverse(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			if (list.IsReadOnly)
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, rp.ListErrReadOnly);
			
			list.Reverse();
			return new Result(ResultType.Normal, list);
		}
		
		#endregion
		
		
		#region Searching
		
		/// <summary>
		/// Searches for an element that matches the conditions defined by the specified function,
		/// and returns the one-based index of the first occurrence within the entire list.
		/// <para>Returns <c>null</c> if it is not found.</para>
		/// </summary>
		/// <param name="args">
		///   <para>The first argument: Condition to determine whether the specified element is extracted or not.</para>
		///   <para>The second argument (optional): the index where searching is started. Starts from the first if null.</para>
		/// </param>
		internal static Result FindIndex(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			if (args == null || args.Length == 0 || 2 < args.Length)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
			var c1 = args[0];
			if (!c1.IsCallable)
				return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
			
			var startIndex = 0;
			if (args.Length >= 2) {
				// Start index is one-based and rounded up. Values of 0 or less search from the
				// first item, and values beyond int.MaxValue search nothing.
				var r = FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[1]), (ScriptObject) null, "Math$ceil", context);
				r = r.GetReferenceValue(context);
				if (r.Type != ResultType.Normal)
					return r;
				var io = r.Value as IntegerObject;
				if (io == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
				if (io.Value > int.MaxValue) {
					startIndex = int.MaxValue;
				} else if (io.Value > 0) {
					startIndex = (int) io.Value - 1;
				}
			}
			
			for (; startIndex < list.Count; startIndex++) {
				// The predicate can change the list. Count is read again on each loop step, and
				// null slots are passed as Void.
				var r = c1.CallAsFunction(context, VoidObject.Void, list[startIndex] ?? VoidObject.Void);
				r = r.GetReferenceValue(context);
				if (r.Type != ResultType.Normal)
					return r;
				if (BooleanObject.ToBoolean((ScriptObject) r.Value))
					return new Result(ResultType.Normal, IntegerObject.GetInstance(startIndex + 1));
			}
			
			// Not found is reported as NaN.
			return new Result(ResultType.Normal, NaNObject.NaN);
		}

		/// <summary>
		/// Searches for an element that matches the conditions defined by the specified function,
		/// and returns the one-based index of the last occurrence within the entire list.
		/// <para>Returns <c>null</c> if it is not found.</para>
		/// </summary>
		/// <param name="args">
		///   <para>The first argument: Condition to determine whether the specified element is extracted or not.</para>
		///   <para>The second argument (optional): the index where searching is started. Starts from the last if omitted.</para>
		/// </param>
		internal static Result FindLastIndex(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			if (args == null || args.Length == 0 || 2 < args.Length)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
			var c1 = args[0];
			if (!c1.IsCallable)
				return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
			
			var startIndex = list.Count - 1;
			if (args.Length >= 2) {
				// Start index is rounded down here, and only lowers the start. A value past the
				// last item keeps the search at the end.
				var r = FunctionCallExpression.EvaluateOperator(new Result(ResultType.Normal, args[1]), (ScriptObject) null, "Math$floor", context);
				r = r.GetReferenceValue(context);
				if (r.Type != ResultType.Normal)
					return r;
				var io = r.Value as IntegerObject;
				if (io == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
				if (io.Value <= startIndex) {
					startIndex = io.Value.IsNegative ? -1 : (int) io.Value - 1;
				}
			}
			
			while (startIndex >= 0) {
				var r = c1.CallAsFunction(context, VoidObject.Void, list[startIndex] ?? VoidObject.Void);
				r = r.GetReferenceValue(context);
				if (r.Type != ResultType.Normal)
					return r;
				if (BooleanObject.ToBoolean((ScriptObject) r.Value))
					return new Result(ResultType.Normal, IntegerObject.GetInstance(startIndex + 1));
				else
					startIndex = System.Math.Min(startIndex, list.Count) - 1;
			}
			
			return new Result(ResultType.Normal, NaNObject.NaN);
		}
		
		#endregion
		
		
		#region Enum
		
		/// <summary>
		/// Gets an enumerator of this object.
		/// </summary>
		internal static Result GetEnum(ExecutionContext context, ScriptObject @this,
		                               params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			return new Result(ResultType.Normal, new ListEnumObject(list));
		}
		
		/// <summary>
		/// Gets a cyclic enumerator of this object.
		/// </summary>
		internal static Result GetCyclicEnum(ExecutionContext context, ScriptObject @this,
		                                     params ScriptObject[] args) {
			var list = @this as ListObject;
			if (list == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype);
			
			return new Result(ResultType.Normal, new ListEnumObject(list, true));
		}
		
		#endregion
		
		
		#region Others
		
		/// <summary>
		/// Create and returns the string representation of this object.
		/// </summary>
		public static Result ToString(ExecutionContext context, ScriptObject @this, params ScriptObject[] args) {
			var l = @this as ListObject;
			if (l == null)
				return ScriptObject.ToStringDirect(context, @this, args);
			
			// A non-zero value means this list is already being printed further up. A
			// back-reference marker #n is printed instead, which stops infinite recursion on lists
			// that contain themselves.
			int rec = context.BaseContext.EnterRecursion(@this);
			if (rec != 0)
				return new Result(ResultType.Normal, new StringObject(string.Format("#{0}", rec)));
			
			StringBuilder ret;
			try {
				ret = new StringBuilder("L{");
				bool first = true;
				foreach (var o in l) {
					if (first)
						first = false;
					else
						ret.Append(", ");
					if (o == null) {
						ret.Append(VoidObject.Void.ToString());
					} else {
						// A failing element conversion ends printing early. The finally block
						// still leaves recursion.
						var r = o.ToString(context);
						if (r.Type != ResultType.Normal)
							return r;
						ret.Append(r.Value);
					}
				}
				ret.Append("}");
			} finally {
				rec = context.BaseContext.LeaveRecursion(@this);
			}
			
			// A non-zero value after leaving means an inner element referred back to this list.
			// The label #n: is added in front, so the back-reference can be matched.
			if (rec != 0)
				ret.Insert(0, string.Format("#{0}:", rec));
			
			return new Result(ResultType.Normal, new StringObject(ret.ToString()));
		}
		
		#endregion
		
		#endregion
	}
}
