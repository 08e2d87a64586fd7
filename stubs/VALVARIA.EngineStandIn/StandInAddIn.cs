// Stand-in for the sibling modules' add-ins (test add-in, library manager, PIMS integrator,
// library migration): each keeps what it was given and offers one command.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// Each add-in gets a new Guid and one command that can run only after Initialize and before
    /// Exit; each run adds one to CommandRuns, and ModuleAssemblies is always empty.
    /// </summary>
    public class StandInAddIn : IValvariaPlugIn
    {
        private readonly List<IValvariaPlugInCommand> _commands = new List<IValvariaPlugInCommand>();

        public StandInAddIn(string name)
        {
            Name = name;
            ID = Guid.NewGuid();
            _commands.Add(new StandInPlugInCommand(new DelegateCommand<object>(o => CommandRuns++, o => IsInitialized && !IsExited)));
        }

        public string Name { get; private set; }

        public Guid ID { get; private set; }

        public IEnumerable<string> ModuleAssemblies
        {
            get { return new string[0]; }
        }

        public bool IsInitialized { get; private set; }

        public bool IsExited { get; private set; }

        public object InitializeArgs { get; private set; }

        /// <summary>
        /// How often the add-in's command ran.
        /// </summary>
        public int CommandRuns { get; private set; }

        public bool Initialize(object args)
        {
            InitializeArgs = args;
            IsInitialized = true;
            IsExited = false;
            return true;
        }

        public void Exit()
        {
            IsExited = true;
        }

        public IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            return _commands;
        }
    }

    public class StandInPlugInCommand : IValvariaPlugInCommand
    {
        public StandInPlugInCommand(ICommand command)
        {
            ImplementCommand = command;
        }

        public ICommand ImplementCommand { get; private set; }
    }
}
