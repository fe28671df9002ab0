using System;

namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Task generated for an employee; a task may have no checklist, no context and no times.
    /// </summary>
    public class TaskForEmployee
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Вопрос
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// Ответ на задание
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Статус является ли задача выполненной
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// Id контекста задачи
        /// </summary>
        public Guid? ContextId { get; set; }

        /// <summary>
        /// Id чек-листа
        /// </summary>
        public Guid? CheckListId { get; set; }

        /// <summary>
        /// Начало
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Окончание
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
