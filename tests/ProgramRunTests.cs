using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// RemoteHandler's refresh timer is static: tests that sign in must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanguageFolderCleaner.Tests
{
    public class ProgramRunTests
    {
        [Fact]
        public void MergeRun_MovesTopLevelTranslatedFoldersIntoStockFolders()
        {
            using var stub = new StubServer();

            string output = StubServer.RunProgram(stub.Url, "admin", "admin-password");

            Assert.Contains("Skipping archive.example: Disabled.", output);
            Assert.Contains("Processing complete: 2 domains successfully completed, 0 domains could not be processed", output);
            using var handler = new RemoteHandler(stub.Url, "admin", "admin-password");
            handler.Validate();
            Assert.Equal(
                "Deleted Items:3,14|Drafts:4|Inbox:1,2,11,12|Junk E-mail:5|Projects:16|Projects\\Entwürfe:17|Recipes:15|Sent Items:6,13"
                + "|shared by old@archive.example Gelöschte Elemente:9",
                Describe(handler, "jan@example.com"));
            Assert.Equal("Deleted Items:|Drafts:3,4|Inbox:1|Junk E-mail:5|Sent Items:2", Describe(handler, "maria@example.com"));
            Assert.Equal("Deleted Items:|Drafts:|Inbox:1|Junk E-mail:|Sent Items:2,7,8", Describe(handler, "lars@example.org"));
            // This account keeps Gelöschte Elemente:9 because its domain is disabled and was
            // skipped.
            Assert.Equal("Deleted Items:|Drafts:|Gelöschte Elemente:9|Inbox:1|Junk E-mail:|Sent Items:", Describe(handler, "old@archive.example"));
        }

        [Fact]
        public void SignIn_RefusesNonAdminThreeTimesThenAborts()
        {
            using var stub = new StubServer();

            string output = StubServer.RunProgram(
                stub.Url, "jan@example.com", "jan-password",
                stub.Url, "jan@example.com", "jan-password",
                stub.Url, "jan@example.com", "jan-password");

            // Exactly three refusals: one for each credential triple, and the program asks no
            // fourth time.
            Assert.Equal(3, Regex.Matches(output, Regex.Escape("Insufficient permissions. System admin credentials are required.")).Count);
            Assert.Contains("Too many failures. Aborting utility.", output);
            // No domain work starts after the abort.
            Assert.DoesNotContain("Getting domains...", output);
        }

        [Fact]
        public void RefreshTimer_ReplacesAdminTokenAndAdminCallsGoOn()
        {
            using var stub = new StubServer();
            using var handler = new RemoteHandler(stub.Url, "admin", "admin-password");
            handler.Validate();
            // Reflection reads the private static refreshTimer and clientLocker and the private
            // instance field client, so renaming any of them breaks this test.
            var timer = (System.Timers.Timer)typeof(RemoteHandler).GetField("refreshTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object clientLocker = typeof(RemoteHandler).GetField("clientLocker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var client = (HttpClient)typeof(RemoteHandler).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
            // The header's Parameter is the bearer token, without the scheme.
            string firstToken = client.DefaultRequestHeaders.Authorization.Parameter;

            try
            {
                // Once: refreshes piling up at this interval would starve the thread pool.
                timer.AutoReset = false;
                // 500 ms lets the refresh fire well inside the 10 second wait below.
                timer.Interval = 500;
                bool replaced = SpinWait.SpinUntil(() =>
                {
                    // Holding clientLocker during the read keeps it from overlapping any other
                    // code that holds that lock.
                    lock (clientLocker)
                    {
                        return client.DefaultRequestHeaders.Authorization.Parameter != firstToken;
                    }
                }, TimeSpan.FromSeconds(10));
                Assert.True(replaced, "The admin token was not refreshed.");
            }
            finally
            {
                // The timer is static and outlives this handler, so it is set back to a repeating
                // 10-minute interval for any later test.
                timer.Stop();
                timer.AutoReset = true;
                timer.Interval = TimeSpan.FromMinutes(10).TotalMilliseconds;
            }

            // The stand-in no longer takes the first token, so this goes through on the new one.
            Assert.Equal(3, handler.GetDomains().Length);
        }

        [Fact]
        public void GetUsers_UnknownDomain_ThrowsServerMessage()
        {
            using var stub = new StubServer();
            using var handler = new RemoteHandler(stub.Url, "admin", "admin-password");
            handler.Validate();

            Exception ex = Assert.Throws<Exception>(() => handler.GetUsers("nowhere.example"));
            Assert.Equal("Unknown domain: nowhere.example", ex.Message);
        }

        [Fact]
        public void MessageCalls_ServerRejectsUnknownFolder_Throw()
        {
            using var stub = new StubServer();
            using var handler = new RemoteHandler(stub.Url, "admin", "admin-password");
            handler.Validate();
            string token = handler.ImpersonateUser("maria@example.com");

            Assert.ThrowsAny<Exception>(() => handler.GetFolderEmailUids("maria@example.com", "Nowhere", token));
            Assert.ThrowsAny<Exception>(() => handler.MoveMessages("maria@example.com", "Borradores", "Nowhere", new uint[] { 3 }, token));
            // The failed move left the source alone: Borradores still holds 3 and 4.
            Assert.Equal("3,4", string.Join(",", handler.GetFolderEmailUids("maria@example.com", "Borradores", token)));
        }

        /// <summary>
        /// Each folder that the account sees, by path, with its message UIDs
        /// </summary>
        private static string Describe(RemoteHandler handler, string email)
        {
            // The impersonation token acts as the account, so the calls below see its owned
            // folders and the folders shared with it.
            string token = handler.ImpersonateUser(email);
            // Owned folders sort before shared ones, and each group sorts ordinally by path;
            // entries look like "Inbox:1,2" or "shared by owner path:uids".
            return string.Join("|", handler.GetUserEmailFolders(token)
                .OrderBy(f => f.access == OwnershipType.Owned ? 0 : 1)
                .ThenBy(f => f.path, StringComparer.Ordinal)
                .Select(f => (f.access == OwnershipType.Owned ? "" : $"shared by {f.ownerEmailAddress} ")
                    + $"{f.path}:{string.Join(",", handler.GetFolderEmailUids(f.ownerEmailAddress, f.path, token))}"));
        }
    }
}
