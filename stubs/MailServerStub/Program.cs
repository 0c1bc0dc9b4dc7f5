// Stand-in for the mail server that the program talks to. It is not the mail server: it serves only the
// REST API calls that RemoteHandler makes, answering each from an in-memory store loaded from seed.json.
using LanguageFolderCleaner;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace MailServerStub
{
    /// <summary>
    /// Signed-in caller: a login, or an account impersonated by an admin
    /// </summary>
    internal record Session(string User, bool IsAdmin, string RefreshToken);

    public static class Program
    {
        private static Seed store;

        /// <summary>
        /// Access tokens and the callers that they act as
        /// </summary>
        private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public static void Main(string[] args)
        {
            store = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));

            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            // One request at a time, each written to the console once served.
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
                Console.WriteLine($"{context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
            });

            app.MapPost("/api/v1/auth/authenticate-user", (AuthInput input) =>
            {
                Login login = store.logins.FirstOrDefault(l => l.username.Equals(input.username, StringComparison.OrdinalIgnoreCase));
                if (login == null || login.password != input.password)
                    return new AuthOutput { success = false };

                (string access, string refresh) = StartSession(login.username, login.isSysAdmin);
                return new AuthOutput { success = true, isAdmin = login.isSysAdmin, accessToken = access, refreshToken = refresh };
            });

            app.MapPost("/api/v1/auth/refresh-token", (AuthRefreshInput input) =>
            {
                KeyValuePair<string, Session> old = sessions.FirstOrDefault(s => s.Value.RefreshToken == input.token);
                if (old.Value == null)
                    return new AuthRefreshOutput { success = false };

                sessions.Remove(old.Key);
                (string access, string refresh) = StartSession(old.Value.User, old.Value.IsAdmin);
                return new AuthRefreshOutput { success = true, accessToken = access, refreshToken = refresh };
            });

            app.MapPost("/api/v1/settings/sysadmin/domain-list-search", (HttpRequest request) =>
            {
                if (Caller(request)?.IsAdmin != true)
                    return Results.Unauthorized();

                Domain[] domains = store.domains
                    .Select(d => new Domain { name = d.name, isEnabled = d.isEnabled, userCount = d.accounts.Count })
                    .ToArray();
                return Results.Ok(new DomainSearchOutput { success = true, results = domains });
            });

            app.MapPost("/api/v1/settings/domain/account-list-search", (HttpRequest request) =>
            {
                if (Caller(request)?.IsAdmin != true)
                    return Results.Unauthorized();

                string domainName = request.Headers["X-SmarterMailDomain"].ToString();
                SeedDomain domain = store.domains.FirstOrDefault(d => d.name.Equals(domainName, StringComparison.OrdinalIgnoreCase));
                if (domain == null)
                    return Results.Ok(new AccountSearchOutput { success = false, message = $"Unknown domain: {domainName}" });

                List<Account> accounts = domain.accounts
                    .Select(a => new Account { userName = a.userName, displayName = a.displayName })
                    .ToList();
                return Results.Ok(new AccountSearchOutput { success = true, results = accounts, totalCount = accounts.Count });
            });

            app.MapPost("/api/v1/settings/domain/impersonate-user/{email}", (string email, HttpRequest request) =>
            {
                if (Caller(request)?.IsAdmin != true)
                    return Results.Unauthorized();
                if (FindAccount(email) == null)
                    return Results.NotFound();

                (string access, string refresh) = StartSession(email, false);
                return Results.Ok(new ImpersonateOutput { impersonateAccessToken = access, impersonateRefreshToken = refresh, email = email });
            });

            app.MapGet("/api/v1/folders/list-email-folders", (HttpRequest request) =>
            {
                Session caller = Caller(request);
                if (caller == null)
                    return Results.Unauthorized();

                var folders = new List<Folder>();
                foreach ((string owner, SeedAccount account) in Accounts())
                {
                    bool owned = owner.Equals(caller.User, StringComparison.OrdinalIgnoreCase);
                    foreach (SeedFolder f in account.folders.Where(f => owned || f.sharedWith.Contains(caller.User, StringComparer.OrdinalIgnoreCase)))
                    {
                        folders.Add(new Folder
                        {
                            ownerEmailAddress = owner,
                            access = owned ? OwnershipType.Owned : OwnershipType.Shared,
                            name = f.path.Split('\\').Last(),
                            path = f.path,
                            totalMessages = f.uids.Count,
                        });
                    }
                }
                return Results.Ok(new FolderSearchOutput { count = folders.Count, folderList = folders.ToArray() });
            });

            app.MapPost("/api/v1/mail/messages-uid", (MessageSearchInput input, HttpRequest request) =>
            {
                Session caller = Caller(request);
                if (caller == null)
                    return Results.Unauthorized();

                SeedFolder folder = FindFolder(caller, input.OwnerEmailAddress, input.Folder);
                if (folder == null)
                    return Results.NotFound(new MessageSearchOutput { success = false, message = $"Unknown folder: {input.Folder}" });

                IEnumerable<uint> uids = folder.uids.Skip(input.Skip);
                if (input.Take >= 0)
                    uids = uids.Take(input.Take);
                return Results.Ok(new MessageSearchOutput { results = uids.ToList(), totalCount = folder.uids.Count });
            });

            app.MapPost("/api/v1/mail/move-messages", (MessageMoveInput input, HttpRequest request) =>
            {
                Session caller = Caller(request);
                if (caller == null)
                    return Results.Unauthorized();

                SeedFolder source = FindFolder(caller, input.ownerEmailAddress, input.folder);
                SeedFolder destination = FindFolder(caller, input.destinationOwnerEmailAddress, input.destinationFolder);
                if (source == null || destination == null)
                    return Results.NotFound(new { success = false, message = "Unknown folder" });

                uint[] moved = source.uids.Intersect(input.UID).ToArray();
                source.uids.RemoveAll(moved.Contains);
                destination.uids.AddRange(moved);
                Console.WriteLine($"Moved {moved.Length} messages from {input.ownerEmailAddress} {input.folder} to {input.destinationOwnerEmailAddress} {input.destinationFolder}");
                return Results.Ok(new { success = true });
            });

            app.MapPost("/api/v1/folders/delete-folder", (FolderInput input, HttpRequest request) =>
            {
                Session caller = Caller(request);
                if (caller == null)
                    return Results.Unauthorized();

                SeedFolder folder = FindFolder(caller, input.OwnerEmailAddress, input.Folder);
                if (folder == null)
                    return Results.NotFound(new { success = false, message = $"Unknown folder: {input.Folder}" });

                // A folder goes with its subfolders.
                FindAccount(input.OwnerEmailAddress).folders.RemoveAll(f => f == folder || f.path.StartsWith(folder.path + "\\", StringComparison.OrdinalIgnoreCase));
                Console.WriteLine($"Deleted folder {input.OwnerEmailAddress} {folder.path}");
                return Results.Ok(new { success = true });
            });

            app.Run();
        }

        /// <summary>
        /// Opens a session and returns its access and refresh tokens
        /// </summary>
        private static (string access, string refresh) StartSession(string user, bool isAdmin)
        {
            string access = Guid.NewGuid().ToString("N");
            string refresh = Guid.NewGuid().ToString("N");
            sessions[access] = new Session(user, isAdmin, refresh);
            return (access, refresh);
        }

        /// <summary>
        /// The session of the request's bearer token, null if it has none that is valid
        /// </summary>
        private static Session Caller(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? sessions.GetValueOrDefault(header.Substring("Bearer ".Length)) : null;
        }

        /// <summary>
        /// Every account with its email address
        /// </summary>
        private static IEnumerable<(string email, SeedAccount account)> Accounts()
            => store.domains.SelectMany(d => d.accounts.Select(a => (a.userName + "@" + d.name, a)));

        /// <summary>
        /// The account with the given email address, null if there is none
        /// </summary>
        private static SeedAccount FindAccount(string email)
            => Accounts().FirstOrDefault(a => a.email.Equals(email, StringComparison.OrdinalIgnoreCase)).account;

        /// <summary>
        /// The owner's folder at the given path, if the caller owns it or it is shared with the caller
        /// </summary>
        private static SeedFolder FindFolder(Session caller, string ownerEmail, string path)
        {
            if (ownerEmail == null || path == null)
                return null;

            SeedFolder folder = FindAccount(ownerEmail)?.folders.FirstOrDefault(f => f.path.Equals(path, StringComparison.OrdinalIgnoreCase));
            bool allowed = ownerEmail.Equals(caller.User, StringComparison.OrdinalIgnoreCase)
                || folder?.sharedWith.Contains(caller.User, StringComparer.OrdinalIgnoreCase) == true;
            return allowed ? folder : null;
        }
    }
}
