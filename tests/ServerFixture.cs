using System;
using System.Configuration;
using System.IO;
using LormeDor.Front.Plugins.MelvaRa;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.Front.Plugins.MelvaRa.Properties;
using LormeDor.MelvaRa.ApiClient;
using MelvaRaServer;
using Xunit;

namespace LormeDor.MelvaRa.Tests
{
    /// <summary>
    /// One server replacement, on the address of the plug-in's settings, and one CheckListService
    /// (GetInstance keeps its first instance for the whole process) over a fresh data folder.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string Url = "http://localhost:8088/";
        public const string Login = "manager";
        public const string Secret = "melvaRa-secret";

        public ServerFixture()
        {
            LoadApplicationSettings(typeof(CheckListHttpClient).Assembly.GetType("LormeDor.MelvaRa.ApiClient.Properties.Settings"));
            LoadApplicationSettings(typeof(Settings));
            var dataDirectory = Path.Combine(Path.GetTempPath(), "melvaRa-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dataDirectory);
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);

            Server = new CheckListServer(ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            Server.Start(Url);
            Service = CheckListService.GetInstance(new CredentialEntity { Login = Login, Password = Secret }, Settings.Default.ApiUrl, new LocalDbContext());
        }

        public CheckListServer Server { get; }

        public CheckListService Service { get; }

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>
        /// Mono reads application settings from the entry assembly's config file, and the test's
        /// AppDomain has no entry assembly: hand the settings the values of the test's own config,
        /// which is the plug-in's App.config.
        /// </summary>
        private static void LoadApplicationSettings(Type settingsType)
        {
            var settings = (ApplicationSettingsBase)settingsType.GetProperty("Default").GetValue(null);
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/" + settingsType.FullName);
            foreach (SettingElement element in section.Settings)
            {
                settings[element.Name] = Convert.ChangeType(element.Value.ValueXml.InnerText, settings.Properties[element.Name].PropertyType);
            }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
