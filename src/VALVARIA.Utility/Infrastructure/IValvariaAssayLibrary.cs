using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The engine's assay libraries, built-in and user libraries.
    /// </summary>
    public interface IValvariaAssayLibraryManager
    {
        ICollection<object> UserLibraries { get; }

        /// <summary>
        /// Returns null when no library has this name.
        /// </summary>
        IValvariaAssayLibrary FindLibrary(string libraryName);

        void RemoveUserLibrary(string filePath, string fileName);
    }

    public interface IValvariaAssayLibrary
    {
        IEnumerable<string> AssayNames { get; }

        /// <summary>
        /// Opens the library for a series of copies, ended by CloseOutLibrary.
        /// </summary>
        void OpenForCopy();

        void CloseOutLibrary();

        /// <summary>
        /// Returns null when the library has no assay of this name.
        /// </summary>
        IValvariaAssay CopyToCase(string assayName, IValvariaCase targetCase, string newName);
    }

    /// <summary>
    /// The engine's blend calculation.
    /// </summary>
    public interface IValvariaCalculateAssay
    {
        void Blend_Calculation(List<IValvariaAssay> assays, List<double> portions, bool portionsAreVolume, string basisName, IValvariaAssay target);
    }
}
