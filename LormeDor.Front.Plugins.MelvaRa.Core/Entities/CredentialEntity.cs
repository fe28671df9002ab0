/*
 * Stored login and password, keyed by login, used to build the API client.
 */
using System.ComponentModel.DataAnnotations;

namespace LormeDor.Front.Plugins.MelvaRa.Core.Entities
{
    public class CredentialEntity
    {
        [Key]
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
