// Stand-in for the app's backend: hosts the REST contract of ../shared/api.md on 127.0.0.1 over the in-memory Store.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

// The tests set what a real backend's operators would (e.g. the published app version) in the store directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GarviRo.Tests")]

namespace GarviRo.Server
{
    public sealed class ServerHost : IDisposable
    {
        readonly WebApplication app;
        readonly object gate = new object();
        internal Store Store;

        /// <summary>The tests' broken network: a request whose path (no leading '/') it holds for is dropped unanswered.</summary>
        internal volatile Func<string, bool> Drop;

        /// <summary>"http://127.0.0.1:{port}/", with the real port when started on port 0.</summary>
        public string BaseUrl { get; }

        ServerHost(int port)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime>(new NoSignals());
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            app = builder.Build();
            CommonApi.Map(this);
            B2BApi.Map(this);
            ChatApi.Map(this);
            WallApi.Map(this);
            StandInApi.Map(this);
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseUrl = "http://127.0.0.1:" + new Uri(address).Port + "/";
            Store = Store.Load(BaseUrl);
        }

        public static ServerHost Start(int port = 0) => new ServerHost(port);

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        internal void Reset()
        {
            Store = Store.Load(BaseUrl);
        }

        /// <summary>
        /// Maps one endpoint. Auth: 'P' public, 'O' optional, 'U' user required (401 when signed out).
        /// The handler runs under one lock and returns the value to send as JSON (or a Raw file);
        /// it throws ApiError for a status code.
        /// </summary>
        internal void Map(string verb, string path, char auth, Func<Call, object> handler)
        {
            // A GET resource also answers HEAD (headers only), as web servers do: the app checks links with HEAD.
            app.MapMethods("/" + path, verb == "GET" ? new[] { "GET", "HEAD" } : new[] { verb }, async ctx =>
            {
                if (Drop?.Invoke(ctx.Request.Path.Value.TrimStart('/')) == true)
                {
                    ctx.Abort();
                    return;
                }
                var text = "";
                if (verb == "POST")
                {
                    using var reader = new StreamReader(ctx.Request.Body);
                    text = await reader.ReadToEndAsync();
                }
                object result;
                string json = null;
                try
                {
                    var body = default(JsonElement);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        try
                        {
                            body = JsonDocument.Parse(text).RootElement;
                        }
                        catch (JsonException)
                        {
                            throw new ApiError(400);
                        }
                    }
                    lock (gate)
                    {
                        var call = new Call(ctx, Store, body);
                        if (auth == 'U' && call.Me == null)
                        {
                            throw new ApiError(401);
                        }
                        result = handler(call);
                        json = result is Raw ? null : JsonSerializer.Serialize(result, J.Write);
                    }
                }
                catch (ApiError e)
                {
                    ctx.Response.StatusCode = e.Status;
                    return;
                }
                if (result is Raw raw)
                {
                    ctx.Response.ContentType = raw.Type;
                    await ctx.Response.Body.WriteAsync(raw.Bytes);
                    return;
                }
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(json);
            });
        }
    }

    /// <summary>Leaves Ctrl+C and SIGTERM to the program that hosts the server.</summary>
    sealed class NoSignals : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    sealed class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status) : base("HTTP " + status) { Status = status; }
    }

    /// <summary>Bytes sent as they are (files, the asset zip).</summary>
    sealed record Raw(byte[] Bytes, string Type);

    /// <summary>One request: the caller (from the Token header), the query and the JSON body.</summary>
    sealed class Call
    {
        public readonly HttpContext Http;
        public readonly Store S;
        public readonly Person Me;
        public readonly JsonElement Body;

        public Call(HttpContext http, Store store, JsonElement body)
        {
            Http = http;
            S = store;
            Body = body;
            Me = store.ByToken(http.Request.Headers["Token"].ToString());
        }

        public string Query(string name) => Http.Request.Query.TryGetValue(name, out var v) ? v.ToString() : null;
        public long QLong(string name) => J.Long(Query(name));
        public DateTime? QDate(string name) => J.ParseDate(Query(name));
        public string Route(string name) => Http.Request.RouteValues[name]?.ToString();
        public void Header(string name, string value) => Http.Response.Headers[name] = value;

        public JsonElement? Field(string name) => J.Field(Body, name);
        public string Str(string name) => J.Str(Field(name));
        public long Long(string name) => J.Long(Field(name));
        public int Int(string name) => (int)J.Long(Field(name));
        public bool Bool(string name) => J.Bool(Field(name));
        public DateTime? Date(string name) => J.ParseDate(J.Str(Field(name)));
        public List<string> Strs(string name)
        {
            var f = Field(name);
            return f?.ValueKind == JsonValueKind.Array ? f.Value.EnumerateArray().Select(e => J.Str(e)).ToList() : null;
        }
        public Person Person(string id) => S.Person((int)J.Long(id));
    }

    /// <summary>JSON and format helpers (api.md 1.3, 1.5).</summary>
    static class J
    {
        public static readonly JsonSerializerOptions Write = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
        public static readonly JsonSerializerOptions Read = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex DateRx = new Regex(@"^\s*(\d{4})-(\d{2})-(\d{2})(?:[T ](\d{2}):(\d{2})(?::(\d{2})(?:\.(\d{1,7})\d*)?)?)?");

        public static JsonElement? Field(JsonElement e, string name)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            foreach (var p in e.EnumerateObject())
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p.Value;
                }
            }
            return null;
        }

        public static string Str(JsonElement? e) => e?.ValueKind switch
        {
            JsonValueKind.String => e.Value.GetString(),
            JsonValueKind.Null or JsonValueKind.Undefined or null => null,
            _ => e.Value.GetRawText(),
        };

        public static long Long(JsonElement? e) => e?.ValueKind switch
        {
            JsonValueKind.Number => e.Value.TryGetInt64(out var l) ? l : (long)e.Value.GetDouble(),
            JsonValueKind.True => 1,
            JsonValueKind.String => Long(e.Value.GetString()),
            _ => 0,
        };

        public static long Long(string s) => long.TryParse(s, NumberStyles.Integer, Inv, out var l) ? l : 0;

        public static bool Bool(JsonElement? e) => e?.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.Number => Long(e) != 0,
            JsonValueKind.String => e.Value.GetString() is var s && (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || s == "1"),
            _ => false,
        };

        /// <summary>ISO 8601 with optional fraction and offset; the wall-clock part as written.</summary>
        public static DateTime? ParseDate(string s)
        {
            var m = DateRx.Match(s ?? "");
            if (!m.Success)
            {
                return null;
            }
            int G(int i) => m.Groups[i].Success ? int.Parse(m.Groups[i].Value, Inv) : 0;
            try
            {
                var d = new DateTime(G(1), G(2), G(3), G(4), G(5), G(6));
                return m.Groups[7].Success ? d.AddTicks(long.Parse(m.Groups[7].Value.PadRight(7, '0'), Inv)) : d;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", Inv);
        public static string D(DateTime d) => d.ToString("dd MMM yyyy", Inv);
        public static string DT(DateTime d) => d.ToString("dd MMM yyyy, HH:mm", Inv);
        public static string T(DateTime d) => d.ToString("HH:mm", Inv);

        public static List<T> Page<T>(IEnumerable<T> items, long index, long size)
        {
            index = Math.Max(index, 1);
            size = size <= 0 ? 20 : size;
            return items.Skip((int)Math.Min((index - 1) * size, int.MaxValue)).Take((int)Math.Min(size, int.MaxValue)).ToList();
        }

        public static bool Has(string text, string part) => !string.IsNullOrEmpty(text) && text.Contains(part, StringComparison.OrdinalIgnoreCase);
        public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
