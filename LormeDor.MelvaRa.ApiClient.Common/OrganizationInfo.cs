using System;

namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Organization the access token was issued for, with the flag of its checklist licence.
    /// </summary>
    public class OrganizationInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Есть ли у организации лицензия на чек-листы
        /// </summary>
        public bool ContainsCheckListLicense { get; set; }
    }
}
