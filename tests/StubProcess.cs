using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TorroNia.Tests
{
    /// <summary>
    /// Arranca un stand-in de stubs/ (DgiStub, RalbevelApiStub) en 127.0.0.1 si no esta escuchando ya.
    /// </summary>
    public static class StubProcess
    {
        private static readonly object padlock = new object();

        public static string SolutionRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "TorroNia.slnx"))) dir = dir.Parent;
                return dir?.FullName ?? throw new InvalidOperationException("TorroNia.slnx no encontrado");
            }
        }

        public static bool IsListening(int port)
        {
            try
            {
                using var client = new TcpClient();
                // A connect that does not finish within 500 ms counts as not listening; a refused
                // connection surfaces as an exception and is caught below.
                return client.ConnectAsync("127.0.0.1", port).Wait(500) && client.Connected;
            }
            catch { return false; }
        }

        public static void Ensure(string name, int port)
        {
            lock (padlock)
            {
                // Checked again inside the lock, so a test that waited on another test's start
                // returns at once.
                if (IsListening(port)) return;

                // The build configuration is taken from a Release folder segment in the test
                // output path; any other path uses Debug.
                string configuration = AppContext.BaseDirectory.Contains(Path.DirectorySeparatorChar + "Release" + Path.DirectorySeparatorChar) ? "Release" : "Debug";
                string dll = Path.Combine(SolutionRoot, "stubs", name, "bin", configuration, "net10.0", name + ".dll");
                var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    WorkingDirectory = Path.GetDirectoryName(dll),
                });
                // Both streams are redirected and drained by empty handlers, so the child cannot
                // block on a full pipe.
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Kills the stub and its child processes when the test process exits; a failure
                // there is ignored.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(true); } catch { } };

                // Polls up to 100 times at 200 ms, about 20 seconds plus probe timeouts, before
                // throwing.
                for (int i = 0; i < 100 && !IsListening(port); i++) Thread.Sleep(200);
                if (!IsListening(port)) throw new InvalidOperationException(name + " no arranco en el puerto " + port);
            }
        }
    }
}
