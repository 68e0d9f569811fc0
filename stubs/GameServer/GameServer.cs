// Stand-in for the game's backend server (a game's server: plain, not rebuilt): an HTTP server on loopback that records
// each request (method, path with query, headers, body) and answers what the run set for that method and path;
// anything not set gets 404 with an error body of the shape the SDK reads: {"statusCode","errorCode","message"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandIn
{
    public class GameServer : IDisposable
    {
        public record Request(string Method, string Path, Dictionary<string, string> Headers, string Body);

        public record Reply(int Status, string Body, Dictionary<string, string> Headers = null);

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, List<Reply>> replies = new Dictionary<string, List<Reply>>();
        private readonly List<Request> requests = new List<Request>();

        public GameServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public List<Request> Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToList();
                }
            }
        }

        /// <summary>The last request with this method whose path starts with pathStart, or null.</summary>
        public Request Last(string method, string pathStart)
        {
            return Requests.LastOrDefault(r => r.Method == method && r.Path.StartsWith(pathStart));
        }

        public void Set(string method, string path, int status, string body, Dictionary<string, string> headers = null)
        {
            Set(method, path, new Reply(status, body, headers));
        }

        /// <summary>Answers with the replies in turn; the last one stays. The path may hold a query; one without a query matches any.</summary>
        public void Set(string method, string path, params Reply[] answers)
        {
            lock (replies)
            {
                replies[method + " " + path] = answers.ToList();
            }
        }

        public static string Error(int statusCode, string errorCode, string message)
        {
            return JsonSerializer.Serialize(new { statusCode, errorCode, message });
        }

        private Reply Answer(string method, string path)
        {
            lock (replies)
            {
                if (!replies.TryGetValue(method + " " + path, out var answers) &&
                    !replies.TryGetValue(method + " " + path.Split('?')[0], out answers))
                {
                    return new Reply(404, Error(404, "NotFoundException", "no answer set for " + method + " " + path));
                }

                var reply = answers[0];
                if (answers.Count > 1)
                {
                    answers.RemoveAt(0);
                }

                return reply;
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }

                var headers = request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k], StringComparer.OrdinalIgnoreCase);
                lock (requests)
                {
                    requests.Add(new Request(request.HttpMethod, request.RawUrl, headers, body));
                }

                var reply = Answer(request.HttpMethod, request.RawUrl);
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = "application/json";
                foreach (var header in reply.Headers ?? new Dictionary<string, string>())
                {
                    response.Headers[header.Key] = header.Value;
                }

                var bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
                response.ContentLength64 = bytes.Length;
                await response.OutputStream.WriteAsync(bytes);
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
