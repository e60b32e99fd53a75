using C1.Report.ScriptEngine;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Tests of the built fragments of C1.Report (C1.Report.csproj).</summary>
    public class C1ReportFragmentTests
    {
        [Fact]
        public void TokenTablesFindSymbolsAndKeywordsIgnoringCase()
        {
            Assert.Equal("COMPARE.NE", Token.SymbolTbl["<>"].ToString());
            Assert.Equal("BUILTIN.ABS", Token.KeywordTbl["abs"].ToString());
            // Keywords match in any case, and TRUE is a boolean literal with the value -1.
            Assert.Equal("LIT.BOOL (-1)", Token.KeywordTbl["TRUE"].ToString());
            // The two-word "end sub" is a single table entry.
            Assert.Equal(TKID.ENDSUB, Token.KeywordTbl["end sub"].Id);
        }
    }
}
