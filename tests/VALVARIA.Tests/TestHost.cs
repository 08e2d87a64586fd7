using System;
using System.Collections.Generic;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALVARIA.Tests
{
    /// <summary>
    /// The host as the example builds it, with the global accessor built up as the document does.
    /// </summary>
    public static class TestHost
    {
        public static IUnityContainer Create()
        {
            IUnityContainer container = VALVARIA.Example.Program.CreateHost();
            container.BuildUp(VALVARIAGlobalObjectAccessor.Instance);
            return container;
        }
    }

    /// <summary>
    /// An add-in that records what it is asked to do.
    /// </summary>
    public class FakePlugIn : IValvariaPlugIn, IValvariaPlugInCommand
    {
        public readonly List<object> InitializeArgs = new List<object>();
        public Func<bool> OnInitialize = () => true;
        public Action OnExit = () => { };
        public bool Exited;

        public Guid ID { get; } = Guid.NewGuid();

        public IEnumerable<string> ModuleAssemblies
        {
            get { return new string[0]; }
        }

        public ICommand ImplementCommand { get; set; }

        public bool Initialize(object args)
        {
            InitializeArgs.Add(args);
            return OnInitialize();
        }

        public void Exit()
        {
            OnExit();
            Exited = true;
        }

        public IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            return ImplementCommand == null ? new IValvariaPlugInCommand[0] : new IValvariaPlugInCommand[] { this };
        }
    }
}
