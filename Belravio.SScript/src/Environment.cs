/*
 * Holds the state of one script session: a base execution context made by a replaceable builder,
 * an optional abort condition, a recursion limiter and a running number for command runs.
 * ExecuteCommandCode runs commands in order and stops at the first result that is not Normal. On a
 * Normal finish it stores the final value under "$" and under a numbered name such as "$3" in the
 * builtin variable domain. The number advances after every run, even one that fails or throws.
 * DoReset swaps in a fresh context, raises Resetting before the swap and Reset after it, and
 * restarts numbering at 1.
 */
using System;
using System.Runtime.CompilerServices;
using Belravio.SScript;
using Belravio.SScript.Objects;
using Belravio.SScript.Statements;

namespace Belravio.SScript {
    [Serializable]
    public class Environment {

        /// <summary>
        /// Format for the per-run result variable: with sourceCodeCount 3, string.Format yields
        /// "$3".
        /// </summary>
        public const string ResultMemberFormat = "${0:d}";
        /// <summary>
        /// Always holds the result of the most recent Normal command run, whatever its number.
        /// </summary>
        public const string ResultMember = "$";

        private ExecutionType executionType;
        private BaseExecutionContext context;
        private BaseExecutionContextBuilder becBuilder;
        private ExecutionCondition condition;
        /// <summary>
        /// Created once per environment in the constructor and never replaced, not even by DoReset.
        /// </summary>
        private RecursionLimiter limiter;

        /// <summary>
        /// The backing delegate fields are excluded from serialization, so handlers are not
        /// serialized with the environment and the events are null after deserialization.
        /// </summary>
        [field: NonSerialized]
        public event PrintEventHandler Print;
        [field: NonSerialized]
        public event ResettingEventHandler Resetting;
        [field: NonSerialized]
        public event EventHandler Reset;
        [field: NonSerialized]
        public event EventHandler BaseExecutionContextChanged;
        [field: NonSerialized]
        public event EventHandler BaseExecutionContextBuilderChanged;

        public ExecutionType ExecutionType {
            get { return this.executionType; }
        }
        public BaseExecutionContext BaseExecutionContext {
            get { return context; }
            set {
                BaseExecutionContext old = context;
                if (value == null) throw new ArgumentNullException();
                context = value;
                // The cast to object forces a reference comparison, so the event fires only when a
                // different instance is assigned. Reassigning the same context does not raise it.
                if ((object) old != context && BaseExecutionContextChanged != null)
                    BaseExecutionContextChanged(this, new EventArgs());
            }
        }
        public BaseExecutionContextBuilder BaseExecutionContextBuilder {
            get { return becBuilder; }
            set {
                BaseExecutionContextBuilder old = becBuilder;
                if (value == null) throw new ArgumentNullException();
                becBuilder = value;
                if ((object) old != becBuilder && BaseExecutionContextBuilderChanged != null)
                    BaseExecutionContextBuilderChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Number used to name the next result variable. Values of zero or below are rejected
        /// because numbering starts at 1.
        /// </summary>
        public int SourceCodeCount {
            get { return sourceCodeCount; }
            set {
                if (value <= 0) throw new ArgumentOutOfRangeException("SourceCodeCount",
                                                                      value,
                                                                      Properties.Resources.EnvErrSrcCodeCountNonpos);
                sourceCodeCount = value;
            }
        }
        public ExecutionCondition ExecutionCondition { get { return condition; } }
        public RecursionLimiter RecursionLimiter { get { return limiter; } }

        /// <summary>
        /// The builder receives this environment, so executionType, condition and limiter are set
        /// before CreateNewContext is called. No handlers can be attached yet, so the two change
        /// events do not fire here.
        /// </summary>
        public Environment(
            ExecutionType executionType,
            BaseExecutionContextBuilder becBuilder,
            ExecutionCondition condition) {
            if (becBuilder == null) throw new ArgumentNullException("becBuilder");
            this.executionType = executionType;
            this.condition = condition;
            limiter = new RecursionLimiter();
            BaseExecutionContextBuilder = becBuilder;
            BaseExecutionContext = becBuilder.CreateNewContext(this, executionType);
        }

#region Execute/Evaluates

        public Result ExecuteCommandCode(System.Collections.Generic.IEnumerable<Command> commands) {
            try {
                // default(Result) has a null Value. With no commands, the check after the loop
                // turns it into a Normal Void result.
                var result = default(Result);
                foreach (Command c in commands) {
                    CheckCondition();
                    result = Execute(c);
                    // An error or exit returns at once without writing "$" variables, but the
                    // finally block still advances the counter.
                    if (result.Type != ResultType.Normal) return result;
                }
                if (result.Value == null) result = new Result(ResultType.Normal, VoidObject.Void);

                // Both the numbered name and "$" receive the same object, so "$" is the latest
                // result and "$1", "$2" and so on keep earlier ones.
                string resName = string.Format(ResultMemberFormat, sourceCodeCount);
                context.BuiltinVariableDomain[resName] = context.BuiltinVariableDomain[ResultMember] =
                    (ScriptObject) result.Value;
                return result;
            }
            finally {
                sourceCodeCount++;
            }
        }
        /// <summary>
        /// Same loop as ExecuteCommandCode, but no result variables are written and the run counter
        /// is left alone.
        /// </summary>
        public Result ExecuteStatementCode(System.Collections.Generic.IEnumerable<Statement> statements) {
            var result = default(Result);
            foreach (Statement c in statements) {
                CheckCondition();
                result = Execute(c);
                if (result.Type != ResultType.Normal) return result;
            }
            if (result.Value == null) result = new Result(ResultType.Normal, VoidObject.Void);
            return result;
        }
        public Result Execute(Command command) {
            if (command == null) throw new ArgumentNullException("command");
            return command.Execute(this);
        }

#endregion

#region Calls from command statements

        /// <summary>
        /// Copies the delegate to a local so a handler removed between the check and the call
        /// cannot cause a null call. With no subscriber the result is null. With several, the
        /// multicast call returns the last handler's value.
        /// </summary>
        internal ScriptObject OnPrint(
            ScriptObject[] values,
            bool printLine,
            ExecutionContext context) {
            ScriptObject result = null;
            PrintEventHandler print = Print;
            if (print != null) result = print(this,
                                              new PrintEventArgs(values, printLine, context));
            return result;
        }

#endregion

#region Reset

        /// <summary>
        /// PerformReset runs first so it can read the old context's settings. Resetting handlers
        /// then see both contexts before the switch.
        /// </summary>
        public Result DoReset() {
            BaseExecutionContext oldContext = context;
            BaseExecutionContext newContext = PerformReset();

            ResettingEventHandler resetting = Resetting;
            if (resetting != null) resetting(this, new ResettingEventArgs(oldContext, newContext));

            // Assigning through the property raises BaseExecutionContextChanged when the new
            // context is a different instance.
            BaseExecutionContext = newContext;
            sourceCodeCount = 1;
            EventHandler reset = Reset;
            if (reset != null) reset(this, new EventArgs());

            return new Result(ResultType.Normal, VoidObject.Void);
        }
        /// <summary>
        /// Carries DefaultPrecision from the current context into the new one. Overrides run while
        /// the old context is still installed.
        /// </summary>
        protected virtual BaseExecutionContext PerformReset() {
            var newContext = becBuilder.CreateNewContext(this, executionType);
            newContext.DefaultPrecision = context.DefaultPrecision;
            return newContext;
        }

#endregion

        /// <summary>
        /// Called before each top-level command or statement. A null condition never aborts, and a
        /// condition returning false throws ScriptAbortedException.
        /// </summary>
        internal void CheckCondition() {
            if (condition != null && !condition())
                throw new ScriptAbortedException();
        }

        private int sourceCodeCount = 1;
    }

    /// <summary>
    /// Carries the evaluated print values, whether a line break is wanted and the context of the
    /// print.
    /// </summary>
    [Serializable]
    public class PrintEventArgs : EventArgs {
        private readonly ScriptObject[] result;
        private readonly bool printLine;
        private readonly ExecutionContext context;

        public ScriptObject[] ExpressionsResult { get { return result; } }
        public bool PrintLine { get { return printLine; } }
        public ExecutionContext ExecutionContext { get { return context; } }

        internal PrintEventArgs(ScriptObject[] result, bool printLine, ExecutionContext context) {
            this.result = result;
            this.printLine = printLine;
            this.context = context;
        }
    }

    [Serializable]
    public class ResettingEventArgs : EventArgs {
        private readonly BaseExecutionContext oldContext;
        private readonly BaseExecutionContext newContext;

        public BaseExecutionContext OldBaseExecutionContext { get { return oldContext; } }
        public BaseExecutionContext NewBaseExecutionContext { get { return newContext; } }

        /// <summary>
        /// Both contexts are required, so Resetting handlers can rely on non-null values.
        /// </summary>
        internal ResettingEventArgs(BaseExecutionContext oldContext, BaseExecutionContext newContext) {
            if (oldContext == null) throw new ArgumentNullException("oldContext");
            if (newContext == null) throw new ArgumentNullException("newContext");
            this.oldContext = oldContext;
            this.newContext = newContext;
        }
    }
}
