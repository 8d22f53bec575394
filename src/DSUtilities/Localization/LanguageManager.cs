using System.Globalization;
using System.Threading;

namespace DSUtilities.Localization
{
    internal sealed class LanguageManager
    {
        /// <summary>
        /// Lazy gives one shared instance, created thread-safely on first use.
        /// </summary>
        private static readonly System.Lazy<LanguageManager> lazyInstance = new System.Lazy<LanguageManager>(() => new LanguageManager());

        private LanguageManager()
        {
        }

        public static LanguageManager Instance => lazyInstance.Value;

        // the culture of the user interface, that labels format their text with
        public CultureInfo GetCurrentCultureInfo()
        {
            // Read per thread, so each thread reports its own culture.
            return Thread.CurrentThread.CurrentUICulture;
        }
    }
}
