using Belravio.SScript.Parsing;
using Xunit;

namespace Belravio.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParsesStatementsWithoutSyntaxError()
        {
            var parser = new Parser();
            int errors = 0;
            parser.Error += (s, e) => errors++;
            var code = parser.ParseStatementCode("x = 0x1F + 0b101; f = @[a] { @return a * 2; }; @if x > 3: x = 1; @else: x = 2;");
            Assert.NotNull(code);
            Assert.Equal(0, errors);
        }
    }
}
