/*
 * Supplies one set of login credentials for the plugin, checks them against the server and caches
 * them in memory for later calls. GetCredentials reads the single stored row; if there is none it
 * opens a modal window on the shared WPF dispatcher. If the server rejects the stored pair, it
 * deletes every row and calls itself again, which then reaches the window. Entered credentials are
 * saved before they are returned, and closing the window without valid input throws to the caller.
 */
using System;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.View;
using LormeDor.Front.Plugins.MelvaRa.ViewModel;
using LormeDor.MelvaRa.ApiClient;
using Resto.Front.Api.V4;

namespace LormeDor.Front.Plugins.MelvaRa
{
    /// <summary>
    /// Provides user credential checks and receives new credentials via gui authentification window if needed.
    /// </summary>
    internal class CredentialsManager
    {
        private readonly LocalDbContext _db;
        private readonly CheckListHttpClient _httpClient;
        /// <summary>
        /// Set only after a pair has been loaded and checked or newly entered; once set, later
        /// calls return it without touching the database or the server.
        /// </summary>
        private CredentialEntity _cachedCredentials;

        public CredentialsManager(LocalDbContext db)
        {
            _db = db;
            _httpClient = new CheckListHttpClient(null);
        }

        /// <summary>
        /// Returns valid user credentials.
        /// </summary>
        public CredentialEntity GetCredentials()
        {
            if (_cachedCredentials != null) return _cachedCredentials;

            PluginContext.Log.Info("Retrieving credentials from db...");

            // SingleOrDefault throws if more than one row is stored, so the table has to hold zero
            // or one credential row.
            var credentials = _db.Credentials.SingleOrDefault();

            if (credentials == null)
            {
                PluginContext.Log.Info("Credentials not found, calling authorization window.");

                credentials = CreateAuthCredentials();
            }
            else if (!_httpClient.CheckCredentialsAsync(credentials.Login, credentials.Password).GetAwaiter().GetResult())
            {
                PluginContext.Log.Info("Credentials in db are invalid, deleting and calling authorization window.");

                DeleteAuthCredentials();

                // The delete leaves the table empty, so this nested call takes the first branch,
                // opens the authorization window and also sets the cache.
                credentials = GetCredentials();
            }

            _cachedCredentials = credentials;

            return _cachedCredentials;
        }

        private void DeleteAuthCredentials()
        {
            // Removes every credential row, not only the rejected one, which keeps the single-row
            // rule that SingleOrDefault depends on.
            _db.Credentials.RemoveRange(_db.Credentials);
            _db.SaveChanges();
        }

        /// <summary>
        /// Calls window for gui authentification, and returns valid credentials on success.
        /// </summary>
        /// <exception cref="Exception">Is thrown when window is aborted.</exception>
        private CredentialEntity CreateAuthCredentials()
        {
            CredentialEntity credentials = null;

            // Invoke blocks until the dialog closes, so credentials is filled in before the null
            // check below.
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    var viewModel = new ViewModelCredentialsWindow(_httpClient);
                    var window = new CredentialsWindow(viewModel);

                    window.ShowDialog();

                    credentials = viewModel.Credentials;
                }
            );

            if (credentials == null)
            {
                PluginContext.Log.Warn("User failed to enter valid credentials(closed auth window).");

                throw new Exception();
            }

            // AddOrUpdate matches on the entity key, so an existing key is updated rather than
            // added a second time.
            _db.Credentials.AddOrUpdate(credentials);
            _db.SaveChanges();

            return credentials;
        }
    }
}
