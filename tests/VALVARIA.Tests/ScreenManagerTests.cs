/*
 * Runs each manager action of the example host and checks the ShowScreenEvent it publishes: the
 * screen factory key, the type of the view model behind the screen subject, the pane name, and
 * that a new tab is asked for while an existing screen is displayed and selected. It also checks
 * how pane names are made legal.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Unity;
using Xunit;

namespace VALVARIA.Tests
{
    public class ScreenManagerTests
    {
        [Theory]
        [InlineData("component-manager", "ComponentManagerScreenFactory", "VALVARIAComponentManagerViewModel", "Component_Manager")]
        [InlineData("property-manager", "VALVARIAPropertyManagerScreenFactory", "VALVARIAPropertyManagerViewModel", "Property_Manager")]
        [InlineData("assay-download", "VALVARIAExternalAssayDownloadScreenFactory", "VALVARIADownloadAssayViewModel", "External_Assay_Download")]
        public void EachManagerAsksTheHostForItsScreen(string action, string factoryKey, string viewModelType, string paneName)
        {
            IUnityContainer container = TestHost.Create();
            ShowScreenEventArgs shown = null;
            // The handler keeps the last event published, which the action is expected to raise.
            container.Resolve<IEventAggregator>().GetEvent<ShowScreenEvent>().Subscribe(e => shown = e);

            Assert.True(VALVARIA.Example.Program.RunHostAction(container, action));

            Assert.Equal(factoryKey, shown.ScreenFactoryKey);
            // The screen subject's type is not known here, so its ViewModel property is read by
            // reflection.
            var viewModel = (IValvariaViewModel)shown.ScreenSubject.GetType().GetProperty("ViewModel").GetValue(shown.ScreenSubject);
            Assert.Equal(viewModelType, viewModel.Type);
            Assert.Equal(paneName, shown.Options.PaneName);
            Assert.True(shown.Options.CreateNewTab);
            Assert.Equal(ShowScreenReuseOptions.DisplayAndSelectExisting, shown.Options.ReuseExisting);
        }

        [Fact]
        public void MakeLegalPaneNameKeepsOnlyLettersDigitsAndUnderscores()
        {
            // Each space and bracket becomes an underscore: Plot 1 (A) gives Plot_1__A_.
            Assert.Equal("Plot_1__A_", VALVARIABasicViewModel.MakeLegalPaneName("Plot 1 (A)"));
            // A name starting with a digit gets a leading underscore: 2012 Library gives
            // _2012_Library.
            Assert.Equal("_2012_Library", VALVARIABasicViewModel.MakeLegalPaneName("2012 Library"));
        }
    }
}
