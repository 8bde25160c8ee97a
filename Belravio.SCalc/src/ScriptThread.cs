/*
 * Runs scripts one at a time on a dedicated lowest-priority thread, which receives work through
 * fields guarded by syncLock. BeginExecute stores the source and optional pre-parsed commands,
 * then pulses the monitor. The worker wakes, parses if needed, and times the run in the shared
 * environment. It then clears the fields and raises ExecutionFinished on the form's thread.
 * Dispose, or a script result of Exit, ends the loop, after which the worker asks the form to
 * close. ExecutionFinishedEventArgs and ExecutionResult carry the outcome back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Belravio.SScript;
using Belravio.SScript.Objects;
using Belravio.SScript.Parsing;
using Belravio.SScript.Statements;

namespace Belravio.SCalc
{
    /// <summary>
    /// スクリプトの実行を別スレッドで行うための機能を提供します。
    /// </summary>
    sealed class ScriptThread : IDisposable
    {
        /// <summary>
        /// The worker thread calls this form's Output, Print and CheckExecCondition; results go
        /// back to the form's thread through Invoke and BeginInvoke.
        /// </summary>
        readonly MainForm form;
        readonly Thread thread;

        /// <summary>
        /// Guards source and commands. It is also the monitor the worker waits on and that
        /// BeginExecute and Dispose pulse.
        /// </summary>
        readonly object syncLock = new object();

        /// <summary>
        /// Non-null exactly while a job is pending or running; IsBusy reports this, so it is
        /// cleared only after the job ends.
        /// </summary>
        string source;
        /// <summary>
        /// Optional pre-parsed form of source; when null, Execute parses source itself.
        /// </summary>
        List<Command> commands;

        Stopwatch stopwatch;
        Parser parser;
        Belravio.SScript.Environment environment;

        /// <summary>
        /// Written under syncLock, but volatile so the Disposing property can read it without
        /// taking the lock.
        /// </summary>
        volatile bool disposing = false;

        /// <summary>
        /// このスレッドを所有するフォームを取得します。
        /// </summary>
        public MainForm MainForm { get { return this.form; } }
        /// <summary>
        /// スクリプトを実行中かどうかを取得します。
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (this.syncLock) {
                    return this.source != null;
                }
            }
        }
        /// <summary>
        /// スクリプトの実行環境を取得します。
        /// </summary>
        public Belravio.SScript.Environment Environment { get { return this.environment; } }

        /// <summary>
        /// スクリプトの実行が終了したときに発生します。
        /// </summary>
        public event EventHandler<ExecutionFinishedEventArgs> ExecutionFinished;

        /// <summary>
        /// スクリプトスレッドを初期化します。
        /// </summary>
        /// <param name="form">このスレッドを所有するフォーム。</param>
        internal ScriptThread(MainForm form)
        {
            this.form = form;

            // Must run before the thread starts, because ScriptThreadMain uses the stopwatch,
            // parser and environment without locking.
            this.InitializeScriptSystem();

            this.thread = new Thread(this.ScriptThreadMain);
            this.thread.Name = "#Script environment";
            this.thread.Priority = ThreadPriority.Lowest;

            this.thread.Start();
        }

        /// <summary>
        /// スクリプトの環境を初期化します。
        /// </summary>
        void InitializeScriptSystem()
        {
            this.stopwatch = new Stopwatch();

            this.parser = new Parser();
            this.parser.Error += this.parser_Error;

            this.environment = new Belravio.SScript.Environment(
                ExecutionType.Interactive,
                new SCalcContextBuilder(this),
                this.form.CheckExecCondition);

            this.environment.Print += this.form.Print;
            this.environment.Reset += (sender, args) => GC.Collect();
        }

        /// <summary>
        /// パーサの <see cref="Parser.Error"/> イベントに応答します。
        /// </summary>
        /// <param name="parser">イベントを発生させたパーサ。</param>
        /// <param name="args">イベント引数。</param>
        void parser_Error(Parser parser, SyntaxErrorEventArgs args)
        {
            // The format receives the message, a fixed 1, the zero-based SourceIndex made
            // one-based (index 4 becomes 5), and NewLine.
            this.form.Output(string.Format(Belravio.SCalc.Properties.Resources.ThreadMsgSynErrR,
                args.Message, 1, args.SourceIndex + 1, System.Environment.NewLine));
        }

        /// <summary>
        /// スクリプトスレッドのメイン処理です。
        /// </summary>
        void ScriptThreadMain()
        {
            while (true) {
                ExecutionResult result;

                lock (this.syncLock) {
                    // IsBusy takes syncLock again, which works because Monitor locks are reentrant
                    // on the same thread. The condition is rechecked after every wake, so a pulse
                    // with no work just waits again.
                    while (!this.disposing && !this.IsBusy)
                        Monitor.Wait(this.syncLock);

                    // Disposal takes priority over pending work: if both are set, the loop ends
                    // without running the job.
                    if (this.disposing)
                        break;
                }

                // The run is timed outside the lock, so IsBusy and BeginExecute callers are not
                // blocked by a long script; IsBusy stays true because source is still set.
                this.stopwatch.Reset();
                this.stopwatch.Start();
                result = this.Execute();
                this.stopwatch.Stop();

                // Exit ends the loop without clearing source or raising ExecutionFinished, so
                // IsBusy stays true from then on.
                if (result.Type == ExecutionResultType.Exit)
                    break;

                ExecutionFinishedEventArgs args;
                // Source is captured and both fields are cleared under one lock, so the thread is
                // idle before the event fires and a handler can call BeginExecute.
                lock (this.syncLock) {
                    args = new ExecutionFinishedEventArgs(
                        this.source, result, this.stopwatch.Elapsed);
                    this.source = null;
                    this.commands = null;
                }
                // This runs outside the lock because Invoke blocks until the UI thread runs the
                // handler; holding syncLock then could deadlock with a UI-thread call to IsBusy or
                // BeginExecute.
                this.OnExecutionFinished(args);
            }

            this.FinalizeScriptSystem();

            this.CloseForm();
        }

        /// <summary>
        /// スクリプトの環境を解放します。
        /// </summary>
        void FinalizeScriptSystem() { }

        /// <summary>
        /// メインフォームを閉じます。
        /// </summary>
        void CloseForm()
        {
            // BeginInvoke posts the work and returns, so this thread can finish. The queued
            // delegate joins it, so Close runs only after the worker has exited.
            this.form.BeginInvoke((MethodInvoker)(() => {
                this.thread.Join();
                this.form.Close();
            }));
        }

        /// <summary>
        /// 実行するソースコードを、構文解析済みでなければ構文解析してから実行します。
        /// </summary>
        ExecutionResult Execute()
        {
            // Read without the lock: the fields change only in BeginExecute while not busy, and
            // this runs while busy.
            List<Command> source = commands;
            if (source == null) {
                source = this.parser.ParseCommandCode(this.source);
                // A null parse result becomes a SyntaxError result with no commands and no
                // message.
                if (source == null)
                    return new ExecutionResult(ExecutionResultType.SyntaxError);
            }
            try {
                Result result = this.environment.ExecuteCommandCode(source);

                string format;
                switch (result.Type) {
                    case ResultType.Normal:
                        format = Belravio.SCalc.Properties.Resources.ThreadResultNmlFmt;
                        break;
                    case ResultType.Error:
                        format = Belravio.SCalc.Properties.Resources.ThreadResultErrFmt;
                        break;
                    case ResultType.Break:
                        // Break and Continue choose the FmtN format when Value is null and the
                        // FmtL format otherwise.
                        if (result.Value == null)
                            format = Belravio.SCalc.Properties.Resources.ThreadResultBrkFmtN;
                        else
                            format = Belravio.SCalc.Properties.Resources.ThreadResultBrkFmtL;
                        break;
                    case ResultType.Continue:
                        if (result.Value == null)
                            format = Belravio.SCalc.Properties.Resources.ThreadResultCntFmtN;
                        else
                            format = Belravio.SCalc.Properties.Resources.ThreadResultCntFmtL;
                        break;
                    case ResultType.Return:
                        format = Belravio.SCalc.Properties.Resources.ThreadResultRtnFmt;
                        break;
                    case ResultType.Exit:
                        // Passed up without a message so ScriptThreadMain can stop its loop.
                        return new ExecutionResult(ExecutionResultType.Exit);
                    default:
                        // Any other result type throws on the worker thread, outside the try's
                        // catch clauses.
                        throw new System.Exception(string.Format("result.Type = {0}", result.Type));
                }
                // A Value that is null or not a ScriptObject becomes an empty string in the
                // message.
                ScriptObject returnValue = result.Value as ScriptObject;
                string returnValueString;
                if (returnValue != null)
                    returnValueString = StringObject.ToString(returnValue, this.environment.BaseExecutionContext);
                else
                    returnValueString = string.Empty;

                // The format gets the value text as {0}, SourceCodeCount minus one as {1} and
                // NewLine as {2}. The commands that ran are returned, whether freshly parsed or
                // supplied.
                return new ExecutionResult(ExecutionResultType.Completed, source,
                    string.Format(format, returnValueString,
                        this.environment.SourceCodeCount - 1, System.Environment.NewLine));
            }
            catch (ScriptAbortedException) {
                // Aborted results keep the commands; only recursion overflow also carries a
                // message.
                return new ExecutionResult(ExecutionResultType.Aborted, source);
            }
            catch (TooManyRecursionException) {
                return new ExecutionResult(ExecutionResultType.Aborted, source,
                    Belravio.SCalc.Properties.Resources.ThreadMsgRecOvflow);
            }
        }

        /// <summary>
        /// スクリプトの実行が終了したときに呼び出されます。
        /// </summary>
        /// <param name="args">イベント引数。</param>
        void OnExecutionFinished(ExecutionFinishedEventArgs args)
        {
            EventHandler<ExecutionFinishedEventArgs> handler = this.ExecutionFinished;
            // Copying the delegate first keeps an unsubscription between check and call from
            // causing a null call. Invoke blocks until the handlers finish on the form's thread.
            if (handler != null)
                this.form.Invoke(handler, this, args);
        }

        /// <summary>
        /// スクリプトを実行します。
        /// </summary>
        /// <param name="source">実行するスクリプト。</param>
        public void BeginExecute(string source)
        {
            this.BeginExecute(source, null);
        }
        /// <summary>
        /// ソースコードを構文解析した結果を使ってスクリプトを実行します。
        /// </summary>
        /// <param name="source">実行するスクリプト。</param>
        /// <param name="commands">ソースコードを構文解析した結果。</param>
        public void BeginExecute(string source, List<Command> commands)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // One job at a time: a call while busy throws instead of queueing. Commands may be
            // null.
            lock (this.syncLock) {
                if (this.IsBusy)
                    throw new InvalidOperationException(Belravio.SCalc.Properties.Resources.ThreadErrRunning);

                this.source = source;
                this.commands = commands;
                // Wakes the worker waiting in ScriptThreadMain.
                Monitor.PulseAll(this.syncLock);
            }
        }

        /// <summary>
        /// スレッドが終了しつつあるかどうかを取得します。
        /// </summary>
        public bool Disposing { get { return this.disposing; } }
        /// <summary>
        /// スレッドが終了したかどうかを取得します。
        /// </summary>
        public bool IsDisposed { get { return !this.thread.IsAlive; } }

        /// <summary>
        /// スレッドを終了します。スレッドを再開することはできません。
        /// </summary>
        public void Dispose()
        {
            lock (this.syncLock) {
                // Only sets a flag: a running script is not interrupted and nothing waits for the
                // thread; the loop exits at its next check.
                this.disposing = true;
                Monitor.PulseAll(this.syncLock);
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// オブジェクトの消去の前に Dispose を呼び出します。
        /// </summary>
        ~ScriptThread()
        {
            // The finalizer takes the same flag-and-pulse path as an explicit Dispose.
            this.Dispose();
        }
    }

    /// <summary>
    /// <see cref="ScriptThread.ExecutionFinished"/> イベントのデータを提供します。
    /// </summary>
    [Serializable]
    class ExecutionFinishedEventArgs : EventArgs
    {
        readonly string source;
        readonly ExecutionResult result;
        readonly TimeSpan time;

        /// <summary>
        /// 実行を行ったソースコードを取得します。
        /// </summary>
        public string Source { get { return this.source; } }

        /// <summary>
        /// 実行結果を取得します。
        /// </summary>
        public ExecutionResult Result { get { return this.result; } }

        /// <summary>
        /// 実行に要した時間を取得します。
        /// </summary>
        public TimeSpan ExecutionTime { get { return this.time; } }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="source">実行を行ったソースコード。</param>
        /// <param name="result">実行結果。</param>
        /// <param name="time">実行に要した時間。</param>
        public ExecutionFinishedEventArgs(string source, ExecutionResult result, TimeSpan time)
        {
            // Source must be non-null; result and time are stored as given.
            if (source == null)
                throw new ArgumentNullException("source");

            this.source = source;
            this.result = result;
            this.time = time;
        }
    }

    /// <summary>
    /// <see cref="ScriptThread"/> でスクリプトを実行した結果を表現します。
    /// </summary>
    [Serializable]
    struct ExecutionResult
    {
        /// <summary>
        /// As a struct, default(ExecutionResult) has null commands and value and the enum's zero
        /// value.
        /// </summary>
        readonly ExecutionResultType resultType;
        readonly List<Command> commands;
        readonly string value;

        /// <summary>
        /// 実行結果の種類を取得します。
        /// </summary>
        public ExecutionResultType Type { get { return this.resultType; } }
        /// <summary>
        /// 実行に成功したコマンド列を取得します。
        /// </summary>
        public List<Command> Commands { get { return this.commands; } }
        /// <summary>
        /// 実行結果を取得します。
        /// </summary>
        public string Value { get { return this.value; } }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="resultType">実行結果の種類。</param>
        public ExecutionResult(ExecutionResultType resultType)
            : this(resultType, null, null) { }
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="resultType">実行結果の種類。</param>
        /// <param name="value">実行結果。</param>
        public ExecutionResult(ExecutionResultType resultType, string value)
            : this(resultType, null, value) { }
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="resultType">実行結果の種類。</param>
        /// <param name="commands">実行に成功したコマンド列。</param>
        public ExecutionResult(ExecutionResultType resultType, List<Command> commands)
            : this(resultType, commands, null) { }
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="resultType">実行結果の種類。</param>
        /// <param name="commands">実行に成功したコマンド列。</param>
        /// <param name="value">実行結果。</param>
        public ExecutionResult(ExecutionResultType resultType, List<Command> commands, string value)
        {
            // Commands and value may each be null; the shorter constructors pass null for
            // whichever they omit.
            this.resultType = resultType;
            this.commands = commands;
            this.value = value;
        }
    }
}
