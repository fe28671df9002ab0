/*
 * Preconfigures HttpClient with a base address and a timeout from application settings. It also
 * offers a credential check against the auth endpoint. A 200 response with a licensed organization
 * returns true, and 400 returns false. Other statuses throw ServerUnavailableException, and a 200
 * without a check-list license throws CheckListLicenseException. CheckListApiClient sends all its
 * requests through this class.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LormeDor.MelvaRa.ApiClient.Common;
using LormeDor.MelvaRa.ApiClient.Exceptions;
using LormeDor.MelvaRa.ApiClient.Properties;
using Newtonsoft.Json;

namespace LormeDor.MelvaRa.ApiClient
{
    /// <summary>
    /// Клиент для запроса данных с сервера melvaRa.
    /// </summary>
    public class CheckListHttpClient : HttpClient
    {
        public CheckListHttpClient(string baseAddress = null)
        {
            // A null baseAddress falls back to Settings.Default.ServerUrl; an unparsable string
            // makes the Uri constructor throw.
            BaseAddress = baseAddress == null ? new Uri(Settings.Default.ServerUrl) : new Uri(baseAddress);
            // Settings gives whole seconds, 15 by default.
            Timeout = TimeSpan.FromSeconds(Settings.Default.TimeoutInSeconds);
        }

        /// <summary>
        /// Проверяет корректность введённых данных авторизации.
        /// </summary>
        /// <param name="login">Имя пользователя.</param>
        /// <param name="password">Пароль.</param>
        /// <returns>Возвращает статус завершения.</returns>
        public async Task<bool> CheckCredentialsAsync(string login, string password)
        {
            if (login == null)
                throw new ArgumentNullException("login");
            if (password == null)
                throw new ArgumentNullException("password");
            // Формируется тело запроса.
            HttpResponseMessage response = await PostAsync("/api/0/auth/access_token",
                                                           new FormUrlEncodedContent(new Dictionary<string, string>
                                                           {
                                                               { "user_login", login },
                                                               { "user_secret", password }
                                                           }))
                                               .ConfigureAwait(false);
            // Every status above 100 other than 400 and 200 throws, so 401 or 503, for example,
            // surface as ServerUnavailableException with the response attached.
            if (response.StatusCode > HttpStatusCode.Continue &&
                response.StatusCode != HttpStatusCode.BadRequest &&
                response.StatusCode != HttpStatusCode.OK)
                throw new ServerUnavailableException("MelvaRa server is unavailable", response);

            // Only 200 reaches this branch, since other success codes were rejected above.
            if (response.IsSuccessStatusCode)
            {
                AuthInfo checkoutResult =
                    JsonConvert.DeserializeObject<AuthInfo>(
                        await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                OrganizationInfo info = checkoutResult.OrganizationInfo;
                // Valid credentials without the license throw instead of returning false.
                if (!info.ContainsCheckListLicense)
                {
                    throw new CheckListLicenseException(
                        string.Format("{0} don't have melvaRa license", login));
                }
            }

            // False only for 400, read as rejected credentials; true for 200.
            return !(response.StatusCode == HttpStatusCode.BadRequest);
        }
    }
}
