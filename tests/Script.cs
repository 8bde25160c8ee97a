/*
 * Wraps one parser and one interactive environment so a test can run source as the console
 * calculator does, getting the raw Result or the text printed for it. Syntax errors arrive through
 * the parser's Error event and accumulate in SyntaxErrors over the instance's lifetime.
 */
using System.Collections.Generic;
using Belravio.SScript;
using Belravio.SScript.Objects;
using Belravio.SScript.Parsing;

namespace Belravio.Tests
{
    /// <summary>Runs SScript source the way SCalcC does: one parser, one interactive environment.</summary>
    public sealed class Script
    {
        public readonly Environment Env = new Environment(ExecutionType.Interactive, new BaseExecutionContextBuilder(), null);
        public readonly Parser Parser = new Parser();
        public readonly List<string> SyntaxErrors = new List<string>();

        public Script()
        {
            Parser.Error += (p, e) => SyntaxErrors.Add(e.SourceIndex + ": " + e.Message);
        }

        public Result? Run(string source)
        {
            var commands = Parser.ParseCommandCode(source);
            // A null command list means parsing failed; nothing is executed and Run returns null.
            return commands == null ? (Result?) null : Env.ExecuteCommandCode(commands);
        }

        /// <summary>The text that SCalcC prints for the result of <paramref name="source"/>.</summary>
        public string Eval(string source)
        {
            var r = Run(source);
            if (r == null) return "syntax: " + string.Join("; ", SyntaxErrors);
            var s = r.Value.Value is ScriptObject o ? StringObject.ToString(o, Env.BaseExecutionContext) : "";
            // Results other than Normal get their type as a prefix, such as "Error: Object{...}";
            // a value that is not a ScriptObject prints as empty.
            return r.Value.Type == ResultType.Normal ? s : r.Value.Type + ": " + s;
        }
    }
}
