// Stand-in for the view models of the sibling screen modules (case, assays, assay, blend, back
// blending, library, PIMS table, characterization, component/property managers, download): one
// plain class for every kind, plus the case, assays and library nodes that build their children.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;

namespace VALVARIA.EngineStandIn
{
    public class StandInViewModel : IValvariaViewModel
    {
        private readonly ObservableCollection<IValvariaViewModel> _children = new ObservableCollection<IValvariaViewModel>();
        private object _data;

        public StandInViewModel(string type)
        {
            Type = type;
            Name = ReadableName(type);
            DataId = Guid.NewGuid();
        }

        public string Type { get; private set; }

        public string Name { get; set; }

        public Guid DataId { get; private set; }

        public IValvariaViewModel Parent { get; set; }

        public ObservableCollection<IValvariaViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Whether the node is selected in its list (read by the assay summary).
        /// </summary>
        public bool IsSelected { get; set; }

        public string LastCommand { get; private set; }

        public object LastCommandParameter { get; private set; }

        public object GetDataObject()
        {
            return _data;
        }

        public virtual void SetDataObject(object data)
        {
            _data = data;
        }

        public virtual void UpdateChildren()
        {
        }

        public string GetCommandString(string key)
        {
            return key;
        }

        public void RunCommand(string command, object parameter)
        {
            LastCommand = command;
            LastCommandParameter = parameter;
        }

        public bool CanRunCommand(string command, object parameter)
        {
            return _data != null;
        }

        /// <summary>
        /// "VALVARIAAssayLibrarySummaryViewModel" gives "Assay Library Summary".
        /// </summary>
        private static string ReadableName(string type)
        {
            string name = type;
            foreach (string prefix in new[] { "VALVARIA", "Valvaria", "Hysys" })
            {
                if (name.StartsWith(prefix))
                {
                    name = name.Substring(prefix.Length);
                }
            }
            if (name.EndsWith("ViewModel"))
            {
                name = name.Substring(0, name.Length - "ViewModel".Length);
            }
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    text.Append(' ');
                }
                text.Append(name[i]);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// The case node: its first child is the assays node, made as soon as the case is set.
    /// </summary>
    public class StandInCaseViewModel : StandInViewModel
    {
        private readonly IUnityContainer _container;

        public StandInCaseViewModel(IUnityContainer container)
            : base("VALVARIACaseViewModel")
        {
            _container = container;
        }

        public override void SetDataObject(object data)
        {
            base.SetDataObject(data);
            AssaysNode().SetDataObject(data);
        }

        /// <summary>
        /// The assays node's children follow the case's assays.
        /// </summary>
        public override void UpdateChildren()
        {
            AssaysNode().UpdateChildren();
        }

        private IValvariaViewModel AssaysNode()
        {
            if (Children.Count == 0 || Children[0].Type != "VALVARIAAssaysViewModel")
            {
                IValvariaViewModel assays = _container.Resolve<IValvariaViewModel>("VALVARIAAssaysViewModel");
                assays.Parent = this;
                Children.Insert(0, assays);
            }
            return Children[0];
        }
    }

    /// <summary>
    /// The assays node of a case: one child per assay of the case.
    /// </summary>
    public class StandInAssaysViewModel : StandInViewModel
    {
        private readonly IUnityContainer _container;

        public StandInAssaysViewModel(IUnityContainer container)
            : base("VALVARIAAssaysViewModel")
        {
            _container = container;
        }

        /// <summary>
        /// Another case drops the nodes of the one before.
        /// </summary>
        public override void SetDataObject(object data)
        {
            if (!ReferenceEquals(data, GetDataObject()))
            {
                Children.Clear();
            }
            base.SetDataObject(data);
        }

        /// <summary>
        /// Nodes of assays no longer in the case go; each new assay gets a node of its kind
        /// (blend, back blending or plain); the other nodes are kept.
        /// </summary>
        public override void UpdateChildren()
        {
            var valvariaCase = GetDataObject() as IValvariaCase;
            if (valvariaCase == null)
            {
                return;
            }
            foreach (IValvariaViewModel node in Children.ToList())
            {
                if (!valvariaCase.Assays.Contains(node.GetDataObject() as IValvariaAssay))
                {
                    Children.Remove(node);
                }
            }
            foreach (IValvariaAssay assay in valvariaCase.Assays)
            {
                if (Children.Any(child => child.GetDataObject() == assay))
                {
                    continue;
                }
                string kind = "VALVARIAAssayViewModel";
                if (assay.AssayType == ValvariaAssayType.Blend)
                {
                    kind = "VALVARIABlendAssayViewModel";
                }
                else if (assay.IsBackBlend)
                {
                    kind = "HysysBackBlendingAssayViewModel";
                }
                IValvariaViewModel node = _container.Resolve<IValvariaViewModel>(kind);
                node.Name = assay.Name;
                node.SetDataObject(assay);
                node.Parent = this;
                Children.Add(node);
            }
        }
    }

    /// <summary>
    /// The library node, with its library summary child from the start.
    /// </summary>
    public class StandInLibraryViewModel : StandInViewModel
    {
        public StandInLibraryViewModel(IUnityContainer container)
            : base("VALVARIALibraryViewModel")
        {
            IValvariaViewModel summary = container.Resolve<IValvariaViewModel>("VALVARIAAssayLibrarySummaryViewModel");
            summary.Parent = this;
            Children.Add(summary);
        }
    }
}
