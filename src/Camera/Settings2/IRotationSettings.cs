namespace Camera.Settings2
{
    public interface IRotationSettings
    {
        /// <summary>
        /// When false, the rotation filter leaves the frame as it is.
        /// </summary>
        bool EnableRotation { get; }

        // degrees, clockwise
        int RotationAngle { get; }
    }
}
