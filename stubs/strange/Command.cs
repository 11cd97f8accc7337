// Stand-in for StrangeIoC's commands: a signal bound to commands creates, injects (with the
// dispatched values by their types) and executes a new command on each dispatch.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
    }
}

namespace strange.extensions.command.impl
{
    public class Command : ICommand
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public virtual void Execute() { }
    }

    public interface ICommandBinding
    {
        ICommandBinding To<T>() where T : ICommand;
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>() where T : BaseSignal;
    }

    public class SignalCommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        public ICommandBinding To<T>() where T : ICommand { commands.Add(typeof(T)); return this; }
    }

    public class SignalCommandBinder : ICommandBinder
    {
        readonly IInjectionBinder injectionBinder;
        readonly Dictionary<Type, SignalCommandBinding> bindings = new Dictionary<Type, SignalCommandBinding>();

        public SignalCommandBinder(IInjectionBinder injectionBinder) { this.injectionBinder = injectionBinder; }

        // Binds the signal as a singleton if it is not bound yet, and runs the commands when it dispatches.
        public ICommandBinding Bind<T>() where T : BaseSignal
        {
            SignalCommandBinding b;
            if (bindings.TryGetValue(typeof(T), out b)) return b;
            if (injectionBinder.GetBinding<T>() == null) injectionBinder.Bind<T>().ToSingleton();
            b = bindings[typeof(T)] = new SignalCommandBinding();
            Action<BaseSignal, object[]> run = (signal, args) =>
            {
                var types = signal.GetTypes();
                var values = new Dictionary<Type, object>();
                // Here a second dispatched value whose type is already in the map is dropped and
                // the first one kept, while StrangeIoC's signal command binder throws on such a
                // type conflict.
                for (int i = 0; i < types.Length; i++) values.TryAdd(types[i], args[i]);
                var injector = (Injector)injectionBinder.injector;
                foreach (var type in b.commands.ToArray())
                {
                    var command = (ICommand)injector.Instantiate(type);
                    injector.Inject(command, values);
                    command.Execute();
                }
            };
            injectionBinder.GetInstance<T>().AddListener(run);
            return b;
        }
    }
}
