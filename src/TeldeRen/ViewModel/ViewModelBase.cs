/*
 * Base for bindable view models; RaisePropertyChanged notifies listeners by name and does nothing
 * when there are none.
 */
using System.ComponentModel;

namespace TeldeRen.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
