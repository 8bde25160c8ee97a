/*
 * Checks that statement code parses cleanly, that string literals print back escaped, and that an
 * escaped identifier resolves after backtracking.
 */
using Xunit;

namespace Belravio.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParsesStatementsWithoutSyntaxError()
        {
            var s = new Script();
            var code = s.Parser.ParseStatementCode("x = 0x1F + 0b101; f = @[a] { @return a * 2; }; @if x > 3: x = 1; @else: x = 2;");
            Assert.NotNull(code);
            Assert.Empty(s.SyntaxErrors);
            // Backslash and doubled quote print back escaped.
            Assert.Equal("\"a\\\\nb\\\"\"", s.Parser.ParseExpression("@\"a\\nb\"\"\"").ToString());
        }

        [Fact]
        public void EscapedIdentifierReadAgainAfterBacktracking()
        {
            Assert.Equal("11", new Script().Eval("bc = 10; @var a = b\\[63] + 1; a;"));
        }
    }
}
