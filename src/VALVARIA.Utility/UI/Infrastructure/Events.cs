using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public enum VALVARIAAssayChangedType
    {
        Create,
        New
    }

    /// <summary>
    /// Assays were created or added to a case, for the screens and calculations that follow them.
    /// </summary>
    public class VALVARIAAssayChangeEvent : CompositePresentationEvent<VALVARIAAssayChangeEventArgs>
    {
    }

    public class VALVARIAAssayChangeEventArgs
    {
        public VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType type, List<Guid> dataIds, Guid caseId)
        {
            Type = type;
            DataIds = dataIds;
            CaseId = caseId;
        }

        public VALVARIAAssayChangedType Type { get; private set; }

        public List<Guid> DataIds { get; private set; }

        public Guid CaseId { get; private set; }

        public bool IsSimEnv { get; set; }

        public object AssayOwnerStreamHandler { get; set; }
    }

    /// <summary>
    /// Nodes were added under a node of the navigator tree.
    /// </summary>
    public class VALVARIAAddNodeEvent : CompositePresentationEvent<VALVARIAAddNodeEventArgs>
    {
    }

    public class VALVARIAAddNodeEventArgs
    {
        public IValvariaViewModel Updatenode { get; set; }

        public List<IValvariaViewModel> SubModels { get; set; }
    }

    /// <summary>
    /// Selects the navigator tree node at the path: node DataIds or names, from the top.
    /// </summary>
    public class VALVARIANavigatorToEvent : CompositePresentationEvent<VALVARIANavigatorToEventArgs>
    {
    }

    public class VALVARIANavigatorToEventArgs
    {
        public VALVARIANavigatorToEventArgs()
        {
            Path = new List<string>();
            ShowScreen = true;
        }

        public List<string> Path { get; set; }

        /// <summary>
        /// Whether the selected node's screen is shown too.
        /// </summary>
        public bool ShowScreen { get; set; }
    }

    /// <summary>
    /// Rebuilds the navigator tree; Type "update" keeps the tree's nodes and refreshes them.
    /// </summary>
    public class VALVARIARefreshTreeEvent : CompositePresentationEvent<VALVARIARefreshTreeEventArgs>
    {
    }

    public class VALVARIARefreshTreeEventArgs
    {
        public string Type { get; set; }
    }

    public class VALVARIADisplayRibbonTabEvent : CompositePresentationEvent<VALVARIADisplayRibbonTabEventArgs>
    {
    }

    public class VALVARIADisplayRibbonTabEventArgs
    {
        public bool isShow { get; set; }
    }

    public class VALVARIADisplayNavigatorBarEvent : CompositePresentationEvent<VALVARIADisplayNavigatorBarEventArgs>
    {
    }

    public class VALVARIADisplayNavigatorBarEventArgs
    {
        public Visibility isShow { get; set; }
    }

    /// <summary>
    /// Closes open screens; CloseType 1 closes those of the case that is no longer current.
    /// </summary>
    public class VALVARIACloseScreensEvent : CompositePresentationEvent<VALVARIACloseScreensEventArgs>
    {
    }

    public class VALVARIACloseScreensEventArgs
    {
        public int CloseType { get; set; }
    }

    public class VALVARIACustomDataMigrationLaunchingEvent : CompositePresentationEvent<VALVARIACustomDataMigrationLaunchingEventArgs>
    {
    }

    public class VALVARIACustomDataMigrationLaunchingEventArgs
    {
    }

    public class VALVARIAUpdatePlotGalleryEvent : CompositePresentationEvent<VALVARIAUpdatePlotGalleryEventArgs>
    {
    }

    public class VALVARIAUpdatePlotGalleryEventArgs
    {
    }

    public class VALVARIATitleChangedEvent : CompositePresentationEvent<VALVARIATitleChangedEventArgs>
    {
    }

    public class VALVARIATitleChangedEventArgs
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Asks the licence holder whether a licensed command may run; a subscriber that grants it
    /// sets Result.
    /// </summary>
    public class VALVARIACheckLicenseEvent : CompositePresentationEvent<VALVARIACheckLicenseEventArgs>
    {
    }

    public class VALVARIACheckLicenseEventArgs
    {
        public bool Result { get; set; }
    }

    /// <summary>
    /// Asks the module that owns a command to run it.
    /// </summary>
    public class VALVARIARunCommandEvent : CompositePresentationEvent<VALVARIARunCommandEventArgs>
    {
    }

    public class VALVARIARunCommandEventArgs
    {
        public string CommandName { get; set; }
    }

    public class VALVARIAActiveScreenChangedEvent : CompositePresentationEvent<object>
    {
    }

    public class VALVARIARefreshCharacterizeButtonEvent : CompositePresentationEvent<object>
    {
    }

    public class VALVARIARefreshRibbonButtonsEvent : CompositePresentationEvent<object>
    {
    }

    public class VALVARIASelectedGroupChangingEvent : CompositePresentationEvent<object>
    {
    }

    public class VALVARIASaveCaseFileEvent : CompositePresentationEvent<object>
    {
    }
}

namespace BelneLia.TorroRex.UI.Navigation
{
    using Microsoft.Practices.Composite.Presentation.Events;

    /// <summary>
    /// The case was saved under a new name; the navigator renames its case node.
    /// </summary>
    public class VALVARIARenameCaseNodeEvent : CompositePresentationEvent<object>
    {
    }
}
