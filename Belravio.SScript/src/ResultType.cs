using System;

namespace Belravio.SScript {

    /// <summary>Represents the type of <see cref="Result"/>.</summary>
    [Serializable]
    public enum ResultType {
        /// <summary>The evaluation succeeded.</summary>
        Normal,
        /// <summary>The evaluation failed.</summary>
        Error,
        /// <summary>Some part of the statement is evaluated with <c>break</c>.</summary>
        Break,
        /// <summary>Some part of the statement is evaluated with <c>continue</c>.</summary>
        Continue,
        /// <summary>Some part of the statement is evaluated with <c>return</c>.</summary>
        Return,
        /// <summary>Some part of the statement is evaluated with <c>exit</c>.</summary>
        Exit,
    }
}
