using System;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// A ToolStripMenuItem that can be clonned.
    /// http://msdn.microsoft.com/library/en-us/dnnetcomp/html/windforcloningtoolstripitem.asp.
    /// 
    /// Because we need this to be able to move between context menus
    /// </summary>
    public class ClonableToolStripMenuItem : System.Windows.Forms.ToolStripMenuItem
    {
        #region Construction...
        /// <summary>
        /// Creates a new ToolStripMenuItem with no text or image.  The Click
        /// event is not assigned.
        /// </summary>
        public ClonableToolStripMenuItem() { }

        /// <summary>
        /// Creates a new ToolStripMenuItem with an image.
        /// </summary>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item.</param>
        public ClonableToolStripMenuItem(System.Drawing.Image image) : base(image) { }

        /// <summary>
        /// Creates a new ToolStripMenuItem with the specified text.
        /// </summary>
        /// <param name="text">The text to display on the item.</param>
        public ClonableToolStripMenuItem(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Creates a new ToolStripMenuItem  with the specified text and image.
        /// </summary>
        /// <param name="text">The text to display on the item.</param>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item.</param>
        public ClonableToolStripMenuItem(string text, System.Drawing.Image image)
            : base(text, image)
        {
        }

        /// <summary>
        /// Creates a new ToolStripMenuItem with the specified text, image, and event handler.
        /// </summary>
        /// <param name="text">The text to display on the item.</param>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item. </param>
        /// <param name="onClick">An <see cref="System.EventHandler"/> that is called when the <see cref="ToolStripItem.Click"/> event occurs.</param>
        public ClonableToolStripMenuItem(string text, System.Drawing.Image image, EventHandler onClick)
            : base(text, image, onClick)
        {
        }

        /// <summary>
        /// Creates a new ToolStripMenuItem with the specified text, image, subitems, and options and
        /// with no event handler assigned to the <see cref="ToolStripItem.Click"/> event.
        /// </summary>
        /// <param name="text">The text to display on the item. </param>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item. </param>
        /// <param name="dropDownItems">An array of <see cref="System.Windows.Forms.ToolStripItem"/> objects that represent the sub-items attached to this item. </param>
        public ClonableToolStripMenuItem(string text, System.Drawing.Image image, params ToolStripItem[] dropDownItems)
            : base(text, image, dropDownItems)
        {
        }

        /// <summary>
        /// Creates a new ToolStripMenuItem with the specified text, subitems, event handler, and shortcut keys.
        /// </summary>
        /// <param name="text">The text to display on the item. </param>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item.</param>
        /// <param name="onClick">An <see cref="System.EventHandler"/> that is called when the <see cref="ToolStripItem.Click"/> event occurs. </param>
        /// <param name="shortcutKeys">One of the <see cref="System.Windows.Forms.Keys"/> values that represents the shortcut keys for the item. </param>
        public ClonableToolStripMenuItem(string text, System.Drawing.Image image, EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
        }

        /// <summary>
        /// Creates a new ToolStripMenuItem with the specified text, image, event handler, and name.
        /// </summary>
        /// <param name="text">The text to display on the item. </param>
        /// <param name="image">An <see cref="System.Drawing.Image"/> that represents the image to display on the item. </param>
        /// <param name="onClick">An <see cref="System.EventHandler"/> that is called when the <see cref="ToolStripItem.Click"/> event occurs. </param>
        /// <param name="name">The name of the item.</param>
        public ClonableToolStripMenuItem(string text, System.Drawing.Image image, EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
        }
        #endregion Construction...

        /// <summary>
        /// Placed under another menu item, this item takes that item's font; at the top level of a
        /// menu OwnerItem is null and the font is kept. Assigning Font here also raises
        /// OnFontChanged below, which carries the font down to this item's children.
        /// </summary>
        protected override void OnOwnerChanged(EventArgs e)
        {
            base.OnOwnerChanged(e);
            if (OwnerItem != null)
            {
                this.Font = OwnerItem.Font;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Separators are skipped; every other drop-down item gets this item's font, and
            // children of this class repeat the step for their own children, so one change spreads
            // through the whole sub-tree.
            foreach(var item in DropDownItems)
            {
                if (item.GetType() != typeof(ToolStripSeparator))
                {
                    ((ToolStripItem)item).Font = this.Font;
                }
            }
        }

        /// Return an copy of the item
        public ClonableToolStripMenuItem Clone()
        {
            // Built with the empty constructor; everything the copy needs is set property by
            // property below.
            var clone = new ClonableToolStripMenuItem();

            // Copies the registered handler list, so the clone's Click and other events call the
            // same delegates, with the clone as sender. Handlers removed from the original later
            // stay on the clone.
            clone.Events.AddHandlers(Events);
            clone.AccessibleName = AccessibleName;
            clone.AccessibleRole = AccessibleRole;
            clone.Alignment = Alignment;
            clone.AllowDrop = AllowDrop;
            clone.Anchor = Anchor;
            clone.AutoSize = AutoSize;
            clone.AutoToolTip = AutoToolTip;
            clone.BackColor = BackColor;
            clone.BackgroundImage = BackgroundImage;
            clone.BackgroundImageLayout = BackgroundImageLayout;
            clone.Checked = Checked;
            clone.CheckOnClick = CheckOnClick;
            // CheckState is copied after Checked so the exact tri-state value wins, Indeterminate
            // included.
            clone.CheckState = CheckState;
            clone.DisplayStyle = DisplayStyle;
            clone.Dock = Dock;
            clone.DoubleClickEnabled = DoubleClickEnabled;
            clone.Enabled = Enabled;
            clone.Font = Font;
            clone.ForeColor = ForeColor;
            clone.Image = Image;
            clone.ImageAlign = ImageAlign;
            clone.ImageScaling = ImageScaling;
            clone.ImageTransparentColor = ImageTransparentColor;
            clone.Margin = Margin;
            // Merge settings are copied so the clone lands at the same place as the original when
            // merged into another menu.
            clone.MergeAction = MergeAction;
            clone.MergeIndex = MergeIndex;
            clone.Name = Name;
            clone.Overflow = Overflow;
            clone.Padding = Padding;
            clone.RightToLeft = RightToLeft;
            clone.ShortcutKeys = ShortcutKeys;
            clone.ShowShortcutKeys = ShowShortcutKeys;
            clone.Tag = Tag;
            clone.Text = Text;
            clone.TextAlign = TextAlign;
            clone.TextDirection = TextDirection;
            clone.TextImageRelation = TextImageRelation;
            clone.ToolTipText = ToolTipText;

            // BUG-IN-.NET
            // .NET its pissing me off and starting to look incompetent
            // because there are several reference out there
            // that point to "cloning toolstrip item" that give a solution
            // something like
            //
            //      if (this.Font != null) {clone.Font = new Font(this.Font, this.Font.Style);}
            //
            // but that throws a exception like
            //
            //      Der Wert für das Feld 'ToolStripMenuItem.Font' ist ungültig.
            //
            // Seems to be Second-Hand-Informations... :(

            clone.Font = Font;


            // Keeps an item that is unavailable in its menu unavailable in the clone.
            clone.Available = Available;
            // An auto-sized item computes its own size, so Size is copied only when AutoSize is
            // off; AutoSize was already copied above, so the clone keeps the fixed size.
            if (!AutoSize) clone.Size = Size;
            return clone;
        }
    }
}
