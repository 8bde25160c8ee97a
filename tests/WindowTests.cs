/*
 * Drives the windowed calculator through its own controls: Window starts one MainForm with a
 * message loop on an STA background thread and waits until it is shown, and each read or click is
 * marshalled to that thread with On (waiting) or Post (not waiting). Private controls are reached
 * by field name through reflection, and WaitFor polls until a condition yields non-null or 30
 * seconds pass. As a class fixture, one window serves every fact, so variables, result numbers and
 * history carry over between them, which is why results are matched with \$\d+.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Belravio.SCalc;
using Xunit;

namespace Belravio.Tests
{
    /// <summary>One MainForm as Program.Main creates it, on its own UI thread (needs a display).</summary>
    public sealed class Window : IDisposable
    {
        internal MainForm Form;
        readonly Thread ui;

        public Window()
        {
            var shown = new ManualResetEvent(false);
            Exception failure = null;
            ui = new Thread(() =>
            {
                try
                {
                    Form = new MainForm();
                    Form.Shown += (s, e) => shown.Set();
                    // Application.Run returns only when the form closes, so this thread lives as
                    // long as the window.
                    Application.Run(Form);
                }
                catch (Exception e)
                {
                    // A failure while building the form still sets the event, so the constructor
                    // reports it instead of waiting out the timeout.
                    failure = e;
                    shown.Set();
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(30000));
            Assert.Null(failure);
        }

        internal static T Field<T>(object o, string name) =>
            (T) o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Form.Invoke runs the delegate on the UI thread and blocks until it returns; its object
        /// result is cast back to T.
        /// </summary>
        internal T On<T>(Func<T> f) => (T) Form.Invoke(f);

        internal void Post(Action a) => Form.BeginInvoke(a);

        /// <summary>
        /// The caller's line number goes into the timeout message to show which wait failed.
        /// </summary>
        internal static T WaitFor<T>(Func<T> f, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) where T : class
        {
            var watch = Stopwatch.StartNew();
            T r;
            while ((r = f()) == null)
            {
                Assert.True(watch.ElapsedMilliseconds < 30000, "timed out at line " + line);
                Thread.Sleep(50);
            }
            return r;
        }

        /// <summary>Waits until a form of this type is shown: a button of a form not yet visible
        /// ignores PerformClick.</summary>
        internal TForm OpenForm<TForm>() where TForm : Form =>
            WaitFor(() => On(() => Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible)));

        internal string Output => On(() => Field<TextBox>(Form, "outputBox").Text);

        internal string Status => On(() => Field<Label>(Form, "statusLabel").Text);

        /// <summary>Types the input (none: keeps the chosen history entry), presses 実行 and
        /// returns what the run appended to the output.</summary>
        internal string Run(string input = null)
        {
            var before = Output.Length;
            Start(input);
            // The execute button is disabled while a run is in progress, so its return to enabled
            // marks the end of the run.
            WaitFor(() => On(() => Field<Button>(Form, "execButton").Enabled ? "" : null));
            return Output.Substring(before).Replace("\r", "");
        }

        internal void Start(string input) => On(() =>
        {
            if (input != null)
                Field<ComboBox>(Form, "inputBox").Text = input;
            Field<Button>(Form, "execButton").PerformClick();
            return 0;
        });

        /// <summary>
        /// Closing the form ends Application.Run, letting the UI thread finish.
        /// </summary>
        public void Dispose() => Post(Form.Close);
    }

    public class WindowTests : IClassFixture<Window>
    {
        readonly Window w;

        public WindowTests(Window w) { this.w = w; }

        [Fact]
        public void RunShowsInputResultAndElapsedTime()
        {
            Assert.Matches(@"^\n> 1\+2;\n\$\d+ = 3\n$", w.Run("1+2;"));
            Assert.StartsWith("完了 (実行時間 00:00:", w.Status);
            Assert.Matches(@"^\n> @print 1, 2; @printline 3;\n1, 23\n\$\d+ = void\n$", w.Run("@print 1, 2; @printline 3;"));
        }

        [Fact]
        public void SyntaxErrorShowsItsColumn()
        {
            Assert.EndsWith("構文エラー (1 行 4 文字目): 値が必要です。\n", w.Run("1 +;"));
            Assert.Equal("", w.Status);
        }

        [Fact]
        public void PauseDialogAbortStopsTheRun()
        {
            w.Start("@while @true: 1;");
            // While the endless loop runs, the execute button stays disabled.
            Assert.False(w.On(() => Window.Field<Button>(w.Form, "execButton").Enabled));
            w.On(() => { Window.Field<Button>(w.Form, "cancelButton").PerformClick(); return 0; });
            var dialog = w.OpenForm<CancelDialog>();
            Assert.Equal("一時停止中", w.Status);
            w.On(() => { Window.Field<Button>(dialog, "abortButton").PerformClick(); return 0; });
            Window.WaitFor(() => w.Status.StartsWith("中止しました (実行時間 ") ? "" : null);
            // A run after the abort completes normally, so the window is usable again.
            Assert.Matches(@"\$\d+ = 7\n$", w.Run("3+4;"));
        }

        [Fact]
        public void ResetClearsVariables()
        {
            w.Run("v = 5;");
            w.On(() => { Window.Field<MenuItem>(w.Form, "変数をリセットMenuItem").PerformClick(); return 0; });
            Assert.EndsWith("\n変数をリセットしました。\n", w.Output.Replace("\r", ""));
            Assert.Contains("エラー: Object{description = 変数 v は定義されていません。}", w.Run("v;"));
        }

        [Fact]
        public void PrecisionDialogRefusesAValueOutOfRange()
        {
            // The click is posted rather than invoked, so the test thread goes on to wait for the
            // dialog instead of waiting for the click handler to return.
            w.Post(() => Window.Field<MenuItem>(w.Form, "デフォルトの精度の設定MenuItem").PerformClick());
            var dialog = w.OpenForm<PrecisionDialog>();
            var text = Window.Field<TextBox>(dialog, "precisionTextBox");
            // A precision of 0 is refused with an error box titled エラー, and the dialog stays open.
            w.Post(() => { text.Text = "0"; Window.Field<Button>(dialog, "okButton").PerformClick(); });
            var box = Window.WaitFor(() => w.On(() => Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.Text == "エラー")));
            Assert.True(w.On(() => dialog.Visible));
            w.On(() => { box.Close(); return 0; });
            // The refused close is over once the box is gone and the dialog's result is reset.
            Window.WaitFor(() => w.On(() => box.Visible || dialog.DialogResult != DialogResult.None) ? null : "");
            // 30 is accepted, so the dialog closes and @prec then reports it.
            w.Post(() => { text.Text = "30"; Window.Field<Button>(dialog, "okButton").PerformClick(); });
            Window.WaitFor(() => w.On(() => dialog.Visible) ? null : "");
            Assert.Matches(@"= 30\.0+\n$", w.Run("@prec;"));
        }

        [Fact]
        public void HistoryItemRunsAgainAndNewInputRunsAsTyped()
        {
            w.Run("10*10;");
            w.Run("2+2;");
            var input = w.On(() => Window.Field<ComboBox>(w.Form, "inputBox"));
            // Index 0 holds the latest entry, so index 1 is the earlier 10*10;.
            w.On(() => input.SelectedIndex = 1);
            // Run with no input keeps the selected history entry and runs it again.
            Assert.Matches(@"^\n> 10\*10;\n\$\d+ = 100\n$", w.Run());
            Assert.Matches(@"^\n> 5\+1;\n\$\d+ = 6\n$", w.Run("5+1;"));
            // A newly typed input becomes the first history item.
            Assert.Equal("5+1;", w.On(() => ((HistoryItem) input.Items[0]).Source));
        }
    }
}
