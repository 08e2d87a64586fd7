using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.ImportExportWZ;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The assay libraries the application offers, by engine name and by the text the user sees.
    /// </summary>
    public static class VALVARIALibraryConfiguration
    {
        private static List<LibraryConfig> _libraries;

        /// <summary>
        /// Starts with the built-in libraries; user libraries are added as they are opened. After
        /// it is set to null the next read starts again from the built-in libraries.
        /// </summary>
        public static List<LibraryConfig> Libraries
        {
            get
            {
                if (_libraries == null)
                {
                    _libraries = new List<LibraryConfig>
                    {
                        new LibraryConfig { LibraryName = "Assay Library 2012", UIText = "Assay Library 2012", IsBuildIn = true },
                        new LibraryConfig { LibraryName = "Assay Library 2013", UIText = "Assay Library 2013", IsBuildIn = true }
                    };
                }
                return _libraries;
            }
            set
            {
                _libraries = value;
            }
        }

        /// <summary>
        /// A name that is not configured is shown as it is.
        /// </summary>
        public static string GetUITextByLibraryName(string libraryName)
        {
            LibraryConfig config = Libraries.FirstOrDefault(l => l.LibraryName == libraryName);
            return config == null ? libraryName : config.UIText;
        }

        /// <summary>
        /// Returns null for a text no configured library shows.
        /// </summary>
        public static string GetLibraryNameByUIText(string uiText)
        {
            LibraryConfig config = Libraries.FirstOrDefault(l => l.UIText == uiText);
            return config == null ? null : config.LibraryName;
        }

        /// <summary>
        /// Returns null when the library is configured but failed to load, or the engine has no
        /// library of that name.
        /// </summary>
        public static IValvariaAssayLibrary GetEngineLibraryObjectByLibraryName(IValvariaAssayLibraryManager manager, string libraryName)
        {
            LibraryConfig config = Libraries.FirstOrDefault(l => l.LibraryName == libraryName);
            if (manager == null || (config != null && config.IsFail))
            {
                return null;
            }
            return manager.FindLibrary(libraryName);
        }
    }
}

namespace BelneLia.TorroRex.ImportExportWZ
{
    /// <summary>
    /// One assay library: built-in, or a user library read from a file.
    /// </summary>
    public class LibraryConfig
    {
        public string LibraryName { get; set; }

        public string UIText { get; set; }

        public bool IsBuildIn { get; set; }

        /// <summary>
        /// The library file could not be loaded.
        /// </summary>
        public bool IsFail { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }
    }
}
