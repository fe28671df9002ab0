/*
 * Backs the single-task window: it holds the task, its context and its check list, raises change
 * notifications when any of them is replaced, and closes through CloseCommand.
 */
using System.Threading.Tasks;
using LormeDor.Front.Plugins.MelvaRa.Helpers;
using LormeDor.Front.Plugins.MelvaRa.Model;

namespace LormeDor.Front.Plugins.MelvaRa.ViewModel
{
	public class ViewModelTaskWindow : ViewModelBase
	{
		private CheckListModel _checkList;
		private ContextModel _context;
		private TaskModel _task;
		/// <summary>
		/// The TaskModel is kept by reference, not copied, so a Completed change made through it
		/// raises PropertyChanged on the object the caller holds. Context may be null when the
		/// caller found no matching option.
		/// </summary>
		public ViewModelTaskWindow(TaskModel task, ContextModel context, CheckListModel checkList)
		{
			Task = task;
			Context = context;
			CheckList = checkList;
			CloseCommand = new RelayCommand(CloseWindow);
		}

		public RelayCommand CloseCommand { get; set; }

		public TaskModel Task
		{
			get
			{
				return _task;
			}
			set
			{
				if (Equals(value, _task))
				{
					return;
				}
				_task = value;
				OnPropertyChanged(nameof(Task));
			}
		}
		public ContextModel Context
		{
			get
			{
				return _context;
			}
			set
			{
				if (Equals(value, _context))
				{
					return;
				}
				_context = value;
				OnPropertyChanged(nameof(Context));
			}
		}
		public CheckListModel CheckList
		{
			get
			{
				return _checkList;
			}
			set
			{
				if (Equals(value, _checkList))
				{
					return;
				}
				_checkList = value;
				OnPropertyChanged(nameof(CheckList));
			}
		}

		private void CloseWindow(object obj)
		{
			OnClosingRequest();
		}
	}
}
