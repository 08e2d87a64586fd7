// Plain stand-in for the host shell (CommonShell), the program that loads this module: the
// services and events that the module uses, with no shell behind them.
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.Visualisation.CommonShell
{
    public interface IScreenFactoryCatalog
    {
    }

    public interface ICommonShellViewRegistry
    {
    }

    /// <summary>
    /// The host's application object; ActiveWindow is the window that owns the module's dialogs.
    /// </summary>
    public class CommonShellApplication : Infrastructure.Wpf.IShellApplication
    {
        public object ActiveWindow { get; set; }
    }

    /// <summary>
    /// What a screen shows; each screen kind derives its own subject.
    /// </summary>
    public class ScreenSubject
    {
    }

    public enum ShowScreenReuseOptions
    {
        DisplayAndSelectExisting = 1
    }

    public class ShowScreenOptions
    {
        public bool? CreateNewTab { get; set; }

        public string PaneName { get; set; }

        public ShowScreenReuseOptions? ReuseExisting { get; set; }
    }

    public class ShowScreenEventArgs
    {
        public string ScreenFactoryKey { get; set; }

        public ScreenSubject ScreenSubject { get; set; }

        public ShowScreenOptions Options { get; private set; }

        public void ApplyShowScreenOptions(ShowScreenOptions options)
        {
            Options = options;
        }
    }

    /// <summary>
    /// Asks the shell to show a screen.
    /// </summary>
    public class ShowScreenEvent : CompositePresentationEvent<ShowScreenEventArgs>
    {
    }

    public class UpdateStatusTextEventArgs
    {
        public string Text { get; set; }

        public Brush TextForeground { get; set; }
    }

    /// <summary>
    /// Asks the shell to show a text in its status bar.
    /// </summary>
    public class UpdateStatusTextEvent : CompositePresentationEvent<UpdateStatusTextEventArgs>
    {
    }
}

namespace BelneLia.Visualisation.CommonShell.Infrastructure.Wpf
{
    public interface IShellApplication
    {
        object ActiveWindow { get; }
    }
}

namespace BelneLia.Visualisation.CommonShell.Wpf
{
    /// <summary>
    /// The stand-in shell's screen factories: none are kept.
    /// </summary>
    public class ScreenFactoryCatalog : IScreenFactoryCatalog
    {
    }

    /// <summary>
    /// The stand-in shell's view registry: no views are kept.
    /// </summary>
    public class CommonShellViewRegistry : ICommonShellViewRegistry
    {
    }
}
