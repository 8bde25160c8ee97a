using System;
using System.Globalization;

using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using SString = System.String;

namespace Belravio.SScript.Statements
{
    /// <summary>Represents a statement which is started with
    /// the keyword <c>if</c>, <c>elsif</c> or <c>else</c>.</summary>
    [Serializable]
    internal sealed class IfStatement : Statement
    {
        private readonly Expression condition;
        private readonly Statement trueStatement;
        private readonly Statement falseStatement;
        
        /// <summary>This property gets the expression of condition.</summary>
        public Expression Condition
        {
            get {
                return condition;
            }
        }
        
        /// <summary>This property gets the main part of the statement.</summary>
        public Statement TrueStatement
        {
            get {
                return trueStatement;
            }
        }
        
        /// <summary>This property gets the statement
        /// which is executed when the condition fails.</summary>
        public Statement FalseStatement
        {
            get {
                return falseStatement;
            }
        }
        
        
        /// <summary>Initializes a new instance of the <see cref="IfStatement"/>
        /// with the condition, the true statement, and the false statement.</summary>
        /// <param name="condition">The condition.</param>
        /// <param name="trueStatement">The true statement.</param>
        /// <param name="falseStatement">The false statement</param>
        /// <remarks>This constructor never throws exceptions.</remarks>
        internal IfStatement(Expression condition, Statement trueStatement, Statement falseStatement)
        {
            this.condition      = condition;
            this.trueStatement  = trueStatement;
            this.falseStatement = falseStatement;
        }
        
        
        /// <summary>Executes this statement.</summary>
        /// <param name="context">The <see cref="ExecutionContext"/> to execute using.</param>
        /// <returns>The <see cref="Result"/>.</returns>
        /// <remarks>The condition is evaluated first. The result is the one of the
        /// <see cref="TrueStatement"/> if the condition is true, or of the <see cref="FalseStatement"/> if
        /// the condition is false. If there is no <see cref="FalseStatement"/> and the condition is false,
        /// then the result is <see cref="VoidObject.Void"/>, not executing any statements. If the evaluation
        /// of the condition does not end normally, its result is returned.</remarks>
        internal override Result Execute(ExecutionContext context)
        {
            Result result = this.condition.Evaluate(context);
            // Dereferences before the Normal check, so a failed lookup is returned as the
            // statement's result.
            result = result.GetReferenceValue(context);
            if (result.Type != ResultType.Normal)
                return result;
            
            ScriptObject condition = (ScriptObject)result.Value;
            // Any object is accepted, and BooleanObject.ToBoolean decides whether it counts as
            // true.
            if (BooleanObject.ToBoolean(condition))
            {
                // The branch result, including Break, Continue or Return, is passed up unchanged
                // for the enclosing loop or function.
                result = this.trueStatement.Execute(context);
            }
            else
            {
                if (this.falseStatement != null)
                    result = this.falseStatement.Execute(context);
                else
                    result = new Result(ResultType.Normal, VoidObject.Void);
            }
            
            return result;
        }
        
        
        /// <summary>Returns a human-readable string which represents this instance.</summary>
        /// <returns>The result.</returns>
        /// <remarks>This method never throws exceptions.</remarks>
        public override SString ToString()
        {
            // FalseStatement is always passed. With no else branch the format string has no {2},
            // so it is ignored.
            return SString.Format(CultureInfo.CurrentCulture,
                                  FalseStatement != null ?
                                  "@if {0}: {1} @else: {2}" :
                                  "@if {0}: {1}",
                                  Condition, TrueStatement, FalseStatement);
    }   }
}
