using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KNmCarelBD.Tests
{
    /// <summary>
    /// Starts the stand-in app server (stubs/AppServer) under mono on a loopback port, waits for
    /// its listening line and keeps what it prints.
    /// </summary>
    public class AppServerStandIn : IDisposable
    {
        private static readonly string Exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe"));
        private readonly Process proceso;
        private readonly StringBuilder salida = new StringBuilder();
        public readonly string Puerto;

        public AppServerStandIn() : this(PuertoLibre())
        {
        }

        /// <summary>
        /// Takes a port so that a test can start a new server on the port of one it has killed.
        /// </summary>
        internal AppServerStandIn(string puerto)
        {
            Puerto = puerto;
            var escuchando = new ManualResetEventSlim();
            proceso = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + Exe + "\" " + puerto) { RedirectStandardOutput = true } };
            proceso.OutputDataReceived += (s, e) =>
            {
                lock (salida) { salida.AppendLine(e.Data); }
                // Data is null when the stream closes, hence the check before Contains;
                // "escuchando" is in the line the server's Main prints once the host is open.
                if (e.Data != null && e.Data.Contains("escuchando")) escuchando.Set();
            };
            proceso.Start();
            proceso.BeginOutputReadLine();
            // If no such line comes within 30 seconds, the process is killed and the exception
            // carries all it printed.
            if (!escuchando.Wait(TimeSpan.FromSeconds(30)))
            {
                Dispose();
                throw new InvalidOperationException("El AppServer no inició: " + Salida);
            }
        }

        public string Salida
        {
            get { lock (salida) { return salida.ToString(); } }
        }

        private static string PuertoLibre()
        {
            // Port 0 lets the system choose a free loopback port, which is released at once so the
            // server can bind it.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }
}
