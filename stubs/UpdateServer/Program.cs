// Stand-in update server, for trying the updater (MivaDex/Updater) where no real update server can be reached.
// UpdateServer.exe PORT FOLDER answers on PORT from FOLDER, which holds FOLDER/NAME.xml for each
// application NAME: a GET of /PATH gets FOLDER/PATH, a POST of the updater's multipart form gets
// FOLDER/<application_name>.xml, and 404 where the file is missing. A request sent to it as a proxy
// (an absolute URL naming any host) is answered by the URL's path. Mono's HttpListener answers
// requests for any host only on a prefix whose host is *, which it binds on every interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UpdateServer
{
    public class Program
    {
        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Update server on port " + args[0] + ", answering from " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts answering in the background; closing the listener returned stops it.</summary>
        public static HttpListener Start(int port, string folder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread answering = new Thread(delegate ()
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext(), folder);
                    }
                    catch (ObjectDisposedException) { return; } // the listener was closed; Mono's IsListening stays true
                    catch (Exception) { } // a request that failed, or the listener was being closed
                }
            });
            answering.IsBackground = true;
            answering.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string folder)
        {
            string file;
            if (context.Request.HttpMethod == "POST")
            {
                Dictionary<string, string> fields = ReadForm(context.Request);
                Console.WriteLine("Update check: application " + fields["application_name"] + ", guid " + fields["guid"]);
                file = Path.Combine(folder, fields["application_name"] + ".xml");
            }
            else
                file = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));

            if (File.Exists(file))
            {
                byte[] xml = File.ReadAllBytes(file);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(xml, 0, xml.Length);
            }
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }

        /// <summary>The fields of a multipart form: each part's name and the text after its headers.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            string boundary = "--" + Regex.Match(request.ContentType, "boundary=([^;,\\s]+)").Groups[1].Value;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string part in body.Split(new string[] { boundary }, StringSplitOptions.None))
            {
                Match name = Regex.Match(part, "name=\"([^\"]*)\"");
                int start = part.IndexOf("\r\n\r\n");
                if (name.Success && start >= 0)
                    fields[name.Groups[1].Value] = part.Substring(start + 4, part.Length - start - 6);
            }
            return fields;
        }
    }
}
