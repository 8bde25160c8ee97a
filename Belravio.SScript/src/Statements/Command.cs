using System;


namespace Belravio.SScript.Statements
{
	/// <summary>
	/// Represents a minimal expression in s-script language.
	/// This class is abstract.
	/// derived classes: <see cref="ExecutorIndependentCommand"/>
	/// </summary>
	[Serializable]
	public abstract class Command
	{
		/// <summary>
		/// Executes the current command.
		/// </summary>
		/// <param name="e">General information used by execution of a statement.</param>
		/// <returns>Result of the command.
		/// <para><see cref="Result.Value" /> is null if the current statement or the executed expression produces nothing.</para>
		/// </returns>
		internal abstract Result Execute(Environment e);

		/// <summary>
		/// Returns the script source code of the current command.
		/// </summary>
		/// <returns>Script source code of the current command.</returns>
		public abstract override string ToString();
	}
}
