/*
 * Checks the shared helper types by building each one directly and asserting what it returns or
 * raises. The types covered are path conversion, user-keyed reversible encryption,
 * capacity-limited and movable binding lists, string and sequence extensions, three-point
 * interpolation, building a view model from property attributes, list validation and saving
 * settings to text. The small nested classes give the attribute-driven helpers something to read.
 * No test depends on another or on any shared state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.PCL.BindingLists;
using DALRINOR.Common.PCL.RelativeFilePath;
using DALRINOR.ThawcasterCore;
using Xunit;
using Sec = DALRINOR.Common.PCL.Security.Security;

namespace Backend.Tests
{
    /// <summary>
    /// The foundation parts (DALRINOR.Common.Extensions.PCL, DALRINOR.Common.PCL, DALRINOR.Common, DALRINOR.Common.Utils): what they offer every other part.
    /// </summary>
    public class FoundationTests
    {
        [Fact]
        public void RelativeFilePath_TurnsAbsoluteIntoRelativeAndBack()
        {
            // The base folder and the target share the drive and the Projects folder, so the
            // relative path climbs one level out of bin and then goes down into Docs.
            var fromAbsolute = new RelativeFilePath(@"c:\Projects\bin", @"c:\Projects\Docs\index.json", PathType.Absolute);
            Assert.Equal(@"..\Docs\index.json", fromAbsolute.RelativePath);

            var fromRelative = new RelativeFilePath(@"c:\Projects\bin", @"..\Docs\index.json", PathType.Relative);
            Assert.Equal(@"c:\Projects\Docs\index.json", fromRelative.AbsolutePath);
            // The two instances are built from opposite directions but compare equal, so equality
            // follows the resolved paths and not the kind of path they were given.
            Assert.True(fromAbsolute == fromRelative);

            // From a folder one level below the drive root, climbing three levels cannot resolve,
            // so the constructor raises InvalidRelativePathException rather than returning a path.
            Assert.Throws<InvalidRelativePathException>(() => new RelativeFilePath(@"c:\bin", @"..\..\..\x.txt", PathType.Relative));
        }

        [Fact]
        public void ReversableEncrypt_IsUndoneOnlyWithTheSameUserName()
        {
            var encrypted = Sec.ReversableEncrypt("Admin", "s3cret!");

            Assert.NotEqual("s3cret!", encrypted);
            // The test expects a padded, lower-case form of the user name to decrypt as well, so
            // the user name is matched with its case and surrounding spaces ignored.
            Assert.Equal("s3cret!", Sec.ReversableDecrypt(" admin ", encrypted));
            // With a different user name, decryption is expected to return some other text rather
            // than throw.
            Assert.NotEqual("s3cret!", Sec.ReversableDecrypt("someoneelse", encrypted));
        }

        [Fact]
        public void BindingLists_TrimToCapacityAndMoveItems()
        {
            // Capacity 3: pushing a fourth item drops the oldest one.
            var recent = new TrimableBindingList<string>(3);
            foreach (var s in new[] { "a", "b", "c", "d", "e" })
            {
                recent.Push(s);
            }
            // Five pushes into capacity 3 leave only the last three, in push order.
            Assert.Equal(new[] { "c", "d", "e" }, recent.ToArray());
            // Pop takes from the newest end.
            Assert.Equal("e", recent.Pop());

            var movable = new MovableBindingList<string>(new List<string> { "a", "b", "c" });
            ListChangedEventArgs change = null;
            // The handler keeps only the last event, so the assertion below sees the event raised
            // by the Move.
            movable.ListChanged += (s, e) => change = e;
            // Move finds the item by value and puts it at index 2, the end of this three-item
            // list.
            movable.Move("a", 2);
            Assert.Equal(new[] { "b", "c", "a" }, movable.ToArray());
            Assert.Equal(ListChangedType.ItemMoved, change.ListChangedType);
        }

        [Fact]
        public void StringAndEnumerableExtensions()
        {
            // An uppercase run stays together up to the letter that starts the next word, so
            // "XMLParser" splits as "XML Parser".
            Assert.Equal("XML Parser Id", "XMLParserId".SplitCamelCase());
            // The text is cut into pieces of three characters, and the last piece holds whatever
            // is left.
            Assert.Equal(new[] { "abc", "def", "g" }, "abcdefg".SplitAt(3));
            Assert.True("Hello".EqualsIgnoreCase("hELLO"));
            // The sample standard deviation (divides by n - 1).
            Assert.Equal(2.138, new[] { 2.0, 4, 4, 4, 5, 5, 7, 9 }.StandardDeviation(), 3);

            var list = new List<int> { 1, 2, 3, 4 };
            // The item at index 0 is taken out and reinserted at index 3, shifting 2, 3 and 4
            // forward.
            list.Move(0, 3);
            Assert.Equal(new[] { 2, 3, 4, 1 }, list);
            // An empty sequence yields the element type's default, 0, instead of throwing as Max
            // would.
            Assert.Equal(0, new int[0].MaxOrDefault());
        }

        [Fact]
        public void Interpolator_WeightsTheThreeNearestValues()
        {
            // The three points form a right triangle with legs of 3, with one value at each
            // corner.
            var triangle = new List<Point> { new Point(0, 0), new Point(3, 0), new Point(0, 3) };
            var values = new List<double> { 10, 20, 30 };

            Assert.Equal(10, Interpolator.Interpolate(triangle, values, new Point(0, 0)), 6);
            // The expected 20 lies on the plane through the corners: 10 + (20 − 10)·1/3 + (30 −
            // 10)·1/3 = 20.
            Assert.Equal(20, Interpolator.Interpolate(triangle, values, new Point(1, 1)), 6);
        }

        /// <summary>
        /// BuildModelForView reads only this class's property attributes, so the class needs no
        /// behaviour.
        /// </summary>
        class Estimate
        {
            public string Name { get; set; }
            /// <summary>
            /// Parent names the property this one is nested under, and the third View argument
            /// becomes the node's HeightMultiplier.
            /// </summary>
            [Parent(nameof(Name))]
            [View(ViewType.UpDown, PropertyGridAppendRule.Vertically, 1)]
            public int Quantity { get; set; }
            /// <summary>
            /// Browsable(false) keeps the property out of the built model entirely.
            /// </summary>
            [Browsable(false)]
            public int Hidden { get; set; }
        }

        [Fact]
        public void BuildModelForView_NestsChildrenUnderTheirParent()
        {
            var model = typeof(Estimate).BuildModelForView();

            // The grid view has a single root node of editor type Model, and the properties hang
            // beneath it.
            var root = model.GridView.Single();
            Assert.Equal(ViewType.Model, root.Editor);
            var name = root.ChildNodes.Single();
            Assert.Equal("Name", name.Property);
            var quantity = name.ChildNodes.Single();
            Assert.Equal("Quantity", quantity.Property);
            Assert.Equal(ViewType.UpDown, quantity.Editor);
            Assert.Equal(1, quantity.HeightMultiplier);
            // The check runs over the whole model, not only the tree, so the hidden property
            // appears nowhere.
            Assert.DoesNotContain(model, p => p.Property == "Hidden");
        }

        class BidLine
        {
            [Required]
            public string Code { get; set; }
            [Range(1, 10)]
            public int Quantity { get; set; }
        }

        [Fact]
        public void ListValidation_AnyValidNeedsOneEntryWithEveryPropertyValid()
        {
            var anyValid = new ListValidationAttribute(ListValidationAttribute.ValidationType.AnyValid);
            // Neither line passes on its own: the first breaks Range with 0, and the second breaks
            // Required with a null Code.
            var lines = new List<BidLine> { new BidLine { Code = "A1", Quantity = 0 }, new BidLine { Code = null, Quantity = 5 } };
            Assert.NotEqual(ValidationResult.Success, anyValid.GetValidationResult(lines, new ValidationContext(lines)));

            lines.Add(new BidLine { Code = "B2", Quantity = 3 });
            // One line with every property valid is enough for AnyValid to succeed, even though
            // the other two still fail.
            Assert.Equal(ValidationResult.Success, anyValid.GetValidationResult(lines, new ValidationContext(lines)));
        }
    
        /// <summary>
        /// Only properties marked Setting are written, so NotSaved checks that unmarked properties
        /// are skipped.
        /// </summary>
        class GridSettings : ISettingsContainer
        {
            [Setting]
            public int RowHeight { get; set; }
            [Setting]
            public string Layout { get; set; }
            public string NotSaved { get; set; }
            public string Guid => "grid";
            public void SettingsSaved() { }
        }

        [Fact]
        public void SettingsUtils_SavesMarkedPropertiesAsTextAndLoadsThemBack()
        {
            var saved = SettingsUtils.SaveToString(new GridSettings { RowHeight = 22, Layout = "Wide", NotSaved = "x" });
            // The saved text is expected not to contain the unmarked property's name.
            Assert.DoesNotContain("NotSaved", saved);

            var loaded = new GridSettings();
            // The appended text names a property that GridSettings lacks, and the load still sets
            // the two saved values.
            SettingsUtils.LoadFromString(loaded, saved + "$:@#Gone$$$1");
            Assert.Equal(22, loaded.RowHeight);
            Assert.Equal("Wide", loaded.Layout);
            // The unmarked property stays null, so it was neither saved nor restored.
            Assert.Null(loaded.NotSaved);
        }
    }
}
