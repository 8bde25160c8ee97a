/*
 * Runs an interactive console session that reads lines, joins them into one source text until the
 * parser accepts it, executes it in a script environment and prints a formatted result. A
 * background thread polls the console for keys, so Escape can set an abort flag that the
 * environment checks while a script runs. The same thread reads whole lines for the main loop and
 * hands each one back through a monitor on the thread object. Syntax errors at the very end of the
 * text only make the prompt switch from "> " to "| " and wait for more lines; other syntax errors
 * are printed with their line and column.
 */
namespace Belravio.SCalcC {

	using System;
	using System.Collections.Generic;
	using Belravio.SScript;
	using Belravio.SScript.Objects;
	using Belravio.SScript.Parsing;
	using Environment = Belravio.SScript.Environment;

	static class InputThread {

		/// <summary>
		/// Besides being the worker, this object is the lock and monitor that ReadLine and
		/// ReadLineI share.
		/// </summary>
		static readonly System.Threading.Thread inputThread;
		static bool readLineInProgress;
		/// <summary>
		/// Volatile because the polling loop reads it without taking the lock.
		/// </summary>
		static volatile bool readLineRequested;
		static string readLineResult;

		/// <summary>
		/// Marked as a background thread, so it does not keep the process alive after Main returns.
		/// </summary>
		static InputThread() {
			inputThread = new System.Threading.Thread(InputThreadMain);
			inputThread.IsBackground = true;
			inputThread.Name = "Console Input Receiver";
			inputThread.Priority = System.Threading.ThreadPriority.Highest;
			inputThread.Start();
		}

		public static event EventHandler<ConsoleKeyPressEventArgs> ConsoleKeyPress;

		static void InputThreadMain() {
			while (true) {
				ConsoleKeyInfo key = default(ConsoleKeyInfo);
				bool readLine = false;
				try {
					// Polling instead of blocking in ReadKey lets the loop notice a pending line
					// request between keys.
					while (!Console.KeyAvailable) {
						if (readLineRequested) {
							readLine = true;
							break;
						}
						System.Threading.Thread.Sleep(100);
					}
					if (!readLine)
						key = Console.ReadKey(true);
				} catch (System.Threading.ThreadInterruptedException) {
					// An interrupt that arrives with no line request pending just restarts
					// polling.
					if (!readLineRequested)
						continue;
					readLine = true;
				}
				if (readLine) {
					ReadLineI();
					continue;
				}
				// Copying the event to a local keeps an unsubscribe between the null check and the
				// call from causing a null call.
				var e = ConsoleKeyPress;
				if (e != null) {
					e(null, new ConsoleKeyPressEventArgs(key));
				}
			}
		}

		/// <summary>
		/// Runs on the input thread; flushing first makes the prompt visible before the read
		/// blocks.
		/// </summary>
		static void ReadLineI() {
			Console.Out.Flush();
			Console.Error.Flush();
			readLineResult = Console.ReadLine();
			// The flag is cleared before the pulse, so the loop goes back to key polling once the
			// waiter resumes.
			readLineRequested = false;
			lock (inputThread) {
				System.Threading.Monitor.Pulse(inputThread);
			}
		}

		/// <summary>
		/// Blocks the caller until the input thread has read a line; returns null at end of input
		/// and throws if another call is still waiting. The lock is held from setting the request
		/// until Wait releases it, and ReadLineI must take the lock to pulse, so the pulse can
		/// never come before the wait.
		/// </summary>
		public static string ReadLine() {
			lock (inputThread) {
				if (readLineInProgress)
					throw new InvalidOperationException(Properties.Resources.ThreadErrInPrg);

				readLineInProgress = true;
				readLineRequested = true;
				// Wakes the input thread out of Sleep; if it is not asleep yet, its next Sleep
				// throws instead and the catch block starts the read.
				inputThread.Interrupt();
				System.Threading.Monitor.Wait(inputThread);
				string result = readLineResult;
				readLineResult = null;
				readLineInProgress = false;
				return result;
			}
		}

	}

	[Serializable]
	public class ConsoleKeyPressEventArgs : EventArgs {

		private ConsoleKeyInfo keyinfo;

		public ConsoleKeyInfo ConsoleKeyInfo {
			get { return keyinfo; }
		}

		public ConsoleKeyPressEventArgs(ConsoleKeyInfo keyinfo) {
			this.keyinfo = keyinfo;
		}

	}

	static class Program {

		readonly static Parser parser;
		readonly static Environment env;
		/// <summary>
		/// Volatile because the Escape handler sets it on the input thread, while the environment
		/// reads it during execution.
		/// </summary>
		static volatile bool abortRequested;
		static string sourceFileName = null;
		/// <summary>
		/// Offsets cached for the text in sourceLineIndicesSource and rebuilt only when an error
		/// comes from different text.
		/// </summary>
		static List<int> sourceLineIndices = null;
		static string sourceLineIndicesSource = null;
		/// <summary>
		/// Set by parser_Error during one parse and reset before each one; together they tell
		/// "incomplete" from "wrong".
		/// </summary>
		static bool eocError = false;
		static bool nonEocError = false;

		/// <summary>
		/// If building the environment throws ScriptAbortedException, the process exits with the
		/// Error code.
		/// </summary>
		static Program() {
			InputThread.ConsoleKeyPress += InputThread_ConsoleKeyPress;

			parser = new Parser();
			parser.Error += parser_Error;

			try {
				env = new Environment(ExecutionType.Interactive,
					new BaseExecutionContextBuilder(), CheckExecutionCondition);
			} catch (ScriptAbortedException) {
				System.Environment.Exit((int) ExitCode.Error);
			}
			env.Print += env_Print;
			env.Reset += (sender, args) => System.GC.Collect();
		}

		static void PrintVersionInfo() {
			Console.WriteLine("{0} {1}   {2}",
				GetAssemblyTitle(), GetAssemblyFileVersion(), GetAssemblyCopyright());
		}

		/// <summary>
		/// Any argument at all makes the process print the version and exit with Error.
		/// </summary>
		static void ParseCommandLineArgs(string[] args) {
			if (args.Length > 0) {
				PrintVersionInfo();
				Console.Error.WriteLine("現在コマンドラインオプションはサポートされていません。");
				System.Environment.Exit((int) ExitCode.Error);
			}
		}

		static int Main(string[] args) {
			ParseCommandLineArgs(args);
			PrintVersionInfo();
			Console.WriteLine();
			InteractiveMain();
			return (int) ExitCode.OK;
		}

		static void InteractiveMain() {
			string source = string.Empty;
			sourceFileName = null;

			while (true) {
				Console.Write(source.Length == 0 ? "> " : "| ");
				string line = InputThread.ReadLine();
				if (line == null)
					break;
				if (line != string.Empty) {
					// The whole accumulated text is parsed again each time a line is added.
					source = (source == string.Empty) ? line : source + System.Environment.NewLine + line;
					eocError = nonEocError = false;
					var commands = parser.ParseCommandCode(source);
					// With only end-of-code errors the text is kept for the next line; with any
					// other error control falls through to the reset below and the text is
					// dropped.
					if (commands == null) {
						if (!nonEocError && eocError)
							continue;
					} else {
						// Cleared before each run, so an Escape pressed earlier does not abort
						// this one.
						abortRequested = false;
						try {
							Result result = env.ExecuteCommandCode(commands);
							string messageFormat;
							switch (result.Type) {
								case ResultType.Normal:
									messageFormat = Properties.Resources.MainResultNmlFmt;
									break;
								case ResultType.Error:
									messageFormat = Properties.Resources.MainResultErrFmt;
									break;
								case ResultType.Break:
									if (result.Value == null)
										messageFormat = Properties.Resources.MainResultBrkFmtN;
									else
										messageFormat = Properties.Resources.MainResultBrkFmtL;
									break;
								case ResultType.Continue:
									if (result.Value == null)
										messageFormat = Properties.Resources.MainResultCntFmtN;
									else
										messageFormat = Properties.Resources.MainResultCntFmtL;
									break;
								case ResultType.Return:
									messageFormat = Properties.Resources.MainResultRtnFmt;
									break;
								// @exit and @quit return from the loop and so end the
								// interactive session.
								case ResultType.Exit:
									return;
								default:
									throw new Exception(string.Format(
										"result.Type = {0}", result.Type));
							}
							// Values that are not script objects print as an empty string.
							ScriptObject obj = result.Value as ScriptObject;
							string s;
							if (obj != null) {
								s = StringObject.ToString(obj, env.BaseExecutionContext);
							} else {
								s = string.Empty;
							}
							Console.WriteLine(messageFormat, s, env.SourceCodeCount - 1);
						} catch (ScriptAbortedException) {
							Console.WriteLine(Properties.Resources.MainMsgAborted);
						} catch (TooManyRecursionException) {
							Console.WriteLine(Properties.Resources.MainMsgRecOvflow);
						}
					}
				}

				// Reached after execution, after an unrecoverable syntax error, or on an empty
				// line, which therefore discards any pending multi-line text.
				Console.WriteLine();
				source = string.Empty;
				if (sourceLineIndices != null)
					sourceLineIndices.Clear();
				sourceLineIndicesSource = null;
			}
		}

		static void parser_Error(Parser p, SyntaxErrorEventArgs args) {
			// Only interactive input (no file name) treats an error at index == length as end of
			// code; it is not printed.
			if (sourceFileName == null && args.Source.Length == args.SourceIndex) {
				eocError = true;
				return;
			} else {
				nonEocError = true;
			}
			if (sourceLineIndicesSource != args.Source) {
				sourceLineIndices = Parser.GetLineIndices(args.Source, sourceLineIndices);
				sourceLineIndicesSource = args.Source;
			}
			int lineIndex = sourceLineIndices.BinarySearch(args.SourceIndex);
			if (lineIndex >= 0)
				lineIndex += 2;
			else
				lineIndex = -lineIndex;
			int columnIndex = lineIndex == 1 ? args.SourceIndex + 1 :
				args.SourceIndex - sourceLineIndices[lineIndex - 2] + 1;
			Console.Error.WriteLine(Properties.Resources.MainMsgSynErrR,
				sourceFileName ?? Properties.Resources.MainStdInName,
				lineIndex, columnIndex, args.Message);
		}

		/// <summary>
		/// Given to the environment as its execution condition; it turns false once Escape has been
		/// pressed.
		/// </summary>
		static bool CheckExecutionCondition() {
			return !abortRequested;
		}

		internal static void RequestAbort() {
			abortRequested = true;
		}

		/// <summary>
		/// If converting an expression to a string does not give a Normal result, that result's
		/// value is returned and the remaining expressions are not printed; otherwise null is
		/// returned.
		/// </summary>
		static ScriptObject env_Print(Environment environment, PrintEventArgs args) {
			foreach (var expr in args.ExpressionsResult) {
				Result resultS = expr.ToString(args.ExecutionContext);
				if (resultS.Type != ResultType.Normal)
					return (ScriptObject) resultS.Value;
				Console.Write(resultS.Value);
			}
			if (args.PrintLine) {
				Console.WriteLine();
			}
			return null;
		}

		static void InputThread_ConsoleKeyPress(object sender, ConsoleKeyPressEventArgs e) {
			if (e.ConsoleKeyInfo.Key == ConsoleKey.Escape) {
				RequestAbort();
			}
		}

		/// <summary>
		/// Falls back to the file name from CodeBase when the title attribute is missing or empty.
		/// </summary>
		public static string GetAssemblyTitle() {
			// このアセンブリに関連付けられているすべての属性を取得します。
			object[] AssemblyAttributes =
				System.Reflection.Assembly.GetExecutingAssembly().
				GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
			// 少なくとも 1 つの属性が存在する場合、その最初の属性のタイトル情報を返します。
			if (AssemblyAttributes.Length > 0) {
				System.Reflection.AssemblyTitleAttribute AssemblyTitleAttribute =
					(System.Reflection.AssemblyTitleAttribute) AssemblyAttributes[0];
				if (AssemblyTitleAttribute.Title != "") {
					return AssemblyTitleAttribute.Title;
				}
			}
			// 別の名称を取得できない場合は、現在の実行中のアセンブリ名から移譲された String を返します。
			return System.IO.Path.GetFileNameWithoutExtension(
				System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
		}

		/// <summary>
		/// Reads from the assembly that defines Environment, not the executing one, and falls back
		/// to that assembly's version.
		/// </summary>
		public static string GetAssemblyFileVersion() {
			// このアセンブリに関連付けられているすべての属性を取得します。
			object[] AssemblyAttributes =
				System.Reflection.Assembly.GetAssembly(typeof(Belravio.SScript.Environment)).
				GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
			// 少なくとも 1 つの属性が存在する場合、その最初の属性の情報を返します。
			if (AssemblyAttributes.Length > 0) {
				System.Reflection.AssemblyFileVersionAttribute AssemblyCopyrightAttribute =
					(System.Reflection.AssemblyFileVersionAttribute) AssemblyAttributes[0];
				if (AssemblyCopyrightAttribute.Version != string.Empty) {
					return AssemblyCopyrightAttribute.Version;
				}
			}
			// 別のバージョンを取得できない場合はデフォルトのアセンブリバージョンを返します。
			return GetAssemblyVersion();
		}

		public static string GetAssemblyVersion() {
			return System.Reflection.Assembly.GetAssembly(typeof(Belravio.SScript.Environment)).GetName().Version.ToString();
		}

		/// <summary>
		/// Returns an empty string when the attribute is missing.
		/// </summary>
		public static string GetAssemblyProduct() {
			// このアセンブリに関連付けられているすべての属性を取得します。
			object[] AssemblyAttributes =
				System.Reflection.Assembly.GetExecutingAssembly().
				GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
			// 少なくとも 1 つの属性が存在する場合、その最初の属性の情報を返します。
			if (AssemblyAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyProductAttribute) AssemblyAttributes[0]).Product;
		}

		public static string GetAssemblyCopyright() {
			// このアセンブリに関連付けられているすべての属性を取得します。
			object[] AssemblyAttributes =
				System.Reflection.Assembly.GetExecutingAssembly().
				GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
			// 少なくとも 1 つの属性が存在する場合、その最初の属性の情報を返します。
			if (AssemblyAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyCopyrightAttribute) AssemblyAttributes[0]).Copyright;
		}

		public static string GetAssemblyCompany() {
			// このアセンブリに関連付けられているすべての属性を取得します。
			object[] AssemblyAttributes =
				System.Reflection.Assembly.GetExecutingAssembly().
				GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
			// 少なくとも 1 つの属性が存在する場合、その最初の属性の情報を返します。
			if (AssemblyAttributes.Length == 0) {
				return "";
			}
			return ((System.Reflection.AssemblyCompanyAttribute) AssemblyAttributes[0]).Company;
		}

		/// <summary>
		/// Process exit codes returned by Main or passed to Exit.
		/// </summary>
		enum ExitCode {
			/// <summary>正常終了</summary>
			OK = 0,
			/// <summary>異常終了</summary>
			Error = 1,
		}

	}

}
