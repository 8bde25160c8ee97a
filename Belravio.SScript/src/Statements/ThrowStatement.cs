using System;
using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
    /// <summary>
    /// Provides <c>@throw</c> statement.
    /// </summary>
    [Serializable]
    internal sealed class ThrowStatement : Statement
    {
        private readonly Expression expression;

        /// <summary>
        /// The expression of the value to throw.
        /// </summary>
        public Expression Expression { get { return this.expression; } }

        internal ThrowStatement(Expression expression)
        {
            this.expression = expression;
        }

        internal override Result Execute(ExecutionContext context)
        {
            // The expression is always required, so there is no bare rethrow form here.
            Result eResult = this.expression.Evaluate(context);
            eResult = eResult.GetReferenceValue(context);
            // An error raised while computing the thrown value propagates as is instead of being
            // wrapped again.
            if (eResult.Type != ResultType.Normal) return eResult;
            // The thrown script value becomes the error payload; any value can be thrown, not only
            // error objects.
            return new Result(ResultType.Error, eResult.Value);
        }

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>String representation of the current statement.</returns>
        public override string ToString()
        {
            return "@throw " + this.Expression + ";";
        }
    }
}
