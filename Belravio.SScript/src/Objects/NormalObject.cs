/*
 * Implements a script object whose named members live in a string-to-object dictionary that is
 * created only when the first member is set, with an optional prototype and a one-way immutable
 * flag. The members indexer is the core path: reading a missing name yields null and writing null
 * removes the entry, so null stands for absence. The explicit IDictionary and ICollection members
 * forward to that indexer or to the inner dictionary. Until the dictionary exists they answer as
 * an empty object would, handing out the nested empty enumerator and read-only empty collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// Provides a basic script object.
    /// </summary>
    [Serializable]
    public class NormalObject : ScriptObject, IDictionary<string, ScriptObject>
    {
        /// <summary>
        /// Set only by MakeImmutable and read only by the IsImmutable getter; the members and
        /// dictionary operations in this class do not consult it.
        /// </summary>
        private bool isImmutable = false;
        private ScriptObject prototype = null;
        /// <summary>
        /// Stays null until a non-null value is stored, so every member below treats null here as
        /// "no members".
        /// </summary>
        private Dictionary<string, ScriptObject> members = null;

        /// <summary>
        /// Gets whether the current object is immutable.
        /// </summary>
        public override bool IsImmutable
        {
            get { return this.isImmutable; }
        }

        /// <summary>
        /// The object prototype.
        /// Returning <c>null</c> will let the system determine the prototype.
        /// </summary>
        public ScriptObject Prototype
        {
            get { return this.prototype; }
            set { this.prototype = value; }
        }

        /// <summary>
        /// Gets/Sets the member of the current object.
        /// </summary>
        /// <param name="name">Name of the member.</param>
        /// <returns>Value of the member. If there is not such member, then it returns <c>null</c>.</returns>
        [System.Runtime.CompilerServices.IndexerName("Members")]
        public override ScriptObject this[string name]
        {
            get
            {
                if (this.members != null)
                {
                    ScriptObject result;
                    // On a miss TryGetValue leaves result at null, which gives the documented null
                    // for an unknown name.
                    this.members.TryGetValue(name, out result);
                    return result;
                }
                else return null;
            }
            set
            {
                // Assigning null deletes the member instead of storing it; for example, obj["x"] =
                // null followed by obj["x"] reads null, and the member count drops by one.
                if (value == null)
                {
                    if (this.members != null) members.Remove(name);
                }
                else
                {
                    // The dictionary is created on the first non-null write; later writes
                    // overwrite an existing name rather than throwing.
                    if (this.members == null) this.members = new Dictionary<string, ScriptObject>();
                    this.members[name] = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalObject"/> class.
        /// </summary>
        public NormalObject() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalObject"/> class.
        /// </summary>
        /// <param name="prototype">Prototype of the object.</param>
        public NormalObject(ScriptObject prototype)
        {
            // Goes through the property setter, so a null argument simply leaves the prototype
            // unset, as with the parameterless constructor.
            this.Prototype = prototype;
        }

        /// <summary>
        /// Makes the object immutable.
        /// </summary>
        public void MakeImmutable()
        {
            this.isImmutable = true;
        }

        /// <summary>
        /// Retrieves the prototype of the object.
        /// </summary>
        /// <param name="context">Execution context.</param>
        /// <returns>Prototype of the object.</returns>
        public sealed override ScriptObject GetPrototype(ExecutionContext context)
        {
            // Sealed so that derived objects cannot change how the prototype is found; the result
            // is the stored prototype, possibly null.
            return this.Prototype;
        }

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>String representation of the current object.</returns>
        public override string ToString()
        {
            // Uses the prototype's text when one is set, so two objects sharing a prototype print
            // identically.
            if (this.Prototype != null) return this.Prototype.ToString();
            else return TypeNameObject;
        }

        /// <summary>
        /// Returns the enumerator of members.
        /// </summary>
        /// <returns>The enumerator of members.</returns>
        public IEnumerator<KeyValuePair<string, ScriptObject>> GetMemberEnumerator()
        {
            // The dictionary's enumerator is live, so adding or removing members while enumerating
            // makes it throw on the next step.
            if (this.members != null)
                return this.members.GetEnumerator();
            else
                return new EmptyEnumerator<KeyValuePair<string, ScriptObject>>();
        }

        #region IDictionary<string,ScriptObject> メンバ

        void IDictionary<string, ScriptObject>.Add(string key, ScriptObject value)
        {
            // The first Add goes through the indexer, which creates the dictionary and skips null
            // values; later Adds use Dictionary.Add, which throws ArgumentException for a name
            // already present.
            if (this.members == null) this[key] = value;
            else this.members.Add(key, value);
        }

        bool IDictionary<string, ScriptObject>.ContainsKey(string key)
        {
            return this.members != null && this.members.ContainsKey(key);
        }

        ICollection<string> IDictionary<string, ScriptObject>.Keys
        {
            get
            {
                if (this.members != null)
                    return this.members.Keys;
                else
                    return new EmptyCollection<string>();
            }
        }

        bool IDictionary<string, ScriptObject>.Remove(string key)
        {
            return this.members != null && this.members.Remove(key);
        }

        bool IDictionary<string, ScriptObject>.TryGetValue(string key, out ScriptObject value)
        {
            // The out value must be assigned on every path, so the no-members case reports null
            // and false explicitly.
            if (this.members == null) { value = null; return false; }
            return this.members.TryGetValue(key, out value);
        }

        ICollection<ScriptObject> IDictionary<string, ScriptObject>.Values
        {
            get
            {
                if (this.members != null)
                    return this.members.Values;
                else
                    return new EmptyCollection<ScriptObject>();
            }
        }

        ScriptObject IDictionary<string, ScriptObject>.this[string key]
        {
            get { return this[key]; }
            // Routes through the members indexer, so setting null here also removes the key.
            set { this[key] = value; }
        }

        #endregion

        #region ICollection<KeyValuePair<string,ScriptObject>> メンバ

        void ICollection<KeyValuePair<string,ScriptObject>>.Add(KeyValuePair<string,ScriptObject> item)
        {
            ((IDictionary<string, ScriptObject>)this).Add(item.Key, item.Value);
        }

        void ICollection<KeyValuePair<string, ScriptObject>>.Clear()
        {
            if (this.members != null) this.members.Clear();
        }

        bool ICollection<KeyValuePair<string, ScriptObject>>.Contains(KeyValuePair<string, ScriptObject> item)
        {
            ScriptObject value;
            // Values are compared by reference, not by Equals, so an equal but distinct object
            // makes Contains false.
            return ((IDictionary<string, ScriptObject>)this).TryGetValue(item.Key, out value) && (object)value == (object)item.Value;
        }

        void ICollection<KeyValuePair<string, ScriptObject>>.CopyTo(KeyValuePair<string, ScriptObject>[] array, int arrayIndex)
        {
            // With no members nothing is copied, and the array and index are not checked.
            if (this.members != null)
                ((ICollection<KeyValuePair<string, ScriptObject>>)this.members).CopyTo(array, arrayIndex);
        }

        int ICollection<KeyValuePair<string, ScriptObject>>.Count
        {
            get { return this.members == null ? 0 : this.members.Count; }
        }

        bool ICollection<KeyValuePair<string, ScriptObject>>.IsReadOnly
        {
            // Reports writable even after MakeImmutable, because it returns a constant.
            get { return false; }
        }

        bool ICollection<KeyValuePair<string, ScriptObject>>.Remove(KeyValuePair<string, ScriptObject> item)
        {
            if (((ICollection<KeyValuePair<string, ScriptObject>>)this).Contains(item))
            {
                // Removal is done by writing null through the indexer, the same path as the
                // indexer's own delete.
                this[item.Key] = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,ScriptObject>> メンバ

        IEnumerator<KeyValuePair<string, ScriptObject>> IEnumerable<KeyValuePair<string, ScriptObject>>.GetEnumerator()
        {
            return this.GetMemberEnumerator();
        }

        #endregion

        #region IEnumerable メンバ

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetMemberEnumerator();
        }

        #endregion

        /// <summary>
        /// Provides an empty enumerator.
        /// </summary>
        /// <typeparam name="T"> Type of the items to iterate. </typeparam>
        private sealed class EmptyEnumerator<T> : IEnumerator<T>
        {
            public T Current
            {
                // Returns default(T) because there is never a current item; MoveNext is always
                // false.
                get { return default(T); }
            }

            public void Dispose() { }

            public bool MoveNext()
            {
                return false;
            }

            public void Reset() { }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }
        }

        /// <summary>
        /// Provides an empty collection.
        /// </summary>
        /// <typeparam name="T"> Type of the items to hold. </typeparam>
        private sealed class EmptyCollection<T> : ICollection<T>
        {
            public void Add(T item)
            {
                // Keys and Values hand this collection out when there are no members, so callers
                // writing through it get NotSupportedException, matching IsReadOnly being true.
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(T item)
            {
                return false;
            }

            public void CopyTo(T[] array, int arrayIndex) { }

            public int Count { get { return 0; } }

            public bool IsReadOnly { get { return true; } }

            public bool Remove(T item)
            {
                throw new NotSupportedException();
            }

            #region IEnumerable<T> メンバ

            /// <summary>
            /// Each call returns a fresh enumerator, which holds no state.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                return new EmptyEnumerator<T>();
            }

            #endregion

            #region IEnumerable メンバ

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            #endregion
        }
    }
}
