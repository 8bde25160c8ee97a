using System;

namespace Belravio.SScript {
    /// <summary>Specifies the type of input.</summary>
    /// <seealso cref="Environment.ExecutionType"/>
    [Serializable]
    public enum ExecutionType {
        /// <summary>You can enter ending question marks and whitespaces, and <c>start</c> command is enabled.</summary>
        /// <seealso cref="ChainReader.LastElementIsQuestion"/>
        /// <seealso cref="ChainReader.ReadToLineBreak()"/>
        /// <seealso cref="Command.StartCommand"/>
        Interactive,
        /// <summary>You can't enter ending question marks and whitespaces, and <c>start</c> command is disabled.</summary>
        Batch,
    }
}
