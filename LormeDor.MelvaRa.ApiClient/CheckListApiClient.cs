/*
 * Wraps the check-list server's HTTP endpoints for a single login. Construction posts the
 * credentials and blocks until it has an access token and organization id. Every request then puts
 * that token and id in the query string. A one-shot timer logs in again after 20 minutes and
 * re-arms itself, so _token is replaced in the background while request methods read it. Responses
 * are checked with EnsureSuccessStatusCode and read from JSON with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LormeDor.MelvaRa.ApiClient.Common;
using Newtonsoft.Json;

namespace LormeDor.MelvaRa.ApiClient
{
    public class CheckListApiClient : ICheckListApiClient
    {
        private readonly CheckListHttpClient _httpClient;
        private readonly string _login;
        private readonly Guid _organizationId;
        private readonly string _password;

        /// <summary>
        /// Created with period Timeout.Infinite, so it fires once per arming; UpdateTokenCallback
        /// re-arms it with Change.
        /// </summary>
        private readonly Timer _tokenUpdateTimer;

        /// <summary>
        /// Written by UpdateTokenCallback on a thread-pool thread; each request uses whatever value
        /// it reads while building its URL.
        /// </summary>
        private string _token;

        public CheckListApiClient(string login, string password)
        {
            _login = login;
            _password = password;
            _httpClient = new CheckListHttpClient();

            // Blocking on .Result wraps any login failure, such as a non-success status or a
            // network error, in an AggregateException, so construction fails and no instance is
            // returned.
            var authInfo = GetAuthInfo().Result;

            _token = authInfo.AccessToken;
            // Fixed for the life of the instance; later refreshes replace only the token.
            _organizationId = authInfo.OrganizationInfo.Id;

            // A due time of 1,200,000 ms is 20 minutes; the infinite period makes this a single
            // firing.
            _tokenUpdateTimer = new Timer(UpdateTokenCallback, null, 1200000, Timeout.Infinite);
        }

        /// <summary>
        /// Same as the other constructor, but CheckListHttpClient uses baseAddress instead of
        /// Settings.ServerUrl when it is not null.
        /// </summary>
        public CheckListApiClient(string login, string password, string baseAddress)
        {
            _login = login;
            _password = password;
            _httpClient = new CheckListHttpClient(baseAddress);

            var authInfo = GetAuthInfo().Result;

            _token = authInfo.AccessToken;
            _organizationId = authInfo.OrganizationInfo.Id;

            _tokenUpdateTimer = new Timer(UpdateTokenCallback, null, 1200000, Timeout.Infinite);
        }

        public async Task<CommonNomenclature> GetCommonNomenclatureAsync(int revision = 0)
        {
            // For revision 0 the query reads ?access_token=<token>&revision=0&org_id=<guid>, with
            // the Guid in its default hyphenated form.
            HttpResponseMessage response = await _httpClient.GetAsync("/api/0/common/get_nomenclature" +
                                                                      string.Format(
                                                                          "?access_token={0}", _token) +
                                                                      string.Format("&revision={0}",
                                                                          revision) +
                                                                      string.Format("&org_id={0}",
                                                                          _organizationId))
                                                            .ConfigureAwait(false);
            // Throws HttpRequestException on a non-success status before the body is read.
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<CommonNomenclature>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        public async Task<CheckListNomenclature> GetCheckListNomenclatureAsync(int revision = 0)
        {
            // Same query layout as the common nomenclature call, against the check_list path.
            HttpResponseMessage response = await _httpClient.GetAsync("/api/0/check_list/get_nomenclature"
                                                                      +
                                                                      string.Format(
                                                                          "?access_token={0}", _token) +
                                                                      string.Format("&revision={0}",
                                                                          revision) +
                                                                      string.Format("&org_id={0}",
                                                                          _organizationId))
                                                            .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<CheckListNomenclature>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        public async Task<TaskForEmployee> UpdateTaskAsync(GeneratedTaskChangeInfo task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            // The task goes as a JSON body, while the token and organization id still travel in
            // the query string.
            var serializedTask = JsonConvert.SerializeObject(task);

            HttpResponseMessage response = await _httpClient.PostAsync(
                string.Format("/api/0/check_list/change_task?access_token={0}&org_id={1}", _token, _organizationId),
                new StringContent(serializedTask, Encoding.UTF8, "application/json")).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<TaskForEmployee>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Makes two sequential GETs and returns the active task list from the second one, not any
        /// result of the generation call.
        /// </summary>
        public async Task<IEnumerable<TaskForEmployee>> GenerateTasksForEmployee(string pinOfEmployee)
        {
            // The PIN is escaped with Uri.EscapeDataString in both URLs, so characters such as &
            // or = cannot break the query.
            if (pinOfEmployee == null)
                throw new ArgumentNullException("pinOfEmployee");

            //generating
            HttpResponseMessage generationResponse =
                await _httpClient.GetAsync("/api/0/check_list/generate_tasks_for_employee" +
                                           string.Format("?access_token={0}", _token) +
                                           string.Format("&pin_code={0}", Uri.EscapeDataString(pinOfEmployee)) +
                                           string.Format("&org_id={0}", _organizationId))
                                 .ConfigureAwait(false);
            // If generation fails, this throws and the active tasks are never requested.
            generationResponse.EnsureSuccessStatusCode();

            //receiving
            HttpResponseMessage response =
                await _httpClient.GetAsync("/api/0/check_list/get_employee_active_tasks" +
                                           string.Format("?access_token={0}", _token) +
                                           string.Format("&pin_code={0}", Uri.EscapeDataString(pinOfEmployee)) +
                                           string.Format("&org_id={0}", _organizationId))
                                 .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();


            // Read as an array and returned through the IEnumerable interface.
            return JsonConvert.DeserializeObject<TaskForEmployee[]>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Shared by both constructors and the refresh timer; a null login or password is sent as
        /// an empty form field rather than throwing.
        /// </summary>
        private async Task<AuthInfo> GetAuthInfo()
        {
            HttpResponseMessage response =
                await _httpClient.PostAsync(
                    "/api/0/auth/access_token",
                    new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "user_login", _login ?? string.Empty },
                        { "user_secret", _password ?? string.Empty }
                    }))
                                 .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<AuthInfo>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Runs on a thread-pool thread and blocks on the login request until it finishes.
        /// </summary>
        private void UpdateTokenCallback(object state)
        {
            try
            {
                AuthInfo authInfo = GetAuthInfo().Result;
                _token = authInfo.AccessToken;

                // On success, schedules the next refresh 20 minutes out.
                _tokenUpdateTimer.Change(1200000, Timeout.Infinite);
            }
            catch (AggregateException)
            {
                // Because .Result wraps failures in an AggregateException, failed refreshes land
                // here and are retried after 30 seconds, keeping the old token until then.
                _tokenUpdateTimer.Change(30000, Timeout.Infinite);
            }
            catch (HttpRequestException)
            {
                _tokenUpdateTimer.Change(30000, Timeout.Infinite);
            }
        }
    }
}
