// Stand-in for Fenlefen AB's SOAP web service, which can't be had here: a small HTTP listener
// that answers the SOAP 1.1 call SendFile(key, file, fileName) and stores each file it gets
// under OUT/<key>/<fileName>. Usage: FenlefenService.exe [prefix] [OUT folder], by default
// http://localhost:8080/ and OUT.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace FenlefenService
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
            string outPath = args.Length > 1 ? args[1] : "OUT";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Fenlefen stand-in on " + prefix + ", files to " + Path.GetFullPath(outPath));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                int result = SendFile(outPath, Value(request, "key"), Value(request, "file"), Value(request, "fileName"));
                byte[] answer = Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<SendFileResponse xmlns=\"http://tempuri.org/\"><SendFileResult>" + result + "</SendFileResult></SendFileResponse>" +
                    "</soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        static string Value(XmlDocument request, string name)
        {
            XmlNodeList nodes = request.GetElementsByTagName(name, "http://tempuri.org/");
            return nodes.Count > 0 ? nodes[0].InnerText : null;
        }

        /// <summary>
        /// Stores the file and answers 0; without a key nothing is stored and 1 is answered. A
        /// file whose name is already taken under that key is kept beside it as name.1, name.2...
        /// </summary>
        static int SendFile(string outPath, string key, string file, string fileName)
        {
            if (String.IsNullOrEmpty(key))
            {
                Console.WriteLine("Refused " + fileName + ": no key");
                return 1;
            }
            string folder = Path.Combine(outPath, key);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            for (int n = 1; File.Exists(path); n++)
            {
                path = Path.Combine(folder, fileName + "." + n);
            }
            File.WriteAllBytes(path, Convert.FromBase64String(file ?? ""));
            Console.WriteLine("Stored " + path);
            return 0;
        }
    }
}
