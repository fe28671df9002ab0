using System;
using System.Net.Http;
using LormeDor.Front.Plugins.MelvaRa;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.MelvaRa.ApiClient;
using LormeDor.MelvaRa.ApiClient.Exceptions;
using Xunit;

namespace LormeDor.MelvaRa.Tests
{
    [Collection("server")]
    public class CredentialsTests
    {
        public CredentialsTests(ServerFixture fixture)
        {
        }

        [Fact]
        public void CredentialsCheckReadsTheServersAnswer()
        {
            using (var client = new CheckListHttpClient())
            {
                Assert.False(client.CheckCredentialsAsync(ServerFixture.Login, "wrong").GetAwaiter().GetResult());
                // a known account passes the credentials, and the licence check refuses it
                Assert.Throws<CheckListLicenseException>(
                    () => client.CheckCredentialsAsync(ServerFixture.Login, ServerFixture.Secret).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void CredentialsCheckWithTheServerUnreachableThrows()
        {
            using (var client = new CheckListHttpClient("http://localhost:1/"))
            {
                Assert.Throws<HttpRequestException>(
                    () => client.CheckCredentialsAsync(ServerFixture.Login, ServerFixture.Secret).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void ApiClientWithAWrongSecretFails()
        {
            var exception = Assert.Throws<AggregateException>(() => new CheckListApiClient(ServerFixture.Login, "wrong", ServerFixture.Url));
            Assert.IsType<HttpRequestException>(exception.InnerException);
        }

        [Fact]
        public void StoredCredentialsAreCheckedAgainOnTheServer()
        {
            using (var db = new LocalDbContext())
            {
                db.Credentials.Add(new CredentialEntity { Login = ServerFixture.Login, Password = ServerFixture.Secret });
                db.SaveChanges();
                try
                {
                    Assert.Throws<CheckListLicenseException>(() => new CredentialsManager(db).GetCredentials());
                }
                finally
                {
                    db.Credentials.RemoveRange(db.Credentials);
                    db.SaveChanges();
                }
            }
        }
    }
}
