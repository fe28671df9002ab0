/*
 * Integration tests check that the shared service copies the server's employees, check lists and
 * contexts into memory and into the local database. They also check that a later sync merges
 * server-side edits by id and stores the new revision, and that syncing while the server is
 * stopped throws. All tests use one fixture's server and service, so data edits persist for other
 * tests in the collection. Server data is read and changed only under a lock on it.
 */
using System;
using System.Linq;
using System.Net.Http;
using LormeDor.Front.Plugins.MelvaRa;
using LormeDor.MelvaRa.ApiClient.Common;
using MelvaRaServer;
using Xunit;

namespace LormeDor.MelvaRa.Tests
{
    [Collection("server")]
    public class SynchronizationTests
    {
        private readonly ServerFixture _fixture;

        public SynchronizationTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ServiceAndStoreHoldTheServersNomenclature()
        {
            var data = _fixture.Server.Data;
            var service = _fixture.Service;
            lock (data)
            {
                // Concatenating id, name and pin and then sorting matches each record while
                // letting the server and the service list them in different orders.
                Assert.Equal(data.Employees.Select(e => e.Value.Id + e.Value.Name + e.Value.Pin).OrderBy(s => s),
                    service.Employees.Select(e => e.Id + e.Name + e.Pin).OrderBy(s => s));
                Assert.Equal(data.CheckLists.Select(c => c.Value.Id).OrderBy(i => i), service.CheckLists.Select(c => c.Id).OrderBy(i => i));
                Assert.Equal(data.Contexts.Select(c => c.Value.Id).OrderBy(i => i), service.Contexts.Select(c => c.Id).OrderBy(i => i));
            }

            using (var db = new LocalDbContext())
            {
                // ToArray loads the rows before the string concatenation, and this side compares
                // only id and name, not pin.
                Assert.Equal(service.Employees.Select(e => e.Id + e.Name).OrderBy(s => s), db.Employees.ToArray().Select(e => e.Id + e.Name).OrderBy(s => s));
                Assert.Equal(service.CheckLists.Count(), db.CheckLists.Count());
                Assert.Equal(service.Contexts.Count(), db.Contexts.Count());
                // A revision of at least 1 shows that a sync has stored a revision.
                Assert.True(db.DbRevisions.Single().Revision >= 1);
            }
        }

        [Fact]
        public void LaterSyncMergesChangesByIdAndStoresTheNewRevision()
        {
            var data = _fixture.Server.Data;
            var added = new Employee { Id = Guid.NewGuid(), Name = "Новый сотрудник", Pin = "4444" };
            // Each edited record is tagged with revision 2, and the last assertion expects this
            // value as the stored database revision.
            const int revision = 2;
            Guid renamedId, deletedContextId;
            lock (data)
            {
                var renamed = data.Employees.First();
                renamed.Value.Name = "Анна Иванова";
                renamed.Revision = revision;
                renamedId = renamed.Value.Id;
                data.Employees.Add(new Versioned<Employee> { Revision = revision, Value = added });
                var context = data.Contexts.Last();
                // The context is flagged as deleted rather than removed, so it is still expected
                // to be found, with Deleted set to true.
                context.Value.Deleted = true;
                context.Revision = revision;
                deletedContextId = context.Value.Id;
            }

            _fixture.Service.SynchronizeNomenclatureWithServer();

            var service = _fixture.Service;
            Assert.Equal("Анна Иванова", service.Employees.Single(e => e.Id == renamedId).Name);
            Assert.Contains(service.Employees, e => e.Id == added.Id && e.Pin == "4444");
            Assert.True(service.Contexts.Single(c => c.Id == deletedContextId).Deleted);
            // Check lists are left untouched, so two are expected after the sync.
            Assert.Equal(2, service.CheckLists.Count());
            using (var db = new LocalDbContext())
            {
                Assert.Equal(service.Employees.Count(), db.Employees.Count());
                Assert.Equal("Анна Иванова", db.Employees.Single(e => e.Id == renamedId).Name);
                Assert.True(db.Contexts.Single(c => c.Id == deletedContextId).Deleted);
                Assert.Equal(revision, db.DbRevisions.Single().Revision);
            }
        }

        [Fact]
        public void SyncWithTheServerDownThrows()
        {
            _fixture.Server.Stop();
            try
            {
                Assert.Throws<HttpRequestException>(() => _fixture.Service.SynchronizeNomenclatureWithServer());
            }
            finally
            {
                // The restart runs in finally, so other tests in the collection can still reach
                // the server if the assertion fails.
                _fixture.Server.Start(ServerFixture.Url);
            }
        }
    }
}
