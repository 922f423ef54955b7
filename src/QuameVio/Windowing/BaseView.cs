using System.ComponentModel;
using UnityEngine;

namespace QuameVio.Windowing
{
    /// <summary>
    /// A view bound to a view model. Setting ViewModel unbinds the old one, binds the new one and
    /// refreshes the view; property changes of the bound model refresh that property.
    /// </summary>
    public abstract class BaseView<T> : MonoBehaviour
    {
        private T m_viewModel;

        public T ViewModel
        {
            get { return m_viewModel; }
            set
            {
                UnbindFromView(m_viewModel);
                m_viewModel = value;
                BindToView(value);
                if (value != null)
                {
                    RefreshView();
                }
            }
        }

        protected abstract void RefreshView();

        protected abstract void RefreshProperty(string key);

        protected virtual void BindToView(T viewModel)
        {
            INotifyPropertyChanged notifier = viewModel as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged -= HandlePropertyChanged;
                notifier.PropertyChanged += HandlePropertyChanged;
            }
        }

        protected virtual void UnbindFromView(T viewModel)
        {
            INotifyPropertyChanged notifier = viewModel as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged -= HandlePropertyChanged;
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshProperty(e.PropertyName);
        }
    }
}
