using System;
using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
    /// <summary>
    /// Provides <c>@return</c> statement.
    /// </summary>
    [Serializable]
    internal sealed class ReturnStatement : Statement
    {
        private readonly Expression expression;

        /// <summary>
        /// The expression of the value to return.
        /// </summary>
        public Expression Expression { get { return this.expression; } }
        
        internal ReturnStatement() : this(null) { }

        internal ReturnStatement(Expression expression)
        {
            this.expression = expression;
        }

        internal override Result Execute(ExecutionContext context)
        {
            // A bare return still yields a value, the Void object, so callers never see a null
            // return value.
            if (this.expression == null) return new Result(ResultType.Return, VoidObject.Void);
            Result eResult = this.expression.Evaluate(context);
            // References are resolved here so the value, not a variable reference, leaves the
            // function scope.
            eResult = eResult.GetReferenceValue(context);
            // If evaluating the expression itself broke, returned or threw, that outcome wins over
            // this return.
            if (eResult.Type != ResultType.Normal) return eResult;
            return new Result(ResultType.Return, eResult.Value);
        }

        /// <summary>
        /// Returns a string representation of the current object.
        /// </summary>
        /// <returns>String representation of the current statement.</returns>
        public override string ToString()
        {
            if (this.Expression != null)
                return "@return " + this.Expression + ";";
            else
                return "@return;";
        }
    }
}
