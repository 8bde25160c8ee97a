using System;

using Belravio.SScript.Expressions;

namespace Belravio.SScript.Statements
{
	/// <summary>
	/// Represents a command that can be executed on any <see cref="Executor"/>.
	/// This class is abstract.
	/// Derived classes: <see cref="Statement"/>
	/// </summary>
	[Serializable]
	public abstract class ExecutorIndependentCommand : Command, IEvaluatable
	{
		/// <summary>
		/// Executes the current command.
		/// </summary>
		/// <param name="context">Execution information bound to the <see cref="BaseExecutionContext" /> of environment.</param>
		/// <returns>Result of the command.
		/// <para><see cref="Result.Value" /> is null if the current statement or the executed expression produces nothing.</para>
		/// </returns>
		internal abstract Result Execute(ExecutionContext context);

		/// <summary>
		/// Sealed so that every statement runs against the environment's base execution context;
		/// derived classes implement only the context overload.
		/// </summary>
		internal sealed override Result Execute(Environment e)
		{
			return Execute(e.BaseExecutionContext);
		}

		/// <summary>
		/// Lets a command serve as an expression: evaluation is the same as execution in the given
		/// context.
		/// </summary>
		Result IEvaluatable.Evaluate(ExecutionContext context)
		{
			return Execute(context);
		}

	}

}
