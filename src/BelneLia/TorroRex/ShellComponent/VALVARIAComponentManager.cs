/*
 * Opens the component manager screen through the shell. A view model is resolved by name from the
 * Unity container and wrapped in a ComponentManagerScreenSubject. It is then sent, together with a
 * screen factory key and tab options, as a ShowScreenEvent on the event aggregator, and whoever
 * subscribes to that event builds and shows the screen.
 */
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.ShellComponent
{
    internal class VALVARIAComponentManager : IValvariaComponentManager
    {
        // private fields
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Both dependencies are stored here and read on every GenerateComponentManager call, so
        /// they must be non-null before the first call.
        /// </summary>
        public VALVARIAComponentManager(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        #region Implement IValvariaComponentManager Members
        public void GenerateComponentManager()
        {
            // The view model is looked up by registration name, so it must be registered under
            // exactly this string or Unity's Resolve throws.
            var viewModel = _container.Resolve<IValvariaViewModel>("VALVARIAComponentManagerViewModel");

            ScreenSubject materialSubstituionScreenSubject = new ComponentManagerScreenSubject { ViewModel = viewModel };

            //Using CommonShell event
            ShowScreenEventArgs showScreenEventArgs = new ShowScreenEventArgs
            {
                ScreenFactoryKey = VALVARIAScreenFactoryKeys.ComponentManagerScreenFactory,
                ScreenSubject = materialSubstituionScreenSubject,
            };
            // The pane name goes through MakeLegalPaneName before use. The reuse option is
            // DisplayAndSelectExisting, so the shell is asked to bring forward a screen that is
            // already open.
            showScreenEventArgs.ApplyShowScreenOptions(new ShowScreenOptions()
            {
                PaneName = VALVARIABasicViewModel.MakeLegalPaneName("Component Manager"),
                CreateNewTab = true,
                ReuseExisting = ShowScreenReuseOptions.DisplayAndSelectExisting
            });
            _eventAggregator.GetEvent<ShowScreenEvent>().Publish(showScreenEventArgs);
        }

        #endregion
    }

}
