using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// The tests share the process's standard input and output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpcUaTagProvider.Tests
{
    internal static class Helpers
    {
        [DllImport("libc")]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int dup2(int oldFd, int newFd);

        /// <summary>
        /// A new config folder, with the trailing separator, holding the given files.
        /// </summary>
        public static string Config(params string[] nameAndText)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(path);
            for (int i = 0; i < nameAndText.Length; i += 2)
            {
                File.WriteAllText(path + nameAndText[i], nameAndText[i + 1]);
            }
            return path;
        }

        /// <summary>
        /// Points the standard input at the answers to the native stand-in's questions.
        /// </summary>
        public static void Answer(string answers)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, answers);
            dup2(open(file, 0), 0);
        }

        /// <summary>
        /// Runs the start as a user does, and returns what it prints.
        /// </summary>
        public static string Start(params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                OpcUaTagProvider.Host.Program.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string name)
        {
            Control<Button>(form, name).PerformClick();
        }
    }

    /// <summary>
    /// node-opcua's server (stubs/Opc.Ua/server.js) with its own nodes, on a free port of this machine.
    /// It sends at most four references a reply, and Other/Back organizes Other, a cycle.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly Process _node;

        public Server()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string directory = typeof(Opc.Ua.Client.Session).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single().Value;
            _node = Process.Start(new ProcessStartInfo("node", "server.js " + port + " --user operator:secret --references 4"
                + " Plant/Temp=Double Plant/Counts=Int32[3] Plant/Running=Boolean Plant/Name=String Plant/Small=UInt16 Plant/Big=Int64 Other/When=DateTime Other/Back>Other")
            {
                WorkingDirectory = directory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Url = "opc.tcp://localhost:" + port;
            string line;
            while ((line = _node.StandardOutput.ReadLine()) != null && !line.StartsWith("certificate "))
            {
            }
            Assert.NotNull(line);
            Certificate = line.Substring("certificate ".Length);
            _node.StandardOutput.ReadToEndAsync();
        }

        public string Url { get; private set; }

        public string Certificate { get; private set; }

        public void Dispose()
        {
            _node.Kill();
        }
    }
}
