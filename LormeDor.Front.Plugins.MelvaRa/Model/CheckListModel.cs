/*
 * Holds one check list for binding: an optional id, a name and a replaceable task collection. Only
 * replacing the Tasks collection itself raises PropertyChanged; adding or removing tasks is
 * reported by the ObservableCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LormeDor.Front.Plugins.MelvaRa.Model
{
	public class CheckListModel : INotifyPropertyChanged
	{
		private ObservableCollection<TaskModel> _tasks;

		public Guid? CheckListId { get; set; }
		public string Name { get; set; }

		public ObservableCollection<TaskModel> Tasks
		{
			get { return _tasks; }
			set
			{
				if (Equals(value, _tasks))
				{
					return;
				}
				_tasks = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
