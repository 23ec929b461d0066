using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.SetupWizard
{
    /// <summary>
    /// Base of the wizard's models and view models: raises PropertyChanged for the named property
    /// (the caller's own name when none is given).
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
