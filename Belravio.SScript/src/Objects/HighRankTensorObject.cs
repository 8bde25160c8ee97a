/*
 * Stores a tensor of any rank in a zero-based array of ScriptObject and exposes it through the
 * TensorObject interface. The indexers read and write elements directly, refusing writes while the
 * tensor is read-only, and the counts come from the array's own lengths. ElementReference binds a
 * tensor to one index tuple so script code can check, read, write or delete a single element. It
 * turns out-of-range indices and read-only writes into script errors rather than .NET exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belravio.SScript.Generators;

namespace Belravio.SScript.Objects
{
	/// <summary>
	/// Represents a tensor allowing dimensions other than the first one.
	/// </summary>
	[Serializable]
	sealed class HighRankTensorObject : TensorObject
	{
		/// <summary>
		/// Every dimension has lower bound zero, either from CreateInstance with lengths or from
		/// the check in the array constructor. Slots stay null until assigned.
		/// </summary>
		readonly Array elements;

		public override int Count { get { return this.elements.Length; } }
		
		public override long LongCount { get { return this.elements.LongLength; } }
		
		public override int Rank { get { return this.elements.Rank; } }
		
		public override ScriptObject this[params int[] indices]
		{
			// Array.GetValue throws IndexOutOfRangeException for an index outside a dimension, and
			// ElementReference relies on that exception.
			get { return (ScriptObject) this.elements.GetValue(indices); }
			set
			{
				if (this.IsReadOnly)
					throw new NotSupportedException(Properties.Resources.TensorErrReadOnly);
				this.elements.SetValue(value, indices);
			}
		}
		
		public override ScriptObject this[params long[] indices]
		{
			get { return (ScriptObject) this.elements.GetValue(indices); }
			set
			{
				if (this.IsReadOnly)
					throw new NotSupportedException(Properties.Resources.TensorErrReadOnly);
				this.elements.SetValue(value, indices);
			}
		}

		/// <summary>
		/// The dimensions are lengths, so a 2 by 3 tensor holds 6 null slots.
		/// </summary>
		public HighRankTensorObject(ScriptObject prototype, params int[] dimensions) : base(prototype)
		{
			this.elements = Array.CreateInstance(typeof(ScriptObject), dimensions);
		}

		public HighRankTensorObject(ScriptObject prototype, params long[] dimensions) : base(prototype)
		{
			this.elements = Array.CreateInstance(typeof(ScriptObject), dimensions);
		}

		public HighRankTensorObject(ScriptObject prototype, Array elements) : base(prototype)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");
			// The array's element type must accept a ScriptObject, so ScriptObject[,] or object[,]
			// pass while string[] fails.
			if (!elements.GetType().GetElementType().IsAssignableFrom(typeof(ScriptObject)))
				throw new InvalidCastException(Properties.Resources.TensorErrCtorAryType);
			int rank = elements.Rank;
			// Walks the dimensions from last to first, because IsValidIndices and the indexers
			// assume each index starts at zero.
			while (--rank >= 0)
				if (elements.GetLowerBound(rank) != 0)
					throw new ArgumentException(Properties.Resources.TensorErrCtorAryLowerBound);
			this.elements = elements;
		}
		
		public override int GetCount(int dimension)
		{
			return this.elements.GetLength(dimension);
		}
		
		public override long GetLongCount(int dimension)
		{
			return this.elements.GetLongLength(dimension);
		}
		
		public override bool IsValidIndices(params int[] indices)
		{
			// A null or wrong-length tuple yields false instead of an exception. For a 2 by 3
			// tensor, (1,2) is valid and (2,0) is not.
			if (indices == null || indices.Length != this.elements.Rank) return false;
			int rank = indices.Length;
			while (--rank >= 0)
			{
				if (indices[rank] < 0 || indices[rank] >= this.elements.GetLength(rank))
				{
					return false;
				}
			}
			return true;
		}
		
		public override TensorObject.ElementReference MakeReference(params int[] indices)
		{
			return new ElementReference(this, indices);
		}

		public HighRankTensorObject CloneTensor()
		{
			// The element array is cloned shallowly, so both tensors share element objects, but a
			// later assignment to one does not reach the other.
			var result = new HighRankTensorObject(this.Prototype, (Array) this.elements.Clone());
			result.IsReadOnly = this.IsReadOnly;
			// Named members are copied through the ScriptObject string indexer, after the
			// read-only flag has been set.
			foreach (KeyValuePair<string, ScriptObject> pair in (IEnumerable<KeyValuePair<string, ScriptObject>>) this)
				((ScriptObject) result)[pair.Key] = pair.Value;
			return result;
		}
		
		public override TensorObject Clone()
		{
			return this.CloneTensor();
		}

		public override TensorObject Copy()
		{
			// Uses this tensor as the prototype, so the copy reaches its named members through the
			// prototype instead of duplicating them. IsReadOnly is not set here.
			return new HighRankTensorObject(this, (Array) this.elements.Clone());
		}

		public override IEnumerator<ScriptObject> GetEnumerator()
		{
			// Yields in row-major order, with the last index varying fastest, and includes null
			// slots.
			foreach (ScriptObject o in this.elements)
				yield return o;
		}
		
		[Serializable]
		public sealed class ElementReference : TensorObject.ElementReference
		{
			readonly HighRankTensorObject tensor;
			readonly int[] indices;
			
			public HighRankTensorObject TensorObject { get { return this.tensor; } }

			public override TensorObject Referent { get { return this.tensor; } }

			public override int this[int dimension] { get { return this.indices[dimension]; } }

			public ElementReference(HighRankTensorObject tensor, params int[] indices)
			{
				if (tensor == null)
					throw new ArgumentNullException("tensor");
				// Null indices pass this check, and CheckReferenceValue then reports false.
				if (indices != null && indices.Length != tensor.Rank)
					throw new ArgumentException(Properties.Resources.TensorErrIndicesRank);
				this.tensor = tensor;
				this.indices = indices;
			}

			public override Result CheckReferenceValue(ExecutionContext context)
			{
				return new Result(ResultType.Normal, BooleanObject.GetInstance(this.tensor.IsValidIndices(this.indices)));
			}

			public override Result GetReferenceValue(ExecutionContext context)
			{
				try
				{
					// An unassigned slot reads as null and is reported as Void.
					return new Result(ResultType.Normal, this.tensor[this.indices] ?? VoidObject.Void);
				}
				catch (IndexOutOfRangeException)
				{
					return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, Properties.Resources.TensorErrIndicesOoR);
				}
			}

			public override Result SetReferenceValue(ScriptObject o, ExecutionContext context)
			{
				if (o == null)
					throw new ArgumentNullException("o");
				if (context == null)
					throw new ArgumentNullException("context");
				// Read-only is tested before the indexer so it surfaces as a script error rather
				// than NotSupportedException.
				if (this.tensor.IsReadOnly) return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, Properties.Resources.TensorErrReadOnly);
				try
				{
					this.tensor[this.indices] = o;
				}
				catch (IndexOutOfRangeException)
				{
					return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype, Properties.Resources.TensorErrIndicesOoR);
				}
				return new Result(ResultType.Normal, o);
			}

			public override Result DeleteReferenceValue(ExecutionContext context)
			{
				if (context == null)
					throw new ArgumentNullException("context");
				// Tensor slots cannot be removed, so deleting always raises a read-only error.
				return ErrorObject.ThrowNew(context.BaseContext.ReadOnlyErrorPrototype, Properties.Resources.TensorErrDelRef);
			}
		}
	}
}
