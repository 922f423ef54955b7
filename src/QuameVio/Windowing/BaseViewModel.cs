/*
 * Gives view models INotifyPropertyChanged support: a property setter calls SetProperty, which
 * fills propertyName with the caller's name, so a Score setter reports "Score".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuameVio.Windowing
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged, only when the value changes.
        /// </summary>
        protected void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, by the default EqualityComparer, are neither stored nor raised, so
            // repeated sets do not refresh listeners.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return;
            }
            storage = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
