// Stand-in for the host's plug-in API (the host program is not available): only the members the
// plug-in calls, with plain behaviour: log lines and error messages go to the console, the data
// folder is a folder on disk, buttons are kept in a list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Resto.Front.Api.V4.UI;

namespace Resto.Front.Api.V4
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static ILog Log { get; } = new ConsoleLog();
        public static IOperationService Operations { get; } = new ConsoleOperationService();
        public static IIntegrationService Integration { get; } = new IntegrationService();
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception = null);
    }

    public interface IOperationService
    {
        CultureInfo GetHostTerminalCultureInfo();
        void AddErrorMessage(string message, string source);
    }

    public interface IIntegrationService
    {
        IDisposable AddButton(Button button);
        string GetDataStorageDirectoryPath();
    }

    public class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message, Exception exception = null) =>
            Console.WriteLine("ERROR " + message + (exception == null ? "" : ": " + exception));
    }

    public class ConsoleOperationService : IOperationService
    {
        public CultureInfo GetHostTerminalCultureInfo() => CultureInfo.CurrentUICulture;

        public void AddErrorMessage(string message, string source) => Console.WriteLine("[" + source + "] " + message);
    }

    /// <summary>
    /// Keeps the added buttons until their handle is disposed; the data folder lies under the
    /// system's application data folder.
    /// </summary>
    public class IntegrationService : IIntegrationService
    {
        public List<Button> Buttons { get; } = new List<Button>();

        public IDisposable AddButton(Button button)
        {
            Buttons.Add(button);
            return new Removal(() => Buttons.Remove(button));
        }

        public string GetDataStorageDirectoryPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Resto.Front.Plugins");
            Directory.CreateDirectory(path);
            return path;
        }

        private sealed class Removal : IDisposable
        {
            private readonly Action _remove;

            public Removal(Action remove) => _remove = remove;

            public void Dispose() => _remove();
        }
    }
}
