/*
 * Wraps one server task for the UI by copying its fields once in the constructor. PropertyChanged
 * is raised only for Completed, Answer and Visible, the values that change after load; the other
 * properties are plain values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LormeDor.MelvaRa.ApiClient.Common;

namespace LormeDor.Front.Plugins.MelvaRa.Model
{
	public class TaskModel : INotifyPropertyChanged
	{
		private string _answer;
		private bool _completed;
		/// <summary>
		/// Tasks start visible until the main window's filter sets this per task.
		/// </summary>
		private bool _visible = true;
		public TaskModel(TaskForEmployee task)
		{
			Name = task.Name;
			// Set on the field, so construction raises no Completed notification; no handler can
			// be attached yet anyway.
			_completed = task.Completed;
			Question = task.Question;
			Answer = task.Answer;
			Details = task.Description;
			ContextId = task.ContextId;
			Id = task.Id;
			StartTime = task.StartDate;
			EndTime = task.EndDate;
		}


		public bool Completed
		{
			get { return _completed; }
			set
			{
				// Returning on an equal value keeps listeners, such as the main window's server
				// update, from firing on a set that changes nothing.
				if (value == _completed)
				{
					return;
				}
				_completed = value;
				OnPropertyChanged();
			}
		}

		public string Answer
		{
			get { return _answer; }
			set
			{
				if (value == _answer)
				{
					return;
				}
				_answer = value;
				OnPropertyChanged();
			}
		}

		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (value == _visible)
				{
					return;
				}
				_visible = value;
				OnPropertyChanged();
			}
		}

		public string Name { get; set; }
		public string Question { get; set; }
		public string Details { get; set; }
		public Guid? ContextId { get; set; }
		public Guid Id { get; set; }
		public DateTime? StartTime { get; set; }
		public DateTime? EndTime { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
