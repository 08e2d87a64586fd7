/*
 * Fixed English texts for the basic screens. Each property returns a literal, so every call yields
 * the same string and no culture or resource lookup takes place.
 */
namespace BelneLia.TorroRex.Localization
{
    /// <summary>Texts of the VALVARIA basic screens: unit set names, default names, assay sources and messages.</summary>
    public static class VALVARIABasicScreensResource
    {
        /// <summary>
        /// Captions of the three unit sets.
        /// </summary>
        public static string TextUnitSetSI { get { return "SI"; } }
        public static string TextUnitSetMetric { get { return "Metric"; } }
        public static string TextUnitSetEnglish { get { return "English"; } }
        public static string TextNewAssay { get { return "New Assay"; } }
        public static string TextNewCase { get { return "New Case"; } }
        public static string TextCopyOf { get { return "Copy of"; } }
        public static string TextCharacterization { get { return "Characterization"; } }
        public static string TextVolumeBasis { get { return "Volume"; } }
        public static string TextMassBasis { get { return "Mass"; } }
        public static string TextUserAssayLibrary { get { return "User Assay Library"; } }
        public static string TextCustomLibrarySource { get { return "Custom Library"; } }
        /// <summary>
        /// Captions of the assay sources.
        /// </summary>
        public static string Text_AssaySource_BackBlending { get { return "Back Blending"; } }
        public static string Text_AssaySource_UserSpecified { get { return "User Specified"; } }
        public static string Text_AssaySource_PIMSTable { get { return "PIMS Table"; } }
        /// <summary>
        /// A yes-or-no question, asking whether to ignore the mismatch and save.
        /// </summary>
        public static string MessageConfirmIgnoreInconsistency { get { return "The PIMS model files have changed since the case last matched them. Ignore this and save anyway?"; } }
        public static string MessageRecutPropertyTable { get { return "Re-cutting property tables..."; } }
        public static string MessageWithoutRefsysLicense { get { return "No Refsys licence is available; this command cannot run."; } }
    }
}
