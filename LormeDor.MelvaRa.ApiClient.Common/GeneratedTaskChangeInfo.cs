using System;
namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Change sent for a generated task: the answer text and completion flag, tied to the source
    /// task by SourceTaskId.
    /// </summary>
    public class GeneratedTaskChangeInfo
    {
        /// <summary>
        /// Ответ на задание
        /// </summary>
        public string Answer {get;set;}

        /// <summary>
        /// Статус является ли задача выполненной
        /// </summary>
        public bool Completed {get;set;}

        /// <summary>
        /// Id исходной задачи
        /// </summary>
        public Guid SourceTaskId {get;set;}
    }
}
