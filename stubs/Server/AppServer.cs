// Stand-in for the app's web server (the real one can't be had here): hosting, the handle tests use, and the
// in-memory state seeded from data/ (accounts, orders with their attached files, app meta, update history).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SysaTix.Server
{
    /// <summary>A server started in-process: its base URL (ends in "/") and request log; Dispose stops it.</summary>
    public sealed class AppServer : IDisposable
    {
        private readonly WebApplication _app;
        private readonly ServerState _state;

        private AppServer(WebApplication app, ServerState state, string baseUrl)
        {
            _app = app;
            _state = state;
            BaseUrl = baseUrl;
        }

        /// <summary>Folder of the data files (copied beside the assembly).</summary>
        public static string DataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "ServerData"); }
        }

        public string BaseUrl { get; }

        /// <summary>Every request answered, in order, as "METHOD /path?query STATUS".</summary>
        public ConcurrentQueue<string> Requests
        {
            get { return _state.Requests; }
        }

        /// <summary>Starts a server with fresh state; "http://127.0.0.1:0" takes a free loopback port.</summary>
        public static AppServer Start(string url = "http://127.0.0.1:0")
        {
            var state = new ServerState(DataPath);
            WebApplication app = Build(new[] { "--urls", url }, state);
            Task.Run(() => app.StartAsync()).GetAwaiter().GetResult();
            string bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new AppServer(app, state, bound.TrimEnd('/') + "/");
        }

        /// <summary>Builds the application; a null state means the command-line server (with logging).</summary>
        public static WebApplication Build(string[] args, ServerState state)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (state != null)
                builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            Endpoints.Map(app, state ?? new ServerState(DataPath));
            return app;
        }

        /// <summary>Publishes a new version of an app (Lite, ODLite, FGLite), as a release on the real server does.</summary>
        public void Release(string appType, string version)
        {
            lock (_state.Lock)
                _state.Meta[appType]["Version"] = version;
        }

        /// <summary>Makes every API key issued so far invalid, as when keys expire (sign-in and refresh keys stay).</summary>
        public void ExpireApiKeys()
        {
            lock (_state.Lock)
            {
                foreach (Session session in _state.Sessions)
                    session.ApiKey = null;
            }
        }

        public void Dispose()
        {
            Task.Run(() => _app.StopAsync()).GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }

    /// <summary>The server's state: seeded from the data files, then changed only in memory.</summary>
    public sealed class ServerState
    {
        internal readonly object Lock = new object();
        internal readonly string DataPath;
        internal readonly List<User> Users;
        internal readonly List<OrderRecord> Orders;
        internal readonly Dictionary<string, JsonObject> Meta;
        internal readonly List<Session> Sessions = new List<Session>();
        internal readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public ServerState(string dataPath)
        {
            DataPath = dataPath;
            Users = Read<List<User>>("users.json");
            Orders = Read<List<OrderRecord>>("orders.json");
            Meta = Read<Dictionary<string, JsonObject>>("meta.json");
        }

        private T Read<T>(string name)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(DataPath, name)));
        }
    }

    internal sealed class User
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string SessionKey { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Office { get; set; }
        public string ImageUrl { get; set; }
        public int RPoint { get; set; }
    }

    /// <summary>One sign-in: its identity (access) key, refresh key, API key and the app type that asked for the key.</summary>
    internal sealed class Session
    {
        public string UserId;
        public string Identity;
        public string Refresh;
        public string ApiKey;
        public string AppType;
    }

    internal sealed class OrderRecord
    {
        public string UserId { get; set; }
        public string OrderNo { get; set; }
        public string Identifier { get; set; }
        public string PatientName { get; set; }
        public string OrderDate { get; set; }
        public string SurgeryDate { get; set; }
        public string StatusType { get; set; }
        public JsonNode Items { get; set; }
        public List<FileRecord> Files { get; set; } = new List<FileRecord>();

        /// <summary>Files registered for upload, not yet confirmed by the upload-complete notice.</summary>
        [JsonIgnore]
        public List<FileRecord> Pending { get; } = new List<FileRecord>();
    }

    internal sealed class FileRecord
    {
        public JsonNode FileType { get; set; }
        public string FileName { get; set; }
        public string Source { get; set; }
        public string CreateDate { get; set; }

        /// <summary>Name the file is stored and served under (an upload's UploadFileName, else FileName).</summary>
        [JsonIgnore]
        public string StoredName { get; set; }

        [JsonIgnore]
        public byte[] Bytes { get; set; }
    }
}
