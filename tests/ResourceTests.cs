/*
 * Checks that resource text reaches users: every string property of the generated resource classes
 * in four assemblies must be non-empty, and scripts run through Script must show syntax errors,
 * error descriptions and special values with their text filled in.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace Belravio.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void EveryKeyOfEveryPartHasItsText()
        {
            var classes = new[] {
                typeof(Belravio.SMath.Base).Assembly.GetType("Belravio.SMath.Properties.Resources"),
                typeof(Belravio.SScript.Environment).Assembly.GetType("Belravio.SScript.Properties.Resources"),
                typeof(Belravio.SCalcC.ConsoleKeyPressEventArgs).Assembly.GetType("Belravio.SCalcC.Properties.Resources"),
                typeof(Belravio.SCalc.MainForm).Assembly.GetType("Belravio.SCalc.Properties.Resources"),
            };
            // Only static non-public string properties are read; a failure names the class and
            // property.
            foreach (var c in classes)
                foreach (var p in c.GetProperties(BindingFlags.Static | BindingFlags.NonPublic).Where(p => p.PropertyType == typeof(string)))
                    Assert.False(string.IsNullOrEmpty((string) p.GetValue(null)), c.FullName + "." + p.Name);
        }

        [Fact]
        public void SyntaxErrorMessageHasItsPlaceholderFilled()
        {
            var s = new Script();
            Assert.Null(s.Run("\"abc\\q\";"));
            Assert.Equal("3: 不明なエスケープシーケンス \\q です。", Assert.Single(s.SyntaxErrors));
        }

        [Fact]
        public void ScriptErrorsCarryTheirDescription()
        {
            var s = new Script();
            // An Error result prints as its type name, a colon and the description object.
            Assert.Equal("Error: Object{description = 変数 undefinedName は定義されていません。}", s.Eval("undefinedName;"));
            Assert.Contains("Float には引数を 1 個指定してください。", s.Eval("Float[1, 2];"));
        }

        [Fact]
        public void ValuesDisplayedFromResources()
        {
            var s = new Script();
            // Dividing by zero displays as ∞ and zero by zero as NaN.
            Assert.Equal("∞", s.Eval("1/0;"));
            Assert.Equal("NaN", s.Eval("0/0;"));
            Assert.StartsWith("@function[a]", s.Eval("@[a] { @return a; };"));
        }
    }
}
