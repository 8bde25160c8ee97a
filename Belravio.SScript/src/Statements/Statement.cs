/*
 * Defines the abstract base for executable statements, plus a try statement built on it.
 * TryStatement runs its body first and then picks a branch from the result type. On a normal
 * result it runs the else part. On an error result it stores the error value in the catch variable
 * and runs the catch part. The finally part runs last in every case.
 */
using System;
using System.Text;

namespace Belravio.SScript.Statements
{
	/// <summary>
	/// Represents a statement in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="Block" />, <see cref="IfStatement" />, <see cref="WhileStatement" />, <see cref="DoWhileStatement" />
	///                  <see cref="ForStatement" />, <see cref="VariableStatement" />, <see cref="FunctionDefinition" />
	///                  <see cref="BreakStatement" />, <see cref="ContinueStatement" />, <see cref="ReturnStatement" />, <see cref="ThrowStatement" />
	///                  <see cref="TryStatement" />, <see cref="ExpressionStatement" />
	/// </summary>
	[Serializable]
	public abstract class Statement : ExecutorIndependentCommand
	{
		/// <summary>
		/// Re-declares Execute as abstract, so every concrete statement must implement the
		/// context-based form.
		/// </summary>
		internal abstract override Result Execute(ExecutionContext context);
	}



	[Serializable]
	internal sealed class TryStatement : Statement
	{
		public Statement InnerStatement { get { return this.innerBody; } }

		public bool CatchHasVar { get { return this.catchHasVar; } }
		public string CatchVarName{ get { return this.catchVarName; } }

		public Statement CatchStatement { get { return this.innerCatch; } }
		public Statement ElseStatement { get { return this.innerElse; } }
		public Statement FinallyStatement { get { return this.innerFinally; } }

		readonly bool catchHasVar;
		readonly string catchVarName;

		readonly Statement innerBody;
		readonly Statement innerCatch;
		readonly Statement innerElse;
		readonly Statement innerFinally;
		readonly IMemberReferenceExpression catchInit;

		internal TryStatement(Statement innerStatement, bool catchHasVar, string catchVarName, Statement catchStatement, Statement elseStatement, Statement finallyStatement)
		{
			this.innerBody = innerStatement;
			this.innerCatch = catchStatement;
			this.innerElse = elseStatement;
			this.innerFinally = finallyStatement;
			// With no catch part, the variable flag, name and target are cleared, so the catch
			// arguments are ignored.
			if(catchStatement == null)
			{
				this.catchHasVar = false;
				this.catchVarName = null;
				this.catchInit = null;
			}
			else
			{
				this.catchHasVar = catchHasVar;
				this.catchVarName = catchVarName;
				// Without the var flag, the name resolves through IdentifierExpression, which
				// walks parent contexts for an existing variable. Otherwise a
				// VariableStatement.VariableIdentifier of that name is the target.
				this.catchInit = catchHasVar == false
				                 ? (IMemberReferenceExpression)new Expressions.IdentifierExpression(catchVarName)
				                 : new VariableStatement.VariableIdentifier(catchVarName);
			}
		}

		internal override Result Execute(ExecutionContext context)
		{
			Result rs = this.innerBody.Execute(context);

			// Result types other than Normal and Error skip both else and catch and reach finally
			// unchanged.
			switch(rs.Type)
			{
			case ResultType.Normal:
				if(this.innerElse != null)
					rs = this.innerElse.Execute(context);
				break;
			case ResultType.Error:
				if(this.innerCatch != null)
				{
					// If storing the error value fails, that failure replaces the error and the
					// catch part is skipped.
					rs = this.catchInit.Evaluate(context).SetReferenceValue((Objects.ScriptObject)rs.Value, context);
					if(rs.Type == ResultType.Normal)
						rs = this.innerCatch.Execute(context);
				}
				break;
			}

			if(this.innerFinally != null)
			{
				Result f = this.innerFinally.Execute(context);
				// A non-normal finally result overrides the earlier one; a normal one is
				// discarded.
				if(f.Type != ResultType.Normal)
					return f;
			}
			return rs;
		}

		public override string ToString()
		{
			StringBuilder b = new StringBuilder();

			b.AppendFormat("@try: {0}", this.InnerStatement);
			if(this.CatchStatement != null)
				b.AppendFormat(" @catch {0}{1}: {2}", this.CatchHasVar ? "@var " : string.Empty, this.CatchVarName, this.CatchStatement);
			if(this.ElseStatement != null)
				b.AppendFormat(" @else: {0}", this.ElseStatement);
			if(this.FinallyStatement != null)
				b.AppendFormat(" @finally: {0}", this.FinallyStatement);

			return b.ToString();
		}
	}


}
