/// <summary>
/// Pairs a visibility flag with a rectangle area.
/// </summary>
internal class RegionHit { public bool isVisible; public C1.Interop.Rect area; }
