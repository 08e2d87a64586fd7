// Plain stand-in for the host shell's ribbon zoom tools: buttons bound to WPF's zoom commands.
using System.Windows.Input;
using Infragistics.Windows.Ribbon;

namespace BelneLia.Visualisation.CommonShell.RibbonTools
{
    public class ZoomInTool : ButtonTool
    {
        public ZoomInTool()
        {
            Caption = "Zoom In";
            Command = NavigationCommands.IncreaseZoom;
        }
    }

    public class ZoomOutTool : ButtonTool
    {
        public ZoomOutTool()
        {
            Caption = "Zoom Out";
            Command = NavigationCommands.DecreaseZoom;
        }
    }

    public class ZoomToFitTool : ButtonTool
    {
        public ZoomToFitTool()
        {
            Caption = "Zoom to Fit";
            Command = NavigationCommands.Zoom;
            CommandParameter = "Fit";
        }
    }

    public class Zoom100PctTool : ButtonTool
    {
        public Zoom100PctTool()
        {
            Caption = "Zoom 100%";
            Command = NavigationCommands.Zoom;
            CommandParameter = 100;
        }
    }

    public class ZoomDialogTool : ButtonTool
    {
        public ZoomDialogTool()
        {
            Caption = "Zoom...";
            Command = NavigationCommands.Zoom;
        }
    }
}
