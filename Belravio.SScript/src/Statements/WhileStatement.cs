using System;
using System.Globalization;

using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using SString = System.String;

namespace Belravio.SScript.Statements
{
    /// <summary>Represents a statement which is started with the keyword <c>while</c>.</summary>
    [Serializable]
    internal sealed class WhileStatement : IterationStatement
    {
        private readonly Expression condition;
        private readonly Statement mainStatement;
        private readonly Statement elseStatement;
        
        /// <summary>Gets the condition of this while statement.</summary>
        public Expression Condition
        {
            get {
                return condition;
            }
        }
        
        /// <summary>Gets the statement which is repeated while the condition of this while statement is true.</summary>
        public Statement MainStatement
        {
            get {
                return mainStatement;
            }
        }
        
        /// <summary>Gets the statement which is executed when this while statement successfully ends.</summary>
        public Statement ElseStatement
        {
            get {
                return elseStatement;
            }
        }
        
        
        /// <summary>Initializes a new instance of the <see cref="WhileStatement"/> with the condition
        /// and the main statement.</summary>
        /// <param name="condition">The condition.</param>
        /// <param name="mainStatement">The statement to repeat.</param>
        internal WhileStatement(Expression condition, Statement mainStatement)
            : this(condition, mainStatement, null) { }
        
        /// <summary>Initializes a new instance of the <see cref="WhileStatement"/>
        /// with the condition, the main statement to repeat, and the statement executed in the normal end.</summary>
        /// <param name="condition">The condition.</param>
        /// <param name="mainStatement">The statement to repeat.</param>
        /// <param name="elseStatement">The statement which executes after normal end of the statement.</param>
        internal WhileStatement(Expression condition, Statement mainStatement, Statement elseStatement)
        {
            this.condition      = condition;
            this.mainStatement  = mainStatement;
            this.elseStatement  = elseStatement;
        }
        
        
        /// <summary>Executes this statement.</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to execute using.</param>
        /// <returns>The <see cref="Result"/>.</returns>
        /// <remarks><para>This method evalutes the condition of this statement first. The resultant object
        /// is converted to a boolean value. While the boolean value is <c>true</c>,
        /// <see cref="MainStatement"/> is executed and the condition is evaluated again. When the boolean
        /// value is <c>false</c>, <see cref="ElseStatement"/> is executed, if any, and its result is returned;
        /// otherwise the result is <see cref="VoidObject.Void"/>.</para>
        /// <para>An unlabeled <see cref="ResultType.Break"/> from <see cref="MainStatement"/> ends the loop with
        /// <see cref="VoidObject.Void"/>, skipping <see cref="ElseStatement"/>, and an unlabeled
        /// <see cref="ResultType.Continue"/> goes on with the loop. Any other result which is not
        /// <see cref="ResultType.Normal"/>, including a labeled break or continue, is returned as it is, as is a
        /// result of the condition evaluation which is not <see cref="ResultType.Normal"/>.</para></remarks>
        internal override Result Execute(ExecutionContext context)
        {
            BaseExecutionContext baseContext = context.BaseContext;
            Result result;
            
            for (; ;)
            {
                // The environment is checked on each pass, before the condition, so a long loop
                // can be interrupted.
                baseContext.Environment.CheckCondition();
                
                result = this.condition.Evaluate(context);
                result = result.GetReferenceValue(context);
                if (result.Type != ResultType.Normal)
                    return result;
                
                var condition = (ScriptObject)result.Value;
                if (!BooleanObject.ToBoolean(condition))
                    break;
                
                result = this.mainStatement.Execute(context);
                switch (result.Type)
                {
                    case ResultType.Normal:
                        break;
                    
                    case ResultType.Break:
                        // A Break's Value holds its label. A labeled break is passed up to the
                        // loop it names, and this loop never compares it with its own label.
                        if (result.Value != null)
                            return result;
                        // An unlabeled break ends the loop without running the else statement.
                        return new Result(ResultType.Normal, VoidObject.Void);
                    
                    case ResultType.Continue:
                        // A labeled continue is passed up. ForStatement depends on this to handle
                        // continues that carry its own label.
                        if (result.Value == null)
                            break;
                        return result;
                    
                    default:
                        return result;
                }
            }
            
            // The else statement runs only when the condition turns false, never after a break.
            if (this.elseStatement != null)
                result = this.elseStatement.Execute(context);
            else
                result = new Result(ResultType.Normal, VoidObject.Void);
            return result;
        }
        
        /// <summary>Returns a human-readable string that represents the current object.</summary>
        /// <returns>The result.</returns>
        public override SString ToString()
        {
            return SString.Format(CultureInfo.CurrentCulture,
                                  ElseStatement != null ?
                                  "@while {0}: {1} @else: {2}" :
                                  "@while {0}: {1}",
                                  Condition, MainStatement, ElseStatement);
        }
    }
}
