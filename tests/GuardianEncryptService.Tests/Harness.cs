using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using TelraNix;

namespace GuardianEncryptService.Tests
{
    /// <summary>
    /// One customer's folders and settings. Check runs the service's CheckFromFiles in a fresh
    /// AppDomain whose configuration file holds these settings, against the Fenlefen stand-in
    /// from stubs/FenlefenService.
    /// </summary>
    class Harness
    {
        static readonly string Endpoint = StartStandIn();
        static string outPath;

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "telranix-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public Harness(int routine)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "In"));
            Directory.CreateDirectory(Path.Combine(Dir, "Temp"));
            Settings["rootPath"] = Path.Combine(Dir, "In");
            Settings["tempPath"] = Path.Combine(Dir, "Temp") + Path.DirectorySeparatorChar;
            Settings["routine"] = routine.ToString();
            Settings["minutesFiles"] = "5";
            Settings["sentFiles"] = Path.Combine(Dir, "sent.xml");
            Settings["logpath"] = Path.Combine(Dir, "Log");
            Settings["key"] = "k" + Guid.NewGuid().ToString("N");
            Settings["passPhrase"] = "secret";
            Settings["deleteTempFiles"] = "true";
            Settings["deleteProdFiles"] = "false";
        }

        static string StartStandIn()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            outPath = Path.Combine(Path.GetTempPath(), "fenlefen-" + Guid.NewGuid().ToString("N"));
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenlefenService.exe");
            string prefix = "http://localhost:" + port + "/";
            AppDomain domain = AppDomain.CreateDomain("Fenlefen");
            new Thread(() => domain.ExecuteAssembly(exe, new[] { prefix, outPath })) { IsBackground = true }.Start();
            for (int n = 0; n < 100; n++)
            {
                try
                {
                    new TcpClient("localhost", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return prefix + "Service1.asmx";
        }

        /// <summary>Writes a file into rootPath (or a folder under Dir) that is old enough to send.</summary>
        public string Drop(string name, params string[] lines)
        {
            string path = Path.Combine(name.Contains("/") ? Dir : Path.Combine(Dir, "In"), name);
            File.WriteAllLines(path, lines);
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-10));
            return path;
        }

        public void Check()
        {
            Run(() => new GetData().CheckFromFiles());
        }

        /// <summary>Runs the action where ConfigurationManager reads these settings.</summary>
        public void Run(CrossAppDomainDelegate action)
        {
            XDocument config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GuardianEncryptService.exe.config"));
            config.Root.Element("appSettings").ReplaceNodes(Settings.Select(s => new XElement("add", new XAttribute("key", s.Key), new XAttribute("value", s.Value))));
            config.Descendants("endpoint").Single().SetAttributeValue("address", Endpoint);
            string file = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".config");
            config.Save(file);
            AppDomain domain = AppDomain.CreateDomain("Check", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
            domain.DoCallBack(action);
            AppDomain.Unload(domain);
        }

        /// <summary>The files the stand-in stored under the value of a key setting.</summary>
        public string[] Stored(string keySetting = "key")
        {
            string folder = Path.Combine(outPath, Settings[keySetting]);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }

        public string[] Read(string name, string keySetting = "key")
        {
            return File.ReadAllLines(Path.Combine(outPath, Settings[keySetting], name));
        }

        public string Log
        {
            get { return File.ReadAllText(Path.Combine(Dir, "Log", "log.txt")); }
        }

        public string Register
        {
            get { return File.ReadAllText(Settings["sentFiles"]); }
        }

        public string Decrypt(string cipherText)
        {
            return new AES().Decrypt(cipherText, "secret", "SALT_PLACEHOLDER", "SHA1", 2, "INIT_VECTOR_0000", 256);
        }

        /// <summary>A fixed-column line of 160 characters: pairs of column and text.</summary>
        public static string Line(params object[] at)
        {
            char[] line = new string(' ', 160).ToCharArray();
            for (int n = 0; n < at.Length; n += 2)
            {
                string text = (string)at[n + 1];
                text.CopyTo(0, line, (int)at[n], text.Length);
            }
            return new string(line);
        }
    }
}
