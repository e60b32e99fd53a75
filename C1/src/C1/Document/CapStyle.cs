namespace C1.Document
{
    /// <summary>
    /// Cap style of a line end or dash (PenStyle); the values those files use.
    /// </summary>
    public enum CapStyle
    {
        Flat,
        Square
    }
}
