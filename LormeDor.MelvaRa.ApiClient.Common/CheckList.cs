using System;

namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Checklist template; a deleted template keeps its Id and is flagged rather than dropped from
    /// the list.
    /// </summary>
    public class CheckList{
        /// <summary>
        /// Id
        /// </summary>
        public virtual Guid Id { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name {get;set;}

        /// <summary>
        /// Удалён или нет
        /// </summary>
        public bool Deleted { get; set; }
    }
}
