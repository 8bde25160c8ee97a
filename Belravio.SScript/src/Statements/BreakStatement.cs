using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
    /// <summary>
    /// Provides <c>@break</c> statement.
    /// </summary>
    [Serializable]
    internal sealed class BreakStatement : Statement
    {
        private readonly string label;

        /// <summary>
        /// The label of the loop that is the target of the <c>@break</c> statement.
        /// </summary>
        public string Label { get { return this.label; } }

        /// <summary>
        /// A null label means an unlabeled break, which targets the innermost enclosing loop.
        /// </summary>
        internal BreakStatement() : this(null) {}

        internal BreakStatement(string label)
        {
            this.label = label;
        }

        internal override Result Execute(ExecutionContext context)
        {
            // The label travels as the result value so the enclosing loop can compare it with its
            // own; a null value stands for no label.
            return new Result(ResultType.Break, this.label == null ? null : new StringObject(this.label));
        }

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>String representation of the current statement.</returns>
        public override string ToString()
        {
            if (this.Label != null)
                return "@break " + this.Label + ";";
            else
                return "@break;";
        }
    }
}
