using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Where the application's files are, and its user settings.
    /// </summary>
    public static class SystemEnvironment
    {
        /// <summary>
        /// The template that new assays start from, in the user's application folder.
        /// </summary>
        public static string AssayTemplateFilePath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\BelneLia\Aspen Assay Management\AssayTemplate.xml";
            }
        }

        public static StringCollection MostRecentlyUsedFiles
        {
            get { return ApplicationSettings.MostRecentlyUsedFiles; }
        }

        public static ApplicationSettings ApplicationSettings
        {
            get { return ApplicationSettings.Default; }
        }

        public static string ExecutablePath
        {
            get { return Assembly.GetEntryAssembly().Location; }
        }
    }

    /// <summary>
    /// The user's settings, kept between sessions.
    /// </summary>
    public sealed class ApplicationSettings : ApplicationSettingsBase
    {
        private static readonly ApplicationSettings _default = (ApplicationSettings)Synchronized(new ApplicationSettings());

        public static ApplicationSettings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// The case files opened or saved last, newest first; never null.
        /// </summary>
        [UserScopedSetting]
        public StringCollection MostRecentlyUsedFiles
        {
            get
            {
                if (this["MostRecentlyUsedFiles"] == null)
                {
                    this["MostRecentlyUsedFiles"] = new StringCollection();
                }
                return (StringCollection)this["MostRecentlyUsedFiles"];
            }
            set
            {
                this["MostRecentlyUsedFiles"] = value;
            }
        }
    }
}
