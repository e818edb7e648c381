// Stand-in for the game's server: the host (run alone, or in-process by tests) and its nine URLs.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GameServer
{
    static class Program
    {
        // dotnet run --project stubs/GameServer [--Url http://127.0.0.1:5080] [--Version 1.0] [--Maintenance true]
        static void Main(string[] args)
        {
            GameServerHost.Build(args, null, null, null).Run();
        }
    }

    public static class GameServerHost
    {
        static readonly ConditionalWeakTable<WebApplication, ServerState> states = new ConditionalWeakTable<WebApplication, ServerState>();

        // The state of the server started last (tests flip Maintenance / Version / ClockOffset on it).
        public static ServerState State { get; private set; }

        public static ServerState StateOf(WebApplication app) { ServerState s; return states.TryGetValue(app, out s) ? s : null; }

        // Builds the server on a loopback url (e.g. http://127.0.0.1:<free port>), starts it and returns it.
        public static WebApplication Start(string url, string version = "1.0", bool maintenance = false)
        {
            WebApplication app = Build(new string[0], url, version, maintenance);
            app.StartAsync().Wait();
            return app;
        }

        public static WebApplication Build(string[] args, string url, string version, bool? maintenance)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (url != null) builder.Logging.AddFilter("Microsoft.Hosting", LogLevel.Warning);   // in-process (tests): no start-up banner
            IConfiguration cfg = builder.Configuration;
            url = url ?? cfg["Url"] ?? "http://127.0.0.1:5080";
            var uri = new Uri(url);
            IPAddress ip;
            if (!(uri.Host == "localhost" || (IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip))))
                throw new ArgumentException("The game server stand-in binds to loopback only: " + url);
            builder.WebHost.UseUrls(url.TrimEnd('/'));

            bool m;
            var state = new ServerState
            {
                Version = version ?? cfg["Version"] ?? "1.0",
                Maintenance = maintenance ?? (bool.TryParse(cfg["Maintenance"], out m) && m)
            };
            WebApplication app = builder.Build();
            Map(app, state, "/stats.php", Lobbies.Stats);
            Map(app, state, "/lobby.php", Lobbies.Lobby);
            Map(app, state, "/chat.php", Lobbies.Chat);
            Map(app, state, "/set.php", Accounts.Set);
            Map(app, state, "/get.php", Accounts.Get);
            Map(app, state, "/notification.php", Notifications.Handle);
            Map(app, state, "/league.php", Leagues.Handle);
            app.MapPost("/upload.php", c => Upload(c, state));
            app.MapGet("/images/{name}", c => Image(c, state));
            State = state;
            states.AddOrUpdate(app, state);
            return app;
        }

        static void Map(WebApplication app, ServerState s, string path, Func<ServerState, Form, string> handler)
        {
            app.MapPost(path, async c =>
            {
                var form = new Form(c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null);
                string answer;
                lock (s.Gate) answer = handler(s, form);
                c.Response.ContentType = "text/plain; charset=utf-8";
                await c.Response.WriteAsync(answer);
            });
        }

        // URL 5: multipart, a field "deneme" and the picture in "file" named "<id>.png".
        static async Task Upload(HttpContext c, ServerState s)
        {
            string answer = "nope!";
            if (c.Request.HasFormContentType)
            {
                IFormCollection form = await c.Request.ReadFormAsync();
                IFormFile file = form.Files.GetFile("file");
                if (file != null && file.Length > 0)
                {
                    var ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    lock (s.Gate) s.Images[Path.GetFileName(file.FileName)] = ms.ToArray();
                    answer = "done!";
                }
            }
            await c.Response.WriteAsync(answer);
        }

        // URL 6: GET images/<id>.png
        static async Task Image(HttpContext c, ServerState s)
        {
            string name = (c.Request.RouteValues["name"] ?? "").ToString();
            byte[] bytes;
            lock (s.Gate) s.Images.TryGetValue(name, out bytes);
            if (bytes == null) { c.Response.StatusCode = 404; return; }
            c.Response.ContentType = "image/png";
            await c.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    // The posted form: a missing field reads as "".
    public sealed class Form
    {
        readonly IFormCollection form;
        public Form(IFormCollection form) { this.form = form; }
        public string this[string key]
        {
            get { StringValues v; return form != null && form.TryGetValue(key, out v) ? v.ToString() : ""; }
        }
        public int Int(string key) { return ServerState.Int(this[key]); }
    }
}
