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
		/// An enumerator of <see cref="ListObject"/>.
		/// </summary>
		[Serializable]
		public sealed class ListEnumObject : ImmutableObject, IEnumerator<ScriptObject>, IEnumerable<KeyValuePair<string, ScriptObject>> {
			
			/// <summary>Name of the <c>index</c> property.</summary>
			public const string MemberNameIndex = "index";
			
			readonly ListObject list;
			readonly bool isCyclic;
			
			ScriptObject current;
			/// <summary>
			/// One-based index, kept as an object for scripts. It is 0 before the first MoveNext.
			/// </summary>
			IntegerObject indexObject;
			/// <summary>
			/// Zero-based position. It is -1 before the first MoveNext.
			/// </summary>
			int index;
			
			
			/// <summary>
			/// Gets the list which this enumerator enumerates through.
			/// </summary>
			public ListObject List {
				get {
					return this.list;
				}
			}
			
			/// <summary>
			/// Gets whether this enum is cyclic.
			/// </summary>
			public bool IsCyclic {
				get {
					return this.isCyclic;
				}
			}
			
			/// <summary>
			/// Gets the current item in this list.
			/// </summary>
			public ScriptObject Current {
				get {
					return this.current;
				}
			}
			
			/// <summary>
			/// Gets the current index as an object.
			/// This is a one-based index.
			/// </summary>
			public IntegerObject IndexObject {
				get {
					return this.indexObject;
				}
			}
			
			/// <summary>
			/// Gets the current index.
			/// This is a zero-based index.
			/// </summary>
			public int Index {
				get {
					return this.index;
				}
			}
			
			/// <summary>
			/// Gets a member of this object selected by its name.
			/// </summary>
			/// <param name="name">Name of the member</param>
			/// <returns>The result of evaluation.</returns>
			[IndexerName("Members")]
			public override ScriptObject this[string name] {
				get {
					switch (name) {
						// Scripts call toNext to advance, and it returns the enumerator itself.
						case "toNext" : return this;
						case "item" : return this.Current;
						case MemberNameIndex : return this.IndexObject;
					}
					return base[name];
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
			/// Initializes a new instance of the <see cref="ListEnumObject"/> class.
			/// </summary>
			/// <param name="list">The list to enumerate</param>
			/// <param name="isCyclic">Whether the enumerator is cyclic.
			/// If true, the enumerator starts the first element after returning the last.</param>
			public ListEnumObject(ListObject list, bool isCyclic) {
				if (list == null)
					throw new ArgumentNullException("list");
				this.list = list;
				this.isCyclic = isCyclic;
				this.index = -1;
				this.indexObject = IntegerObject.Zero;
			}
			
			/// <summary>
			/// Initializes a new instance of the <see cref="ListEnumObject"/> class.
			/// </summary>
			/// <param name="list">The list to enumerate</param>
			public ListEnumObject(ListObject list) : this(list, false) {
			}
			
			
			/// <summary>
			/// Proceeds to the next element and returns the value
			/// whether there are next elements or not.
			/// </summary>
			public bool MoveNext() {
				// Count is read on every step, so changes made to the list while it is being
				// enumerated are seen. A cyclic enumerator over an empty list stops instead of
				// looping forever.
				if (++this.index >= this.list.Count) {
					if (isCyclic && this.list.Count > 0)
						this.index = 0;
					else
						return false;
				}
				this.indexObject = IntegerObject.GetInstance(this.index + 1);
				// Null slots are returned as Void, so that after a successful MoveNext, current is
				// never null.
				this.current = this.list[index] ?? VoidObject.Void;
				return true;
			}
			
			/// <summary>
			/// Called as toNext: proceeds to the next element and returns this enumerator, or
			/// false after the last element.
			/// </summary>
			public override Result CallAsFunction(ExecutionContext context, ScriptObject thisValue, params ScriptObject[] arguments) {
				return new Result(ResultType.Normal, this.MoveNext() ? (ScriptObject) this : BooleanObject.False);
			}
			
			/// <summary>
			/// Reset this enumerator.
			/// </summary>
			public void Reset() {
				this.current = null;
				this.index = -1;
				this.indexObject = IntegerObject.Zero;
			}
			
			/// <summary>
			/// Gets the <see cref="ScriptObject">prototype</see> of this object.
			/// </summary>
			public override ScriptObject GetPrototype(ExecutionContext context) {
				if (context == null)
					throw new ArgumentNullException("context");
				return context.BaseContext.EnumPrototype;
			}
			
			/// <summary>
			/// Gets the string representation of this object.
			/// </summary>
			public override string ToString() {
				return "Enum";
			}
			
			
			void IDisposable.Dispose() {}
			
			object IEnumerator.Current {
				get { return this.Current; }
			}
			
			IEnumerator<KeyValuePair<string, ScriptObject>> IEnumerable<KeyValuePair<string, ScriptObject>>.GetEnumerator() {
				yield return new KeyValuePair<string, ScriptObject>(MemberNameIndex, this.indexObject);
				// item is left out before the first MoveNext and after Reset.
				if (this.current != null)
					yield return new KeyValuePair<string, ScriptObject>("item", this.Current);
				yield return new KeyValuePair<string, ScriptObject>("toNext", this);
			}
			
			IEnumerator IEnumerable.GetEnumerator() {
				return ((IEnumerable<KeyValuePair<string, ScriptObject>>) this).GetEnumerator();
			}
		}
		
	}
}
