using Xunit;

namespace Belravio.Tests
{
    public class ResourceTests
    {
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
            Assert.Equal("Error: Object{description = 変数 undefinedName は定義されていません。}", s.Eval("undefinedName;"));
            Assert.Contains("Float には引数を 1 個指定してください。", s.Eval("Float[1, 2];"));
        }

        [Fact]
        public void ValuesDisplayedFromResources()
        {
            var s = new Script();
            Assert.Equal("∞", s.Eval("1/0;"));
            Assert.Equal("NaN", s.Eval("0/0;"));
            Assert.StartsWith("@function[a]", s.Eval("@[a] { @return a; };"));
        }
    }
}
