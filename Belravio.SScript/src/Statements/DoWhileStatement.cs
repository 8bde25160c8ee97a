/*
 * Runs a do-while loop: the body executes before each test of the condition, and the loop ends
 * with Void once the condition is false. Break and continue results from the body are resolved
 * against this loop's Label; any other result that is not Normal, including one from the
 * condition, is returned.
 */
using System;
using System.Globalization;

using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using SString = System.String;

namespace Belravio.SScript.Statements
{
    [Serializable]
    internal sealed class DoWhileStatement : IterationStatement
    {
        private readonly Statement statement;
        private readonly Expression condition;
        
        public Statement InnerStatement
        {
            get {
                return this.statement;
            }
        }
        
        public Expression Condition
        {
            get {
                return this.condition;
            }
        }
        
        
        internal DoWhileStatement(Statement statement, Expression condition)
        {
            this.statement = statement;
            this.condition = condition;
        }
        
        
        internal override Result Execute(ExecutionContext context)
        {
            BaseExecutionContext baseContext = context.BaseContext;
            
            for (; ; )
            {
                baseContext.Environment.CheckCondition();
                
                Result result = this.statement.Execute(context);
                switch (result.Type)
                {
                    // An unlabeled break ends the loop with Void; a break that carries a label is
                    // returned unchanged.
                    case ResultType.Break:
                        if (result.Value != null)
                            return result;
                        return new Result(ResultType.Normal, VoidObject.Void);
                    
                    // A continue without a label, or with this loop's Label, goes on to the
                    // condition test, as do-while requires; any other label is returned outward.
                    // The label value is cast to StringObject.
                    case ResultType.Continue:
                        if (result.Value != null && ((StringObject)result.Value).Value != this.Label)
                            return result;
                        break;
                    
                    case ResultType.Normal:
                        break;
                    
                    default:
                        return result;
                }
                
                result = this.condition.Evaluate(context);
                result = result.GetReferenceValue(context);
                if (result.Type != ResultType.Normal)
                    return result;
                var condition = (ScriptObject)result.Value;
                if (!BooleanObject.ToBoolean(condition))
                    return new Result(ResultType.Normal, VoidObject.Void);
            }
        }
        
        public override SString ToString()
        {
            // The condition is argument 0 but is printed after the body.
            return SString.Format(CultureInfo.CurrentCulture,
                                  "@do: {1} @while {0};",
                                  Condition, InnerStatement);
        }
    }
}
