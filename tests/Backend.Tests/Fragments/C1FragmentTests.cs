using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using C1.Document;
using C1.Document.Util;
using C1.Interop;
using C1.Util.Localization;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Tests of the built fragments of C1 (C1.csproj).</summary>
    public class C1FragmentTests
    {
        [Fact]
        public void C1ColorsKeepsAlphaFirstHexAndOleOrder_MatrixAppliesLeftThenRight()
        {
            // unchecked is needed because 0x80FF0000 is above int.MaxValue.
            var halfRed = C1Colors.FromArgb(unchecked((int)0x80FF0000));
            // Alpha comes first: 80 alpha, then FF red, 00 green and 00 blue.
            Assert.Equal("80FF0000", C1Colors.ColorToString(halfRed));
            Assert.True(C1Colors.TryColorFromString("80FF0000", out var back));
            Assert.True(C1Colors.AreColorsEqual(halfRed, back));
            // Six digits with no alpha are refused.
            Assert.False(C1Colors.TryColorFromString("FF0000", out _));
            // OLE order keeps red in the low byte, so 0x0000FF is red 255.
            Assert.Equal(255, C1Colors.FromOle(0x0000FF).R);
            Assert.Equal(0x0000FF, C1Colors.ToOle(C1Colors.Red));

            var translate = new Matrix(1, 0, 0, 1, 10, 0);
            var scale = new Matrix(2, 0, 0, 2, 0, 0);
            // Left first, then right: (1,2) is translated to (11,2) and then scaled to (22,4).
            Assert.Equal(new Point(22, 4), translate.Multiply(scale).Transform(1, 2));
        }

        [Fact]
        public void CaretBoundsOrderTheCornersAndUniteTwoCarets()
        {
            var a = new C1CaretCoords(new Point(12, 20), new Point(10, 5));
            var r = a.GetBounds();
            // The corners may come in either order. The bounds take the smaller x and y: 12 - 10 =
            // 2 wide and 20 - 5 = 15 high.
            Assert.Equal((10.0, 5.0, 2.0, 15.0), (r.X, r.Y, r.Width, r.Height));

            var b = new C1CaretCoords(new Point(40, 30), new Point(42, 45));
            var u = C1CaretCoords.GetBounds(a, b);
            // The union spans (10,5) to (42,45), which is 32 by 40.
            Assert.Equal((10.0, 5.0, 32.0, 40.0), (u.X, u.Y, u.Width, u.Height));

            a.Offset(1, 1);
            // Offset moves both corners.
            Assert.Equal((11.0, 6.0), (a.Left, a.Top));
        }

        [Fact]
        public void PenStyleUsesACustomPatternOnlyWhenItHasDashes()
        {
            // An empty pattern falls back to Solid.
            Assert.Equal(DashStyle.Solid, new PenStyle(new float[0]).DashStyle);
            var custom = new PenStyle(new[] { 3f, 1f });
            // With dashes given, DashStyle is None and the pattern carries the dashes.
            Assert.Equal(DashStyle.None, custom.DashStyle);
            Assert.Equal(new[] { 3f, 1f }, custom.DashPattern);
            // A named dash style gets Square caps.
            Assert.Equal(CapStyle.Square, new PenStyle(DashStyle.Dot).DashCap);
        }

        [Fact]
        public void StringsManagerAsksTheUsersResourceManagerByNestedNameThenFallsBackToTheDefault()
        {
            // Found under "Errors.Title", the nested class name and the property name.
            Assert.Equal("Localized title", C1FragmentStrings.Errors.Title);
            // Not found, so the default passed in is returned.
            Assert.Equal("Default missing", C1FragmentStrings.Errors.Missing);
        }
    }

    /// <summary>A Strings class as StringsManager expects one: its own ResourceManager and UICulture.</summary>
    public class C1FragmentStrings
    {
        /// <summary>
        /// StringsManager looks for these two static members, ResourceManager and UICulture, on the
        /// Strings class.
        /// </summary>
        public static ResourceManager ResourceManager { get; } =
            new DictionaryResourceManager(new Dictionary<string, string> { { "Errors.Title", "Localized title" } });

        public static CultureInfo UICulture => CultureInfo.InvariantCulture;

        public static class Errors
        {
            /// <summary>
            /// The getter itself is passed, so the key is built from its class and property as
            /// "Errors.Title".
            /// </summary>
            public static string Title => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Default title");

            public static string Missing => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Default missing");
        }

        class DictionaryResourceManager : ResourceManager
        {
            readonly Dictionary<string, string> strings;

            public DictionaryResourceManager(Dictionary<string, string> strings) { this.strings = strings; }

            public override string GetString(string name, CultureInfo culture) =>
                strings.TryGetValue(name, out var value) ? value : null;
        }
    }
}
