using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
    /// <summary>
    /// Provides <c>@continue</c> statement.
    /// </summary>
    [Serializable]
    internal sealed class ContinueStatement : Statement
    {
        private readonly string label;

        /// <summary>
        /// The label of the loop that is the target of the <c>@continue</c> statement.
        /// </summary>
        public string Label { get { return this.label; } }

        /// <summary>
        /// A null label means an unlabeled continue, which targets the innermost enclosing loop.
        /// </summary>
        internal ContinueStatement() : this(null) { }

        internal ContinueStatement(string label)
        {
            this.label = label;
        }

        internal override Result Execute(ExecutionContext context)
        {
            // The label rides in the result value so loops can decide whether this continue is
            // theirs; null means no label.
            return new Result(ResultType.Continue, this.label == null ? null : new StringObject(this.label));
        }

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>String representation of the current statement.</returns>
        public override string ToString()
        {
            if (this.Label != null)
                return "@continue " + this.Label + ";";
            else
                return "@continue;";
        }
    }
}
