/*
 * Serves HTTP on a free loopback port: the constructor picks the port, starts the listener and
 * runs a background loop that records each request, then writes back the status, headers and JSON
 * body the test's answer function returns. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FenraLix.Tests.Support
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 whose answers a test sets; it keeps the requests it received.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LoopbackServer(Func<HttpListenerRequest, (int Status, string Body, (string, string)[] Headers)> answer)
        {
            // Binding port 0 lets the OS choose a free port, which is read and released so the
            // listener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Closing the listener makes the pending wait throw, which ends the loop
                    // quietly.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // Queued before the answer is built, so the request is recorded whatever the
                    // answer does.
                    Requests.Enqueue(context.Request);
                    var (status, body, headers) = answer(context.Request);
                    context.Response.StatusCode = status;
                    foreach (var (name, value) in headers ?? Array.Empty<(string, string)>())
                        context.Response.Headers.Add(name, value);
                    // A null body sends only the status and headers, with no content type.
                    if (body != null)
                    {
                        context.Response.ContentType = "application/json";
                        var bytes = Encoding.UTF8.GetBytes(body);
                        await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    }
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public ConcurrentQueue<HttpListenerRequest> Requests { get; } = new ConcurrentQueue<HttpListenerRequest>();

        public void Dispose() => _listener.Close();
    }
}
