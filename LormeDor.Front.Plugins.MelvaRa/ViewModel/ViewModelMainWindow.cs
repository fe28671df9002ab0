/*
 * Drives the main checklist window. The constructor fetches the employee's tasks by PIN, builds
 * the check list and context models, and subscribes to each task's changes. FilterTasks rebuilds
 * FilteredCheckLists from the full set and sets each task's Visible flag whenever the selected
 * context or the closed-task toggle changes. When a task's Completed flag changes, the summary
 * counts are recomputed and the task is sent to the service; an HTTP failure closes the window and
 * reports the lost connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.Helpers;
using LormeDor.Front.Plugins.MelvaRa.Model;
using LormeDor.Front.Plugins.MelvaRa.View;
using LormeDor.MelvaRa.ApiClient.Common;
using Resto.Front.Api.V4;

namespace LormeDor.Front.Plugins.MelvaRa.ViewModel
{
	public class ViewModelMainWindow : ViewModelBase
	{
		/// <summary>
		/// This is the full, unfiltered set: every filter pass starts from it, and the summary
		/// counts are taken over it rather than the filtered view.
		/// </summary>
		private readonly IEnumerable<CheckListModel> _allCheckLists;
		private readonly CheckListService _client;
		private readonly EmployeeEntity _employeeEntity;
		private ObservableCollection<CheckListModel> _filteredCheckLists;
		private ContextModel _selectedFilter;
		private CheckListModel _selectedCheckList;
		private string _openTasks;
		private string _oldTasks;
		private string _doneTasks;
		private bool _showClosedTasks = true;

		public ViewModelMainWindow(EmployeeEntity employeeEntity, CheckListService service)
		{
			_client = service;
			_employeeEntity = employeeEntity;
			EmployeeName = _employeeEntity.Name;
			CloseCommand = new RelayCommand(CloseWindow);
			ShowOnlyActiveTasksCommand = new RelayCommand(ShowActiveTasks);
			OpenTaskCommand = new RelayCommand(OpenTask);
			// Runs GenerateTasks on a thread-pool thread and blocks the constructor until it
			// returns, so the window is built only once the data is in hand.
			var tasksForEmployee = Task.Run(() => _client.GenerateTasks(employeeEntity.Pin)).Result;
			_allCheckLists = ModelsAdapter.ConvertToCheckListModels(tasksForEmployee, _client.CheckLists);
			var contexts = ModelsAdapter.ConvertToContextModels(_client.Contexts);
			FiltersByContexts = new ObservableCollection<ContextModel>(contexts);
			FilteredCheckLists = new ObservableCollection<CheckListModel>(_allCheckLists);
			TasksCount = $"Всего: {_allCheckLists.Sum(s => s.Tasks.Count)}";
			UpdateSummary();
			// The filtered collection still holds every check list at this point, so every task
			// gets the handler, and its Completed changes feed TaskStatusChanged.
			foreach (var item in FilteredCheckLists)
			{
				foreach (var task in item.Tasks)
				{
					task.PropertyChanged += TaskStatusChanged;
				}
			}
		}
		public RelayCommand CloseCommand { get; set; }
		public RelayCommand ShowOnlyActiveTasksCommand { get; set; }
		public RelayCommand OpenTaskCommand { get; set; }

		public ObservableCollection<ContextModel> FiltersByContexts { get; set; }

		public ObservableCollection<CheckListModel> FilteredCheckLists
		{
			get { return _filteredCheckLists; }
			set
			{
				if (Equals(_filteredCheckLists, value))
				{
					return;
				}
				_filteredCheckLists = value;
				OnPropertyChanged(nameof(FilteredCheckLists));
			}
		}
		public string EmployeeName { get; set; }
		public string OpenTasks
		{
			get { return _openTasks; }
			set
			{
				if (value == _openTasks)
				{
					return;
				}
				_openTasks = value;
				OnPropertyChanged(nameof(OpenTasks));
			}
		}
		public string OldTasks
		{
			get { return _oldTasks; }
			set
			{
				if (value == _oldTasks)
				{
					return;
				}
				_oldTasks = value;
				OnPropertyChanged(nameof(OldTasks));
			}
		}
		public string DoneTasks
		{
			get { return _doneTasks; }
			set
			{
				if (value == _doneTasks)
				{
					return;
				}
				_doneTasks = value;
				OnPropertyChanged(nameof(DoneTasks));
			}
		}
		public string TasksCount { get; set; }

		public ContextModel SelectedFilter
		{
			get { return _selectedFilter; }
			set
			{
				if (Equals(value, _selectedFilter))
				{
					return;
				}
				_selectedFilter = value;
				FilterTasks(value);
				OnPropertyChanged(nameof(SelectedFilter));
			}
		}
		public CheckListModel SelectedCheckList
		{
			get { return _selectedCheckList; }
			set
			{
				if (Equals(value, _selectedCheckList))
				{
					return;
				}
				_selectedCheckList = value;
				OnPropertyChanged(nameof(SelectedCheckList));
			}
		}

		private void UpdateSummary()
		{
			var tasksCompleted = _allCheckLists.Sum(s => s.Tasks.Count(c => c.Completed));
			DoneTasks = $"Выполненных: {tasksCompleted}";
			// A task counts as overdue when its end time is before now, whether completed or not,
			// so a completed task that ended yesterday counts as both done and overdue.
			var tasksLate = _allCheckLists.Sum(s => s.Tasks.Count(t => t.EndTime.HasValue && t.EndTime.Value < DateTime.Now));
			OldTasks = $"Просроченных: {tasksLate}";
			var tasksOpen = _allCheckLists.Sum(s => s.Tasks.Count(c => !c.Completed));
			OpenTasks = $"Открытых: {tasksOpen}";
		}

		private void FilterTasks(ContextModel value)
		{
			// No selection or the all-contexts option keeps every check list; a task is hidden
			// only when closed tasks are off and the task is completed.
			if (value == null ||
				value.AllContexts)
			{
				var checkLists = new List<CheckListModel>(_allCheckLists);
				foreach (var checkListModel in checkLists)
				{
					if (!_showClosedTasks)
					{
						foreach (var task in checkListModel.Tasks)
						{
							task.Visible = !task.Completed;
						}
					}
					else
					{
						foreach (var task in checkListModel.Tasks)
						{
							task.Visible = true;
						}
					}
				}
				// Check lists left with no visible task are dropped. The TaskModel objects are
				// shared with _allCheckLists, so Visible changes persist there too.
				checkLists.RemoveAll(c => !c.Tasks.Any(t => t.Visible));
				FilteredCheckLists = new ObservableCollection<CheckListModel>(checkLists);
			}
			else
			{
				// Keeps only check lists with at least one task in the chosen context and hides
				// tasks of other contexts inside them. Example: context A with closed tasks off
				// leaves a list holding a completed A task and an open B task with nothing
				// visible, so the list is removed.
				var checkLists = new List<CheckListModel>(_allCheckLists.Where(c => c.Tasks.Any(t => t.ContextId == value.Id)));
				foreach (var checkListModel in checkLists)
				{
					if (!_showClosedTasks)
					{
						foreach (var task in checkListModel.Tasks)
						{
							task.Visible = task.ContextId == value.Id && !task.Completed;
						}
					}
					else
					{
						foreach (var task in checkListModel.Tasks)
						{
							task.Visible = task.ContextId == value.Id;
						}
					}

				}
				checkLists.RemoveAll(c => !c.Tasks.Any(t => t.Visible));
				FilteredCheckLists = new ObservableCollection<CheckListModel>(checkLists);
			}
		}

		private void OpenTask(object obj)
		{
			// The command parameter must be a boxed Guid task id; First throws if no filtered
			// check list holds that task.
			var taskId = (Guid)obj;
			var currentCheckList = FilteredCheckLists.First(t => t.Tasks.Any(o => o.Id == taskId));
			var task = currentCheckList.Tasks.First(m => m.Id == taskId);
			// Context is null when no filter option has the task's context id.
			var context = FiltersByContexts.FirstOrDefault(t => t.Id == task.ContextId);
			var window = new TaskWindow(task, context, currentCheckList);
			window.ShowDialog();
		}
		private void CloseWindow(object obj)
		{
			OnClosingRequest();
		}
		private void ShowActiveTasks(object obj)
		{
			// Flips the toggle and reapplies the current filter, so visibility follows at once.
			if (_showClosedTasks)
			{
				_showClosedTasks = false;
				FilterTasks(SelectedFilter);
			}
			else
			{
				_showClosedTasks = true;
				FilterTasks(SelectedFilter);
			}
		}
		private async void TaskStatusChanged(object sender, PropertyChangedEventArgs e)
		{
			// Visible and Answer changes are ignored; only completion affects the counts and the
			// server.
			if (e.PropertyName != nameof(TaskModel.Completed))
			{
				return;
			}
			var task = sender as TaskModel;
			// Counts are refreshed before the server call, so the summary changes even if the
			// update fails. A newly completed task keeps its visibility until the filter is
			// reapplied.
			UpdateSummary();
			var serverTask = ModelsAdapter.ConvertToServerTask(task);
			try
			{
				await _client.UpdateTask(serverTask);
			}
			catch (HttpRequestException exception)
			{
				OnClosingRequest();
				PluginContext.Log.Error("exception in update of task", exception);
				PluginContext.Operations.AddErrorMessage("Потеряно соединение с сервером", "melvaRa");
			}

		}
	}
}
