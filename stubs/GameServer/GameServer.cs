// Stand-in for the game's own server, the host behind 008 ServerApi.cs (not rebuilt here): the game-server, resource-
// server and Tapjoy endpoints the client calls, over TLS on 127.0.0.1 with a self-signed certificate made at start.
// Data stays in memory: players, sessions, tournaments per mini game, logged errors. Configs are served from
// Resources/; asset bundles are placeholders in the engine stand-in's bundle format (a JSON object naming its assets).
// Request params come from the query string and/or a url-encoded form; a refused request answers 4xx with a plain-text
// status (e.g. "InvalidToken", "ReceiptNotVerified").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace GameServer
{
    /// <summary>Starts the stand-in server, from the command line or in-process for tests.</summary>
    public static class StandInGameServer
    {
        /// <summary>Port 0 picks a free one; a null resourcesDir is looked up with FindResources.</summary>
        public static GameServerHost Start(int port, string resourcesDir, out int actualPort, int tournamentSeconds = 3600, int lowestClientVersion = 0)
        {
            var host = new GameServerHost(port, resourcesDir ?? FindResources(), tournamentSeconds, lowestClientVersion);
            actualPort = host.Port;
            return host;
        }

        /// <summary>The nearest "Resources" folder holding AppConfigs, from the program's folder or the working folder up.</summary>
        public static string FindResources()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources", "AppConfigs")))
                        return Path.Combine(d.FullName, "Resources");
            throw new DirectoryNotFoundException("Resources/AppConfigs not found; pass --resources DIR");
        }

        /// <summary>
        /// Args: --port N (default 5443, 0 = free port), --resources DIR, --tournament-seconds N (default 3600),
        /// --lowest-client-version N (default 0: every client is accepted).
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 5443, seconds = 3600, lowestVersion = 0;
            string resources = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--resources") resources = args[++i];
                else if (args[i] == "--tournament-seconds") seconds = int.Parse(args[++i]);
                else if (args[i] == "--lowest-client-version") lowestVersion = int.Parse(args[++i]);
            }
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            using (var host = Start(port, resources, out int actual, seconds, lowestVersion))
            {
                host.Log = Console.Out;
                Console.WriteLine("GameServer listening on https://127.0.0.1:" + actual);
                stop.Wait();
            }
            return 0;
        }
    }

    /// <summary>A running server; Dispose stops it.</summary>
    public sealed class GameServerHost : IDisposable
    {
        private readonly WebApplication _app;
        private readonly GameState _state;

        public int Port { get; private set; }

        internal GameServerHost(int port, string resourcesDir, int tournamentSeconds, int lowestClientVersion)
        {
            _state = new GameState(resourcesDir, tournamentSeconds, lowestClientVersion);
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().UseKestrelHttpsConfiguration();
            var cert = MakeCertificate();
            builder.WebHost.ConfigureKestrel(k =>
            {
                // The client sends its params (stack traces, encrypted player state) in the query string.
                k.Limits.MaxRequestLineSize = k.Limits.MaxRequestHeadersTotalSize = 1 << 20;
                k.Listen(IPAddress.Loopback, port, l => l.UseHttps(cert));
            });
            _app = builder.Build();
            _app.Run(_state.Handle);
            _app.StartAsync().GetAwaiter().GetResult();
            var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Port = new Uri(address).Port;
        }

        /// <summary>Ends the running tournament of a mini game now, as its time running out would.</summary>
        public void EndTournament(int miniGameId)
        {
            _state.EndTournament(miniGameId);
        }

        /// <summary>Where each request is written as "METHOD path -> status"; none when null.</summary>
        public TextWriter Log
        {
            set { _state.Log = value; }
        }

        /// <summary>The paths requested so far, oldest first.</summary>
        public string[] Requests
        {
            get { return _state.Requests; }
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }

        private static X509Certificate2 MakeCertificate()
        {
            using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
                var san = new SubjectAlternativeNameBuilder();
                san.AddIpAddress(IPAddress.Loopback);
                san.AddDnsName("localhost");
                request.CertificateExtensions.Add(san.Build());
                using (var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
                }
            }
        }
    }

    /// <summary>The server's data and its endpoints; one lock guards it all.</summary>
    internal sealed class GameState
    {
        #region Types
        private sealed class Player
        {
            public int Id;
            public string DeviceId, FacebookId = string.Empty;
            public long Balance, PiggyBalance;
            public int Level = 1, Xp;
            public ulong SpinsCount;
            public DateTime DailyAt = DateTime.MinValue, HourlyAt = DateTime.MinValue;
            public int DailyMultiplier = 1;
        }
        private sealed class Session
        {
            public Player Player;
            public string Key;
        }
        private sealed class Entry
        {
            public int UserId;
            public string Name, FacebookId = string.Empty;
            public bool IsBot;
            public long Points;
        }
        private sealed class Round
        {
            public DateTime Ends;
            public long PrizePool = PrizePoolBase;
            public List<Entry> Entries = new List<Entry>();
        }
        private struct Reply
        {
            public int Status;
            public string Body, Type;
        }
        #endregion

        #region Private members
        private const int MaxDailyMultiplier = 6;
        private const int BreakSeconds = 60;
        private const long PrizePoolBase = 100000;
        private static readonly int[] _winnerShares = { 50, 30, 20 };
        private static readonly long[] _botPoints = { 5000, 2500, 1000 };
        private static readonly Regex _resourcePath = new Regex(@"^/v\d+/[^/]+/(.+)$");
        private static readonly Regex _safeName = new Regex(@"^[A-Za-z0-9_\-]+$");

        private readonly object _lock = new object();
        private readonly string _resources;
        private readonly TimeSpan _tournamentLength;
        private readonly int _lowestClientVersion;
        private readonly long _newBalance, _newPiggyBalance;
        private readonly List<Player> _players = new List<Player>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly Dictionary<int, Round> _rounds = new Dictionary<int, Round>();
        private readonly List<Dictionary<string, string>> _errors = new List<Dictionary<string, string>>();
        private readonly List<string> _requests = new List<string>();
        #endregion

        public GameState(string resourcesDir, int tournamentSeconds, int lowestClientVersion)
        {
            _resources = resourcesDir;
            _tournamentLength = TimeSpan.FromSeconds(tournamentSeconds);
            _lowestClientVersion = lowestClientVersion;
            // A new player starts as the client's ResetToDefaults does: level-1 credits and the default piggy bank.
            using (var config = JsonDocument.Parse(ReadResource("AppConfigs/GameConfig.json") ?? "{}"))
            {
                var root = config.RootElement;
                if (root.TryGetProperty("playerLevels", out var levels) && levels.GetArrayLength() > 0)
                    _newBalance = levels[0].GetProperty("creditsReward").GetInt64();
                if (root.TryGetProperty("piggyBank", out var piggy) && piggy.TryGetProperty("defaultCredits", out var d))
                    _newPiggyBalance = d.GetInt64();
            }
        }

        public TextWriter Log;

        public async Task Handle(HttpContext context)
        {
            var request = context.Request;
            var p = new Dictionary<string, string>();
            foreach (var q in request.Query) p[q.Key] = q.Value.ToString();
            if (request.HasFormContentType)
                foreach (var f in await request.ReadFormAsync()) p[f.Key] = f.Value.ToString();
            Reply reply;
            lock (_lock)
            {
                _requests.Add(request.Path.Value);
                try { reply = Dispatch(request.Method, request.Path.Value ?? string.Empty, p); }
                catch (Exception e) { reply = Fail(400, "BadRequest: " + e.Message); }
            }
            Log?.WriteLine(request.Method + " " + request.Path.Value + " -> " + reply.Status);
            var bytes = Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Type;
            context.Response.ContentLength = bytes.Length;
            await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        public void EndTournament(int miniGameId)
        {
            lock (_lock) GetRound(miniGameId).Ends = DateTime.UtcNow;
        }

        public string[] Requests
        {
            get { lock (_lock) return _requests.ToArray(); }
        }

        #region Endpoints
        private Reply Dispatch(string method, string path, Dictionary<string, string> p)
        {
            Session session;
            switch (path)
            {
                case "/auth/get-version":
                    // A client below the lowest version accepted is refused: it must update.
                    if (int.TryParse(Get(p, "clientVersion"), out int version) && version < _lowestClientVersion) return Fail(426, "UpdateRequired");
                    return Ok(new { status = "ok" });
                case "/auth/server-ping":
                case "/v1/sevs":
                    return Ok(new { status = "ok" });
                case "/auth/login":
                {
                    var player = DevicePlayer(p);
                    return Ok(PlayerJson(player, NewSession(player, p)));
                }
                case "/auth/auth-by-fb":
                {
                    var facebookId = Get(p, "facebookId");
                    if (facebookId.Length == 0) return Fail(400, "InvalidFacebookId");
                    // The Facebook account's player if it has one, else this device's player gets the link.
                    var player = _players.Find(x => x.FacebookId == facebookId) ?? DevicePlayer(p);
                    player.FacebookId = facebookId;
                    return Ok(PlayerJson(player, NewSession(player, p)));
                }
                case "/game/get-game-config": return Config(ReadResource("AppConfigs/GameConfig.json"));
                case "/game/get-store-config": return Config(ReadResource("AppConfigs/StoreConfig.json"));
                case "/game/get-mini-games-config": return Config(ReadResource("AppConfigs/MiniGamesConfig.json"));
                case "/game/get-slot-config": return Config(SlotConfig(Get(p, "slotName")));
                case "/analytics/log-error":
                    var error = new Dictionary<string, string>(p) { ["time"] = DateTime.UtcNow.ToString("o") };
                    error.Remove("token");
                    _errors.Add(error);
                    return Ok(new { status = "ok" });
                case "/analytics/errors":
                    return Ok(_errors);
            }
            var resource = _resourcePath.Match(path);
            if (resource.Success) return Resource(resource.Groups[1].Value);
            if (!path.StartsWith("/user/") && !path.StartsWith("/tournament/")) return Fail(404, "NotFound");

            // Everything below belongs to a logged-in player.
            if (!_sessions.TryGetValue(Get(p, "token"), out session)) return Fail(401, "InvalidToken");
            var me = session.Player;
            switch (path)
            {
                case "/user/has-identity":
                    return Ok(PlayerJson(me, Get(p, "token")));
                case "/user/update-user-state":
                    return UpdateUserState(session, p);
                case "/user/collect-bonus":
                    return CollectBonus(me, Get(p, "bonusType"), Get(p, "token"));
                case "/user/verify-purchase":
                    // No store keys here, so no receipt can be verified.
                    return Fail(400, "ReceiptNotVerified");
                case "/tournament/get-tournament-info":
                case "/tournament/update-tournament":
                {
                    int miniGameId = int.Parse(Get(p, "miniGameId"));
                    var round = GetRound(miniGameId);
                    long win;
                    if (path.EndsWith("update-tournament") && DateTime.UtcNow < round.Ends && long.TryParse(Get(p, "winAmount"), out win) && win > 0)
                    {
                        var entry = round.Entries.Find(e => e.UserId == me.Id);
                        if (entry == null) round.Entries.Add(entry = new Entry { UserId = me.Id });
                        entry.Name = PlayerName(me);
                        entry.FacebookId = me.FacebookId;
                        entry.Points += win;
                        round.PrizePool += win / 100;
                    }
                    return Ok(TournamentJson(miniGameId, round, me.Id));
                }
            }
            return Fail(404, "NotFound");
        }

        /// <summary>
        /// Reverses ServerApi.EncryptData with the key InitEncryptKey builds (storeId + deviceId + platform + token +
        /// version, as sent at login), checks SignData's SHA-1 and the session id, then keeps the player's state.
        /// </summary>
        private Reply UpdateUserState(Session session, Dictionary<string, string> p)
        {
            string json;
            try
            {
                var raw = FromBase64(Get(p, "data"));
                var derived = Rfc2898DeriveBytes.Pbkdf2(session.Key, raw.AsSpan(0, 32), 4096, HashAlgorithmName.SHA1, 48);
                using (var aes = Aes.Create())
                {
                    aes.Key = derived.AsSpan(0, 32).ToArray();
                    json = Encoding.UTF8.GetString(aes.DecryptCbc(raw.AsSpan(32), derived.AsSpan(32, 16)));
                }
            }
            catch (Exception)
            {
                return Fail(400, "InvalidData");
            }
            if (Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(json))) != Get(p, "signature").Replace(' ', '+'))
                return Fail(400, "InvalidSignature");
            using (var doc = JsonDocument.Parse(json))
            {
                var root = doc.RootElement;
                if (root.GetProperty("header").GetProperty("sessionId").GetString() != Get(p, "token"))
                    return Fail(400, "InvalidSession");
                var data = root.GetProperty("data");
                var me = session.Player;
                me.Balance = data.GetProperty("balance").GetInt64();
                me.PiggyBalance = data.GetProperty("piggyBalance").GetInt64();
                me.Level = data.GetProperty("level").GetInt32();
                me.Xp = data.GetProperty("xp").GetInt32();
                me.SpinsCount = data.GetProperty("spinsCount").GetUInt64();
                return Ok(PlayerJson(me, Get(p, "token")));
            }
        }

        /// <summary>The same timer rules as the client's BonusCredits.Collect; the client credits the bonus itself.</summary>
        private Reply CollectBonus(Player me, string bonusType, string token)
        {
            bool daily = bonusType == "Daily";
            if (!daily && bonusType != "Hourly") return Fail(400, "InvalidBonusType");
            var now = DateTime.UtcNow;
            var interval = daily ? TimeSpan.FromDays(1) : TimeSpan.FromHours(1);
            var at = daily ? me.DailyAt : me.HourlyAt;
            if (now <= at.Add(interval)) return Fail(400, "BonusNotReady");
            if (daily)
            {
                me.DailyMultiplier = now < at.Add(interval + interval) ? Math.Min(me.DailyMultiplier + 1, MaxDailyMultiplier) : 1;
                me.DailyAt = now.Date;
            }
            else
            {
                me.HourlyAt = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc);
            }
            return Ok(PlayerJson(me, token));
        }

        private Reply Resource(string name)
        {
            if (name == "assets.json")
            {
                var names = new List<string> { "lobby_main", "lobby_main_lq" };
                foreach (var f in Directory.GetFiles(Path.Combine(_resources, "MiniGameConfigs"), "*.json"))
                    names.Add(Path.GetFileNameWithoutExtension(f));
                return Ok(new
                {
                    assetbundles = names.Select(n => new
                    {
                        assetBundle = n,
                        hash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Bundle(n)))),
                        crc = 0
                    })
                });
            }
            if (name == "lobby/gameresources") name = "assetbundles/lobby_main";
            var bundle = name.StartsWith("assetbundles/") ? Bundle(name.Substring("assetbundles/".Length)) : null;
            return bundle == null ? Fail(404, "NotFound") : new Reply { Status = 200, Body = bundle, Type = "application/octet-stream" };
        }

        /// <summary>
        /// A placeholder bundle: a lobby bundle names the placeholder cabinet, logo, preview and lock; a slot bundle names
        /// its "Slot" prefab, and its "BonusWheel" prefab when its config has a wheel, and carries its "Config" text.
        /// </summary>
        private string Bundle(string name)
        {
            if (name.StartsWith("lobby_"))
                return JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["placeholder"] = 0, ["placeholder_logo"] = 0, ["placeholder_preview"] = 0, ["lock"] = 0
                });
            var config = SlotConfig(name);
            if (config == null) return null;
            var bundle = new Dictionary<string, object> { ["Slot"] = 0, ["Config"] = config };
            if (config.Contains("\"bonusWheel\"")) bundle["BonusWheel"] = 0;
            return JsonSerializer.Serialize(bundle);
        }
        #endregion

        #region Tournaments
        /// <summary>
        /// The mini game's round: it runs for the tournament length, then stays finished (frozen, rewards shown) for a
        /// break, and the next request after that opens a new round.
        /// </summary>
        private Round GetRound(int miniGameId)
        {
            Round round;
            var now = DateTime.UtcNow;
            if (!_rounds.TryGetValue(miniGameId, out round) || now >= round.Ends.AddSeconds(BreakSeconds))
            {
                _rounds[miniGameId] = round = new Round { Ends = now + _tournamentLength };
                for (int i = 0; i < _botPoints.Length; i++)
                    round.Entries.Add(new Entry { UserId = 900001 + i, Name = "Bot " + (i + 1), IsBot = true, Points = _botPoints[i] });
            }
            return round;
        }

        /// <summary>The reply Tournament.FromNode parses; "reward" is the player's prize once the round has ended.</summary>
        private static object TournamentJson(int miniGameId, Round round, int playerId)
        {
            var now = DateTime.UtcNow;
            bool active = now < round.Ends;
            var ranked = round.Entries.OrderByDescending(e => e.Points).ThenBy(e => e.UserId).ToList();
            Func<int, long> prize = i => i < _winnerShares.Length ? round.PrizePool * _winnerShares[i] / 100 : 0;
            int mine = ranked.FindIndex(e => e.UserId == playerId);
            return new
            {
                tournamentSettingsInfo = new { enabled = true },
                tournamentInfo = new
                {
                    miniGameId,
                    active,
                    prizePool = round.PrizePool,
                    reward = !active && mine >= 0 ? prize(mine) : 0,
                    timeRemaining = active ? (long)Math.Ceiling((round.Ends - now).TotalSeconds) : 0,
                    winners = _winnerShares.Length,
                    leaderboard = ranked.Select((e, i) => new
                    {
                        userId = e.UserId,
                        name = e.Name,
                        facebookId = e.FacebookId,
                        rank = i + 1,
                        points = (int)Math.Min(e.Points, int.MaxValue),
                        reward = prize(i),
                        isBot = e.IsBot
                    })
                }
            };
        }
        #endregion

        #region Helpers
        private Player NewPlayer(string deviceId)
        {
            var player = new Player { Id = _players.Count + 1, DeviceId = deviceId, Balance = _newBalance, PiggyBalance = _newPiggyBalance };
            _players.Add(player);
            return player;
        }

        /// <summary>The player of the request's deviceId, made new if the device has none.</summary>
        private Player DevicePlayer(Dictionary<string, string> p)
        {
            var deviceId = Get(p, "deviceId");
            return _players.Find(x => x.DeviceId == deviceId) ?? NewPlayer(deviceId);
        }

        /// <summary>A new session token; its key is what the client's InitEncryptKey builds from the login params.</summary>
        private string NewSession(Player player, Dictionary<string, string> p)
        {
            var token = RandomNumberGenerator.GetHexString(32, true);
            _sessions[token] = new Session
            {
                Player = player,
                Key = Get(p, "storeId") + Get(p, "deviceId") + Get(p, "deviceOs") + token + FromJsonString(Get(p, "clientVersion"))
            };
            return token;
        }

        /// <summary>The flat player JSON Player.FromNode reads, with the bonus timers GameInfo reads.</summary>
        private static object PlayerJson(Player me, string token)
        {
            var now = DateTime.UtcNow;
            Func<DateTime, TimeSpan, long> left = (at, interval) => Math.Max(0L, (long)(at.Add(interval) - now).TotalSeconds);
            return new
            {
                id = me.Id,
                token,
                facebookId = me.FacebookId,
                balance = me.Balance,
                piggyBalance = me.PiggyBalance,
                level = me.Level,
                xp = me.Xp,
                spinsCount = me.SpinsCount,
                // The client offers the day after the one sent, so a streak CollectBonus starts over (none yet, or lapsed) is sent as 0.
                dailyBonus = new { timeLeft = left(me.DailyAt, TimeSpan.FromDays(1)), multiplier = now < me.DailyAt.AddDays(2) ? me.DailyMultiplier : 0 },
                hourlyBonus = new { timeLeft = left(me.HourlyAt, TimeSpan.FromHours(1)), multiplier = 1 }
            };
        }

        private static string PlayerName(Player me)
        {
            return (me.FacebookId.Length > 0 ? "Player " : "Guest ") + me.Id;
        }

        private static Reply Config(string text)
        {
            return text == null ? Fail(404, "NotFound") : new Reply { Status = 200, Body = text, Type = "application/json" };
        }

        /// <summary>A slot's config text, or null (also for a name that is not a plain file name).</summary>
        private string SlotConfig(string name)
        {
            return _safeName.IsMatch(name) ? ReadResource("MiniGameConfigs/" + name + ".json") : null;
        }

        private string ReadResource(string relativePath)
        {
            var file = Path.Combine(_resources, relativePath);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private static string Get(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        /// <summary>Base64 sent unescaped in a query string reads its '+' as a space; put them back.</summary>
        private static byte[] FromBase64(string s)
        {
            return Convert.FromBase64String(s.Replace(' ', '+'));
        }

        /// <summary>Login sends clientVersion through the client's ToJsonString; the key uses the plain version.</summary>
        private static string FromJsonString(string s)
        {
            try { return JsonSerializer.Deserialize<string>("\"" + s + "\""); }
            catch (JsonException) { return s; }
        }

        private static Reply Ok(object value)
        {
            return new Reply { Status = 200, Body = JsonSerializer.Serialize(value), Type = "application/json" };
        }

        private static Reply Fail(int status, string text)
        {
            return new Reply { Status = status, Body = text, Type = "text/plain" };
        }
        #endregion
    }
}
