using System;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A node of the navigator tree and the view model of its screen. Type names the kind of
    /// node; the data object is the engine object shown (case, assay, ...).
    /// </summary>
    public interface IValvariaViewModel
    {
        string Type { get; }

        string Name { get; set; }

        Guid DataId { get; }

        IValvariaViewModel Parent { get; set; }

        ObservableCollection<IValvariaViewModel> Children { get; }

        object GetDataObject();

        void SetDataObject(object data);

        /// <summary>
        /// Rebuilds the children from the data object.
        /// </summary>
        void UpdateChildren();

        string GetCommandString(string key);

        void RunCommand(string command, object parameter);

        bool CanRunCommand(string command, object parameter);
    }
}
