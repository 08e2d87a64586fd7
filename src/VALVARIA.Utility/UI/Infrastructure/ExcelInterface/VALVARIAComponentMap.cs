using System;
using BelneLia.TorroRex.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.UI.Infrastructure.ExcelInterface
{
    /// <summary>
    /// Maps the component names that files show to the engine's component names.
    /// </summary>
    public class VALVARIAComponentMap
    {
        private readonly IValvariaComponentList _componentList;

        public VALVARIAComponentMap(IUnityContainer container)
        {
            _componentList = container.Resolve<IValvariaComponentList>();
        }

        /// <summary>
        /// Case is ignored; returns null when no component shows this name.
        /// </summary>
        public string GetValvariaComponentNameByDisplayName(string displayName)
        {
            foreach (string name in _componentList.ComponentNames)
            {
                IValvariaComponent component = _componentList.FindComponent(name);
                if (component != null && string.Equals(component.DisplayName, displayName, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            return null;
        }
    }
}
