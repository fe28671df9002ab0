using System;

namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Task context; deleted entries stay in the list with the Deleted flag set.
    /// </summary>
    public class Context{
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
