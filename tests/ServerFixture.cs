using System;
using System.IO;
using LormeDor.Front.Plugins.MelvaRa;
using LormeDor.Front.Plugins.MelvaRa.Core;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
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
            var dataDirectory = Path.Combine(Path.GetTempPath(), "melvaRa-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dataDirectory);
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);

            Server = new CheckListServer(ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            Server.Start(Url);
            Service = CheckListService.GetInstance(new CredentialEntity { Login = Login, Password = Secret }, Url, new LocalDbContext());
        }

        public CheckListServer Server { get; }

        public CheckListService Service { get; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
