using System;
using System.Drawing.Imaging;
using C1.Document.Util;
using GrapeCity.Documents.Barcode;
using System.ComponentModel;

namespace C1.Document
{
  /// <summary>
  /// Options used when constructing a barcode.
  /// </summary>
  [CLSCompliant(false)]
  public class BarcodeSizeOptions : BarCodeOptionsBase
  {
    /// <summary>
    /// Sizes are in twips; 720 twips is half an inch and 150 twips is about 2.6 mm.
    /// </summary>
    internal const double MinHeight = 15.0,
      MaxHeight = 75.0,
      DefaultHeightSmall = 60.0,
      DefaultSpacingA = 45.0,
      DefaultSpacingB = 45.0,
      DefaultSpacingC = 30.0,
      DefaultNarrowWideRatio = 2.0;

    internal const BarcodeSizeMode DefaultSizeMode = BarcodeSizeMode.Normal;

    internal const double DefaultBarHeight = 720.0,
      DefaultSupplementSpacing = 150.0,
      DefaultModuleSize = 0;

    private double m_moduleSize,
      m_barHeight = DefaultBarHeight;

    private double m_narrowWideRatio = DefaultNarrowWideRatio;

    private BarcodeSizeMode m_sizeMode = DefaultSizeMode;

    private double m_supplementSpacing = DefaultSupplementSpacing;

    /// <summary>
    /// Initializes a new instance of the BarcodeSizeOptions.
    /// </summary>
    public BarcodeSizeOptions()
    {}

    /// <summary>
    /// Serialization is needed only when some field differs from its default, so a default instance
    /// writes nothing.
    /// </summary>
    internal bool ShouldSerialize()
    {
      return m_moduleSize != 0.0
             || m_narrowWideRatio != DefaultNarrowWideRatio
             || m_sizeMode != DefaultSizeMode
             || m_barHeight != (double) DefaultBarHeight
             || m_supplementSpacing != DefaultSupplementSpacing;
    }

    internal void Reset()
    {
      // Equal to DefaultNarrowWideRatio; restores every field to the value it was initialized
      // with.
      m_narrowWideRatio = 2.0;
      m_moduleSize = 0.0;
      m_sizeMode = DefaultSizeMode;
      m_barHeight = DefaultBarHeight;
      m_supplementSpacing = DefaultSupplementSpacing;
    }

    /// <summary>
    /// Returns a value indicating whether this instance is equal to 
    /// a specified object.
    /// </summary>
    /// <param name="obj">
    /// An object to compare with this instance.
    /// </param>
    /// <returns>
    /// true if obj is an instance of BarcodeSizeOptions and equals the value of this instance;
    /// otherwise false.
    /// </returns>
    public override bool Equals(object obj)
    {
      BarcodeSizeOptions right = obj as BarcodeSizeOptions;
      if (right == null)
      {
        return false;
      }

      return m_moduleSize == right.m_moduleSize &&
             m_narrowWideRatio == right.m_narrowWideRatio &&
             m_sizeMode == right.m_sizeMode &&
             m_barHeight == right.m_barHeight &&
             m_supplementSpacing == right.m_supplementSpacing;
    }

    /// <summary>
    /// Creates a copy of this instance.
    /// </summary>
    /// <returns>The copy of this instance.</returns>
    public override object Clone()
    {
      BarcodeSizeOptions bso = new BarcodeSizeOptions();

      bso.AssignFrom(this);

      return bso;
    }

    /// <summary>
    /// Copies properties from another instance.
    /// </summary>
    /// <param name="source">Source instance.</param>
    public override void AssignFrom(BarCodeOptionsBase source)
    {
      BarcodeSizeOptions bso = source as BarcodeSizeOptions;

      if (bso == null)
      {
        return;
      }

      m_moduleSize = bso.m_moduleSize;
      m_narrowWideRatio = bso.m_narrowWideRatio;
      m_sizeMode = bso.m_sizeMode;
      m_barHeight = bso.m_barHeight;
      m_supplementSpacing = bso.m_supplementSpacing;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer that is the hash code for this instance.
    /// </returns>
    public override int GetHashCode()
    {
      // Each double is truncated to int before xor, so values differing only in their fraction
      // share a hash code; equal instances always hash equal.
      return
        (int) m_moduleSize ^
        (int) m_narrowWideRatio ^
        (int) m_sizeMode ^
        (int) m_barHeight ^
        (int) m_supplementSpacing;
    }

    /// <summary>
    /// Returns a string representation of the object.
    /// </summary>
    /// <returns>The string representation of the object.</returns>
    public override string ToString()
    {
      return "(" + GetType().Name + ")";
    }

    /// <summary>
    /// Gets or sets the barcode module size in Twips.
    /// </summary>
    [DefaultValue(0.0)]
    [C1Description("BarcodeSizeOptions.ModuleSize",
      "Specifies the barcode module size in twips.")]
    public double ModuleSize
    {
      get { return m_moduleSize; }

      set
      {
        // Zero is allowed and is the default module size; only negatives are rejected.
        if (value < 0d)
        {
          throw new ArgumentOutOfRangeException("value",
            Strings.BarCodeNarrowBarWidthOutOfRange);
        }

        // Notification fires only on a real change, so setting the same value raises nothing.
        if (m_moduleSize == value)
        {
          return;
        }

        m_moduleSize = value;
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// Get or sets the ratio between narrow and wide bars.
    /// </summary>
    [DefaultValue(DefaultNarrowWideRatio)]
    [C1Description("BarcodeSizeOptions.NarrowWideRatio",
      "Specifies the ratio between narrow and wide bars.")]
    public double NarrowWideRatio
    {
      get { return m_narrowWideRatio; }

      set
      {
        // Zero is accepted as a special value; any other ratio must lie from 2 to 3 inclusive.
        if ((value != 0d) && ((value < 2d) || (value > 3d)))
        {
          throw new ArgumentOutOfRangeException("value",
            Strings.BarCodeNarrowWideRatioOutOfRange);
        }

        if (m_narrowWideRatio == value)
        {
          return;
        }

        m_narrowWideRatio = value;
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// Get or sets the mode used to control the size of the barcode.
    /// </summary>
    [DefaultValue(BarcodeSizeMode.Normal)]
    [C1Description("BarcodeSizeOptions.Scale", 
      "Specifies the barcode sizing mode.")]
    public BarcodeSizeMode SizeMode
    {
      get { return m_sizeMode; }

      set
      {
        if (m_sizeMode == value)
        {
          return;
        }

        m_sizeMode = value;
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// Gets or sets the bar height in Twips.
    /// </summary>
    [DefaultValue(DefaultBarHeight)]
    [C1Description("BarcodeSizeOptions.BarHeight",
      "Specifies the bar height in twips.")]
    public double BarHeight
    {
      get { return m_barHeight; }

      set
      {
        // Bar height must be strictly positive; zero is rejected.
        if (value <= 0.0)
        {
          throw new ArgumentOutOfRangeException("value",
            Strings.BarCodeBarHeightOutOfRange);
        }

        if (m_barHeight == value)
        {
          return;
        }

        m_barHeight = value;
        NotifyChangeValue();
      }
    }

    /// <summary>
    /// Gets or sets the spacing between the main and the supplement bacodes
    /// in Twips.
    /// </summary>
    [DefaultValue(DefaultSupplementSpacing)]
    [C1Description("BarcodeSizeOptions.SupplementSpacing",
      "Specifies the spacing between the main and the supplement bacodes in twips.")]
    public double SupplementSpacing
    {
      get { return m_supplementSpacing; }

      set
      {
        // Supplement spacing must be strictly positive; zero is rejected.
        if (value <= 0.0)
        {
          throw new ArgumentOutOfRangeException("value",
            Strings.BarCodeSupplementSpacingOutOfRange);
        }

        if (m_supplementSpacing == value)
        {
          return;
        }

        m_supplementSpacing = value;
        NotifyChangeValue();
      }
    }
  }
}
