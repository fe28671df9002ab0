using System;

namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Employee as sent in the common list; Pin is a string, so leading zeros in a PIN are kept.
    /// </summary>
    public class Employee{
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

        /// <summary>
        /// PIN
        /// </summary>
        public string Pin {get;set;}
    }
}
