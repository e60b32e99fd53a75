namespace C1.Document
{
    /// <summary>
    /// Dash style of a line (PenStyle, C1PdfGraphics, C1SSRSDocumentSource); the values those files use.
    /// </summary>
    public enum DashStyle
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }
}
