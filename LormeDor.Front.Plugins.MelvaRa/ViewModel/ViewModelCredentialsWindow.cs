/*
 * View model behind the login dialog. It checks a login and password with the server through the
 * supplied HTTP client and reports progress and errors in Message. AuthorizeCommand wraps
 * Authorize with CanAuthorize as its guard. A valid pair is stored in Credentials before
 * ClosingRequest is raised; after any failure Credentials stays null, which is how
 * CredentialsManager tells the two outcomes apart.
 */
using System.Net.Http;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.Helpers;
using LormeDor.MelvaRa.ApiClient;
using LormeDor.MelvaRa.ApiClient.Exceptions;

namespace LormeDor.Front.Plugins.MelvaRa.ViewModel
{
    public class ViewModelCredentialsWindow
        : ViewModelBase
    {
        private readonly CheckListHttpClient _httpClient;
        private readonly ICommand _authCommand;

        private string _login;
        private string _message;

        /// <summary>
        /// Stays null until a pair passes the server check.
        /// </summary>
        public CredentialEntity Credentials { get; private set; }

        public ViewModelCredentialsWindow(CheckListHttpClient httpCheckListClient)
        {
            _httpClient = httpCheckListClient;

            _authCommand = new RelayCommand(Authorize, CanAuthorize);
        }

        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                if (value == _login) return;
                _login = value;
                OnPropertyChanged();
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (value == _message) return;
                _message = value;
                OnPropertyChanged();
            }
        }

        public ICommand AuthorizeCommand
        {
            get
            {
                return _authCommand;
            }
        }

        /// <summary>
        /// Besides returning an answer, this sets Message when the login is empty, so each
        /// availability check can change the text shown.
        /// </summary>
        private bool CanAuthorize(object o = null)
        {
            if (string.IsNullOrEmpty(Login))
            {
                Message = "Введите логин";
                return false;
            }

            return true;
        }

        private void Authorize(object parameter)
        {
            // The command parameter has to be the PasswordBox itself, because its Password is read
            // directly; any other parameter makes the cast throw.
            var password = ((PasswordBox)parameter).Password;

            if (string.IsNullOrEmpty(password))
            {
                Message = "Введите пароль";
                return;
            }

            Message = "Проверяем учетные данные...";

            var credentials = new CredentialEntity
            {
                Login = Login,
                Password = password
            };

            bool credentialsAreValid;

            try
            {
                // Blocks until the server answers. Connection, availability and licence failures
                // become messages and keep the dialog open; other exceptions propagate.
                credentialsAreValid = _httpClient.CheckCredentialsAsync(credentials.Login, credentials.Password).GetAwaiter().GetResult();
            }
            catch (HttpRequestException)
            {
                Message = "Ошибка соединения с сервером";
                return;
            }
            catch (ServerUnavailableException)
            {
                Message = "Удаленный сервер временно недоступен";
                return;
            }
            catch (CheckListLicenseException)
            {
                Message = "У пользователя нет лицензии melvaRa";
                return;
            }

            // Only a confirmed pair is stored and closes the dialog; a false answer leaves the
            // window open with an error message.
            if (credentialsAreValid)
            {
                Credentials = credentials;

                OnClosingRequest();

                return;
            }

            Message = "Введены неверные учетные данные";
        }
    }
}
