/*
 * xUnit tests that run SScript source through a Script and compare the returned text with expected
 * results or error messages. The areas covered are intervals, equality, bare math names, lists,
 * tensors, bound functions, powers, trigonometric limits and prototype cycles. Each test builds
 * its expectation from earlier statements in the same Script, so a variable set by Run is then
 * read back by Eval.
 */
using System.IO;
using Belravio.SScript.Objects;
using Xunit;

namespace Belravio.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each Fact, so every test starts with a fresh
        /// Script and no variables from other tests.
        /// </summary>
        readonly Script s = new Script();

        [Fact]
        public void StartUpScriptParsesWithoutSyntaxError()
        {
            // Climbs four directories from the test binaries to reach the sibling project; a
            // different output depth breaks the path.
            var source = File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                "../../../../Belravio.SScript/src/Properties/BecInit.sscript"));
            Assert.NotNull(s.Parser.ParseStatementCode(source));
            Assert.Empty(s.SyntaxErrors);
        }

        [Fact]
        public void IntervalIntegerBoundsAndEnumeration()
        {
            // "~" includes both ends, so minInt is 1; "<~<" excludes 10, so maxInt is 9; minInt of
            // 1.5~7.2 rounds up to 2.
            Assert.Equal("1", s.Eval("(1~10).minInt;"));
            Assert.Equal("9", s.Eval("(1<~<10).maxInt;"));
            Assert.Equal("2", s.Eval("(1.5~7.2).minInt;"));
            Assert.Equal("-∞", s.Eval("(~5).minInt;"));
            Assert.Equal("55", s.Eval("s = 0; @for x: 1~10: s = s + x; s;"));
            // Reverse enumeration yields 3, 2, 1, so s goes 3, 32, 321.
            Assert.Equal("321", s.Eval("s = 0; @for x: List.of[[(1~3).getRevEnum[]]]: s = s * 10 + x; s;"));
            Assert.Contains("無限に続く区間は列挙できません。", s.Eval("@for x: ~3: 1;"));
        }

        [Fact]
        public void EqualityForTypesWithoutTheirOwn()
        {
            Assert.Equal("true", s.Eval("1 != 2;"));
            Assert.Equal("false", s.Eval("1 != 1;"));
            Assert.Equal("true", s.Eval("@true == @true;"));
            // Lists with equal elements compare equal, but two separately created Objects do not.
            Assert.Equal("true", s.Eval("List.of[1, 2] == List.of[1, 2];"));
            Assert.Equal("false", s.Eval("(1~2) == (1~3);"));
            Assert.Equal("false", s.Eval("Object[] == Object[];"));
        }

        [Fact]
        public void MathMembersAsBareNames()
        {
            Assert.Equal("1.414213562373095", s.Eval("sqrt[2];"));
            // A negative argument yields a complex result instead of NaN, while cbrt stays real.
            Assert.Equal("0 + 2i", s.Eval("sqrt[-4];"));
            Assert.Equal("-2", s.Eval("cbrt[-8];"));
            Assert.Equal("7", s.Eval("max[3, 7, 5];"));
            Assert.Equal("3", s.Eval("abs[-3];"));
            Assert.Equal("3", s.Eval("log10[1000];"));
            Assert.Equal("0", s.Eval("im[3];"));
        }

        [Fact]
        public void EnumAndListMembers()
        {
            Assert.Equal("L{1, 4, 9}", s.Eval("(1~3).map[@[x] { @return x * x; }];"));
            Assert.Equal("false", s.Eval("List.of[1, 2, 3].forAll[@[x] { @return x > 1; }];"));
            s.Run("l = List.of[5, 6, 7, 6];");
            // Returns 4 for the last 6 in a four-item list, so list positions start at 1.
            Assert.Equal("4", s.Eval("l.lastIndexOf[6];"));
            Assert.Equal("void", s.Eval("l.find[@[x] { @return x > 9; }];"));
            Assert.Equal("false", s.Eval("l.contains[9];"));
            // Setting count to 4 pads with void, then inserting 9 at position 3 shifts the two
            // later voids right.
            Assert.Equal("L{1, void, 9, void, void}", s.Eval("n = List.of[1]; n.count = 4; n.insert[3, 9];"));
            Assert.Equal(3, new ListObject(null) { Count = 5 }.IndexOf(null, 3));
            s.Run("t = {1, 2, 3; 4, 5, 6};");
            Assert.Contains("読み取り専用のリストは変更できません。", s.Eval("t.dims.reverse[];"));
            Assert.Contains("読み取り専用のリストは変更できません。", s.Eval("t.dims.pop[];"));
            // The failed reverse and pop leave dims unchanged.
            Assert.Equal("L{2, 3}", s.Eval("t.dims;"));
        }

        [Fact]
        public void ListIndexing()
        {
            s.Run("l = List.of[1, 2, 3];");
            Assert.Equal("2", s.Eval("l[2];"));
            s.Run("l[2] = 5;");
            Assert.Equal("L{5, 3}", s.Eval("l[2~3];"));
            // Reading past the end yields void, but writing at 0 is an error.
            Assert.Equal("void", s.Eval("l[7];"));
            Assert.Contains("リストの添字が範囲外です。", s.Eval("l[0] = 1;"));
            Assert.Contains("リストの添字には整数か区間を指定してください。", s.Eval("l[\"a\"];"));
            // Two elements are replaced by one, turning {1, 5, 3} into {0, 3}.
            s.Run("l[1~2] = List.of[0];");
            Assert.Equal("L{0, 3}", s.Eval("l;"));
            // #2 reads the second argument, which is 5.
            Assert.Equal("5", s.Eval("f = @{ @return #2; }; f[4, 5, 6];"));
            Assert.Equal("6", s.Eval("t = 0; @for x: List.of[1, 2, 3]: t = t + x; t;"));
        }

        [Fact]
        public void TensorIndexing()
        {
            s.Run("t = {1, 2; 3, 4};");
            Assert.Equal("3", s.Eval("t[2, 1];"));
            s.Run("t[2, 1] = 0;");
            Assert.Equal("T[2, 2] {1, 2; 0, 4}", s.Eval("t;"));
            Assert.Contains("添字の数がテンソルの階数と一致しません。", s.Eval("t[1];"));
            Assert.Contains("テンソルの添字が範囲外です。", s.Eval("t[3, 1];"));
            // After t[2, 1] became 0, the sum is 1 + 2 + 0 + 4 = 7.
            Assert.Equal("7", s.Eval("n = 0; @for x: t: n = n + x; n;"));
        }

        [Fact]
        public void BoundFunctionCallsWithItsTarget()
        {
            // @bind keeps o as @this, so the call reads o.v.
            Assert.Equal("10", s.Eval("o = Object[]; o.v = 10; o.m = @{ @return @this.v; }; b = @bind o.m; b[];"));
        }

        [Fact]
        public void OpenIntervalWithoutLeftOperandIsASyntaxError()
        {
            Assert.StartsWith("syntax: 1: 値が必要です。", s.Eval("+~2;"));
        }

        [Fact]
        public void PowersOfNegativeBasesTakeTheNumeratorsParity()
        {
            // (-2)^(2/3) is the cube root of 4, positive because the numerator 2 is even.
            Assert.Equal("1.587401051968199", s.Eval("(-2)^(2/3);"));
            Assert.Equal("+∞", s.Eval("(-@inf)^(2/3);"));
            Assert.Equal("0", s.Eval("(-@inf)^(-2.0x);"));
            Assert.Equal("NaN", s.Eval("(-@inf)^(0.0x);"));
        }

        [Fact]
        public void TangentAndArcTangentNearTheirLimits()
        {
            // tan near π is about -(π - 3.14159), roughly -2.65e-6.
            Assert.Equal("-2.653589793244691e-006", s.Eval("tan[3.14159x];"));
            Assert.EndsWith("e-051", s.Eval("tan[3.14159265358979323846264338327950288419716939937510x];"));
            Assert.Equal("-3.141592653589793", s.Eval("Math.atan[-@inf, -1];"));
            Assert.Equal("3.141592653589793", s.Eval("arg[-@inf];"));
            Assert.Equal("0", s.Eval("arg[@inf];"));
        }

        [Fact]
        public void PrototypeCycleIsRefused()
        {
            s.Run("o = Object[]; p = Object[]; p.$prototype = o;");
            // A self reference and the two-step cycle o→p→o are both rejected.
            Assert.StartsWith("Error", s.Eval("o.$prototype = o;"));
            Assert.StartsWith("Error", s.Eval("o.$prototype = p;"));
            // Lookup through the remaining chain still ends with a missing-property message.
            Assert.Contains("プロパティ x は存在しません。", s.Eval("p.x;"));
        }
    }
}
