using Xunit;

namespace Backend.Tests
{
    public class SmokeTests
    {
        /// <summary>
        /// Passes whenever the runner can load and run this assembly; it needs no database or
        /// display.
        /// </summary>
        [Fact]
        public void RunnerWorks() => Assert.True(true);
    }
}
