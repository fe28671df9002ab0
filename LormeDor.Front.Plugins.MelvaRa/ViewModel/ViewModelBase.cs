/*
 * Base for the view models. OnPropertyChanged takes the caller's member name by default, so
 * setters call it without arguments; OnClosingRequest signals the bound window to close itself.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LormeDor.Front.Plugins.MelvaRa.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler ClosingRequest;

        protected void OnClosingRequest()
        {
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
