namespace C1.Document.Util
{
	/// <summary>
	/// This class provides a way to measure the width of text in device-independent units (1/96th inch per unit).
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class C1TextMeasurementContext : IC1TextMeasurementContext, System.IDisposable
	{
		private C1TextLayout _textLayout;
		/// <summary>
		/// Initializes a new instance of the <see cref="C1TextMeasurementContext"/> class.
		/// </summary>
		public C1TextMeasurementContext()
		{
			// Only DpiX is passed; both DpiX and DpiY are 96.
			_textLayout = new C1ExportTextLayout(DpiX);
		}

		/// <summary>
		/// Gets the text layout object.
		/// </summary>
		public C1TextLayout TextLayout
		{
			get
			{
				return _textLayout;
			}
		}

		/// <summary>
		/// Gets the horizontal DPI.
		/// </summary>
		public double DpiX
		{
			get { return 96; }
		}
		/// <summary>
		/// Gets the vertical DPI.
		/// </summary>
		public double DpiY
		{
			get { return 96; }
		}

		/// <summary>
		/// Creates a new C1TextLayout.
		/// </summary>
		/// <returns>A new C1TextLayout.</returns>
		public C1TextLayout CreateTextLayout()
		{
			// Each call returns a separate layout that this context never disposes, so the caller
			// owns it.
			return new C1ExportTextLayout(DpiX);
		}

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Dispose the resources used by this object.
		/// </summary>
		/// <param name="disposing">disposing</param>
		protected virtual void Dispose(bool disposing)
		{
			// When disposing is false, nothing is released.
			if (disposing && _textLayout != null)
			{
				_textLayout.Dispose();
				// Nulling the field makes a repeated Dispose call do nothing, and TextLayout
				// returns null from then on.
				_textLayout = null;
			}
		}
	}
}
