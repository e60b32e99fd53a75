/*
 * Tests drive the WinForms libraries' controls on a live display. Forms are really shown, and
 * Application.DoEvents or Pump lets pending window messages, timers and posted work run before
 * each assertion reads a control. Bid is the bound item for the list, grid and list view tests;
 * only its Vendor and Awarded setters raise PropertyChanged, and the bindings react to that. The
 * search test swaps in TestContext as the thread's synchronization context and the progress test
 * swaps ProgressHelper.Creator, each putting the old value back afterwards, since both outlive a
 * single test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.WinForms.BindingLists;
using DALRINOR.DockPanelSuite;
using DALRINOR.SmartPropertyGrid;
using DALRINOR.WinForms.Controls;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using SpgPropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace Backend.Tests
{
    /// <summary>
    /// The WinForms libraries (DALRINOR.Common.WinForms DALRINOR.Common.WinForms with DALRINOR.DockPanelSuite, DALRINOR.SmartPropertyGrid
    /// DALRINOR.SmartPropertyGrid): their controls and forms driven on a real (Xvfb) display.
    /// </summary>
    public class WinFormsLibrariesTests
    {
        /// <summary>
        /// Key, Amount and Group have plain setters that raise nothing, so changing them after
        /// binding is not pushed to a bound view.
        /// </summary>
        public class Bid : INotifyPropertyChanged
        {
            private string _Vendor;
            private bool _Awarded;

            public Bid(string key, string vendor, decimal amount, int group)
            {
                Key = key;
                _Vendor = vendor;
                Amount = amount;
                Group = group;
            }

            public string Key { get; set; }

            /// <summary>
            /// Read back by GetDisplayAttribute and GetDescriptionAttribute in the utilities test,
            /// where Amount, having neither attribute, shows the fallbacks.
            /// </summary>
            [DisplayName("Bidder")]
            [Description("Company that placed the bid")]
            public string Vendor
            {
                get { return _Vendor; }
                set { _Vendor = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Vendor))); }
            }

            public decimal Amount { get; set; }

            public int Group { get; set; }

            public bool Awarded
            {
                get { return _Awarded; }
                set { _Awarded = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Awarded))); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Evaluates until before each pass, so a condition that is already true returns at once
        /// without pumping. Otherwise it processes the message queue and sleeps 10 ms until the
        /// condition holds or timeoutMs passes. A timeout returns quietly and leaves the caller's
        /// assertions to fail, and the default 5000 ms allows at most about 500 passes.
        /// </summary>
        private static void Pump(Func<bool> until, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!until() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void SortableBindingList_SortsTheGridItIsBoundTo()
        {
            // Starts in the order Crane Co, Acme, Baker, which matches neither of the sorts below.
            var bids = new SortableBindingList<Bid>(new List<Bid> { new Bid("1", "Crane Co", 300m, 1), new Bid("2", "Acme", 100m, 1), new Bid("3", "Baker", 200m, 1) });
            using (var form = new Form())
            using (var grid = new DataGridView { Dock = DockStyle.Fill })
            {
                form.Controls.Add(grid);
                grid.DataSource = bids;
                form.Show();

                // The grid generated its columns from Bid, so the Vendor column is found by its
                // bound property name rather than by its position.
                var vendorColumn = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.DataPropertyName == "Vendor");
                // What a grid does when its column header is clicked.
                ((IBindingList)bids).ApplySort(TypeDescriptor.GetProperties(typeof(Bid))["Amount"], ListSortDirection.Descending);
                // Gives the grid a pass over its message queue before its rows are read.
                Application.DoEvents();
                // Amount descending is 300, 200, 100, which is Crane Co, Baker, Acme.
                Assert.Equal(new[] { "Crane Co", "Baker", "Acme" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[vendorColumn.Index].Value));

                // The property is found by name whatever its case; an unknown name leaves the order.
                bids.Sort("vendor", ListSortDirection.Ascending);
                Assert.Equal(new[] { "Acme", "Baker", "Crane Co" }, bids.Select(b => b.Vendor));
                // The one-argument Sort is given a name for which Bid has no property.
                bids.Sort("NoSuchColumn");
                Assert.Equal(new[] { "Acme", "Baker", "Crane Co" }, bids.Select(b => b.Vendor));
            }
        }

        [Fact]
        public void SortableBindingList_SortsABidWithNoBidder()
        {
            var bids = new SortableBindingList<Bid>(new List<Bid> { new Bid("1", "Crane Co", 300m, 1), new Bid("2", null, 100m, 1), new Bid("3", "Acme", 200m, 1) });

            bids.Sort("Vendor", ListSortDirection.Ascending);
            // Ascending order puts the bid whose Vendor is null before every named bidder.
            Assert.Equal(new[] { null, "Acme", "Crane Co" }, bids.Select(b => b.Vendor));
        }

        [Fact]
        public void ListViewBinder_KeepsTheListViewInStepWithTheList()
        {
            // Groups 1 and 2 are in the lookup and 7 is not, so bid 3 has no group of its own.
            var bids = new BindingList<Bid> { new Bid("1", "Acme", 100m, 1), new Bid("2", "Baker", 200m, 2), new Bid("3", "Crane Co", 300m, 7) };
            var groups = new Dictionary<int, string> { { 1, "Low" }, { 2, "High" } };
            using (var form = new Form())
            using (var listView = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true })
            {
                listView.Columns.Add("Bidder");
                form.Controls.Add(listView);
                form.Show();
                // After the list view, the group lookup and the list come the property names for
                // the group value, the item key that Items["1"] looks up, the item text and the
                // check state.
                using (new ListViewBinder<int, Bid>(listView, groups, bids, "Group", "Key", "Vendor", "Awarded"))
                {
                    Assert.Equal(new[] { "Acme", "Baker", "Crane Co" }, listView.Items.Cast<ListViewItem>().Select(i => i.Text));
                    Assert.Equal("Low", listView.Items["1"].Group.Header);
                    // A group value missing from the lookup falls back to the default group.
                    Assert.Equal("[Default]", listView.Items["3"].Group.Header);

                    // The changed Vendor reaches the item's text, while Awarded works both ways,
                    // from the bid to the check box and from the check box back to the bid.
                    bids[1].Vendor = "Baker Bros";
                    Assert.Equal("Baker Bros", listView.Items["2"].Text);
                    bids[0].Awarded = true;
                    Assert.True(listView.Items["1"].Checked);
                    listView.Items["2"].Checked = true;
                    Assert.True(bids[1].Awarded);

                    // The list keeps the groups' order, so a new item goes in among its group.
                    bids.Insert(2, new Bid("4", "Delta", 400m, 2));
                    Assert.Equal("High", listView.Items["4"].Group.Header);
                    // Removing Acme drops the item keyed 1, and three items remain because one was
                    // added and one removed.
                    bids.RemoveAt(0);
                    Assert.Null(listView.Items["1"]);
                    Assert.Equal(3, listView.Items.Count);
                }
            }
        }

        [Fact]
        public void ListViewBinder_PutsABidInsertedAtTheTopIntoItsGroup()
        {
            var bids = new BindingList<Bid> { new Bid("1", "Acme", 100m, 1), new Bid("2", "Baker", 200m, 2) };
            using (var form = new Form())
            using (var listView = new ListView { Dock = DockStyle.Fill, View = View.Details })
            {
                listView.Columns.Add("Bidder");
                form.Controls.Add(listView);
                form.Show();
                using (new ListViewBinder<int, Bid>(listView, new Dictionary<int, string> { { 1, "Low" }, { 2, "High" } }, bids, "Group", "Key", "Vendor", "Awarded"))
                {
                    // Crane Co goes in at index 0 of the list but belongs to group 2, so it must
                    // join High, ahead of Baker as in the list's order.
                    bids.Insert(0, new Bid("3", "Crane Co", 300m, 2));

                    Assert.Equal("High", listView.Items["3"].Group.Header);
                    Assert.Equal(new[] { "Crane Co", "Baker" }, listView.Groups.Cast<ListViewGroup>().Single(g => g.Header == "High").Items.Cast<ListViewItem>().Select(i => i.Text));
                }
            }
        }

        [Fact]
        public void ListViewBinder_BindsGroupsKeyedByNameWithoutADefaultGroup()
        {
            // Grouping is by the Vendor string itself, and bid 3's null Vendor matches no key in
            // the lookup.
            var bids = new BindingList<Bid> { new Bid("1", "Acme", 100m, 1), new Bid("3", null, 300m, 1), new Bid("2", "Baker", 200m, 1) };
            using (var form = new Form())
            using (var listView = new ListView { Dock = DockStyle.Fill, View = View.Details })
            {
                listView.Columns.Add("Bidder");
                form.Controls.Add(listView);
                form.Show();
                // Only three property names are given, so no property is tied to a check state,
                // and this list view has no check boxes.
                using (new ListViewBinder<string, Bid>(listView, new Dictionary<string, string> { { "Acme", "Acme's" }, { "Baker", "Baker's" } }, bids, "Vendor", "Key", "Vendor"))
                {
                    Assert.Equal("Baker's", listView.Items["2"].Group.Header);
                    // A bid with no bidder falls back to the first group.
                    Assert.Equal("Acme's", listView.Items["3"].Group.Header);
                }
            }
        }

        [Fact]
        public void DataGridView_PastesSpreadsheetCellsThatHoldSpaces()
        {
            using (var form = new Form())
            using (var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false })
            {
                grid.Columns.Add("Bidder", "Bidder");
                grid.Columns.Add("Amount", "Amount");
                grid.Columns.Add("Note", "Note");
                // Two empty rows to paste into; with AllowUserToAddRows off there is no extra
                // new-row line among the values read below.
                grid.Rows.Add(2);
                form.Controls.Add(grid);
                form.Show();
                // The paste starts at the current cell, the top-left one.
                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Tabs split the columns and CR LF splits the rows; both first cells hold spaces
                // that must not split them.
                Clipboard.SetText("Crane Co\t300\r\nBaker Bros\t200");

                grid.PasteFromClipboard();

                // Pasted values arrive as strings, and the Note column, absent from the clipboard
                // text, stays null in both rows.
                Assert.Equal(new object[] { "Crane Co", "300", null, "Baker Bros", "200", null },
                    grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value)));
            }
        }

        [Fact]
        public void Utilities_ReadDisplayAttributesAndSpreadFontsOverAForm()
        {
            var bid = new Bid("1", "Acme", 1m, 1);
            // Without a DisplayName the property's own name comes back, and without a Description
            // an empty string.
            Assert.Equal("Bidder", bid.GetDisplayAttribute("Vendor"));
            Assert.Equal("Amount", bid.GetDisplayAttribute("Amount"));
            Assert.Equal("Company that placed the bid", bid.GetDescriptionAttribute("Vendor"));
            Assert.Equal(string.Empty, bid.GetDescriptionAttribute("Amount"));

            // The form's own font is 8 pt.
            using (var form = new Form { Font = new Font(FontFamily.GenericSansSerif, 8f) })
            {
                var note = new Label { Font = new Font(FontFamily.GenericSansSerif, 7f) };
                var plain = new Label { Font = new Font(FontFamily.GenericSansSerif, 9f) };
                var heading = new Label { Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold) };
                var bold = new Label { Font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold) };
                form.Controls.AddRange(new Control[] { note, plain, heading, bold });
                var regular = new Font(FontFamily.GenericSerif, 10f);
                var boldFont = new Font(FontFamily.GenericMonospace, 10f, FontStyle.Bold);

                // With a 10 pt target, the 7 pt note and the 14 pt heading keep their sizes and
                // the 9 pt plain label rises to 10 pt in the serif family.
                form.SetFontForAllControls(regular, boldFont);

                // Sizes under 8 pt or over the target stay; the rest take the target size.
                Assert.Equal(7f, note.Font.SizeInPoints, 1);
                Assert.Equal(10f, plain.Font.SizeInPoints, 1);
                Assert.Equal(14f, heading.Font.SizeInPoints, 1);
                Assert.Equal(regular.FontFamily, plain.Font.FontFamily);
                // Bold controls take the bold font's family.
                Assert.Equal(boldFont.FontFamily, bold.Font.FontFamily);
                Assert.True(bold.Font.Bold);

                // At 96 DPI (and where the runtime reports none) images are left as they are.
                var image = new Bitmap(16, 16);
                var button = new Button { Image = image };
                form.Controls.Add(button);
                form.ScaleFormControlImages();
                // Assert.Same requires the very same Bitmap object, not an equal copy.
                Assert.Same(image, button.Image);
            }
            // The overload taking only a size rejects a value of 4 with
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Form().SetFontForAllControls(4));
        }

        [Fact]
        public void SearchTextBox_RaisesOneSearchAfterTypingStopsAndEscapesQuotes()
        {
            // Two of the three vendors start with O'Brien, so a prefix search must match those two
            // and not Acme.
            var table = new DataTable();
            table.Columns.Add("Vendor");
            foreach (var vendor in new[] { "O'Brien Paving", "Acme", "O'Brien Sand" })
            {
                table.Rows.Add(vendor);
            }
            var view = new DataView(table);
            int searches = 0;
            using (var form = new Form())
            using (var search = new SearchTextBox { SearchDelay = 200 })
            {
                form.Controls.Add(search);
                search.Search += (s, e) =>
                {
                    searches++;
                    // Without the escaping, the apostrophe in O'Brien would close the string
                    // literal in the RowFilter expression.
                    view.RowFilter = "Vendor LIKE '" + search.GetFormattedText(SearchTextBox.CSHARP_FILTER_FORMAT.ESCAPE_APOSTROPHES) + "%'";
                };
                form.Show();
                // The search is posted to the context current when typing. Under the test runner the WinForms one
                // can belong to another thread's message queue, so this test's own context runs it on this thread.
                var uiContext = System.Threading.SynchronizationContext.Current;
                var context = new TestContext();
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);

                // Four quick text changes, each followed by DoEvents, which must still end in a
                // single search.
                foreach (var text in new[] { "O", "O'", "O'B", "O'Brien" })
                {
                    search.Text = text;
                    Application.DoEvents();
                }
                // RunPosted always returns true, so this waits only for searches > 0, running
                // posted work on each pass for up to 5 s.
                Pump(() => context.RunPosted() && searches > 0);
                // RunPosted always returns true, so this condition never holds and the pump runs
                // the full 400 ms, running anything still posted so that a second search would be
                // counted.
                Pump(() => !context.RunPosted(), 400);
                System.Threading.SynchronizationContext.SetSynchronizationContext(uiContext);

                Assert.Equal(1, searches);
                // The filter O'Brien% keeps the two O'Brien rows in their table order.
                Assert.Equal(new[] { "O'Brien Paving", "O'Brien Sand" }, view.Cast<DataRowView>().Select(r => (string)r["Vendor"]));
                // NONE returns the typed text unchanged.
                Assert.Equal("O'Brien", search.GetFormattedText(SearchTextBox.CSHARP_FILTER_FORMAT.NONE));
            }
        }

        /// <summary>Keeps what is posted for the test's thread to run, as a UI thread's queue does.</summary>
        private sealed class TestContext : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Post may be called from another thread, so a ConcurrentQueue takes items there while
            /// RunPosted drains them on the test thread.
            /// </summary>
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> _Posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            /// <summary>
            /// Post only queues the callback with its state, and nothing runs until RunPosted.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state) => _Posted.Enqueue(() => d(state));

            /// <summary>Runs what was posted; always true.</summary>
            public bool RunPosted()
            {
                Action posted;
                // Work that a callback posts while the queue is draining runs in the same call.
                while (_Posted.TryDequeue(out posted)) { posted(); }
                return true;
            }
        }

        /// <summary>
        /// Its defaults, C-100 and 12345.5, are the values the grid is expected to show.
        /// </summary>
        public class ContractModel : INotifyPropertyChanged
        {
            [DisplayName("Contract Number")]
            [StringLength(8, MinimumLength = 2)]
            public string Number { get; set; } = "C-100";

            [DisplayName("Length (ft)")]
            public double Length { get; set; } = 12345.5;

            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void SmartPropertyGridExtensions_FillTheGridFromAModelAndValidateIt()
        {
            var contract = new ContractModel();
            using (var form = new Form())
            using (var grid = new SpgPropertyGrid())
            {
                form.Controls.Add(grid);
                // The style is applied before the rows are built from the model.
                grid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.EditableWithComments);
                // BuildModelForView reads the type's attributes, then the grid fills from that
                // model with the contract as the values. Rows are named by DisplayName, so the
                // lookups below use Contract Number and Length (ft).
                grid.BuildFromModel(typeof(ContractModel).BuildModelForView(), contract);
                form.Show();

                var number = grid.GetPropertyByName("Contract Number");
                var length = grid.GetPropertyByName("Length (ft)");
                Assert.NotNull(number);
                Assert.Equal("C-100", number.Property.Value.GetValue());
                // Doubles are shown as measurements.
                Assert.Equal(12345.5.ToString("#,##0.####"), length.Property.Value.DisplayString);

                // The model's validation attribute guards the row, with the model's own message.
                var validator = (PropertyValidationAttributeValidator)number.Property.Value.Validator;
                Assert.True(validator.Check(number, "C-200", false));
                Assert.False(validator.Check(number, "C-1234567", false));
                // ErrorMessage holds the message from the failed check just before.
                Assert.Equal("Contract Number must be between 2 and 8 characters.", validator.ErrorMessage);
            }
        }

        public enum LengthUnit { Feet, Meters }

        /// <summary>
        /// Unit carries Parent(Length) and is appended horizontally as an enum lookup, so it
        /// belongs to the Length row.
        /// </summary>
        public class MeasuredModel
        {
            public double Length { get; set; } = 10;

            [Parent(nameof(Length))]
            [Required]
            [View(ViewType.EnumLookup, PropertyGridAppendRule.Horizontally, 1)]
            public LengthUnit Unit { get; set; } = LengthUnit.Meters;
        }

        [Fact]
        public void SmartPropertyGridExtensions_ShowARequiredUnitBesideItsValue()
        {
            using (var form = new Form())
            using (var grid = new SpgPropertyGrid())
            {
                form.Controls.Add(grid);
                grid.BuildFromModel(typeof(MeasuredModel).BuildModelForView(), new MeasuredModel());

                // The Length row, parent of the required Unit, takes a PropertyUnitLook; the form
                // is never shown in this test.
                Assert.IsType<VisualHint.SmartPropertyGrid.PropertyUnitLook>(grid.GetPropertyByName("Length").Property.Look);
            }
        }

        [Fact]
        public void TextFileParser_ReadsQuotedEscapedAndHeadedFiles()
        {
            // GetTempFileName creates an empty file, which is overwritten below and deleted in
            // finally even when an assertion fails.
            var file = Path.GetTempFileName();
            try
            {
                // The rows in turn are a header, a quoted comma, a blank line, a backslash-escaped
                // quote with a doubled quote inside quotes, a quoted line break plus a fourth
                // field, and a plain last row.
                File.WriteAllText(file, "Item,Description,Bid\n"
                    + "101,\"Asphalt, hot mix\",12.50\n"
                    + "\n"
                    + "102,Curb 6\\\" high,\"3\"\"\"\n"
                    + "103,\"Two\nlines\",7,extra\n"
                    + "104,Last,1\n");
                using (var parser = new TextFileParser(file) { ColumnDelimiter = ',', FirstRowHasHeader = true, EscapeCharacter = '\\' })
                {
                    var table = parser.GetDataTable();
                    // The fourth field of row 103 adds a column that the header does not name,
                    // called Column1.
                    Assert.Equal(new[] { "Item", "Description", "Bid", "Column1" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                    // Four data rows, 101 to 104: the header is taken as column names and the
                    // blank line yields no row.
                    Assert.Equal(4, table.Rows.Count);
                    Assert.Equal("Asphalt, hot mix", table.Rows[0]["Description"]);
                    // The backslash, set as EscapeCharacter, keeps the quote as text.
                    Assert.Equal("Curb 6\" high", table.Rows[1]["Description"]);
                    // Inside quotes a doubled quote stands for one, so the field "3""" reads as
                    // 3".
                    Assert.Equal("3\"", table.Rows[1]["Bid"]);
                    // The quoted line break comes back as Environment.NewLine.
                    Assert.Equal("Two" + Environment.NewLine + "lines", table.Rows[2]["Description"]);
                    Assert.Equal("extra", table.Rows[2][3]);
                }
                // No header setting here, so the header line is read as the first data row, and
                // MaxRows stops the reading after two rows.
                using (var parser = new TextFileParser(file) { MaxRows = 2 })
                {
                    var table = parser.GetDataTable();
                    Assert.Equal(2, table.Rows.Count);
                    Assert.Equal("Item", table.Rows[0][0]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LongProcessStatusForm_RunsTheWorkOffTheUIThreadAndClosesItself()
        {
            // workThread starts as the UI thread's ID, so if the work never runs, the final
            // NotEqual fails.
            int uiThread = Thread.CurrentThread.ManagedThreadId;
            int workThread = uiThread;
            // Declared first so the work lambda can refer to the form it runs under; it is
            // assigned before ShowDialog is called.
            LongProcessStatusForm statusForm = null;
            statusForm = new LongProcessStatusForm(() =>
            {
                workThread = Thread.CurrentThread.ManagedThreadId;
                statusForm.SetStatus("Populating data tables");
                for (int i = 1; i <= 4; i++)
                {
                    statusForm.SetSubStatus("Table " + i);
                    // Progress goes 25, 50, 75, 100 over the four tables.
                    statusForm.UpdateProgress(i * 100 / 4);
                }
                statusForm.SetStatusComplete("Populating data tables");
            }, "Loading...");
            using (statusForm)
            {
                // ShowDialog returns only once the form has closed itself with OK after the work
                // finished.
                Assert.Equal(DialogResult.OK, statusForm.ShowDialog());
                Assert.True(statusForm.WorkDone);
                Assert.NotEqual(uiThread, workThread);
            }
        }

        [Fact]
        public void ProgressHelperCreator_ShowsTheDataLayersProgressInTheWinFormsWindow()
        {
            // Creator is static and shared by every test, so the previous value is kept here and
            // restored in finally.
            var previous = DALRINOR.Common.PCL.Gui.ProgressHelper.Creator;
            DALRINOR.Common.PCL.Gui.ProgressHelper.Creator = new ProgressHelperCreator();
            try
            {
                // The PCL helper is built through the WinForms creator installed above, and the
                // unqualified ProgressHelper below reports the WinForms side's static state.
                using (var progress = new DALRINOR.Common.PCL.Gui.ProgressHelper("Importing bids..."))
                {
                    progress.SetMainStatus(40);
                    Application.DoEvents();
                    Assert.True(ProgressHelper.IsProgressHelperDefined);
                    Assert.Equal("Importing bids...", ProgressHelper.CurrentMainStatus);
                }
                // Disposing the PCL helper clears that state.
                Assert.False(ProgressHelper.IsProgressHelperDefined);
            }
            finally
            {
                DALRINOR.Common.PCL.Gui.ProgressHelper.Creator = previous;
            }
        }

        [Fact]
        public void DockPanelSuite_EachMenuThemeShowsDockedWindowsAndFormStateRestoresPlacement()
        {
            // Each DockTheme value gets its own form and dock panel.
            foreach (DockTheme theme in Enum.GetValues(typeof(DockTheme)))
            {
                using (var form = new Form { Size = new Size(640, 480) })
                using (var dockPanel = new DockPanel { Dock = DockStyle.Fill, DocumentStyle = DocumentStyle.DockingWindow })
                {
                    form.Controls.Add(dockPanel);
                    ThemeUtils.ApplyTheme(dockPanel, theme);
                    form.Show();
                    var document = new DockContent { Text = "Contract" };
                    // One document and one tool window docked left, so the theme has both kinds of
                    // window to draw.
                    document.Show(dockPanel, DockState.Document);
                    var tool = new DockContent { Text = "Common Tasks" };
                    tool.Show(dockPanel, DockState.DockLeft);
                    Application.DoEvents();

                    Assert.Equal(theme, ThemeUtils.DockPanelTheme);
                    Assert.True(document.Visible && tool.Visible);
                    Assert.Same(document, dockPanel.ActiveDocument);
                    // The tool window moves to auto-hide before it is closed.
                    tool.DockState = DockState.DockLeftAutoHide;
                    tool.Close();
                    Application.DoEvents();
                }
            }

            // One FormState is bound to two forms in turn: it records the first form's bounds,
            // then applies them to the second.
            var state = new FormState();
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(50, 60, 400, 300) })
            {
                state.BindTo(form);
                form.Show();
                Application.DoEvents();
                int changes = 0;
                // Subscribed after the form is shown, so only the move and resize below are
                // counted.
                state.PropertyChanged += (s, e) => changes++;
                form.Bounds = new Rectangle(70, 80, 420, 310);
                Application.DoEvents();
                Assert.Equal(new Size(420, 310), state.Size);
                Assert.True(changes > 0);
            }
            using (var form = new Form { Size = new Size(200, 100) })
            {
                // The second form starts at 200 by 100. Apply gives it the recorded size of 420 by
                // 310 and the recorded location, and sets StartPosition to Manual so that the
                // Location is used.
                state.BindTo(form);
                state.Apply();
                Assert.Equal(new Rectangle(state.Location, new Size(420, 310)), form.Bounds);
                Assert.Equal(FormStartPosition.Manual, form.StartPosition);
            }
        }
    }
}
