using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace LanguageFolderCleaner.Tests
{
    /// <summary>
    /// The mail server stand-in, started from its seed as a process on a free loopback port
    /// </summary>
    internal sealed class StubServer : IDisposable
    {
        private const string ClosingPrompt = "Press any key to exit...";

        private readonly Process process;

        public string Url { get; }

        public StubServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();

            var listening = new TaskCompletionSource();
            process = Start("MailServerStub.dll", "--urls", Url);
            process.OutputDataReceived += (sender, e) =>
            {
                // Data is null when the output stream ends.
                if (e.Data != null && e.Data.Contains("Now listening on"))
                    listening.TrySetResult();
            };
            process.BeginOutputReadLine();
            // Reading standard error as well keeps that pipe drained, so the child does not block
            // on a full buffer.
            process.BeginErrorReadLine();
            Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(30)), "The stand-in did not start.");
        }

        /// <summary>
        /// Runs the program, answering its prompts with the given lines
        /// </summary>
        /// <returns>What the program printed up to its closing prompt</returns>
        public static string RunProgram(params string[] lines)
        {
            using Process program = Start("LanguageFolderCleaner.dll");
            program.StandardInput.Write(string.Join("\n", lines) + "\n");
            // Closing input means any prompt past the supplied lines reads end of input.
            program.StandardInput.Close();

            var output = new StringBuilder();
            Task reading = Task.Run(() =>
            {
                var buffer = new char[4096];
                int read;
                // The whole accumulated text is searched, so a prompt split across two reads is
                // still found; the loop also ends when Read returns 0 at end of stream.
                while (!output.ToString().Contains(ClosingPrompt) && (read = program.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    output.Append(buffer, 0, read);
            });
            bool finished = reading.Wait(TimeSpan.FromSeconds(60));
            // The program is left waiting for a key at its closing prompt, so it is killed, along
            // with any children, even on success.
            program.Kill(true);
            Assert.True(finished, "The program did not reach its closing prompt:\n" + output);
            return output.ToString();
        }

        public void Dispose()
        {
            process.Kill(true);
            process.Dispose();
        }

        private static Process Start(string dll, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            return Process.Start(info);
        }
    }
}
