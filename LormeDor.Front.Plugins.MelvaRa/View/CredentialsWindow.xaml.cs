/*
 * Login dialog that binds the given view model and closes when it raises ClosingRequest, which
 * ends the ShowDialog call in CredentialsManager.
 */
using System;
using LormeDor.Front.Plugins.MelvaRa.ViewModel;

namespace LormeDor.Front.Plugins.MelvaRa.View
{
    public partial class CredentialsWindow
    {
        public CredentialsWindow(ViewModelCredentialsWindow vm)
        {
            if (vm == null) throw new ArgumentNullException(nameof(vm));

            InitializeComponent();

            DataContext = vm;

            vm.ClosingRequest += (sender, e) => Close();
        }
    }
}
