/*
 * Converts server tasks and local entities into the models the windows bind to, and converts an
 * edited task back into a server change record. ConvertToCheckListModels groups tasks by checklist
 * id, names each group from the checklist entities and puts tasks without a checklist in a last
 * group. ConvertToContextModels keeps the contexts that are not deleted and appends two fixed
 * choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.Model;
using LormeDor.MelvaRa.ApiClient.Common;

namespace LormeDor.Front.Plugins.MelvaRa
{
    internal static class ModelsAdapter
    {
        public static IEnumerable<CheckListModel> ConvertToCheckListModels(IEnumerable<TaskForEmployee> tasks, IEnumerable<CheckListEntity> checkLists)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            if (checkLists == null) throw new ArgumentNullException(nameof(checkLists));

            var checkListModels = new List<CheckListModel>();

            // The bucket is created before any grouping, so the lookup at the end finds it even
            // when every task has a checklist.
            var tasksByChecklistIds = new Dictionary<Guid, IList<TaskModel>>
            {
                { Guid.Empty, tasks.Where(t => !t.CheckListId.HasValue).Select(t => new TaskModel(t)).ToList() } //Guid.Empty - key for tasks without checklists
            };

            // Example: tasks with checklist ids A, A and B plus one without an id give buckets A
            // with 2 tasks, B with 1 and Guid.Empty with 1.
            foreach (var task in tasks.Where(t => t.CheckListId.HasValue))
            {
                if (!tasksByChecklistIds.ContainsKey(task.CheckListId.Value))
                    tasksByChecklistIds.Add(task.CheckListId.Value, new List<TaskModel>());

                tasksByChecklistIds[task.CheckListId.Value].Add(new TaskModel(task));
            }

            // First throws when a task names a checklist id that is missing from checkLists. A
            // task whose CheckListId is Guid.Empty lands in the no-checklist bucket and is skipped
            // here.
            foreach (var tasksByChecklistId in tasksByChecklistIds.Where(t => t.Key != Guid.Empty))
            {
                checkListModels.Add(new CheckListModel
                {
                    CheckListId = tasksByChecklistId.Key,
                    Name = checkLists.First(c => c.Id == tasksByChecklistId.Key).Name,
                    Tasks = new ObservableCollection<TaskModel>(tasksByChecklistId.Value)
                });
            }

            // This group is added after all the named ones and only when it has tasks, so an empty
            // task list gives an empty result.
            if (tasksByChecklistIds[Guid.Empty].Any())
            {
                checkListModels.Add(new CheckListModel
                {
                    CheckListId = Guid.Empty,
                    Name = "Без чеклиста",
                    Tasks = new ObservableCollection<TaskModel>(tasksByChecklistIds[Guid.Empty])
                });
            }

            return checkListModels;
        }

        public static IEnumerable<ContextModel> ConvertToContextModels(IEnumerable<ContextEntity> contexts)
        {
            if (contexts == null) throw new ArgumentNullException(nameof(contexts));

            // Deleted contexts are dropped. The two appended entries both have a null Id, so only
            // Name and the AllContexts flag tell them apart.
            var contextModels = contexts.Where(c => !c.Deleted).Select(c => new ContextModel
            {
                Id = c.Id,
                Name = c.Name,
            }).ToList();

            contextModels.Add(new ContextModel
            {
                Id = null,
                Name = "Без контекста"
            });
            contextModels.Add(new ContextModel
            {
                Id = null,
                Name = "Все контексты",
                AllContexts = true
            });

            return contextModels;
        }

        public static GeneratedTaskChangeInfo ConvertToServerTask(TaskModel task)
        {
            // A null, empty or whitespace-only answer is sent as an empty string, so Answer is
            // never null.
            return new GeneratedTaskChangeInfo
            {
                Answer = string.IsNullOrWhiteSpace(task.Answer) ? "" : task.Answer,
                Completed = task.Completed,
                SourceTaskId = task.Id
            };
        }
    }
}
