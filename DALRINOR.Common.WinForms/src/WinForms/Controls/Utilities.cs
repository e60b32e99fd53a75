using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// Form-wide font, image-scaling and grid helpers. The default fonts are shared static state
    /// that later SetFontForAllControls calls read.
    /// </summary>
    public static class Utilities
    {
        public static Font DefaultFormFont { get; private set; }
        public static Font DefaultFormBoldFont { get; private set; }

        /// <summary>
        /// Control.DeviceDpi came with .NET Framework 4.7; a runtime without it (Mono) draws at
        /// 96 DPI, so it is read through reflection.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo DeviceDpiProperty = typeof(Control).GetProperty("DeviceDpi");

        /// <summary>
        /// The control's DPI, or 96 where the runtime does not report it.
        /// </summary>
        public static int GetDeviceDpi(this Control control)
        {
            return DeviceDpiProperty == null ? 96 : (int)DeviceDpiProperty.GetValue(control);
        }

        static Utilities()
        {
            DefaultFormFont = new Font("Segoe UI", 10F);
            DefaultFormBoldFont = new Font("Segoe UI Semibold", 10F);
        }

        /// <summary>
        /// Shifts both default fonts by -3 to 3 points from their current size, so calls add up:
        /// two calls with +2 turn a 10 pt default into 14 pt. Out-of-range values throw before
        /// either font changes.
        /// </summary>
        public static void ChangeDefaultFormFontSize(int increaseDecreaseSize)
        {
            if (increaseDecreaseSize < -3 || increaseDecreaseSize > 3)
            {
                throw new IndexOutOfRangeException("Value must be between -3 and 3");
            }

            DefaultFormFont = new Font(DefaultFormFont.FontFamily, DefaultFormFont.Size + increaseDecreaseSize);
            DefaultFormBoldFont = new Font(DefaultFormBoldFont.FontFamily, DefaultFormBoldFont.Size + increaseDecreaseSize, DefaultFormBoldFont.Style);
        }

        /// <summary>
        /// Gets all ContextMenuStrips for this control and its subcontrols
        /// </summary>
        /// <param name="startingPoint">The parent control</param>
        /// <returns>The distinct list of context menu strips (as a list)</returns>
        private static List<ContextMenuStrip> GetContextMenuStrips(this Control startingPoint)
        {
            // Strips are compared by reference, so a menu shared by several controls appears once.
            // The starting control's own strip comes first.
            List<ContextMenuStrip> contextMenuStrips = new List<ContextMenuStrip>();
            var controls = startingPoint.GetControls<Control>();

            if (startingPoint.ContextMenuStrip != null)
            {
                contextMenuStrips.Add(startingPoint.ContextMenuStrip);
            }

            foreach (Control control in controls)
            {
                if ((control.ContextMenuStrip != null) && (! contextMenuStrips.Contains(control.ContextMenuStrip)))
                {
                    contextMenuStrips.Add(control.ContextMenuStrip);
                }
            }

            return contextMenuStrips;
        }

        /// <summary>
        /// Gets all controls in a collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private static IEnumerable<T> GetControls<T>(this Control startingPoint) where T : Control
        {
            // The walk is lazy and depth-first. It yields a parent before its children and
            // includes startingPoint itself when it matches T.
            if (startingPoint is T)
            {
                yield return startingPoint as T;
            }

            foreach (Control control in startingPoint.Controls.Cast<Control>())
            {
                foreach (T match in control.GetControls<T>())
                {
                    yield return match;
                }
            }
        }

        /// <summary>
        /// Gets the value of the DescriptionAttribute of the given property on the CommandFactory.
        /// Returns string.Empty if there is no DescriptionAttribute
        /// </summary>
        /// <param name="propertyName"></param>
        public static string GetDescriptionAttribute(this object obj, string propertyName)
        {
            // propertyName must name a public property of the object's runtime type; otherwise
            // GetProperty returns null and the attribute lookup throws.
            var descriptionAttribute = Attribute.GetCustomAttribute(obj.GetType().GetProperty(propertyName),
                typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;
            if (descriptionAttribute == null)
            {
                return string.Empty;
            }

            return descriptionAttribute.Description;
        }

        /// <summary>
        /// Gets the value of the DisplayNameAttribute of the given property on the CommandFactory.
        /// Returns the property name if there is no display name attribute.
        /// </summary>
        /// <param name="propertyName"></param>
        public static string GetDisplayAttribute(this object obj, string propertyName)
        {
            // Same precondition as GetDescriptionAttribute: the property must exist on the runtime
            // type.
            var displayNameAttribute = Attribute.GetCustomAttribute(obj.GetType().GetProperty(propertyName),
                typeof(System.ComponentModel.DisplayNameAttribute)) as System.ComponentModel.DisplayNameAttribute;
            if (displayNameAttribute == null)
            {
                return propertyName;
            }

            return displayNameAttribute.DisplayName;
        }

        /// <summary>
        /// Checks if the form is visible on any of the screens
        /// </summary>
        public static bool IsOnScreen(this Form form)
        {
            // Any overlap with one screen's working area, which excludes the taskbar, is enough
            // for true.
            var formRect = new Rectangle(form.Left, form.Top, form.Width, form.Height);
            return Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(formRect));
        }

        /// <summary>
        /// Rescales an image for high dpi settings (i.e. larger)
        /// </summary>
        /// <param name="image"></param>
        /// <param name="ctl"></param>
        /// <returns>The new image</returns>
        private static Image RescaleImage(Image image, Control ctl)
        {
            // The copy leaves the caller's image untouched. The scaling call replaces the
            // reference with a bitmap scaled by DeviceDpi/96, so 16x16 becomes 24x24 at 144 DPI.
            Bitmap bitmap = null;
            bitmap = new Bitmap(image);
            ctl.ScaleBitmapLogicalToDevice(ref bitmap);
            return bitmap;
        }


        /// <summary>
        /// Rescales an image for high dpi settings (i.e. larger)
        /// </summary>
        /// <param name="image"></param>
        /// <param name="control"></param>
        /// <returns>The new image</returns>
        public static Image RescaleImageForHighDPI(Image image, Control control)
        {
            // At 96 DPI or lower the same instance comes back; otherwise a new bitmap comes back
            // that the caller owns.
            if (control.GetDeviceDpi() <= 96)
            {
                return image;
            }

            return RescaleImage(image, control);
        }

        /// <summary>
        /// Rescales all images for a particular control
        /// </summary>
        /// <param name="control"></param>
        public static void ScaleFormControlImages(this Control control)
        {
            // At standard DPI nothing is replaced.
            if (control.GetDeviceDpi() <= 96)
            {
                return;
            }

            var controls = control.GetControls<Control>();

            foreach (var c in controls)
            {
                // A control whose Image cannot be read or set is left as it was, and the walk goes
                // on.
                try
                {
                    // Image is looked up by reflection, so any control type exposing such a
                    // property is covered.
                    var imageProperty = c.GetType().GetProperty("Image");
                    if (imageProperty == null)
                    {
                        continue;
                    }

                    if (imageProperty.GetValue(c) is Image image)
                    {
                        imageProperty.SetValue(c, RescaleImage(image, c));
                        // The old image is disposed once the control holds the new one, so an
                        // image shared with other code must not be used after this call.
                        image.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Context menu strips are not in the Controls tree, so their items are scaled
            // separately, using each strip's DPI.
            var contextMenus = control.GetContextMenuStrips();

            foreach (var contextMenu in contextMenus)
            {
                foreach (ToolStripItem item in contextMenu.Items)
                {
                    try
                    {
                        if (item.Image == null)
                        {
                            continue;
                        }
                        item.Image = RescaleImage(item.Image, contextMenu);
                        Trace.WriteLine("Rescaled image for control: " + item.Name);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sets the fonts to use for all new forms
        /// </summary>
        /// <param name="defaultFormFont"></param>
        /// <param name="defaultFormBoldFont"></param>
        public static void SetDefaultFormFonts(Font defaultFormFont, Font defaultFormBoldFont)
        {
            DefaultFormFont = defaultFormFont;
            DefaultFormBoldFont = defaultFormBoldFont;
        }

        /// <summary>
        /// Sets the fonts to use for all new forms
        /// </summary>
        /// <param name="defaultFormFont"></param>
        public static void SetDefaultFormFonts(Font defaultFormFont)
        {
            SetDefaultFormFonts(defaultFormFont, defaultFormFont);
        }

        /// <summary>
        /// Sets the font of this control and all its subcontrols to the specified font.
        /// Also sets font of all context menus to that font
        /// </summary>
        /// <param name="control">A control</param>
        /// <param name="font">A font</param>
        public static void SetFontForAllControls(this Control control, Font font, Font boldFont)
        {
            var desiredFont = font;

            // The top control is set first so that children inheriting its font already match and
            // are skipped by the family filter below.
            control.Font = desiredFont;
            // Topic bars keep separate fonts per link and caption state. Each state takes the
            // desired family and size but keeps its own style.
            foreach (var topic in control.GetControls<C1.Win.C1Command.C1TopicBar>())
            {
                var originalFont = topic.LinkStyle.NormalPage.DisabledLink.Font;
                topic.LinkStyle.NormalPage.DisabledLink.Font = new Font(desiredFont, originalFont.Style);

                originalFont = topic.LinkStyle.NormalPage.MouseOverLink.Font;
                topic.LinkStyle.NormalPage.MouseOverLink.Font = new Font(desiredFont, originalFont.Style);

                originalFont = topic.LinkStyle.NormalPage.NormalLink.Font;
                topic.LinkStyle.NormalPage.NormalLink.Font = new Font(desiredFont, originalFont.Style);

                originalFont = topic.LinkStyle.NormalPage.PressedLink.Font;
                topic.LinkStyle.NormalPage.PressedLink.Font = new Font(desiredFont, originalFont.Style);

                var topicbarFont = topic.PageStyle.NormalPage.NormalCaption.Font;
                topic.PageStyle.NormalPage.NormalCaption.Font = new Font(desiredFont, topicbarFont.Style);

                topicbarFont = topic.PageStyle.NormalPage.MouseOverCaption.Font;
                topic.PageStyle.NormalPage.MouseOverCaption.Font = new Font(desiredFont, topicbarFont.Style);

                topicbarFont = topic.PageStyle.NormalPage.PressedCaption.Font;
                topic.PageStyle.NormalPage.PressedCaption.Font = new Font(desiredFont, topicbarFont.Style);
            }

            // The filter is evaluated lazily during the loop, so a control that by then inherits
            // the new family from a parent is left alone.
            var controls = control.GetControls<Control>().Where(c => c.Font.FontFamily != desiredFont.FontFamily);
            foreach (var ctl in controls)
            {
                var ctlOrigFont = ctl.Font;
                var ctlOrigSize = ctlOrigFont.SizeInPoints;

                var ctlNewFont = new Font(desiredFont, ctlOrigFont.Style);
                // Bold controls switch to the bold font's family and size only when that family
                // differs from the regular one.
                if (desiredFont.FontFamily != boldFont.FontFamily)
                {
                    if ((ctlOrigFont.Style & FontStyle.Bold) == FontStyle.Bold)
                    {
                        ctlNewFont = new Font(boldFont, ctlOrigFont.Style);
                    }
                }

                // Sizes below 8 pt or above the desired size are kept. With a 10 pt target, a 7 pt
                // note stays 7 pt, a 14 pt heading stays 14 pt, and a 9 pt label becomes 10 pt.
                if ((ctlOrigSize < 8) || (ctlOrigSize > desiredFont.SizeInPoints))
                {
                    ctlNewFont = new Font(ctlNewFont.FontFamily, ctlOrigSize, ctlNewFont.Style);
                }

                ctl.Font = ctlNewFont;
            }

            var contextMenus = control.GetContextMenuStrips();

            foreach (var contextMenu in contextMenus)
            {
                // Menus get the regular font only, never the bold one.
                contextMenu.Font = desiredFont;
            }
        }

        /// <summary>
        /// Sets the font of this control and all its subcontrols to the specified font
        /// </summary>
        /// <param name="control">A control</param>
        /// <param name="font">A font</param>
        public static void SetFontForAllControls(this Control control, Font font)
        {
            // With one font for both, bold controls keep the regular family.
            SetFontForAllControls(control, font, font);
        }

        /// <summary>
        /// Sets the font of this control and all its subcontrols to the default form fonts
        /// </summary>
        /// <param name="control">A control</param>
        public static void SetFontForAllControls(this Control control)
        {
            SetFontForAllControls(control, 0);
        }

        /// <summary>
        /// Sets the font of this control and all its subcontrols to the default form fonts with a param to set the relative size
        /// </summary>
        /// <param name="control">A control</param>
        /// <param name="increaseDecreaseDefaultSize">The size change relative to the default fonts</param>
        public static void SetFontForAllControls(this Control control, int increaseDecreaseDefaultSize)
        {
            // Same -3 to 3 range as ChangeDefaultFormFontSize, but it applies to this call only
            // and leaves the stored defaults unchanged. With a 10 pt default, -2 gives 8 pt.
            if (increaseDecreaseDefaultSize < -3 || increaseDecreaseDefaultSize > 3)
            {
                throw new ArgumentOutOfRangeException("increaseDecreaseDefaultSize must be between -3 and 3");
            }

            // Zero passes the stored default instances without building new fonts.
            if (increaseDecreaseDefaultSize == 0)
            {
                SetFontForAllControls(control, DefaultFormFont, DefaultFormBoldFont);
                return;
            }

            var font = new Font(DefaultFormFont.FontFamily, DefaultFormFont.Size + increaseDecreaseDefaultSize);
            var boldFont = new Font(DefaultFormBoldFont.FontFamily, DefaultFormBoldFont.Size + increaseDecreaseDefaultSize, DefaultFormBoldFont.Style);
            SetFontForAllControls(control, font, boldFont);
        }

        /// <summary>
        /// Sets all default settings on a DataGridView
        /// </summary>
        /// <param name="grid">The grid</param>
        private static void SetDataGridViewCoreDefaults(DataGridView grid)
        {
            // Header text stays on one line and rows size to displayed cells. User resizing is
            // turned off here and turned back on by the resizable variant.
            grid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            grid.AllowUserToResizeColumns = false;
            grid.AllowUserToResizeRows = false;
            grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        }


        /// <summary>
        /// Sets defaults settings on a DataGridView. Defaults include auto size of columns and rows.
        /// Use this when you do not want the user to resize the columns
        /// </summary>
        /// <param name="grid">The grid</param>
        public static void SetDataGridViewDefaults(this DataGridView grid)
        {
            SetDataGridViewCoreDefaults(grid);
            // Sizing to displayed cells measures only the rows on screen, so widths are redone
            // after scrolling and once the form is shown.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            grid.Scroll += (s, sea) =>
            {
                // The resize goes through DelayedEventHandler with a 500 ms delay, under a key
                // built from the grid's name.
                var eventKey = grid.Name + "_Scroll";
                if (!Common.DelayedEventHandler.DelayedEvent(grid.Parent, eventKey, true))
                {
                    Common.DelayedEventHandler.DelayedEvent(grid.Parent, eventKey, SynchronizationContext.Current, 500, () =>
                    {
                        // Only resize columns if there's more than one visible
                        if (grid.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible) > 1)
                        {
                            grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
                        }
                    }, true);
                }
            };
            // The grid must already be on a form when this is called; otherwise no resize is
            // hooked to Shown.
            var form = grid.FindForm();
            if (form != null)
            {
                form.Shown += (sender, e) =>
                {
                    // Only resize columns if there's more than one visible
                    if (grid.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible) > 1)
                    {
                        grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
                    }
                };
            };
        }

        /// <summary>
        /// Sets defaults settings on a DataGridView. 
        /// Use this when you want the user to be able to resize the columns
        /// </summary>
        /// <param name="grid">The grid</param>
        public static void SetDataGridViewResizableDefaults(this DataGridView grid)
        {
            SetDataGridViewCoreDefaults(grid);
            // This must follow the core defaults, which turn column resizing off.
            grid.AllowUserToResizeColumns = true;
        }

        /// <summary>
        /// Handles right clicking on a row to sets the selected row to the currently selected row.
        /// Only handles when the selected rows is set to 0 or 1
        /// </summary>
        /// <param name="grid">The grid</param>
        public static void HandleGridRightClickForRowSelection(this DataGridView grid)
        {
            grid.CellMouseDown += (o, e) =>
            {
                try
                {
                    // With several rows selected, a right-click leaves the selection alone so a
                    // context menu can act on all of them.
                    if (e.Button == MouseButtons.Right && grid.SelectedRows.Count <= 1)
                    {
                        grid.ClearSelection();

                        // A header click gives RowIndex -1, and an empty grid has no
                        // FirstDisplayedCell. Both throw, end in the catch below and leave the
                        // selection cleared.
                        int selectedRowIndex = e.RowIndex;
                        int selectedColIndex = grid.FirstDisplayedCell.ColumnIndex;

                        DataGridViewRow selectedRow = grid.Rows[selectedRowIndex];
                        selectedRow.Selected = true;

                        //Some rows may not be selectable. This code prevents exception there
                        grid.CurrentCell = selectedRow.Cells[selectedColIndex];
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Swallowed exception ({ex.GetType().Name}) Handling Grid CellMouseDown: {ex.ToString()}", "Utilities");
                }
            };
        }
    }
}
