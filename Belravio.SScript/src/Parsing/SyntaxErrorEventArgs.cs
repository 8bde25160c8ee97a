using System;

namespace Belravio.SScript.Parsing
{
    /// <summary>
    /// Holds information about script syntax errors.
    /// </summary>
    [Serializable]
    public class SyntaxErrorEventArgs : ScriptErrorEventArgs
    {
        private readonly string source;
        private readonly int sourceIndex;

        /// <summary>
        /// The source script the error occurred in.
        /// </summary>
        public string Source { get { return this.source; } }

        /// <summary>
        /// The zero-based index of the error occured in the source script.
        /// </summary>
        public int SourceIndex { get { return this.sourceIndex; } }

        /// <summary>
        /// Source is kept whole with the index so a host can map the error back to its position;
        /// nothing here checks that the index falls within the source.
        /// </summary>
        internal SyntaxErrorEventArgs(string message, string source, int sourceIndex) : base(message)
        {
            this.source = source;
            this.sourceIndex = sourceIndex;
        }
    }
}
