using System;
using System.Collections;
using System.Collections.Generic;
using Belravio.SMath;
using Belravio.SScript.Expressions;
using rp = Belravio.SScript.Properties.Resources;

namespace Belravio.SScript.Objects
{
	/// <summary>
	/// A list in SScript.
	/// </summary>
	[Serializable]
	public sealed partial class ListObject : NormalObject, IList<ScriptObject>, ICloneable {
		
		/// <summary>The typename of lists. Always "List".</summary>
		public const string TypeNameList = "List";
		
		/// <summary>Name of the <c>of</c> property.</summary>
		public const string MemberNameOf = "of";
		/// <summary>Name of the <c>count</c> property.</summary>
		public const string MemberNameCount = "count";
		/// <summary>Name of the <c>isReadOnly</c> property.</summary>
		public const string MemberNameIsReadOnly = "isReadOnly";
		/// <summary>Name of the <c>concat</c> property.</summary>
		public const string MemberNameConcat = "concat";
		/// <summary>Name of the <c>insert</c> property.</summary>
		public const string MemberNameInsert = "insert";
		/// <summary>Name of the <c>append</c> property.</summary>
		public const string MemberNameAppend = "append";
		/// <summary>Name of the <c>push</c> property.</summary>
		public const string MemberNamePush = "push";
		/// <summary>Name of the <c>pop</c> property.</summary>
		public const string MemberNamePop = "pop";
		/// <summary>Name of the <c>prepend</c> property.</summary>
		public const string MemberNamePrepend = "prepend";
		/// <summary>Name of the <c>unshift</c> property.</summary>
		public const string MemberNameUnshift = "unshift";
		/// <summary>Name of the <c>shift</c> property.</summary>
		public const string MemberNameShift = "shift";
		/// <summary>Name of the <c>reverse</c> property.</summary>
		public const string MemberNameReverse = "reverse";
		/// <summary>Name of the <c>copy</c> property.</summary>
		public const string MemberNameCopy = "copy";
		/// <summary>Name of the <c>findIndex</c> property.</summary>
		public const string MemberNameFindIndex = "findIndex";
		/// <summary>Name of the <c>findLastIndex</c> property.</summary>
		public const string MemberNameFindLastIndex = "findLastIndex";
		/// <summary>Name of the <c>find</c> property.</summary>
		public const string MemberNameFind = "find";
		/// <summary>Name of the <c>findLast</c> property.</summary>
		public const string MemberNameFindLast = "findLast";
		/// <summary>Name of the <c>indexOf</c> property.</summary>
		public const string MemberNameIndexOf = "indexOf";
		/// <summary>Name of the <c>lastIndexOf</c> property.</summary>
		public const string MemberNameLastIndexOf = "lastIndexOf";
		/// <summary>Name of the <c>contains</c> property.</summary>
		public const string MemberNameContains = "contains";
		/// <summary>Name of the <c>getEnum</c> property.</summary>
		public const string MemberNameGetEnum = "getEnum";
		/// <summary>Name of the <c>getCyclicEnum</c> property.</summary>
		public const string MemberNameGetCyclicEnum = "getCyclicEnum";
		
		
		/// <summary>
		/// Backing storage. It may hold fewer entries than Count; slots past its end read as null,
		/// so trailing nulls need not be stored.
		/// </summary>
		readonly List<ScriptObject> array;
		/// <summary>
		/// Logical length seen by scripts. It can exceed array.Count but never goes below zero.
		/// </summary>
		int count;
		/// <summary>
		/// Boxed form of count for GetCount. Every change to count must set this to null, or
		/// scripts will read a stale value.
		/// </summary>
		IntegerObject countCache;
		bool isReadOnly;
		
		
		#region Properties
		
		/// <summary>
		/// Gets or sets the number of objects or end of the list.
		/// The default is to match the number of items in this list.
		/// </summary>
		public int Count {
			// Returns the logical length, which can be larger than the number of stored entries.
			get {
				return this.count;
			}
			// Growing only raises the logical length and stores nothing. Shrinking removes the
			// stored tail first, so old items do not come back when the list grows again.
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, rp.ListErrCntOutOfRange);
				if (this.IsReadOnly)
					throw new NotSupportedException(rp.ListErrCountReadOnly);
				if (this.count != value) {
					// RemoveRange lowers count itself. The assignment after it sets the same value
					// again and clears the cache.
					if (value < this.count)
						this.RemoveRange(value, this.count - value);
					this.count = value;
					this.countCache = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value which indicates that this list cannot be modified
		/// at present.
		/// </summary>
		public bool IsReadOnly {
			get {
				return this.isReadOnly;
			}
			// Only internal code sets this. Scripts can turn it on through SetIsReadOnly but
			// cannot turn it off.
			internal set {
				this.isReadOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets the item at the specified index.
		/// 
		/// Use this property to access items in the list.
		/// This property is executed faster than <see cref="IList{T}.this"/>.
		/// </summary>
		public ScriptObject this[int index] {
			// Reading past the stored entries gives null instead of throwing, even for an index
			// beyond Count.
			get {
				if (index < 0)
					throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
				if (index < this.array.Count)
					return this.array[index];
				else
					return null;
			}
			// Writing past Count makes the list longer. For example, setting index 9 on an empty
			// list gives Count 10, with slots 0 to 8 left null.
			set {
				if (index < 0)
					throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
				if (this.IsReadOnly)
					throw new NotSupportedException(rp.ListErrReadOnly);
				
				// A non-null value needs a real slot, so the backing list is padded with nulls up
				// to the index. The capacity step adds 10 extra slots so that writes one after
				// another do not resize every time.
				if (value != null) {
					if (this.array.Capacity <= index)
						this.array.Capacity = checked(index + 10);
					while (this.array.Count <= index)
						this.array.Add(null);
					this.array[index] = value;
				} else {
					// A null written past the stored entries is not stored. It only makes Count
					// longer below.
					if (index < this.array.Count)
						this.array[index] = null;
				}
				// Goes through the Count setter, so the read-only check and the cache reset both
				// apply. The checked addition throws OverflowException when index is int.MaxValue.
				if (this.Count <= index)
					this.Count = checked(index + 1);
			}
		}
		
		/// <summary>
		/// Gets whether this object can be called like a function.
		/// </summary>
		/// <returns>Always true</returns>
		public override bool IsCallable {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return true;
			}
		}
		
		/// <summary>
		/// Gets a reference to the element at a one-based integer index, or to the sub-list
		/// within an interval of indexes.
		/// </summary>
		public override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments) {
			if (arguments.Length != 1)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, rp.ListErrAsFuncNumOfArgs);
			var index = arguments[0];
			if (index is IntegerObject)
				return new Result(ResultType.Normal, new ListElementReference(this, NormalizeIndex(((IntegerObject) index).Value)));
			if (index is RealObject)
				return new Result(ResultType.Normal, new ListElementReference(this, ListElementReference.NonIntegralIndex));
			if (context.BaseContext.IntervalPrototype.IsQuasiPrototypeOf(index, context)) {
				var min = context.BaseContext.IntervalMinFunction.CallAsFunction(context, index);
				if (min.Type != ResultType.Normal) return min;
				var max = context.BaseContext.IntervalMaxFunction.CallAsFunction(context, index);
				if (max.Type != ResultType.Normal) return max;
				var range = IntervalObject.MakeInterval((ScriptObject) min.Value, (ScriptObject) max.Value);
				if (range != null)
					return new Result(ResultType.Normal, new ListRangeReference(this, NormalizeIndex(range.Value)));
			}
			return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, rp.ListErrIndexType);
		}
		
		#endregion
		
		
		/// <summary>
		/// Initializes a newly created <see cref="ListObject"/> class using
		/// the specified prototype.
		/// </summary>
		/// <param name="prototype">The prototype to use</param>
		public ListObject(ScriptObject prototype)
			: this(prototype, new List<ScriptObject>()) {
		}
		
		/// <summary>
		/// Initializes a newly created <see cref="ListObject"/> class using
		/// the specified prototype and array.
		/// </summary>
		/// <param name="prototype">The prototype to use</param>
		/// <param name="array">The array object corrensponding to this object.</param>
		public ListObject(ScriptObject prototype, List<ScriptObject> array)
			: this(prototype, array, array.Count) {
		}
		
		/// <summary>
		/// Initializes a newly created <see cref="ListObject"/> class using
		/// the specified prototype and array.
		/// </summary>
		/// <param name="prototype">The prototype to use</param>
		/// <param name="array">The array object corrensponding to this object.</param>
		/// <param name="count">The value of the <see cref="Count"/> property of the new object</param>
		public ListObject(ScriptObject prototype, List<ScriptObject> array, int count)
			: base(prototype) {
			// The list passed in is used directly, not copied, so later changes through either
			// reference are seen by the other.
			this.array = array;
			// Goes through the setter. A count smaller than array.Count cuts the stored entries
			// down to that length, and a negative count throws.
			this.Count = count;
		}
		
		
		/// <summary>
		/// Adds exactly count nulls. A count of zero or less adds nothing.
		/// </summary>
		void AddNulls(int count) {
			while (--count >= 0)
				this.array.Add(null);
		}
		
		/// <summary>
		/// Adds an item to the end of the list.
		/// </summary>
		/// <param name="item">The object to be added</param>
		public void Add(ScriptObject item) {
			// Writing at index Count makes the list one longer. A null item only raises Count.
			this[this.Count] = item;
		}

		/// <summary>
		/// Adds the elements of the specified collection
		/// to the end of this <see cref="ListObject"/>.
		/// </summary>
		/// <param name="items">The collection whose elements should be added.</param>
		public void AddRange(IEnumerable<ScriptObject> items) {
			// Inserting at Count appends. Items with index past Count are placed after padding
			// nulls.
			this.InsertRange(this.Count, items);
		}
		
		/// <summary>
		/// Insert an item to the list at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert</param>
		public void Insert(int index, ScriptObject item) {
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
			if (this.IsReadOnly)
				throw new NotSupportedException(rp.ListErrReadOnly);
			
			// At or past the stored end only null slots follow, so nothing needs shifting. Below
			// Count the list grows by one; the indexer writes the item and grows Count past it.
			if (this.array.Count <= index) {
				if (index < this.Count)
					this.Count = checked(this.Count + 1);
				this[index] = item;
			} else {
				// Count is raised before the insert, so an overflow throws before the backing list
				// is changed.
				this.Count = checked(this.Count + 1);
				this.array.Insert(index, item);
			}
		}

		/// <summary>
		/// Inserts the elements of the specified collection
		/// into this <see cref="ListObject"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which new items should be insert.</param>
		/// <param name="items">The collection whose elements should be added.</param>
		public void InsertRange(int index, IEnumerable<ScriptObject> items) {
			if (items == null)
				throw new ArgumentNullException("items");
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
			if (this.IsReadOnly)
				throw new NotSupportedException(rp.ListErrReadOnly);
			
			// Pads the stored entries up to index so that List.InsertRange accepts an index past
			// the current end.
			if (this.array.Count < index)
				this.AddNulls(index - this.array.Count);
			// Raises the logical length to index, so the inserted items come after the nulls in
			// between.
			if (this.Count < index)
				this.Count = index;
			
			var countBeforeInsert = this.array.Count;
			this.array.InsertRange(index, items);
			// Adds only as many as were actually inserted, measured from the backing list, because
			// items is enumerated just once. For example, Count 5 with 3 stored entries plus 2
			// inserted gives 5 - 3 + 5 = 7.
			this.Count = checked(this.Count - countBeforeInsert + this.array.Count);
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index) {
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
			if (this.IsReadOnly)
				throw new NotSupportedException(rp.ListErrReadOnly);
			
			// Items past the stored end need only a Count change. TrimExcess gives back capacity
			// after every removal.
			if (index < this.array.Count) {
				this.array.RemoveAt(index);
				this.array.TrimExcess();
			}
			// Going through the setter clears the cached count. The setter does not remove
			// anything more, because the value is smaller.
			if (index < this.Count)
				this.Count--;
		}

		/// <summary>
		/// Removes a range of items from this list.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of items to remove.</param>
		/// <param name="count">The number of items to remove.</param>
		public void RemoveRange(int index, int count) {
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, rp.ListErrIdxOutOfRange);
			if (count < 0)
				throw new ArgumentOutOfRangeException(MemberNameCount, count, rp.ListErrNegCount);
			if (this.IsReadOnly)
				throw new NotSupportedException(rp.ListErrReadOnly);
			
			if (index < this.array.Count) {
				// The removal is clamped to the stored entries, because count may reach past both
				// array.Count and Count.
				this.array.RemoveRange(index, System.Math.Min(this.array.Count - index, count));
				this.array.TrimExcess();
			}
			// Writes the field directly instead of using the Count setter, because the setter
			// calls this method when it shrinks the list.
			if (index < this.count) {
				this.count -= System.Math.Min(this.count - index, count);
				this.countCache = null;
			}
		}

		/// <summary>
		/// Removes a single object.
		/// This method is not recursive.
		/// </summary>
		/// <param name="item">The object to remove.</param>
		public bool Remove(ScriptObject item) {
			// An IndexOf of null can point at an empty slot past the stored end. RemoveAt then
			// only lowers Count.
			var index = this.IndexOf(item);
			if (index >= 0) {
				this.RemoveAt(index);
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Determines whether a <see cref="ScriptObject"/> is in the list.
		/// </summary>
		/// <param name="item">The object to search for</param>
		public bool Contains(ScriptObject item) {
			return this.IndexOf(item) >= 0;
		}

		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the first occurrence within the entire list.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		public int IndexOf(ScriptObject item) {
			return this.IndexOf(item, 0);
		}
		
		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the first occurrence within the range of elements in the
		/// <see cref="ListObject"/> that extends from the specified index to
		/// the end of the list.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		/// <param name="startIndex">The zero-based starting index of the search. 0 (zero) is valid in an empty list.</param>
		public int IndexOf(ScriptObject item, int startIndex) {
			// For an empty list with startIndex 0 the count is 0. IndexOf(item, 0, 0) then returns
			// 0 for a null item, which is array.Count.
			return this.IndexOf(item, startIndex, this.Count - startIndex);
		}

		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the first occurrence within the range of elements in the
		/// <see cref="ListObject"/> that starts at the specified index
		/// and contains the specified number of elements.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		/// <param name="startIndex">The zero-based starting index of the search. 0 (zero) is valid in an empty list.</param>
		/// <param name="count">The number of elements in the section to search.</param>
		public int IndexOf(ScriptObject item, int startIndex, int count) {
			// The whole range lies inside the stored entries, so a normal search is enough.
			if (startIndex + count <= this.array.Count) {
				return this.array.IndexOf(item, startIndex, count);
			} else {
				if (startIndex < this.array.Count) {
					var i = this.array.IndexOf(item, startIndex);
					if (i >= 0)
						return i;
				}
				// Slots past the stored end are null. The first of them at or after startIndex
				// matches a null item. The result can be at or past the end of the requested range.
				return item == null ? System.Math.Max(startIndex, this.array.Count) : -1;
			}
		}

		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the last occurrence within the entire <see cref="ListObject"/>.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		public int LastIndexOf(ScriptObject item) {
			// For an empty list this passes -1 as the start index.
			return this.LastIndexOf(item, this.Count - 1);
		}
		
		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the last occurrence within the range of elements in the
		/// <see cref="ListObject"/> that extends from the first element to
		/// the specified index.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		/// <param name="startIndex">The zero-based starting index of the backward search.</param>
		public int LastIndexOf(ScriptObject item, int startIndex) {
			return this.LastIndexOf(item, startIndex, startIndex + 1);
		}

		/// <summary>
		/// Searches for the specified object and returns the zero-based
		/// index of the last occurrence within the range of elements in the
		/// <see cref="ListObject"/> that extends from the first element through
		/// the section through the specified index.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		/// <param name="startIndex">The zero-based starting index of the backward search.</param>
		/// <param name="count">The number of elements in the section to search.</param>
		public int LastIndexOf(ScriptObject item, int startIndex, int count) {
			// A null item matches any slot past the stored end, and the start index itself is the
			// last such slot.
			if (item == null && startIndex >= this.array.Count && count > 0)
				return startIndex;
			
			// Moves the start back to the last stored entry and shrinks count by the number of
			// virtual slots skipped. For example, with 3 stored entries, start 5 and count 6:
			// count becomes 3 and start becomes 2.
			if (this.array.Count <= startIndex) {
				count -= startIndex - this.array.Count + 1;
				startIndex = this.array.Count - 1;
			}
			return this.array.LastIndexOf(item, startIndex, count);
		}

		/// <summary>
		/// Reverses the order of the elements in the specified range.
		/// </summary>
		/// <param name="index">The zero-based starting index of
		///  the range to reverse.</param>
		/// <param name="count">The number of elements in the range to reverse.</param>
		public void Reverse(int index, int count) {
			if (index < 0)
				throw new ArgumentOutOfRangeException("index");
			if (count < 0)
				throw new ArgumentOutOfRangeException(MemberNameCount);
			if (this.IsReadOnly)
				throw new NotSupportedException(rp.ListErrReadOnly);
			// Virtual null slots are filled in so that List.Reverse can move them. Reversing 0..5
			// when only 2 entries are stored turns the 3 trailing nulls into stored leading ones.
			var last = index + count;
			if (this.array.Count < last)
				this.AddNulls(last - this.array.Count);
			if (this.Count < last)
				this.Count = last;
			this.array.Reverse(index, count);
		}
		
		/// <summary>
		/// Reverses the order of all of the elements in this list.
		/// </summary>
		public void Reverse() {
			this.Reverse(0, this.Count);
		}
		
		/// <summary>
		/// Removes all elements from this list.
		/// </summary>
		public void Clear() {
			// Goes through the setter, so it throws NotSupportedException on a read-only list.
			this.Count = 0;
		}
		
		/// <summary>
		/// Copies a range of elements from this list to an array.
		/// </summary>
		public void CopyTo(int srcIndex, ScriptObject[] dest, int destIndex, int count) {
			// Slots past the stored end are copied as nulls, by clearing the matching part of
			// dest.
			if (destIndex + count > dest.Length)
				throw new ArgumentException(rp.ListErrCopyToAryTooShort);
			if (srcIndex + count > this.array.Count) {
				if (srcIndex >= this.array.Count) {
					Array.Clear(dest, destIndex, count);
				} else {
					var srcCount = this.array.Count - srcIndex;
					this.array.CopyTo(srcIndex, dest, destIndex, srcCount);
					Array.Clear(dest, destIndex + srcCount, count - srcCount);
				}
			} else {
				this.array.CopyTo(srcIndex, dest, destIndex, count);
			}
		}
		
		/// <summary>
		/// Copies the items of this list to an array.
		/// </summary>
		public void CopyTo(ScriptObject[] dest, int destIndex) {
			this.CopyTo(0, dest, destIndex, this.Count);
		}

		/// <summary>
		/// Copies the items of this list to an array.
		/// </summary>
		public void CopyTo(ScriptObject[] dest) {
			this.CopyTo(dest, 0);
		}
		
		/// <summary>
		/// Returns an enumerator that iterates through this <see cref="ListObject"/>.
		/// </summary>
		public IEnumerator<ScriptObject> GetEnumerator() {
			for (int i = 0; i < this.Count; i++)
				yield return this[i];
		}
		
		/// <summary>
		/// Create a clone of this object.
		/// </summary>
		public ListObject Clone() {
			// Copies the fields directly and skips the Count setter. The new list gets its own
			// backing list but shares the element objects.
			var ret = new ListObject(this.Prototype);
			ret.count = this.count;
			ret.countCache = this.countCache;
			ret.array.AddRange(this.array);
			ret.isReadOnly = this.isReadOnly;
			// Copies the named members as well as the items, through the key/value view of this
			// object.
			foreach (var kvp in (IEnumerable<KeyValuePair<string, ScriptObject>>) this)
				ret[kvp.Key] = kvp.Value;
			return ret;
		}
		
		/// <summary>
		/// Converts the specified index to an index as an item of a list.
		/// </summary>
		/// <param name="index">A real number indicating an index</param>
		/// <returns>
		///   <para><c>-1</c> if <c>index</c> is less than or equal to 0.</para>
		///   <para><c>-2</c> <c>index</c> is <c>null</c> (i.e. NaN).</para>
		///   <para><c>-3</c> if <c>index</c> is greater than 2<sup>31</sup> - 1.</para>
		///   <para>Otherwise, number (0 or greater) which subtracted 1 from <c>index</c>.</para>
		/// </returns>
		public static int NormalizeIndex(BigInt index) {
			// Maps a one-based script index to a zero-based one, using negative codes that match
			// ListElementReference.NegativeIndex, NonIntegralIndex and HugeIndex.
			if (index == null) return -2;
			if (index <= 0U ) return -1;
			if (index > int.MaxValue) return -3;
			return (int) index - 1;
		}
		
		/// <summary>
		/// Returns a normalized integral interval.
		/// </summary>
		public static IntervalObject.Interval NormalizeIndex(IntervalObject.Interval range) {
			if (range.IsEmpty) return range;
			// Makes each one-based end zero-based. Negative ends and int.MaxValue are left as they
			// are, so they still act as out-of-range and overflow markers. For example, 1..3
			// becomes 0..2.
			int newMin = (range.Minimum < 0 || range.Minimum == int.MaxValue) ? range.Minimum : range.Minimum - 1;
			int newMax = (range.Maximum < 0 || range.Maximum == int.MaxValue) ? range.Maximum : range.Maximum - 1;
			return new IntervalObject.Interval(newMin, newMax);
		}
		
		/// <summary>
		/// Returns the string representation of this list.
		/// </summary>
		public override string ToString() {
			return string.Format("List{{count = {0}}}", this.Count);
		}
		
		
		System.Collections.IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
		
		object ICloneable.Clone() {
			return this.Clone();
		}
	}
}
