using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Fiskal.Tests
{
    /// <summary>
    /// A copy of the built Fiskal.exe in a temporary folder, started with mono as a user would.
    /// </summary>
    sealed class FiskalRun
    {
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);
        public readonly string Dir = Directory.CreateTempSubdirectory("fiskal").FullName;
        public string Stdout;

        public FiskalRun(string serviceUrl = null)
        {
            string bin = Path.Combine(Root, "src", "bin", "Debug", "net48");
            File.Copy(Path.Combine(bin, "Fiskal.exe"), Path.Combine(Dir, "Fiskal.exe"));
            string config = File.ReadAllText(Path.Combine(bin, "Fiskal.exe.config"));
            if (serviceUrl != null)
            {
                config = Regex.Replace(config, "<value>[^<]*</value>", "<value>" + serviceUrl + "</value>");
            }
            File.WriteAllText(Path.Combine(Dir, "Fiskal.exe.config"), config);
        }

        public FiskalRun Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Dir, name), text);
            return this;
        }

        public string Read(string name)
        {
            return File.ReadAllText(Path.Combine(Dir, name));
        }

        public int Run(params string[] args)
        {
            using (Process p = Mono(Dir, "Fiskal.exe", args))
            {
                Stdout = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public static Process Mono(string dir, string exe, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono") { WorkingDirectory = dir, RedirectStandardOutput = true };
            psi.ArgumentList.Add(exe);
            foreach (string a in args)
            {
                psi.ArgumentList.Add(a);
            }
            // requests to 127.0.0.1 go straight to the stand-in, never through a proxy
            foreach (string v in new[] { "http_proxy", "HTTP_PROXY", "https_proxy", "HTTPS_PROXY" })
            {
                psi.Environment.Remove(v);
            }
            return Process.Start(psi);
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string FindRoot(string dir)
        {
            return File.Exists(Path.Combine(dir, "Fiskal.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }
    }

    /// <summary>
    /// The CIS stand-in from stubs/CisStub, started once on a free port.
    /// </summary>
    public sealed class CisStubFixture : IDisposable
    {
        public readonly string Url;
        readonly Process stub;

        public CisStubFixture()
        {
            int port = FiskalRun.FreePort();
            stub = FiskalRun.Mono(Path.Combine(FiskalRun.Root, "stubs", "CisStub", "bin", "Debug", "net48"), "CisStub.exe", port.ToString());
            stub.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            stub.Kill();
            stub.Dispose();
        }
    }
}
