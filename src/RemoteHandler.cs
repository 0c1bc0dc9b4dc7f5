/*
 * Wraps the mail server's REST API for this utility. Validate must run first: it creates the
 * HttpClient, logs in with the admin credentials, installs the admin bearer token as a default
 * header and starts a timer that refreshes that token every ten minutes. Admin-level calls (domain
 * list, account list, impersonation) rely on that default header, while per-user calls (folder
 * list, message uids, move, delete) attach an impersonation token to each request. All traffic
 * passes through SendHttpRequest or PostHttpContent, which block on the async call under one
 * static lock, so a token refresh cannot swap the default header while a request is being sent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;

namespace LanguageFolderCleaner
{
    internal class RemoteHandler : IDisposable
    {
        /// <summary>
        /// Static, so one lock is shared by every RemoteHandler instance.
        /// </summary>
        private static readonly object clientLocker = new object();
        /// <summary>
        /// Static timer firing every 10 minutes (600,000 ms); Validate subscribes RefreshTask and
        /// starts it, and Dispose stops it and unsubscribes.
        /// </summary>
        private static readonly System.Timers.Timer refreshTimer = new System.Timers.Timer(TimeSpan.FromMinutes(10).TotalMilliseconds);

        private HttpClientHandler handler;
        private HttpClient client;

        private string baseUrl;
        private string username;
        private string password;
        /// <summary>
        /// Both tokens are replaced on every RefreshTask tick.
        /// </summary>
        private string adminAuthToken;
        private string adminRefreshToken;

        public RemoteHandler(string baseUrl, string username, string password)
        {
            this.baseUrl = baseUrl;
            this.username = username;
            this.password = password;

            if (!this.baseUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)
                && !this.baseUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                this.baseUrl = "https://" + this.baseUrl;
            }
        }

        /// <summary>
        /// Posts a FolderInput naming the folder to delete, authenticated with the impersonated
        /// user's token. A transport failure surfaces from the blocking Wait as an
        /// AggregateException and is unwrapped here, while a non-success status throws
        /// HttpRequestException directly from EnsureSuccessStatusCode.
        /// </summary>
        public void DeleteFolder(string emailAddress, string folderName, string impersonateToken)
        {
            if (string.IsNullOrEmpty(impersonateToken))
                throw new ArgumentNullException(nameof(impersonateToken));

            string url = $"{baseUrl}/api/v1/folders/delete-folder";
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Headers.Add("Authorization", $"Bearer {impersonateToken}");
            var folderInput = new FolderInput
            {
                OwnerEmailAddress = emailAddress,
                Folder = folderName,
            };
            string reqInput = JsonSerializer.Serialize(folderInput);
            req.Content = new StringContent(reqInput);
            req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            try
            {
                SendHttpRequest(req);
            }
            catch (AggregateException ex)
            {
                // Rethrowing the inner exception hands callers the real cause; the bare throw
                // keeps the aggregate as-is when it has no inner exception.
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
        }
        /// <summary>
        /// Stops the shared timer and unsubscribes this instance's handler before releasing the
        /// HttpClient and its handler; client and handler exist only after Validate has run.
        /// </summary>
        public void Dispose()
        {
            refreshTimer.Stop();
            refreshTimer.Elapsed -= RefreshTask;
            client.Dispose();
            handler.Dispose();
        }
        /// <summary>
        /// Requests every domain including errored ones, leaving the other search fields at their
        /// defaults (skip 0, take -1, search *), and throws with the server's message when success
        /// is false.
        /// </summary>
        public Domain[] GetDomains()
        {
            var domainInput = new DomainSearchInput
            {
                includeErrored = true,
            };
            string content = JsonSerializer.Serialize(domainInput);
            var httpContent = new StringContent(content);
            httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            string url = $"{baseUrl}/api/v1/settings/sysadmin/domain-list-search";
            string respContent = PostHttpContent(url, httpContent);
            DomainSearchOutput result = JsonSerializer.Deserialize<DomainSearchOutput>(respContent);
            if (!result.success)
                throw new Exception(result.message);
            return result.results;
        }

        /// <summary>
        /// Lists the accounts of one domain, chosen by the domain header on the request content,
        /// and throws with the server's message when success is false.
        /// </summary>
        public Account[] GetUsers(string domain)
        {
            var accountSearch = new AccountSearchInput();
            string content = JsonSerializer.Serialize(accountSearch);
            var httpContent = new StringContent(content);
            httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            httpContent.Headers.Add("X-SmarterMailDomain", domain);
            string url = $"{baseUrl}/api/v1/settings/domain/account-list-search";
            string respContent = PostHttpContent(url, httpContent);
            AccountSearchOutput result = JsonSerializer.Deserialize<AccountSearchOutput>(respContent);

            if (!result.success)
                throw new Exception(result.message);

            List<Account> accs = result.results;

            // Update email address
            foreach (Account a in accs)
                a.email = a.userName +"@" +domain;

            return accs.ToArray();
        }

        /// <summary>
        /// Returns the impersonated user's folder list, or null when the body deserializes to null.
        /// </summary>
        public Folder[] GetUserEmailFolders(string impersonateToken)
        {
            if (string.IsNullOrEmpty(impersonateToken))
                throw new ArgumentNullException(nameof(impersonateToken));

            string url = $"{baseUrl}/api/v1/folders/list-email-folders";
            var req = new HttpRequestMessage(HttpMethod.Get, url);
            req.Headers.Add("Authorization", $"Bearer {impersonateToken}");
            string myFolders = SendHttpRequest(req);
            FolderSearchOutput resp = JsonSerializer.Deserialize<FolderSearchOutput>(myFolders);
            return resp?.folderList;
        }

        /// <summary>
        /// Requests the uids of one folder, replacing the default Take of 25 with -1, and throws
        /// with the server's message when success is false.
        /// </summary>
        public uint[] GetFolderEmailUids(string emailAddress, string folderName, string impersonateToken)
        {
            if (string.IsNullOrEmpty(impersonateToken))
                throw new ArgumentNullException(nameof(impersonateToken));

            string url = $"{baseUrl}/api/v1/mail/messages-uid";
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Headers.Add("Authorization", $"Bearer {impersonateToken}");
            var searchInput = new MessageSearchInput
            {
                OwnerEmailAddress = emailAddress,
                Folder = folderName,
                Take = -1,
            };
            string body = JsonSerializer.Serialize(searchInput);
            req.Content = new StringContent(body);
            req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            string resp = SendHttpRequest(req);
            var output = JsonSerializer.Deserialize<MessageSearchOutput>(resp);
            if (!output.success)
                throw new Exception(output.message);
            return output.results.ToArray();
        }

        /// <summary>
        /// Posts an empty body with the address in the URL path, relying on the admin default
        /// header for authorization. Only the access token is returned; the reply's refresh token
        /// and expiry are not kept.
        /// </summary>
        public string ImpersonateUser(string emailAddress)
        {
            var content = new StringContent("");
            string url = $"{baseUrl}/api/v1/settings/domain/impersonate-user/{emailAddress}";
            string resp = PostHttpContent(url, content);
            ImpersonateOutput impersonateOutput = JsonSerializer.Deserialize<ImpersonateOutput>(resp);
            return impersonateOutput?.impersonateAccessToken;
        }
        public void MoveMessages(string emailAddress, string folderName, string destFolderName, uint[] uids, string impersonateToken)
        {
            #region Guards
            if (string.IsNullOrEmpty(impersonateToken))
                throw new ArgumentNullException(nameof(impersonateToken));

            if (string.IsNullOrEmpty(folderName))
                throw new ArgumentNullException(nameof(folderName));

            if (string.IsNullOrEmpty(destFolderName))
                throw new ArgumentNullException(nameof(destFolderName));

            // An empty uid array returns before any request is sent.
            if (uids.Length == 0)
                return;
            #endregion

            string url = $"{baseUrl}/api/v1/mail/move-messages";
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Headers.Add("Authorization", $"Bearer {impersonateToken}");
            // The destination owner is the same address as the source, so messages move within one
            // mailbox.
            var moveInput = new MessageMoveInput()
            {
                ownerEmailAddress = emailAddress,
                folder = folderName,
                destinationOwnerEmailAddress = emailAddress,
                destinationFolder = destFolderName,
                UID = uids
            };
            string reqInput = JsonSerializer.Serialize(moveInput);
            req.Content = new StringContent(reqInput);
            req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            SendHttpRequest(req);
        }

        /// <summary>
        /// Validate and set the headers for each future request
        /// </summary>
        /// <param name="ignoreSsl">Skip SSL certificate validation</param>
        public void Validate(bool ignoreSsl = false)
        {
            // Each call replaces handler and client, so the second call GetConnection makes after
            // a certificate error starts from a fresh HttpClient. With ignoreSsl the callback
            // returns true for every certificate, accepting any certificate error.
            if (ignoreSsl)
            {
                handler = new HttpClientHandler();
                handler.ServerCertificateCustomValidationCallback = (HttpRequestMessage msg, System.Security.Cryptography.X509Certificates.X509Certificate2 cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors err) => true;
            }
            else
            {
                handler = new HttpClientHandler();
            }

            client = new HttpClient(handler);

            var postData = new AuthInput()
            {
                username = username,
                password = password,
            };
            string content = JsonSerializer.Serialize(postData);
            var httpContent = new StringContent(content);
            httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            string url = $"{baseUrl}/api/v1/auth/authenticate-user";
            string respContent = PostHttpContent(url, httpContent);
            AuthOutput resp = JsonSerializer.Deserialize<AuthOutput>(respContent);

            // A failed login and a non-admin account both raise NotAuthorizedException, which
            // Program reports as insufficient permissions.
            if (!resp.success || !resp.isAdmin)
                throw new NotAuthorizedException();

            adminAuthToken = resp.accessToken;
            adminRefreshToken = resp.refreshToken;
            // Set as a default header so every later request on this client carries the admin
            // token.
            client.DefaultRequestHeaders.Add("Authorization", $"Bearer {adminAuthToken}");
            // Subscription happens only after a successful login, so an attempt that fails earlier
            // leaves the timer untouched.
            refreshTimer.Elapsed += RefreshTask;
            refreshTimer.Start();
        }

        /// <summary>
        /// Sends a prepared request synchronously while holding clientLocker, throws
        /// HttpRequestException through EnsureSuccessStatusCode on a non-success status, and
        /// returns the body as a string.
        /// </summary>
        private string SendHttpRequest(HttpRequestMessage request)
        {
            lock (clientLocker)
            {
                Task<HttpResponseMessage> requestTask = client.SendAsync(request);
                requestTask.Wait();
                if (requestTask.IsFaulted)
                    throw new Exception("Unknown error");
                requestTask.Result.EnsureSuccessStatusCode();
                return ReadResponseContent(requestTask.Result);
            }
        }

        /// <summary>
        /// Unlike SendHttpRequest, this does not check the status code, so an error body is
        /// returned and left to the caller's deserialization and success check.
        /// </summary>
        private string PostHttpContent(string url, HttpContent content)
        {
            lock (clientLocker)
            {
                Task<HttpResponseMessage> task = client.PostAsync(url, content);
                task.Wait();
                if (task.IsFaulted)
                    throw new Exception("Unknown error");
                return ReadResponseContent(task.Result);
            }
        }

        /// <summary>
        /// Blocks until the body is read; both callers do this inside the lock, so the read
        /// finishes before another request starts.
        /// </summary>
        private string ReadResponseContent(HttpResponseMessage respMessage)
        {
            return respMessage.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Runs on each timer tick: exchanges the stored refresh token for a new access and refresh
        /// pair, then swaps the default Authorization header. The refresh POST itself goes out with
        /// the previous admin header still in place.
        /// </summary>
        private void RefreshTask(object sender, ElapsedEventArgs e)
        {
            var postData = new AuthRefreshInput()
            {
                token = adminRefreshToken
            };
            string reqInput = JsonSerializer.Serialize(postData);
            var httpContent = new StringContent(reqInput);
            httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            string url = $"{baseUrl}/api/v1/auth/refresh-token";
            string respContent = PostHttpContent(url, httpContent);
            AuthRefreshOutput resp = JsonSerializer.Deserialize<AuthRefreshOutput>(respContent);

            adminAuthToken = resp.accessToken;
            adminRefreshToken = resp.refreshToken;

            lock (clientLocker)
            {
                // Remove and Add happen under the lock, so no request is sent between them without
                // an Authorization header.
                client.DefaultRequestHeaders.Remove("Authorization");
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {adminAuthToken}");
            }
        }
    }

    /// <summary>
    /// Thrown by Validate; it carries no message of its own.
    /// </summary>
    public class NotAuthorizedException : Exception
    {
    }
}
