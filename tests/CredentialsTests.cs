/*
 * Tests how credentials are checked against the CheckListServer replacement that ServerFixture
 * starts. A known account passes the login step and is then refused because the replacement
 * reports no checklist licence. An unreachable address makes the check throw. A second, bare
 * listener records request addresses to show that credentials travel only in the request body.
 * Stored credentials are checked again on the server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LormeDor.Front.Plugins.MelvaRa;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.MelvaRa.ApiClient;
using LormeDor.MelvaRa.ApiClient.Exceptions;
using Xunit;

namespace LormeDor.MelvaRa.Tests
{
    /// <summary>
    /// Sharing the "server" collection gives these tests the one ServerFixture, and xUnit does not
    /// run them in parallel with MainWindowTests, which stops and restarts the same server.
    /// </summary>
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
                // A wrong secret gets a 400 answer, which the check turns into false rather than
                // an exception.
                Assert.False(client.CheckCredentialsAsync(ServerFixture.Login, "wrong").GetAwaiter().GetResult());
                // a known account passes the credentials, and the licence check refuses it
                Assert.Throws<CheckListLicenseException>(
                    () => client.CheckCredentialsAsync(ServerFixture.Login, ServerFixture.Secret).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void CredentialsCheckWithTheServerUnreachableThrows()
        {
            // Nothing listens on port 1, so the connection fails; GetResult rethrows the
            // HttpRequestException itself, not wrapped in an AggregateException as Result or Wait
            // would.
            using (var client = new CheckListHttpClient("http://localhost:1/"))
            {
                Assert.Throws<HttpRequestException>(
                    () => client.CheckCredentialsAsync(ServerFixture.Login, ServerFixture.Secret).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void CredentialsTravelInTheRequestBodyNotInTheAddress()
        {
            // Port 8089 keeps this listener clear of the fixture's server on 8088.
            const string url = "http://localhost:8089/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var addresses = new List<string>();
                var answering = Task.Run(() =>
                {
                    // Exactly two requests are expected, one from CheckCredentialsAsync and one
                    // from the CheckListApiClient constructor; if either sent none, GetContext
                    // would block and the Wait below would never return.
                    for (var i = 0; i < 2; i++)
                    {
                        var context = listener.GetContext();
                        // RawUrl includes the query string, so the comparison below fails if login
                        // or secret were put into the address.
                        addresses.Add(context.Request.RawUrl);
                        context.Response.StatusCode = 400;
                        context.Response.Close();
                    }
                });

                using (var client = new CheckListHttpClient(url))
                {
                    Assert.False(client.CheckCredentialsAsync(ServerFixture.Login, ServerFixture.Secret).GetAwaiter().GetResult());
                }

                Assert.Throws<AggregateException>(() => new CheckListApiClient(ServerFixture.Login, ServerFixture.Secret, url));
                // Waiting first makes sure both addresses are in the list before it is read.
                answering.Wait();
                Assert.Equal(new[] { "/api/0/auth/access_token", "/api/0/auth/access_token" }, addresses);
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
                    // The row holds credentials the server accepts, so the licence refusal must
                    // surface here; a stored row alone does not make them pass.
                    Assert.Throws<CheckListLicenseException>(() => new CredentialsManager(db).GetCredentials());
                }
                finally
                {
                    // This runs even when the assertion fails and removes every credential row, so
                    // the added row does not stay for later tests.
                    db.Credentials.RemoveRange(db.Credentials);
                    db.SaveChanges();
                }
            }
        }
    }
}
