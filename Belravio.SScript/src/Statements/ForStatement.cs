/*
 * Turns a for loop into an init statement plus a WhileStatement, both built once in the
 * constructor around a generated variable. The init statement stores initExpression in that
 * variable. The while condition assigns the result of the toNext operator on the variable back to
 * it. The while body assigns the variable's item member to the loop identifier before running the
 * inner statement. Execute runs the init once and then the while, re-entering the while for a
 * continue that carries this loop's Label.
 */
using System;
using System.Globalization;

using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;
using SString = System.String;

namespace Belravio.SScript.Statements
{
    [Serializable]
    internal sealed class ForStatement : IterationStatement
    {
        private readonly bool hasVar;
        private readonly string loopIdentifier;
        private readonly Expression initExpression;
        private readonly Statement initStatement, innerStatement;
        private readonly WhileStatement innerWhile;
        
        public bool HasVarKeyword
        {
            get {
                return this.hasVar;
            }
        }
        
        public string LoopIdentifier
        {
            get {
                return this.loopIdentifier;
            }
        }
        
        public Expression InitExpression
        {
            get {
                return this.initExpression;
            }
        }
        
        public Statement InnerStatement
        {
            get {
                return this.innerStatement;
            }
        }
        
        public Statement ElseStatement
        {
            get {
                return this.innerWhile.ElseStatement;
            }
        }
        
        
        internal ForStatement(int id, bool hasVarKeyword, string loopIdentifier, Expression initExpression,
                              Statement innerStatement, Statement elseStatement)
        {
            this.hasVar = hasVarKeyword;
            this.loopIdentifier = loopIdentifier;
            this.initExpression = initExpression;
            this.innerStatement = innerStatement;
            
            // The generated variable's name comes from id, so for statements built with different
            // ids do not share it.
            string vName = "@for:" + id;
            // The var keyword only chooses whether the generated variable is declared by a
            // VariableStatement or plainly assigned; the loop identifier is always plainly
            // assigned in the body.
            if (hasVarKeyword)
            {
                this.initStatement = new VariableStatement(new VariableStatement.Variable[] {
                    new VariableStatement.VariableInit(this.InitExpression, new VariableStatement.VariableIdentifier[] {
                        new VariableStatement.VariableIdentifier(vName)
                })});
            }
            else
            {
                this.initStatement = new ExpressionStatement(new AssignmentExpression(new IdentifierExpression(vName), initExpression));
            }
            this.innerWhile = new WhileStatement(
                new AssignmentExpression(
                    new IdentifierExpression(vName),
                    FunctionCallExpression.MakeOperatorExpression(new IdentifierExpression(vName), "toNext")),
                new Block(new Statement[] {
                    new ExpressionStatement(new AssignmentExpression(
                        new IdentifierExpression(loopIdentifier),
                        new MemberAccessExpression(new IdentifierExpression(vName), "item"))),
                    innerStatement
                }),
                elseStatement);
        }
        
        
        internal override Result Execute(ExecutionContext context)
        {
            // Init runs once, and a result that is not Normal is returned without entering the
            // loop.
            Result result = initStatement.Execute(context);
            if (result.Type != ResultType.Normal)
                return result;
            
            for (; ; )
            {
                // WhileStatement handles an unlabeled continue itself and returns any labeled one,
                // so the continue seen here has a non-null value for the cast. A match with this
                // Label re-enters the while, which tests the condition again and so advances the
                // generated variable without re-running init. Every other result, including a
                // labeled break, is returned.
                result = this.innerWhile.Execute(context);
                switch (result.Type)
                {
                    case ResultType.Continue:
                        string label = ((StringObject)result.Value).Value;
                        if (label != this.Label)
                            return result;
                        break;
                    
                    default:
                        return result;
            }   }
        }
        
        public override SString ToString()
        {
            return SString.Format(CultureInfo.CurrentCulture,
                                  ElseStatement != null ?
                                  "@for {0}{1}: {2}: {3} @else: {4}" :
                                  "@for {0}{1}: {2}: {3}",
                                  this.HasVarKeyword ? "@var " : string.Empty,
                                  this.LoopIdentifier, this.InitExpression, this.InnerStatement, this.ElseStatement);
        }
    }
}
