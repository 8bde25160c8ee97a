using System;

using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using Resources = Belravio.SScript.Properties.Resources;

namespace Belravio.SScript.Statements
{
    /// <summary>Represents a statement which is a loop.</summary>
    [Serializable]
    internal abstract class IterationStatement : Statement
    {
        private string label;
        /// <summary>Gets or sets or the label prefixed to this statement.</summary>
        /// <exception cref="InvalidOperationException">The label has already been set to this instance.</exception>
        public string Label
        {
            get {
                return label;
            }
            set {
                // The label can be set only once. Null can still be assigned while it is unset.
                if (label != null)
                    throw new InvalidOperationException(Resources.LabelErrLabelAlreadyDefined);
                label = value;
            }
        }
        
        /// <summary>Initializes a new instance of the <see cref="IterationStatement"/> with no values.</summary>
        protected IterationStatement() { }
    }
}
