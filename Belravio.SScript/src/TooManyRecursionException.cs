using System;
using System.Runtime.Serialization;
using Belravio.SScript.Properties;

namespace Belravio.SScript
{
	/// <summary>
	/// Represents an exception that may be occurred when a function recurses too many times.
	/// </summary>
	[Serializable]
	public class TooManyRecursionException : SystemException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TooManyRecursionException" /> class.
		/// </summary>
		public TooManyRecursionException() : this(Resources.ExceptionTooManyRecDefaultMsg) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TooManyRecursionException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public TooManyRecursionException(string message) : base(message) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TooManyRecursionException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception. If the <paramref name="inner" /> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public TooManyRecursionException(string message, Exception inner) : base(message, inner) { }
		
		/// <summary>
		/// Serialization constructor, needed so the exception survives crossing application
		/// domains.
		/// </summary>
		protected TooManyRecursionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
