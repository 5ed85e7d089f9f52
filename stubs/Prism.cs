// Stand-in for the Prism library (Prism.Commands and Prism.Events), which NuGet doesn't serve here:
// only the members that the search module calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Command that runs an action, while an optional can-execute function allows it.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells the command's users, such as bound key bindings and buttons, to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        public void Execute() => _execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();

        void ICommand.Execute(object parameter) => Execute();
    }

    /// <summary>
    /// Command that runs an action with the command's parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

        public void Execute(T parameter) => _execute(parameter);

        bool ICommand.CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter) => Execute((T)parameter);
    }
}

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>
        /// The handler runs through the synchronization context that the aggregator captured.
        /// </summary>
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Holds one event of each type, all dispatching through the synchronization context current
    /// when the aggregator was made.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existingEvent))
                {
                    existingEvent = new TEventType { SynchronizationContext = _synchronizationContext };
                    _events.Add(typeof(TEventType), existingEvent);
                }

                return (TEventType)existingEvent;
            }
        }
    }

    public abstract class EventBase
    {
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    /// <summary>
    /// Event with a payload. A subscriber kept by a weak reference is dropped once collected.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Func<Action<TPayload>>> _subscriptions = new();

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            Func<Action<TPayload>> subscription = () => action;

            if (!keepSubscriberReferenceAlive && action.Target is not null)
            {
                var target = new WeakReference(action.Target);
                var method = action.Method;
                subscription = () => target.Target is { } alive ? (Action<TPayload>)method.CreateDelegate(typeof(Action<TPayload>), alive) : null;
            }

            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }

        public void Publish(TPayload payload)
        {
            List<Action<TPayload>> handlers;

            lock (_subscriptions)
            {
                // The live handlers are held while the collected subscribers are dropped.
                handlers = _subscriptions.ConvertAll(subscription => subscription());
                _subscriptions.RemoveAll(subscription => subscription() is null);
            }

            foreach (var handler in handlers.FindAll(handler => handler is not null))
            {
                if (SynchronizationContext is null)
                {
                    handler(payload);
                }
                else
                {
                    SynchronizationContext.Post(_ => handler(payload), null);
                }
            }
        }
    }
}
