/*
 * Evaluates the conditional operator. The first operand is evaluated and read, turned into a
 * boolean, and then only the second or only the third operand is evaluated, and that result is
 * returned as it is. A result that is not Normal, from evaluating or from reading the condition,
 * stops evaluation before either branch runs. ToString prints the condition ? ifTrue : ifFalse
 * form.
 */
using System;
using System.Globalization;

using Belravio.SScript.Objects;
using SString = System.String;

namespace Belravio.SScript.Expressions
{
    [Serializable]
    internal sealed class TernaryConditionalExpression : TernaryExpression
    {
        /// <inheritdoc/>
        internal override Priority Priority
        {
            get
            {
                return Priority.Condition;
            }
        }
        
        /// <inheritdoc/>
        internal TernaryConditionalExpression(Expression condition, Expression ifTrue, Expression ifFalse)
            : base(condition, ifTrue, ifFalse) { }
        
        /// <inheritdoc/>
        internal override Result Evaluate(ExecutionContext context)
        {
            Result result = this.FirstOperand.Evaluate(context);
            if (result.Type != ResultType.Normal)
                return result;
            
            
            // A member reference is read straight through GetProperty on its object. A null value
            // from that read is replaced by Void, so the cast and ToBoolean below always receive a
            // script object.
            MemberReference reference = result.Value as MemberReference;
            if (reference != null)
            {
                result = reference.Object.GetProperty(reference.MemberName, context);
                if (result.Value == null)
                    result = new Result(ResultType.Normal, VoidObject.Void);
            }
            else
            {
                result = result.GetReferenceValue(context);
            }
            if (result.Type != ResultType.Normal)
                return result;
            
            bool condition = BooleanObject.ToBoolean((ScriptObject)result.Value);
            if (condition)
                result = this.SecondOperand.Evaluate(context);
            else
                result = this.ThirdOperand.Evaluate(context);
            return result;
        }
        
        /// <inheritdoc/>
        public override SString ToString()
        {
            // The condition is formatted against this operator's own Condition priority, while
            // both branches are formatted against Priority.Expression.
            return SString.Format(CultureInfo.CurrentCulture,
                                  "{0} ? {1} : {2}",
                                  ExpressionFormatter.FormatLT(this.FirstOperand,  this.Priority),
                                  ExpressionFormatter.FormatLT(this.SecondOperand, Priority.Expression),
                                  ExpressionFormatter.FormatLT(this.ThirdOperand,  Priority.Expression));
        }
    }
}
