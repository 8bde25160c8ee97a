using System;

namespace Belravio.SScript {
    /// <summary>Represents a method to be called before reading code in <see cref="Chain"/> and <see cref="Chain.Append()"/>
    /// and also be called before executing code in <see cref="Chain.Execute"/>.
    /// This specifies whether reading and executing are expected to succeed.
    /// If this returns false, <see cref="ChainReader.Interrupted"/> and <see cref="Executor.Interrupted"/> are set.</summary>
    /// <returns>true if the operation is expected to succeed; false if expected to be interrupted.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="ExecutionType"/> property is set right after a critical error.</exception>
    [Serializable]
    public delegate bool ExecutionCondition();
}
