/*
 * Window that builds a ViewModelTaskWindow from a task, a context and a checklist model, binds it
 * and closes on its ClosingRequest.
 */
using LormeDor.Front.Plugins.MelvaRa.Model;
using LormeDor.Front.Plugins.MelvaRa.ViewModel;

namespace LormeDor.Front.Plugins.MelvaRa.View
{
    public partial class TaskWindow
    {
        public TaskWindow(TaskModel task, ContextModel context, CheckListModel checkListModel)
        {
            InitializeComponent();
            var viewModel = new ViewModelTaskWindow(task, context, checkListModel);

            DataContext = viewModel;

            viewModel.ClosingRequest += (sender, e) => Close();
        }
    }
}
