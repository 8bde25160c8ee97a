using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript {

	/// <summary>Represents a method that will handle the event to print without CRLF.</summary>
	/// <param name="environment">The <see cref="Environment"/> object on which this event occurred.</param>
	/// <param name="args">The <see cref="PrintEventArgs"/> object containing the event data.</param>
	/// <returns>The return value of the script.</returns>
	[Serializable]
	public delegate ScriptObject PrintEventHandler(Environment environment, PrintEventArgs args);

	/// <summary>Represents a method that will handle the event when resetting.</summary>
	/// <param name="e">The <see cref="Environment"/> object on which this event occurred.</param>
	/// <param name="args">The <see cref="ResettingEventArgs"/> object containing the event data.</param>
	[Serializable]
	public delegate void ResettingEventHandler(Environment e, ResettingEventArgs args);

}
