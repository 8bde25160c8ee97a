/*
 * Two script commands: @reset hands the environment to DoReset, and @exit returns an Exit result.
 */
using System;
using Belravio.SScript;
using Belravio.SScript.Expressions;
using Belravio.SScript.Statements;

namespace Belravio.SScript.Statements {
    [Serializable]
    internal sealed class ResetCommand : Command {
        internal ResetCommand() {
        }
        internal override Result Execute(Environment e) {
            return e.DoReset();
        }
        public override string ToString() {
            return "@reset;";
        }
    }

    [Serializable]
    internal sealed class ExitCommand : Command {
        internal ExitCommand() {
        }
        internal override Result Execute(Environment e) {
            // Exit is not Normal, so ExecuteCommandCode stops here and returns this result without
            // writing the "$" variables.
            return new Result(ResultType.Exit, null);
        }
        public override string ToString() {
            return "@exit;";
        }
    }
}
