/*
 * Defines a minimal add-in assembly for the loader tests: a Unity module whose Initialize
 * registers a new TestAddIn under a constant mapping key, and an add-in that reports success, does
 * nothing on exit and offers no commands or module assemblies. The plug-in manager tests copy,
 * list and load this DLL, and they expect the mapping key and the module name declared here.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Modularity;
using Unity;

namespace VALVARIA.Tests.AddIn
{
    /// <summary>
    /// The add-in module: it registers its add-in under the mapping name.
    /// </summary>
    [Module(ModuleName = "TestAddInModule")]
    public class TestAddInModule : IModule
    {
        private readonly IUnityContainer _container;

        public TestAddInModule(IUnityContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            // Registering under the named key lets a resolve by that name find this add-in; the
            // tests expect this same string as the DLL's mapping name.
            _container.RegisterInstance<IValvariaPlugIn>(ValvariaPlugInRegister.Key, new TestAddIn());
        }
    }

    public class ValvariaPlugInRegister
    {
        public const string Key = "TestAddInMapping";

        public string PlugInRegisterKey
        {
            get { return Key; }
        }
    }

    public class TestAddIn : IValvariaPlugIn
    {
        /// <summary>
        /// Each instance gets its own new Guid, so lookups by ID can tell two TestAddIn objects
        /// apart.
        /// </summary>
        public Guid ID { get; } = Guid.NewGuid();

        public IEnumerable<string> ModuleAssemblies
        {
            get { return new string[0]; }
        }

        public bool Initialize(object args)
        {
            return true;
        }

        public void Exit()
        {
        }

        public IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            return new IValvariaPlugInCommand[0];
        }
    }
}
