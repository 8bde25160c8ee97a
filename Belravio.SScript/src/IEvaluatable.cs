using System;

namespace Belravio.SScript {
	/// <summary>Represents the object which can be evaluated in <see cref="ExecutionContext"/>.</summary>
	public interface IEvaluatable {

		/// <summary>Evaluates in the specified context.</summary>
		/// <param name="context">The context to evaluate.</param>
		/// <returns>The <see cref="Result"/> of the evaluation.</returns>
		/// <exception cref="ArgumentNullException">context is null.</exception>
		Result Evaluate(ExecutionContext context);

		/// <summary>Returns the source string.</summary>
		/// <returns>The source string so that the constructor of this class can accept as its argument.</returns>
		String ToString();

	}
}
