namespace Camera.Settings2
{
    public interface ITextLabelSettings : IGenericTextLabelSettings
    {
        /// <summary>
        /// When set, the text is centred across the frame and X is ignored.
        /// </summary>
        bool IsTrialMessage { get; }
    }
}
