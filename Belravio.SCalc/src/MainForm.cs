/*
 * Runs an interactive calculator window. A script typed into the history combo box is handed to a
 * ScriptThread, and output comes back through Output, Print and the ExecutionFinished event. While
 * a run is active, EnableControls(false) disables the exec button and the precision and reset menu
 * items. During that time the cancel button only raises execCanceled, which CheckExecCondition
 * consumes by showing a cancel dialog on the UI thread through Invoke. Completed and aborted runs
 * are moved to the front of a bound history list together with their parsed commands.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using Belravio.SScript;
using Belravio.SScript.Objects;
using Belravio.SScript.Linguistics;

namespace Belravio.SCalc
{
	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	partial class MainForm : Form
	{
		private CancelDialog cancelDialog;
		private AboutBox aboutBox;
		/// <summary>
		/// Controls turned off while a script runs; filled in InitializeComponent2.
		/// </summary>
		private Control[] criticalControls;
		private MenuItem[] criticalMenuItems;
		/// <summary>
		/// Volatile because it is set on the UI thread and read by CheckExecCondition, which may
		/// run on another thread since it marshals through Invoke.
		/// </summary>
		private volatile bool execCanceled = false;
		/// <summary>
		/// Lets cancelButton_Click choose between clearing the input when idle and requesting a
		/// cancel during a run.
		/// </summary>
		private bool controlsEnabled = true;
		private PrecisionDialog precisionDialog;
		private volatile ScriptThread scriptThread;
		
		/// <summary>
		/// Newest entry first; bound as the combo box data source and shown by its Source member.
		/// </summary>
		readonly BindingList<HistoryItem> historyList = new BindingList<HistoryItem>();
		
		
		
		#region Form
		
		public MainForm()
		{
			InitializeComponent();
			// The designer controls must exist before the control arrays and data binding refer to
			// them.
			InitializeComponent2();
			InitializeScriptSystem();
		}
		
		private void InitializeComponent2()
		{
			criticalControls = new Control[] { execButton };
			criticalMenuItems = new[] { デフォルトの精度の設定MenuItem, 変数をリセットMenuItem };
			
			InitializeHistory();
		}
		
		#endregion
		
		
		#region メニュー
		
		private void 変数をリセットMenuItem_Click(object sender, EventArgs e)
		{
			scriptThread.Environment.DoReset();
			Output(System.Environment.NewLine + Properties.Resources.MainMsgEnvReset + System.Environment.NewLine);
		}
		
		private void 入力履歴をクリアMenuItem_Click(object sender, EventArgs e)
		{
			ClearHistory();
		}
		
		private void 出力ボックスをクリア_Click(object sender, EventArgs e)
		{
			outputBox.Clear();
		}
		
		private void 終了_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		private void ExitImmediately()
		{
			System.Environment.Exit(9);
		}
		
		private void 強制終了MenuItem_Click(object sender, EventArgs e)
		{
			Program.ExitImmediately();
		}
		
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// スクリプトスレッドの破棄に時間がかかる場合は、
			// スクリプトスレッドを強制終了
			if ((ModifierKeys & (Keys.Shift | Keys.Control)) == (Keys.Shift | Keys.Control)) {
				Program.ExitImmediately();
				return;
			}
			
			scriptThread.Dispose();
			// If disposal has not finished, the close is cancelled and the window stays open.
			if (!scriptThread.IsDisposed)
				e.Cancel = true;
		}
		
		private void バージョン情報_Click(object sender, EventArgs e)
		{
			// The dialog is created on first use and then reused.
			if (aboutBox == null)
				aboutBox = new AboutBox();
			aboutBox.ShowDialog();
		}
		
		private void execButton_Click(object sender, EventArgs e)
		// 実行
		{
			var inputBoxText = inputBox.Text;
			if (inputBoxText != string.Empty) {
				var ret = System.Environment.NewLine;
				// Echoes the input, so "1+2" is written as a new line, "> 1+2", and another new
				// line.
				var prompt = ret + "> " + inputBoxText + ret;
				Output(prompt);
				statusLabel.Text = Properties.Resources.MainStatusRunning;
				// Controls are disabled before BeginExecute so a second run cannot start, and the
				// flag is reset so an old cancel request does not stop the new run.
				EnableControls(false);
				execCanceled = false;
				// A history entry carries its parsed commands, so picking it reuses them instead
				// of parsing the text again. Text typed over a selected entry is parsed anew.
				var item = (HistoryItem) inputBox.SelectedItem;
				if (item != null && item.Source == inputBoxText)
					scriptThread.BeginExecute(item.Source, item.Commands);
				else
					scriptThread.BeginExecute(inputBoxText);
			} else {
				// Empty input runs nothing; it only clears the status and refocuses the input.
				statusLabel.Text = string.Empty;
				inputBox.Select();
			}
		}
		
		private void cancelButton_Click(object sender, EventArgs e)
		// 実行中断/入力クリア
		{
			if (controlsEnabled) {
				inputBox.Text = string.Empty;
				inputBox.Select();
			} else {
				// Only requests a stop; the run pauses when CheckExecCondition is next reached.
				execCanceled = true;
			}
		}
		
		private void EnableControls(bool enabled)
		{
			foreach (var c in criticalControls)
				c.Enabled = enabled;
			foreach (var mi in criticalMenuItems)
				mi.Enabled = enabled;
			controlsEnabled = enabled;
		}
		
		internal void Output(string v)
		{
			if (v == null) return;
			// Calls from another thread re-enter Output on the UI thread through Invoke; null text
			// is ignored.
			if (outputBox.InvokeRequired) {
				outputBox.Invoke(new Action<string>(Output), new object[] { v });
				return;
			}
			
			outputBox.AppendText(v);
		}
		
		private void デフォルトの精度の設定_Click(object sender, EventArgs e)
		{
			if (precisionDialog == null)
				precisionDialog = new PrecisionDialog();
			precisionDialog.DefaultPrecision = scriptThread.Environment.BaseExecutionContext.DefaultPrecision;
			// The value is written back only when the dialog closes with OK.
			if (precisionDialog.ShowDialog(this) == DialogResult.OK)
				scriptThread.Environment.BaseExecutionContext.DefaultPrecision = precisionDialog.DefaultPrecision;
		}
		
		#endregion
		
		#region スクリプト制御
		
		private void InitializeScriptSystem()
		{
			scriptThread = new ScriptThread(this);
			scriptThread.ExecutionFinished += scriptThread_ExecutionFinished;
		}
		
		private delegate bool CancelDialogShower();
		internal bool CheckExecCondition()
		{
			if (!execCanceled)
				return true;
			
			// execCanceled≡trueのとき
			execCanceled = false;
			return (bool) Invoke((CancelDialogShower) delegate {
			                     	statusLabel.Text = Properties.Resources.MainStatusSuspended;
			                     	if (cancelDialog == null)
			                     		cancelDialog = new CancelDialog();
			                     	var result = cancelDialog.ShowDialog();
			                     	statusLabel.Text = Properties.Resources.MainStatusRunning;
			                     	return result == DialogResult.Ignore;
			                     });
		}
		
		private void scriptThread_ExecutionFinished(object sender, ExecutionFinishedEventArgs e)
		{
			ExecutionResult r = e.Result;
			string format;
			// Completed and Aborted runs are added to history, while SyntaxError uses an empty
			// format so the status is cleared; any other type throws.
			switch (r.Type) {
				case ExecutionResultType.Completed:
					format = Properties.Resources.MainStatusDone;
					AddHistoryItem(new HistoryItem(e.Source, r.Commands));
					break;
				case ExecutionResultType.SyntaxError:
					format = string.Empty;
					break;
				case ExecutionResultType.Aborted:
					format = Properties.Resources.MainStatusAborted;
					AddHistoryItem(new HistoryItem(e.Source, r.Commands));
					break;
				default:
					throw new InvalidEnumArgumentException("e.Result.Type", (int) r.Type, typeof(ExecutionResultType));
			}
			
			Output(r.Value);
			// The status format receives the execution time as {0}.
			statusLabel.Text = string.Format(format, e.ExecutionTime);
			EnableControls(true);
			inputBox.Select();
			// Selecting all of the input lets the next typing replace the previous script.
			inputBox.SelectAll();
		}
		
		/// <summary>
		/// Joins each result with ", ", so results 1 and 2 print "1, 2". If any ToString result is
		/// not Normal, its value is returned as a ScriptObject and nothing is written. Null means
		/// success.
		/// </summary>
		internal ScriptObject Print(Belravio.SScript.Environment environment, PrintEventArgs args)
		{
			var sb = new StringBuilder();
			foreach (var o in args.ExpressionsResult) {
				if (sb.Length > 0)
					sb.Append(", ");
				Result s = o.ToString(args.ExecutionContext);
				if (s.Type == ResultType.Normal) {
					sb.Append(s.Value);
				} else {
					return (ScriptObject) s.Value;
				}
			}
			
			if (args.PrintLine) {
				sb.AppendLine();
			}
			
			Output(sb.ToString());
			return null;
		}
		
		#endregion
		
		#region 入力履歴
		
		private void InitializeHistory()
		{
			inputBox.DataSource = historyList;
		}

		private void AddHistoryItem(HistoryItem item)
		{
			inputBox.BeginUpdate();
			// Remove followed by Insert moves an equal existing entry to the front instead of
			// adding a duplicate; Remove does nothing when no entry matches.
			historyList.Remove(item);
			historyList.Insert(0, item);
			historyList.ResetBindings();
			inputBox.SelectedIndex = 0;
			inputBox.EndUpdate();
		}
		
		private void ClearHistory()
		{
			historyList.Clear();
			historyList.ResetBindings();
		}
		
		#endregion
		
	}
}
