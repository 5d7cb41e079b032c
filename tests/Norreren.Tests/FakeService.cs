using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Norreren.Tests
{
    /// <summary>
    /// The tests' own stand-in for the web services: answers every request on 127.0.0.1 through the
    /// proxy setting and records what it was asked. Answer gets the request's action (its path when
    /// it has none) and returns the body: a string goes as UTF-8, a byte[] as it is, null is a 404.
    /// The https attempt is refused, as by stubs/server, so the code's http fallback is answered.
    /// </summary>
    internal sealed class FakeService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly IWebProxy _savedProxy = WebRequest.DefaultWebProxy;
        public readonly List<KeyValuePair<Uri, string>> Requests = new List<KeyValuePair<Uri, string>>();
        public Func<string, object> Answer;

        public FakeService(Func<string, object> answer)
        {
            Answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://*:" + port + "/");
            _listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch { return; }
                    // Dispose waits for the request in hand, so a caller that saw it recorded also gets its answer.
                    lock (_listener)
                    {
                        try
                        {
                            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                            lock (Requests) Requests.Add(new KeyValuePair<Uri, string>(context.Request.Url, body));
                            object answer = Answer(context.Request.QueryString["action"] ?? context.Request.Url.AbsolutePath);
                            byte[] reply = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? "");
                            if (answer == null)
                                context.Response.StatusCode = 404;
                            context.Response.ContentLength64 = reply.Length;
                            context.Response.OutputStream.Write(reply, 0, reply.Length);
                            context.Response.Close();
                        }
                        catch (Exception) { }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            lock (_listener)
                _listener.Close();
            WebRequest.DefaultWebProxy = _savedProxy;
        }
    }
}
