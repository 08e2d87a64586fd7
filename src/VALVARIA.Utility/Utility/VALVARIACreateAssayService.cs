using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIACreateAssayService
    {
        /// <summary>
        /// Returns null when there is no case, the name is empty or an assay of the case already
        /// has it.
        /// </summary>
        public static IValvariaAssay CreateAssay(IValvariaCase valvariaCase, string assayName)
        {
            if (valvariaCase == null || string.IsNullOrEmpty(assayName) || valvariaCase.FindAssay(assayName) != null)
            {
                return null;
            }
            return valvariaCase.CreateAssay(assayName);
        }

        /// <summary>
        /// Copies a library assay into the case under the new name; null when there is no library
        /// or case, or the name is taken.
        /// </summary>
        public static IValvariaAssay CopyAssayToCase(IValvariaAssayLibrary library, string assayName, IValvariaCase targetCase, string newName)
        {
            if (library == null || targetCase == null || targetCase.FindAssay(newName) != null)
            {
                return null;
            }
            return library.CopyToCase(assayName, targetCase, newName);
        }
    }
}
