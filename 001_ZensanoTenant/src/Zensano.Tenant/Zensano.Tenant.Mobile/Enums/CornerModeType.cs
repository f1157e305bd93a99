namespace Zensano.Tenant
{
    public enum CornerModeType
    {
        Unknown,
        None,
        All,
        TopLeft,
        TopLeftTopRight,
        TopLeftBottomLeft,
        TopLeftBottomRight,
        TopRight,
        TopRightBottomLeft,
        TopRightBottomRight,
        BottomLeft,
        BottomLeftBottomRight,
        BottomRight,
        Top,
        Right,
        Bottom,
        Left,
        Center
    }
}
