/*
 * Holds an access token together with its organization info as settable properties.
 */
namespace LormeDor.MelvaRa.ApiClient.Common
{
    public class AuthInfo {
        public string AccessToken { get; set; }

        public OrganizationInfo OrganizationInfo { get; set; }
    }
}
