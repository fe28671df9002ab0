/*
 * Tests the main window's view model over the fixture's CheckListService for an employee picked by
 * PIN. Tasks are grouped by checklist, and filters by context hide or show them. The counters
 * follow completion, and a completed task reaches the server. A lost connection closes the window
 * with a message. The tests share one server, whose generated tasks stay for the whole run, so a
 * task completed in one test stays completed in the others. The last test stops the server and
 * restarts it on the same address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LormeDor.Front.Plugins.MelvaRa.Model;
using LormeDor.Front.Plugins.MelvaRa.ViewModel;
using LormeDor.MelvaRa.ApiClient.Common;
using Xunit;

namespace LormeDor.MelvaRa.Tests
{
    /// <summary>
    /// The main window's view model as Plugin builds it: an employee of the synced service.
    /// </summary>
    [Collection("server")]
    public class MainWindowTests
    {
        /// <summary>
        /// The fixture is shared by the whole collection, so its Service and Server are the same
        /// objects in every test here.
        /// </summary>
        private readonly ServerFixture _fixture;

        public MainWindowTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void TasksComeGroupedByCheckListWithFiltersAndCounters()
        {
            var viewModel = Open("1111");
            var tasks = viewModel.FilteredCheckLists.SelectMany(c => c.Tasks).ToList();

            Assert.Equal(_fixture.Service.Employees.Single(e => e.Pin == "1111").Name, viewModel.EmployeeName);
            // Tasks without a checklist are gathered in a group of their own, placed after the
            // named checklists.
            Assert.Equal(new[] { "Открытие смены", "Закрытие смены", "Без чеклиста" }, viewModel.FilteredCheckLists.Select(c => c.Name));
            Assert.Equal(new[] { "Полить цветы" }, viewModel.FilteredCheckLists.Last().Tasks.Select(t => t.Name));
            // The filter list holds the service's contexts that are not deleted, in their order,
            // followed by the two fixed entries.
            Assert.Equal(_fixture.Service.Contexts.Where(c => !c.Deleted).Select(c => c.Name).Concat(new[] { "Без контекста", "Все контексты" }),
                viewModel.FiltersByContexts.Select(f => f.Name));
            Assert.Equal("Всего: 5", viewModel.TasksCount);
            // Done and open counts are computed from the current tasks, not fixed, because another
            // test completes a task of the same employee and the order of tests is not set.
            Assert.Equal($"Выполненных: {tasks.Count(t => t.Completed)}", viewModel.DoneTasks);
            Assert.Equal($"Открытых: {tasks.Count(t => !t.Completed)}", viewModel.OpenTasks);
            Assert.Equal("Просроченных: 1", viewModel.OldTasks);
        }

        [Fact]
        public void ContextFilterAndActiveOnlyToggleHideTasks()
        {
            // The server hands back the tasks it already generated for this PIN, so the Id found
            // here is the one the view model will show.
            var done = _fixture.Service.GenerateTasks("1111").Result.Single(t => t.Name == "Расставить стулья");
            _fixture.Service.UpdateTask(new GeneratedTaskChangeInfo { SourceTaskId = done.Id, Completed = true, Answer = "" }).Wait();
            var viewModel = Open("1111");

            var hall = viewModel.FiltersByContexts.Single(f => f.Name == "Зал");
            viewModel.SelectedFilter = hall;
            Assert.Equal(new[] { "Открытие смены", "Без чеклиста" }, viewModel.FilteredCheckLists.Select(c => c.Name));
            // Tasks of other contexts stay in their groups but with Visible false; a group with no
            // task in the context is left out of FilteredCheckLists.
            Assert.All(viewModel.FilteredCheckLists.SelectMany(c => c.Tasks), t => Assert.Equal(t.ContextId == hall.Id, t.Visible));

            viewModel.SelectedFilter = viewModel.FiltersByContexts.Single(f => f.Name == "Без контекста");
            Assert.Equal(new[] { "Сдать кассу" }, VisibleTaskNames(viewModel));

            viewModel.SelectedFilter = viewModel.FiltersByContexts.Single(f => f.AllContexts);
            Assert.Equal(5, VisibleTaskNames(viewModel).Length);

            // The command toggles: the first call hides completed tasks, 5 minus the one completed
            // above leaves 4, and the second call shows them again.
            viewModel.ShowOnlyActiveTasksCommand.Execute(null);
            Assert.DoesNotContain("Расставить стулья", VisibleTaskNames(viewModel));
            Assert.Equal(4, VisibleTaskNames(viewModel).Length);
            viewModel.ShowOnlyActiveTasksCommand.Execute(null);
            Assert.Contains("Расставить стулья", VisibleTaskNames(viewModel));
        }

        [Fact]
        public void CompletingATaskUpdatesTheCountersAndTheServer()
        {
            var viewModel = Open("2222");
            var task = Task(viewModel, "Проверить холодильники");
            var done = viewModel.FilteredCheckLists.Sum(c => c.Tasks.Count(t => t.Completed));

            // The counters change at once, while the change reaches the server later, hence the
            // polling below.
            task.Completed = true;

            Assert.Equal($"Выполненных: {done + 1}", viewModel.DoneTasks);
            Assert.Equal($"Открытых: {5 - done - 1}", viewModel.OpenTasks);
            Assert.True(WaitFor(() => _fixture.Service.GenerateTasks("2222").Result.Single(t => t.Id == task.Id).Completed));
            Assert.Equal("", _fixture.Service.GenerateTasks("2222").Result.Single(t => t.Id == task.Id).Answer);
        }

        [Fact]
        public void LostConnectionClosesTheWindowWithAMessage()
        {
            var viewModel = Open("2222");
            var closing = false;
            viewModel.ClosingRequest += (sender, e) => closing = true;
            var console = Console.Out;
            var output = new StringWriter();
            // Stopping the server closes its listener, so the update triggered below fails.
            _fixture.Server.Stop();
            try
            {
                // Console output is captured because the error message is expected there.
                Console.SetOut(output);
                Task(viewModel, "Сдать кассу").Completed = true;

                Assert.True(WaitFor(() => closing && output.ToString().Contains("Потеряно соединение с сервером")));
            }
            finally
            {
                Console.SetOut(console);
                // Restarting on the same Url lets later tests of the collection reach the server
                // again, even when an assertion above failed.
                _fixture.Server.Start(ServerFixture.Url);
            }
        }

        private ViewModelMainWindow Open(string pin)
        {
            return new ViewModelMainWindow(_fixture.Service.Employees.Single(e => e.Pin == pin), _fixture.Service);
        }

        private static TaskModel Task(ViewModelMainWindow viewModel, string name)
        {
            return viewModel.FilteredCheckLists.SelectMany(c => c.Tasks).Single(t => t.Name == name);
        }

        private static string[] VisibleTaskNames(ViewModelMainWindow viewModel)
        {
            return viewModel.FilteredCheckLists.SelectMany(c => c.Tasks).Where(t => t.Visible).Select(t => t.Name).ToArray();
        }

        /// <summary>
        /// Polls every 50 ms for up to 20 seconds; on timeout it returns false, so the Assert.True
        /// that uses it fails instead of hanging.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            return true;
        }
    }
}
