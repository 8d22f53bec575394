namespace Camera.Settings2
{
    /// <summary>
    /// Corner of the frame where the date/time label is drawn.
    /// </summary>
    public enum FrameCorner
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        // the label stands at the X/Y position of its settings
        Custom
    }
}
