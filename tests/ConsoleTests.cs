/*
 * Drives the console calculator as a child process: Run pipes a whole script into standard input,
 * closes it, and collects both output streams and the exit code for each fact to check. The facts
 * cover the banner and result numbering, syntax error positions, the @print, @reset and @exit
 * directives, the messages for misplaced control-flow results and runaway recursion, and the
 * refusal of command-line arguments.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Belravio.Tests
{
    /// <summary>Runs SCalcC.exe as a user does, with its standard input piped.</summary>
    public class ConsoleTests
    {
        static (string Out, string Err, int Exit) Run(string input, string args = "")
        {
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SCalcC.exe");
            // The executable runs under mono with its path quoted, so a base directory containing
            // spaces stays one argument.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                // Closing standard input gives the program its end of input, which lets it finish
                // after the last command.
                p.StandardInput.Close();
                // Standard error is drained asynchronously while standard output is read to its
                // end, so neither pipe can fill and stall the child.
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                return (output.Replace("\r", ""), err.Result.Replace("\r", ""), p.ExitCode);
            }
        }

        [Fact]
        public void BannerResultsAndEndOfInput()
        {
            // The second command spans two lines, so its continuation line gets the "| " prompt
            // after "> ".
            var r = Run("1+2;\n2*(3\n+4);\n");
            Assert.StartsWith("SCalcC 1.0.0.0   Copyright", r.Out);
            Assert.Contains("> $1 = 3\n", r.Out);
            Assert.Contains("> | $2 = 14\n", r.Out);
            Assert.Equal(0, r.Exit);
        }

        [Fact]
        public void SyntaxErrorShowsLineAndColumn()
        {
            var r = Run("(1 +\n2 +\n3 \"\\q\");\n");
            Assert.Equal("<標準入力>(3,3): 構文エラー: 不明なエスケープシーケンス \\q です。\n", r.Err);
        }

        [Fact]
        public void PrintResetAndExit()
        {
            var r = Run("@print 1, \"a\"; @printline 2;\n7;\n@reset;\nx;\n@exit;\n9;\n");
            Assert.Contains("1a2\n$1 = void", r.Out);
            Assert.Contains("$2 = 7", r.Out);
            Assert.Contains("エラー: Object{description = 変数 x は定義されていません。}", r.Out);
            // Nothing runs after @exit, so the later 9 never appears.
            Assert.DoesNotContain("9", r.Out.Substring(r.Out.IndexOf("エラー")));
            Assert.Equal(0, r.Exit);
        }

        [Fact]
        public void OtherResultKindsAndRecursionLimit()
        {
            var r = Run("@break;\n@label L: @while @true: { @break L; };\n@continue L;\n@return 5;\nf = @[n] { @return f[n+1]; };\nf[1];\n");
            Assert.Contains("ループの外で @break が実行されました。", r.Out);
            Assert.Contains("ラベル L の外で @continue L が実行されました。", r.Out);
            Assert.Contains("関数の外で @return が実行されました: 5", r.Out);
            Assert.Contains("再帰が深すぎるため、スクリプトの実行を中止しました。", r.Out);
        }

        [Fact]
        public void ArgumentIsRefused()
        {
            var r = Run("", "script.ss");
            Assert.True(1 == r.Exit, r.Err);
            Assert.Equal("現在コマンドラインオプションはサポートされていません。\n", r.Err);
        }
    }
}
