/*
 * Plugin entry point: starts a separate STA thread that runs a WPF Application, adds a button to
 * the host, and opens the local database and the credential manager. Pressing the button runs
 * CheckListInit. It gets credentials, creates or resynchronizes the shared CheckListService, asks
 * for an employee PIN and opens MainWindow through Application.Current.Dispatcher. Dispose shuts
 * the UI thread down before it releases the button and the database.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.Properties;
using LormeDor.Front.Plugins.MelvaRa.View;
using Resto.Front.Api.V4;
using Resto.Front.Api.V4.Attributes;
using Resto.Front.Api.V4.Data.View;
using Resto.Front.Api.V4.UI;

namespace LormeDor.Front.Plugins.MelvaRa
{
    [PluginLicenseModuleId(36020501)]
    public sealed class Plugin : IFrontPlugin
    {
        private readonly CredentialsManager _credentialsManager;
        private readonly LocalDbContext _db;
        private readonly CompositeDisposable _subscriptions;

        /// <summary>
        /// Created on the first press that succeeds and kept for later presses, which only
        /// resynchronize it.
        /// </summary>
        private CheckListService _checkListService;

        public Plugin()
        {
            // Has to run first, because windows are later created through Application.Current; the
            // call returns only after the WPF application has started.
            InitializeUiDispatcher(PluginContext.Operations.GetHostTerminalCultureInfo());
            var button = new Button("melvaRa", CheckListInit);

            _subscriptions = new CompositeDisposable
            {
                PluginContext.Integration.AddButton(button),
            };

            // Points the AppDomain's DataDirectory at the host's plugin storage folder before the
            // context is created.
            AppDomain.CurrentDomain.SetData("DataDirectory", PluginContext.Integration.GetDataStorageDirectoryPath());

            _db = new LocalDbContext();
            _credentialsManager = new CredentialsManager(_db);

            // This handler only logs; it cannot stop the process from terminating.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            PluginContext.Log.Error("Unhandled exception", (Exception)e.ExceptionObject);
        }

        public void Dispose()
        {
            ShutdownUiDispatcher();
            _subscriptions.Dispose();
            _db.Dispose();
        }

        private void CheckListInit(IViewManager viewManager, IReceiptPrinter printer, IProgressBar progressBar)
        {
            progressBar.ChangeMessage("Проверяем учетные данные..");

            CredentialEntity credentials;
            IInputResult pinInput;

            try
            {
                credentials = _credentialsManager.GetCredentials();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("Ошибка при доступе к учетным данным", ex);

                // Logging then rethrowing passes the failure back to the host, including a closed
                // authorization window.
                throw;
            }

            progressBar.ChangeMessage("Инициализация клиента...");
            // TryInitializeService returns true when the server could not be reached; the error
            // has already been shown, so the action ends here.
            if (TryInitializeService(credentials)) return;

            pinInput = viewManager.ShowInputPopup("Введите пин код melvaRa", InputTypes.Numpad, null);

            if (pinInput == null) return;

            var pin = ((INumberInputResult)pinInput).Number.ToString();

            var employeeEntity = _checkListService.Employees.FirstOrDefault(e => e.Pin == pin);

            if (employeeEntity == null)
            {
                PluginContext.Operations.AddErrorMessage("Сотрудник с данным пин кодом не найден", "melvaRa");
                PluginContext.Log.Error("EmployeeEntity with entered pin not found");

                return;
            }

            // A deleted employee can still be found by PIN, so this check is what keeps them out
            // of the main window.
            if (employeeEntity.Deleted)
            {
                PluginContext.Operations.AddErrorMessage("Сотрудник удален в melvaRa", "melvaRa");

                return;
            }

            progressBar.ChangeMessage("Запускаем melvaRa...");
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    try
                    {
                        // Only an AggregateException from building or showing the window is turned
                        // into a user message.
                        var window = new MainWindow(employeeEntity, _checkListService);

                        Application.Current.MainWindow = window;
                        window.Show();
                    }
                    catch (AggregateException)
                    {
                        PluginContext.Operations.AddErrorMessage("Ошибка связи с сервером.", "melvaRa");
                    }
                }
            );
        }

        /// <summary>
        /// Returns true on failure, not on success. A connection failure during creation or
        /// resynchronization shows an error, logs it and returns true; any other exception
        /// propagates.
        /// </summary>
        private bool TryInitializeService(CredentialEntity credentials)
        {
            if (_checkListService == null)
            {
                try
                {
                    // If this throws, the field stays null, so the next press tries to create the
                    // service again.
                    _checkListService = CheckListService.GetInstance(credentials, Settings.Default.ApiUrl, _db);
                }
                catch (Exception ex) when (ex is AggregateException || ex is HttpRequestException)
                {
                    PluginContext.Operations.AddErrorMessage("Отсутствует связь с сервером.", "MelvaRa");
                    PluginContext.Log.Error("Initialization of services failed", ex);

                    return true;
                }
            }
            else
            {
                try
                {
                    _checkListService.SynchronizeNomenclatureWithServer();
                }
                catch (Exception ex) when (ex is AggregateException || ex is HttpRequestException)
                {
                    PluginContext.Operations.AddErrorMessage("Отсутствует связь с сервером.", "MelvaRa");
                    PluginContext.Log.Error("Synchronization failed", ex);

                    return true;
                }
            }

            return false;
        }

        private static void InitializeUiDispatcher(CultureInfo uiCulture)
        {
            // The signal holds the constructor back until Startup fires on the new thread, so
            // Application.Current is ready once this block ends.
            using (var uiThreadStartedSignal = new ManualResetEvent(false))
            {
                var uiThreadStarter = new Thread(() =>
                {
                    // OnExplicitShutdown keeps the application and its thread running after
                    // windows close, until Dispose shuts the dispatcher down.
                    var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

                    StartupEventHandler startupHandler = null;
                    startupHandler = (s, e) =>
                    {
                        uiThreadStartedSignal.Set();
                        app.Startup -= startupHandler;
                    };

                    app.Startup += startupHandler;

                    app.Run();
                })
                {
                    CurrentUICulture = uiCulture,
                };

                uiThreadStarter.SetApartmentState(ApartmentState.STA);
                uiThreadStarter.Start();

                uiThreadStartedSignal.WaitOne();
            }

            Application.Current.Dispatcher.UnhandledException += HandleUiDispatcherException;
        }

        private static void HandleUiDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            PluginContext.Log.Error("Unhandled exception in app dispatcher", e.Exception);
            // Every dispatcher exception is logged and marked handled, so the UI thread keeps
            // running.
            if (e.Handled)
            {
                return;
            }

            e.Handled = true;
        }

        private static void ShutdownUiDispatcher()
        {
            if (Application.Current == null)
            {
                return;
            }

            // Stopping the dispatcher lets app.Run return; Join makes Dispose wait until the UI
            // thread has ended.
            Application.Current.Dispatcher.InvokeShutdown();
            Application.Current.Dispatcher.Thread.Join();
        }
    }
}
