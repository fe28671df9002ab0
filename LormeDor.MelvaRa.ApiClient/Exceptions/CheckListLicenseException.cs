using System;

namespace LormeDor.MelvaRa.ApiClient.Exceptions
{
    /// <summary>
    /// Исключения, генерируемые при проблемах с лицензией melvaRa
    /// </summary>
    public class CheckListLicenseException : Exception
    {
        /// <summary>
        /// Carries only a message; no inner exception is kept.
        /// </summary>
        public CheckListLicenseException(string message)
            : base(message)
        {
        }
    }
}
