/*
 * Bindable checkbox state: each setter stores its value and then raises PropertyChanged with the
 * property's name, even when the value has not changed. The string passed must match the property
 * name exactly, or bound controls miss the update.
 */
namespace TeldeRen.ViewModel
{
    public class CheckboxData : ViewModelBase
    {
        private string _parameter;
        private bool _checked;
        private bool _visible;

        public string Parameter
        {
            get => _parameter;
            set
            {
                _parameter = value;
                RaisePropertyChanged("Parameter");
            }
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                RaisePropertyChanged("Checked");
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
    }
}
