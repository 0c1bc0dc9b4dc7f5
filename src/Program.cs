/*
 * Console utility that signs in as a system administrator, walks each enabled domain and each of
 * its accounts, and merges top-level mail folders whose names translate a stock folder (Inbox,
 * Deleted Items, Drafts, Junk E-mail, Sent Items) into that stock folder. Main retries the
 * connection prompt up to three times and hands one validated RemoteHandler to Process, which
 * fetches domains and their accounts and passes them to ProcessAccounts. ProcessAccounts
 * impersonates each user, lists the owned folders and calls MergeFolders, which moves the
 * translated folder's messages into the stock folder and then deletes the translated folder.
 */
using System;
using System.Linq;

namespace LanguageFolderCleaner
{
    internal class Program
    {
        /// <summary>
        /// The finally block keeps the console window open until a key is pressed, whether the run
        /// finished, aborted or threw.
        /// </summary>
        private static void Main(string[] args)
        {
            try
            {
                // loginHandler stays null both when every attempt fails and when the user declines
                // after a certificate error; in either case Process is skipped.
                RemoteHandler loginHandler = null;
                int count = 0;
                while (loginHandler == null && count < 3)
                {
                    count++;
                    try
                    { 
                        loginHandler = GetConnection();
                        // Reached whenever GetConnection returns without throwing, including when
                        // it returns null, so a declined certificate prompt ends the loop without
                        // counting as a failure.
                        break;
                    }
                    catch(NotAuthorizedException)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Insufficient permissions. System admin credentials are required.");
                        Console.ResetColor();
                    }
                    catch
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Connection failed");
                        Console.ResetColor();
                    }

                    // After the third failed attempt count is 3; this check prints an abort
                    // message instead of letting the loop condition end the loop silently.
                    if (count == 3)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Too many failures. Aborting utility.");
                        Console.ResetColor();
                        return;
                    }
                }
                if (loginHandler != null)
                    Process(loginHandler);
            }
            finally
            {
                Console.WriteLine();
                Console.Write("Press any key to exit...");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// Prompts for the server address and admin credentials, then builds and validates a
        /// RemoteHandler. Returns the validated handler, or null when the user declines to continue
        /// after a certificate error; any other failure propagates to the catch blocks in Main.
        /// </summary>
        private static RemoteHandler GetConnection()
        {
            Console.Write("SmarterMail URL: ");
            string url = Console.ReadLine();
            Console.Write("Admin Username: ");
            string username = Console.ReadLine();
            Console.Write("Password: ");
            string password = Console.ReadLine();
            Console.WriteLine();

            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Testing credentials...");
            Console.ResetColor();

            // The constructor only stores the values; nothing is sent until Validate runs.
            RemoteHandler handler = new RemoteHandler(url, username, password);
            try
            {
                handler.Validate();
            }
            catch (AggregateException ex)
            {
                // Validate blocks on Task.Wait, so a transport failure arrives wrapped in an
                // AggregateException; the chain is unwrapped to HttpRequestException and then
                // WebException.
                Exception baseEx = ex.InnerException;
                if (!(baseEx is System.Net.Http.HttpRequestException))
                    throw baseEx;

                System.Net.WebException webEx = baseEx.InnerException as System.Net.WebException;
                if (webEx == null)
                    throw baseEx;

                // Only a WebException carrying exactly this trust-failure message leads to the
                // prompt; any other error is rethrown unchanged.
                if (!webEx.Message.Equals("The underlying connection was closed: Could not establish trust relationship for the SSL/TLS secure channel."))
                    throw webEx;
                
                Console.Write("SSL certificate error detected. Continue? (Y/N) ");
                string response = Console.ReadLine();
                // Any answer other than N, compared ignoring case, continues; an empty line or
                // null at end of input also continues.
                if (response != null && response.Equals("N", StringComparison.InvariantCultureIgnoreCase))
                    return null;

                // The second call builds a fresh HttpClientHandler that accepts any certificate
                // and logs in again; a failure here propagates to Main.
                handler.Validate(true);
            }
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Credentials validated");
            Console.ResetColor();
            return handler;
        }

        /// <summary>
        /// Fetches all domains and, for each enabled one, its accounts, then delegates to
        /// ProcessAccounts. A failure reading one domain's accounts counts that domain as errored
        /// and moves on; any other exception, including one from GetDomains, ends the run with an
        /// abort message.
        /// </summary>
        private static void Process(RemoteHandler handler)
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("");
                Console.WriteLine("Getting domains...");
                Console.ResetColor();
                Domain[] domains = handler.GetDomains();
                // GetDomains returns whatever results array the server sent, which can be null; an
                // unsuccessful response throws instead and lands in the outer catch.
                if (domains == null)
                {
                    Console.WriteLine("No domains found.");
                    return;
                }

                Console.WriteLine($"{domains.Length} domains found");

                int processed = 0;
                int errored = 0;
                foreach (Domain d in domains)
                {
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    // Disabled domains count as neither processed nor errored, so the totals can
                    // sum to less than the domain count: with 5 domains, 1 disabled and 1 failing,
                    // the summary reports 3 processed and 1 errored.
                    if (!d.isEnabled)
                    {
                        Console.WriteLine($"Skipping {d.name}: Disabled.");
                        Console.ResetColor();
                        continue;
                    }
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.WriteLine($"Processing {d.name} ({d.userCount} users)...");
                    Console.ResetColor();

                    Account[] accs;
                    try
                    {
                        accs = handler.GetUsers(d.name);
                    }
                    catch
                    {
                        errored++;
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Error retrieving accounts for domain.");
                        Console.ResetColor();
                        continue;
                    }

                    // ProcessAccounts reports per-account failures to the console itself, so
                    // processed counts domains whose account list was fetched, not domains where
                    // every merge succeeded.
                    ProcessAccounts(handler, accs);

                    processed++;
                }
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine($"Processing complete: {processed} domains successfully completed, {errored} domains could not be processed");
                Console.ResetColor();
            }
            catch
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Exception encountered. Aborting utility.");
                Console.ResetColor();
                return;
            }
        }

        /// <summary>
        /// For each account, impersonates the user, locates the five stock folders among the user's
        /// owned folders, and merges each top-level folder whose name resolves to a stock folder's
        /// translation key into that stock folder. Failures are reported per account and the loop
        /// moves on to the next one.
        /// </summary>
        private static void ProcessAccounts(RemoteHandler handler, Account[] accounts)
        {
            // Moves every message from sourceFolder into destFolder and then deletes sourceFolder.
            // Each step returns early on failure, so the source folder is deleted only after its
            // messages were listed and, when there were any, moved.
            void MergeFolders(string email, Folder sourceFolder, Folder destFolder, string userToken)
            {
                // Prefers the translated name for display and falls back to name when the server
                // sent no translation.
                string folderName = sourceFolder.translatedName ?? sourceFolder.name;
                Console.WriteLine($"  Potential conflict found: {folderName} ({destFolder.path})");

                uint[] messages = null;
                try
                {
                    messages = handler.GetFolderEmailUids(sourceFolder.ownerEmailAddress, sourceFolder.path, userToken);
                }
                catch
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error retrieving messages for folder {folderName}. Aborting merge.");
                    Console.ResetColor();
                    return;
                }

                // A null or empty uid list skips the move but still falls through to deleting the
                // source folder.
                if (messages != null && messages.Length > 0)
                {
                    Console.WriteLine($"  Moving {messages.Length} messages...");
                    try
                    {
                        handler.MoveMessages(email, sourceFolder.path, destFolder.path, messages, userToken);
                    }
                    catch
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine($"  Error moving messages for folder {folderName}. Aborting merge.");
                        Console.ResetColor();
                        return;
                    }
                    Console.WriteLine($"  Move complete.");
                }
                else
                {
                    Console.WriteLine($"  No messages found.");
                }

                Console.WriteLine($"  Deleting folder {folderName}");
                try
                {
                    handler.DeleteFolder(email, sourceFolder.path, userToken);
                }
                catch (Exception ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error deleting folder {folderName}: {ex}");
                    Console.ResetColor();
                    return;
                }

                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine($"  Conflict resolved");
                Console.ResetColor();
            }

            foreach (Account acc in accounts)
            {
                Console.WriteLine($"{acc.email}...");

                string token;
                try
                {
                    // Each account gets its own impersonation token; every per-user call below
                    // authenticates with it rather than with the admin token.
                    token = handler.ImpersonateUser(acc.email);
                }
                catch
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error impersonating user.");
                    Console.ResetColor();
                    continue;
                }

                // A null or empty token means the reply carried no impersonation token, so this
                // account is skipped.
                if (string.IsNullOrEmpty(token))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error impersonating user: null token.");
                    Console.ResetColor();
                    continue;
                }

                try
                {
                    // Only folders the user owns are considered, so folders shared from elsewhere
                    // are neither merged nor deleted.
                    Folder[] folders = handler.GetUserEmailFolders(token).Where(f => f.access == OwnershipType.Owned).ToArray();
                    Folder inbox = folders.FirstOrDefault(f => f.path.EqualsInvariant("Inbox"));
                    Folder deletedItems = folders.FirstOrDefault(f => f.path.EqualsInvariant("Deleted Items"));
                    Folder drafts = folders.FirstOrDefault(f => f.path.EqualsInvariant("Drafts"));
                    Folder junkEmail = folders.FirstOrDefault(f => f.path.EqualsInvariant("Junk E-mail"));
                    Folder sentItems = folders.FirstOrDefault(f => f.path.EqualsInvariant("Sent Items"));

                    foreach (Folder f in folders)
                    {
                        if (f.path.Contains("\\")
                            || f.path.EqualsInvariant("Inbox")
                            || f.path.EqualsInvariant("Deleted Items")
                            || f.path.EqualsInvariant("Drafts")
                            || f.path.EqualsInvariant("Junk E-mail")
                            || f.path.EqualsInvariant("Sent Items"))
                            // Stock folder or not top-level.
                            continue;
                        
                        // TranslationHelper maps a folder name from any loaded language to a key
                        // such as INBOX; for example, a top-level folder named with a translation
                        // of Sent Items resolves to SENT_ITEMS and is merged into sentItems. Names
                        // with no known translation are left alone.
                        if (!TranslationHelper.TryGetTranslationKey(f.translatedName ?? f.name, out string key))
                        {
                            // Unknown name
                            continue;
                        }

                        // Keys other than these five fall through the switch and leave the folder
                        // untouched.
                        switch (key)
                        {
                            case "INBOX":
                            {
                                MergeFolders(acc.email, f, inbox, token);
                                break;
                            }
                            case "DELETED_ITEMS":
                            {
                                MergeFolders(acc.email, f, deletedItems, token);
                                break;
                            }
                            case "DRAFTS":
                            {
                                MergeFolders(acc.email, f, drafts, token);
                                break;
                            }
                            case "JUNK_EMAIL":
                            {
                                MergeFolders(acc.email, f, junkEmail, token);
                                break;
                            }
                            case "SENT_ITEMS":
                            {
                                MergeFolders(acc.email, f, sentItems, token);
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while listing or walking this user's folders skips the rest of
                    // the account; merges already completed for it stay in effect.
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error processing user.");
                    Console.ResetColor();
                    continue;
                }
            }
        }
    }
}
