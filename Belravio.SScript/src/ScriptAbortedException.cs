using System;
using System.Runtime.Serialization;
using Belravio.SScript.Properties;

namespace Belravio.SScript
{
	/// <summary>
	/// Represents a script aborted exception.
	/// </summary>
	/// <remarks>It is thrown when the application contains script aborting code.</remarks>
	[Serializable]
	public class ScriptAbortedException : SystemException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptAbortedException" /> class.
		/// </summary>
		public ScriptAbortedException() : this(Resources.ExceptionScriptAbortedDefaultMsg) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptAbortedException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ScriptAbortedException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptAbortedException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the <paramref name="inner" /> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public ScriptAbortedException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Serialization constructor, needed so the exception survives crossing application
		/// domains.
		/// </summary>
		protected ScriptAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
