/*
 * Opens the property manager screen by publishing an event instead of creating a view itself. The
 * constructor keeps the Unity container and event aggregator. GeneratePropertyManager resolves a
 * named view model, wraps it in a screen subject, and builds ShowScreenEventArgs for the property
 * manager screen factory with options for a new tab in the "Property Manager" pane. It then
 * publishes ShowScreenEvent, so whatever subscribes to that event decides how the screen is shown.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Unity;
namespace BelneLia.TorroRex.ShellComponent
{
    class VALVARIAPropertyManager : IValvariaPropertyManager
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        public VALVARIAPropertyManager(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this._eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Needs a container registration named "VALVARIAPropertyManagerViewModel", otherwise
        /// Resolve throws. The screen is not shown directly; a subscriber to ShowScreenEvent opens
        /// it in a new tab of the named pane.
        /// </summary>
        public void GeneratePropertyManager()
        {
            IValvariaViewModel viewModel = this._container.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel");
            VALVARIAPropertyManagerScreenSubject subject = new VALVARIAPropertyManagerScreenSubject()
            {
                ViewModel = viewModel
            };
            ShowScreenEventArgs e = new ShowScreenEventArgs()
            {
                ScreenFactoryKey = VALVARIAScreenFactoryKeys.VALVARIAPropertyManagerScreenFactory,
                ScreenSubject = (ScreenSubject)subject
            };
            ShowScreenOptions showScreenOptions = new ShowScreenOptions()
            {
                CreateNewTab = new bool?(true),
                PaneName = VALVARIABasicViewModel.MakeLegalPaneName("Property Manager"),
                ReuseExisting = new ShowScreenReuseOptions?((ShowScreenReuseOptions)1)
            };
            // Options are copied onto the event args before publishing so subscribers receive the
            // tab, pane and reuse settings with the screen request.
            e.ApplyShowScreenOptions(showScreenOptions);
            this._eventAggregator.GetEvent<ShowScreenEvent>().Publish(e);
        }
    }
}
