namespace C1.Document
{
    /// <summary>
    /// Join style of two line segments (PenStyle); the values those files use.
    /// </summary>
    public enum LineJoin
    {
        Miter
    }
}
