// Stand-in for the training web API the app syncs with (a hosted service, not rebuilt): a small
// HTTP server on 127.0.0.1 that keeps learners, scenarios and sessions per owner, in memory.
//   GET  /api/learners|scenarios|sessions?owner=GUID   the owner's records, as a JSON array
//   POST /api/learners|scenarios|sessions              stores the record, replacing the one with its id
// Start it with `dotnet run --project stubs/TrainingApi [PORT]` (default 5080) and point the app's
// Settings (test mode, Custom) at the address it prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace NeoNatalie.TrainingApi
{
    public class TrainingApiServer : IDisposable
    {
        private static readonly Dictionary<string, string> IdFields = new Dictionary<string, string>
        {
            ["learners"] = "LearnerId", ["scenarios"] = "UserScenarioId", ["sessions"] = "SessionId"
        };
        private readonly Dictionary<string, List<JsonObject>> _records = IdFields.Keys.ToDictionary(k => k, _ => new List<JsonObject>());
        private readonly HttpListener _listener = new HttpListener();

        public TrainingApiServer(int port)
        {
            Endpoint = $"http://127.0.0.1:{port}/api/";
            _listener.Prefixes.Add(Endpoint);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Endpoint { get; }

        public static void Main(string[] args)
        {
            using var server = new TrainingApiServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine($"Training web API on {server.Endpoint} (Enter ends it)");
            Console.ReadLine();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
                Handle(context.Request, context.Response);
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var collection = request.Url.Segments.Last().Trim('/');
            string body = null;
            lock (_records)
            {
                if (!_records.TryGetValue(collection, out var records))
                    response.StatusCode = 404;
                else if (request.HttpMethod == "GET" && Guid.TryParse(request.QueryString["owner"], out var owner))
                    body = new JsonArray(records.Where(r => OwnerOf(r) == owner).Select(r => r.DeepClone()).ToArray()).ToJsonString();
                else if (request.HttpMethod == "POST" && Read(request) is JsonObject record && OwnerOf(record) != null
                         && record[IdFields[collection]]?.ToString() is string id)
                {
                    records.RemoveAll(r => r[IdFields[collection]]?.ToString() == id);
                    records.Add(record);
                    response.StatusCode = 201;
                }
                else
                    response.StatusCode = 400;
            }
            if (body != null)
            {
                response.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(body);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        private static JsonNode Read(HttpListenerRequest request)
        {
            try { return JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()); }
            catch (System.Text.Json.JsonException) { return null; }
        }

        private static Guid? OwnerOf(JsonObject record) => Guid.TryParse(record["Owner"]?.ToString(), out var owner) ? owner : (Guid?)null;

        public void Dispose() => _listener.Close();
    }
}
