// Stand-in for the larger program's Common.Infrastructure library, which isn't public: only the
// members that the search module calls. NavigationManager stands in for the host shell's module
// navigation and only remembers the module last navigated to.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns the value, or throws ArgumentNullException with the given name when it is null.
        /// </summary>
        public static T OrThrowIfNull<T>(this T value, string name) where T : class
        {
            return value ?? throw new ArgumentNullException(name);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Gets whether the sequence is not null and not empty.
        /// </summary>
        public static bool HasItems<T>(this IEnumerable<T> items)
        {
            return items is not null && items.Any();
        }
    }
}

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// Observable collection whose range changes raise a single reset notification.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public void Replace(IEnumerable<T> items)
        {
            // Copied first, as the items may be read from this collection.
            var newItems = items.ToList();
            Items.Clear();
            newItems.ForEach(Items.Add);
            OnReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Items.Remove(item);
            }

            OnReset();
        }

        /// <summary>
        /// Inserts the item, then drops items from the end so that at most maxCount stay.
        /// </summary>
        public void Insert(int index, T item, int maxCount)
        {
            Insert(index, item);

            while (Count > maxCount)
            {
                RemoveAt(Count - 1);
            }
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Holds the program's one event aggregator, made on first use.
    /// </summary>
    public class EventContainer
    {
        private static EventContainer _eventInstance;

        public static EventContainer EventInstance => _eventInstance ??= new EventContainer();

        public IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}

namespace Common.Infrastructure.Enums
{
    public enum NavigationToViewEnum
    {
        MetadataEditor
    }
}

namespace Common.Infrastructure.Logics.Special
{
    public class NavigationManager
    {
        private NavigationToViewEnum? _currentModule;

        public static NavigationManager Instance { get; } = new NavigationManager();

        public bool IsCurrentModule(NavigationToViewEnum module)
        {
            return _currentModule == module;
        }

        public Task NavigateToModuleAsync(NavigationToViewEnum module)
        {
            _currentModule = module;
            return Task.CompletedTask;
        }
    }
}
