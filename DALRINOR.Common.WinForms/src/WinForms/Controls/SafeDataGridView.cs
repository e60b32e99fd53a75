/*
 * Overrides DataGridView painting so that an exception thrown while drawing is swallowed and
 * another paint is queued, instead of propagating out of OnPaint.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
  public class SafeDataGridView : DataGridView
  {
    private System.ComponentModel.IContainer components;

    protected override void OnPaint(PaintEventArgs e)
    {
      try
      {
        base.OnPaint(e);
      }
      catch
      {
        // Try repainting again.
        this.Invalidate();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
