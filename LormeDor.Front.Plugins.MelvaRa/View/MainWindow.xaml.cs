/*
 * Main plugin window for one employee. It checks both arguments, builds a ViewModelMainWindow from
 * them, binds it as the data context and closes when that view model raises ClosingRequest.
 */
using System;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.ViewModel;

namespace LormeDor.Front.Plugins.MelvaRa.View
{
    public partial class MainWindow
    {
        public MainWindow(EmployeeEntity employeeEntity, CheckListService service)
        {
            if (employeeEntity == null) throw new ArgumentNullException();
            if (service == null) throw new ArgumentNullException(nameof(service));

            InitializeComponent();

            var viewModel = new ViewModelMainWindow(employeeEntity, service);

            DataContext = viewModel;

            viewModel.ClosingRequest += (sender, e) => Close();
        }
    }
}
