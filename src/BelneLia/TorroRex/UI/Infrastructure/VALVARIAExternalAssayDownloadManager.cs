/*
 * Opens the external assay download screen through the shell. It resolves a named view model from
 * the Unity container, wraps it in a VALVARIAExternalAssayDownloadScreenSubject, and publishes a
 * ShowScreenEvent that carries the subject, a factory key and tab options.
 */
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIAExternalAssayDownloadManager : IValvariaExternalAssayDownloadManager
    {

        // private fields
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// The container and aggregator are kept for every later GenerateAssayDownloadData call, so
        /// neither may be null.
        /// </summary>
        public VALVARIAExternalAssayDownloadManager(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        #region Implement IValvariaExternalAssayDownloadManager Members
        public void GenerateAssayDownloadData()
        {
            // Resolve by name throws if nothing is registered as IValvariaViewModel under this
            // exact string.
            var viewModel = _container.Resolve<IValvariaViewModel>("VALVARIADownloadAssayViewModel");

            // Assigning the subclass to a ScreenSubject variable lets it fill the ScreenSubject
            // property of the event arguments.
            ScreenSubject externalAssayDownloadscreenSubject = new VALVARIAExternalAssayDownloadScreenSubject { ViewModel = viewModel };

            //Using CommonShell event
            ShowScreenEventArgs showScreenEventArgs = new ShowScreenEventArgs
            {
                ScreenFactoryKey = "VALVARIAExternalAssayDownloadScreenFactory",
                ScreenSubject = externalAssayDownloadscreenSubject,
            };
            // The factory key above is a literal string, so it must match the key the shell's
            // screen factory is registered under. These options also name the tab and ask the
            // shell to display and select an existing one.
            showScreenEventArgs.ApplyShowScreenOptions(new ShowScreenOptions()
            {
                PaneName = VALVARIABasicViewModel.MakeLegalPaneName("External Assay Download"),
                CreateNewTab = true,
                ReuseExisting = ShowScreenReuseOptions.DisplayAndSelectExisting
            });
            _eventAggregator.GetEvent<ShowScreenEvent>().Publish(showScreenEventArgs);
        }

        #endregion

    }
}
