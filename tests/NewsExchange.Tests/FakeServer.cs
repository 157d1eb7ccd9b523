using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace NewsExchange.Tests
{
    /// <summary>A local HTTP server on 127.0.0.1 that answers by its handler, else queued replies in turn; status 0 never answers.</summary>
    sealed class FakeServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<string, (int, string)> handler;
        /// <summary>
        /// Shared with Serve on another thread, so both sides lock it. The same lock also guards
        /// Requests.
        /// </summary>
        readonly Queue<(int status, string body)> replies = new Queue<(int, string)>();
        public readonly List<string> Requests = new List<string>();
        public string Url { get; } = $"http://127.0.0.1:{FreePort()}/mobile/";

        public FakeServer(Func<string, (int, string)> handler = null)
        {
            this.handler = handler;
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Binding to port 0 lets the system choose a free port. It is read back, and the listener
        /// is stopped so the port can be reused.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Reply(string body, int status = 200)
        {
            lock (replies) replies.Enqueue((status, body));
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                // GetContextAsync throws once Dispose has closed the listener, which ends the
                // loop.
                try { c = await listener.GetContextAsync(); } catch { return; }
                (int status, string body) r;
                lock (replies)
                {
                    Requests.Add("http://127.0.0.1" + c.Request.RawUrl);
                    // A handler, when given, answers every request and the queue is not used.
                    r = handler?.Invoke(c.Request.RawUrl) ?? (replies.Count > 0 ? replies.Dequeue() : (404, ""));
                }
                // Status 0 leaves the request open with no reply, so the client waits until its
                // own timeout.
                if (r.status == 0) continue;
                var bytes = Encoding.UTF8.GetBytes(r.body);
                c.Response.StatusCode = r.status;
                c.Response.ContentType = "application/json";
                // A client that has already given up makes the write throw. The exception is
                // swallowed so the loop keeps serving.
                try
                {
                    await c.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
                catch (HttpListenerException)
                {
                }
            }
        }

        /// <summary>A JSON news list in NewsDTO's shape: (cdnId, hours after a fixed start).</summary>
        public static string News(params (string id, int hours)[] items) => "[" + string.Join(",", items.Select(i =>
            $@"{{""cdnId"":""{i.id}"",""scheduledStartStamp"":{1700000000000L + i.hours * 3600000L},""metadata"":{{}},""newsml"":{{""metaScheduleds"":[],
""itemPartMetas"":[],""remoteContents"":[],""categories"":[],""lastModified"":""1"",""guid"":""g{i.id}"",""itemState"":""usable""}}}}")) + "]";

        public void Dispose() => listener.Close();
    }
}
