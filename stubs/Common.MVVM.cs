// Stand-in for the larger program's Common.MVVM library, which isn't public: only the members
// that the search module calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.MVVM
{
    /// <summary>
    /// Base of the view models: stores a property's value and tells of its change.
    /// </summary>
    public class ObservableItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            return SetProperty(ref field, value, null, propertyName);
        }

        /// <summary>
        /// Stores a changed value, calls onChanged and raises PropertyChanged; an equal value
        /// changes nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            onChanged?.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
