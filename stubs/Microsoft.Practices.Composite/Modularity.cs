// Stand-in for the modularity part of the old Composite Application Library (Prism v2), which no
// registry serves: a catalog of modules and a manager that creates a module through the Unity
// container and initializes it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Unity;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public interface IModuleCatalogItem
    {
    }

    public interface IModuleCatalog
    {
    }

    public interface IModuleManager
    {
        void LoadModule(string moduleName);
    }

    public class ModuleInfo : IModuleCatalogItem
    {
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; private set; }

        /// <summary>
        /// Assembly-qualified name of the module class.
        /// </summary>
        public string ModuleType { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        /// <summary>
        /// Where the module's assembly is, as a code base URI.
        /// </summary>
        public string Ref { get; set; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly Collection<IModuleCatalogItem> _items = new Collection<IModuleCatalogItem>();

        public Collection<IModuleCatalogItem> Items
        {
            get { return _items; }
        }

        public ModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            _items.Add(moduleInfo);
            return this;
        }
    }

    /// <summary>
    /// Loads a catalog's module by name: the module class is built by the container, so its
    /// constructor receives the container's services, then Initialize runs once.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly ModuleCatalog _catalog;
        private readonly IUnityContainer _container;
        private readonly HashSet<string> _initialized = new HashSet<string>();

        public ModuleManager(IModuleCatalog catalog, IUnityContainer container)
        {
            _catalog = (ModuleCatalog)catalog;
            _container = container;
        }

        public void LoadModule(string moduleName)
        {
            ModuleInfo info = _catalog.Items.OfType<ModuleInfo>().FirstOrDefault(m => m.ModuleName == moduleName);
            if (info == null)
            {
                throw new ArgumentException("Module " + moduleName + " is not in the catalog.");
            }
            if (_initialized.Contains(moduleName))
            {
                return;
            }
            IModule module = (IModule)_container.Resolve(FindModuleType(info));
            module.Initialize();
            _initialized.Add(moduleName);
        }

        /// <summary>
        /// A module assembly loaded from a file is not found by Type.GetType, so the loaded
        /// assemblies are searched next, and the assembly at Ref is loaded last.
        /// </summary>
        private static Type FindModuleType(ModuleInfo info)
        {
            Type type = Type.GetType(info.ModuleType);
            if (type != null)
            {
                return type;
            }
            int comma = info.ModuleType.IndexOf(',');
            string typeName = info.ModuleType.Substring(0, comma).Trim();
            string assemblyName = info.ModuleType.Substring(comma + 1).Trim();
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == assemblyName);
            if (assembly == null)
            {
                assembly = Assembly.LoadFrom(new Uri(info.Ref).LocalPath);
            }
            return assembly.GetType(typeName, true);
        }
    }
}
