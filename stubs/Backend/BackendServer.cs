// Stand-in for the app's mobile backend (the real server can't be had here): a minimal API under
// /mobilebackend/mobile/ serving every path the wrappers call, computed from the files in data/.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class BackendServer
    {
        const string Base = "/mobilebackend/mobile/";
        const string DateFormat = "dd/MM/yy'T'HH:mm:ss'z'";

        record User(string Username, string Password, string Email, string UserRole);
        record Item(string CdnId, string Guid, DateTimeOffset Start, string Type, string Source, string[] Categories,
            string Text, bool Video, int Thumbs, string Headline, string Json);
        record Outlook(int Day, string Time, string Type, string Title, string Text);

        /// <summary>Builds the server bound to url; tokens live tokenLifetime (12 h unless given).</summary>
        public static WebApplication Create(string url, TimeSpan? tokenLifetime = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            var dir = Path.Combine(AppContext.BaseDirectory, "data");
            JsonNode Read(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name)));
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var started = DateTimeOffset.Now;
            var users = Read("users.json").Deserialize<User[]>(options);
            var live = Read("live.json").Deserialize<Dictionary<string, string>>();
            var outlooks = Read("outlooks.json").Deserialize<Outlook[]>(options);
            var news = Read("news.json").AsArray().Select(n => ToItem(n.AsObject(), started)).OrderByDescending(i => i.Start).ToList();
            var alerts = Read("alerts.json").AsArray().Select(n =>
            {
                var stamp = started.AddMinutes(-(int)n["minutesAgo"]).ToUnixTimeMilliseconds();
                n.AsObject().Remove("minutesAgo");
                n["dateCreationStamp"] = stamp;
                n["dateModificationStamp"] = stamp;
                n["authorModificationId"] = n["authorCreationId"]?.GetValue<string>();
                return (Stamp: stamp, Json: n.ToJsonString());
            }).OrderByDescending(a => a.Stamp).ToList();
            var tokens = new ConcurrentDictionary<string, (User User, DateTimeOffset Expires)>();

            User Bearer(HttpContext ctx)
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.TryGetValue(auth[7..].Trim(), out var t))
                    return null;
                if (t.Expires > DateTimeOffset.Now)
                    return t.User;
                tokens.TryRemove(auth[7..].Trim(), out _);
                return null;
            }

            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "";
                if (path.StartsWith(Base) && path != Base + "login" && Bearer(ctx) == null)
                    ctx.Response.StatusCode = 401;
                else
                    await next();
            });

            app.MapGet(Base + "login", (HttpContext ctx) =>
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                var user = Bearer(ctx);
                if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    string[] pair;
                    try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..].Trim())).Split(':', 2); }
                    catch (FormatException) { return Results.Unauthorized(); }
                    user = users.FirstOrDefault(u => pair.Length == 2 && u.Password == pair[1] &&
                        (u.Username == pair[0] || string.Equals(u.Email, pair[0], StringComparison.OrdinalIgnoreCase)));
                }
                if (user == null)
                    return Results.Unauthorized();
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                tokens[token] = (user, DateTimeOffset.Now + (tokenLifetime ?? TimeSpan.FromHours(12)));
                return Results.Json(new { username = user.Username, email = user.Email, token, userRole = user.UserRole });
            });

            app.MapGet(Base + "news", (HttpRequest req) =>
            {
                var q = req.Query;
                string[] List(string key) => q.TryGetValue(key, out var v) ? v.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries) : null;
                DateTimeOffset? Date(string key) => q.TryGetValue(key, out var v)
                    ? DateTime.TryParseExact(v, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d : throw new FormatException(key)
                    : null;
                int Number(string key, int fallback) => q.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : fallback;
                try
                {
                    var (categories, sources, types) = (List("categories"), List("sources"), List("transmissionTypes"));
                    var (from, to) = (Date("startDate"), Date("stopDate"));
                    var horizon = DateTimeOffset.Now.AddDays(Number("includeNonDiffused", 0));
                    var text = q.TryGetValue("text", out var t) ? t.ToString() : null;
                    var found = news.Where(i => i.Start <= horizon && (from == null || i.Start >= from) && (to == null || i.Start <= to)
                        && (categories == null || i.Categories.Intersect(categories).Any())
                        && (sources == null || sources.Contains(i.Source)) && (types == null || types.Contains(i.Type))
                        && (string.IsNullOrEmpty(text) || i.Text.Contains(text, StringComparison.OrdinalIgnoreCase)));
                    if (q.TryGetValue("startCdnid", out var start) && news.Any(i => i.CdnId == start))
                        found = found.SkipWhile(i => i.CdnId != start);
                    var page = found.Skip(Number("offset", 0)).Take(Number("limit", 10));
                    return Results.Content("[" + string.Join(",", page.Select(i => i.Json)) + "]", "application/json");
                }
                catch (FormatException e)
                {
                    return Results.BadRequest(e.Message);
                }
            });

            app.MapGet(Base + "news/{cdnId}", (string cdnId) =>
                news.FirstOrDefault(i => i.CdnId == cdnId) is Item i ? Results.Content(i.Json, "application/json") : Results.NotFound());

            app.MapGet(Base + "eltatiaAlerts", () =>
                Results.Content("[" + string.Join(",", alerts.Where(a => a.Stamp <= DateTimeOffset.Now.ToUnixTimeMilliseconds()).Select(a => a.Json)) + "]", "application/json"));
            app.MapGet(Base + "categories", () => news.SelectMany(i => i.Categories).Distinct().Order().Select(c => new { qcode = c }));
            app.MapGet(Base + "transmissionTypes", () => news.Select(i => i.Type).Distinct().Order().Select(c => new { qcode = c }));
            app.MapGet(Base + "sources", () => news.Select(i => i.Source).Distinct().Order());

            app.MapGet(Base + "live/{id}", (string id) => live.TryGetValue(id, out var address) ? Results.Text(address, "text/plain") : Results.NotFound());
            app.MapGet(Base + "preview/{guid}", (string guid, HttpRequest req) =>
                news.FirstOrDefault(i => i.Guid == guid && i.Video) is Item i
                    ? Results.Text($"{req.Scheme}://{req.Host}{Base}video/{i.CdnId}/mp4", "text/plain") : Results.NotFound());

            app.MapGet(Base + "thumbnail/{cdnId}/{n:int}", (string cdnId, int n) =>
                news.FirstOrDefault(i => i.CdnId == cdnId && n >= 0 && n < i.Thumbs) is Item i ? Results.File(Png(cdnId + n), "image/png") : Results.NotFound());
            app.MapGet(Base + "videoExists/{cdnId}/mp4", (string cdnId) => Results.Text(news.Any(i => i.CdnId == cdnId && i.Video) ? "true" : "false", "text/plain"));
            app.MapGet(Base + "video/{cdnId}/mp4", (string cdnId) =>
                news.FirstOrDefault(i => i.CdnId == cdnId && i.Video) is Item i ? Results.File(Clip(i), "video/mp4", enableRangeProcessing: true) : Results.NotFound());
            IResult Download(string cdnId, string name) =>
                news.FirstOrDefault(i => i.CdnId == cdnId && i.Video) is Item i ? Results.File(Clip(i), "video/mp4", name ?? cdnId + ".mp4") : Results.NotFound();
            app.MapGet(Base + "videoDownload/{cdnId}/mp4", (string cdnId) => Download(cdnId, null));
            app.MapGet(Base + "videoDownload/{cdnId}/mp4/{name}", Download);

            app.MapGet(Base + "outlook", (HttpRequest req) =>
            {
                var q = req.Query;
                var type = q.TryGetValue("type", out var t) ? t.ToString() : "ALL";
                DateTime? Day(string key) => !q.TryGetValue(key, out var v) ? DateTime.Today
                    : DateTime.TryParseExact(v, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d.Date : null;
                if (Day("startDate") is not DateTime from || Day("stopDate") is not DateTime to)
                    return Results.BadRequest("startDate or stopDate unreadable");
                string Format(DateTime d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                var entries = outlooks.Select(o => (Date: started.Date.AddDays(o.Day), o))
                    .Where(e => e.Date >= from && e.Date <= to && (type == "ALL" || string.Equals(type, e.o.Type, StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(e => e.Date).ThenBy(e => e.o.Time).ToList();
                if (entries.Count == 0)
                    return Results.NotFound();
                var html = new StringBuilder($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Outlook</title></head><body><h1>Outlook {WebUtility.HtmlEncode(type)} {Format(from)} - {Format(to)}</h1>");
                foreach (var day in entries.GroupBy(e => e.Date))
                {
                    html.Append($"<h2>{day.Key.DayOfWeek} {Format(day.Key)}</h2><ul>");
                    foreach (var (_, o) in day)
                        html.Append($"<li><b>{o.Time} {o.Type}</b> {WebUtility.HtmlEncode(o.Title)}<br/>{WebUtility.HtmlEncode(o.Text)}</li>");
                    html.Append("</ul>");
                }
                return Results.Content(html.Append("</body></html>").ToString(), "text/html");
            });
            return app;
        }

        /// <summary>Turns a news.json entry (times as minutesAgo) into the NewsDTO JSON, with absolute stamps.</summary>
        static Item ToItem(JsonObject n, DateTimeOffset started)
        {
            var start = started.AddMinutes(-(int)n["minutesAgo"]);
            n.Remove("minutesAgo");
            var ms = start.ToUnixTimeMilliseconds();
            var ml = n["newsml"].AsObject();
            var meta = ml["contentMeta"];
            var video = ml["remoteContents"].AsArray().FirstOrDefault(r => (string)r["contentType"] == "video/mp4");
            n["scheduledStartStamp"] = ms;
            var created = (int)(start < started ? start : started).ToUnixTimeSeconds();
            n["contentCreated"] = created;
            ml["lastModified"] = created;
            foreach (var s in ml["metaScheduleds"].AsArray())
            {
                var end = ms + ((int?)video?["duration"] ?? 1800) * 1000L;
                s["scheduledStart"] = ms;
                s["transmissionStart"] = ms;
                s["scheduledEnd"] = end;
                s["transmissionEnd"] = end;
            }
            var text = string.Join(" ", new[] { meta["headline"], meta["dopesheet"], meta["shotlist"], meta["dateline"], n["metadata"]["slug"] }.Select(v => (string)v));
            return new Item((string)n["cdnId"], (string)ml["guid"], start, (string)meta["transmissionType"], (string)n["metadata"]["source"],
                ml["categories"].AsArray().Select(c => (string)c["qcode"]).ToArray(), text, video != null,
                ml["itemPartMetas"].AsArray().Count, (string)meta["headline"], n.ToJsonString());
        }

        /// <summary>A small ISO media file: an ftyp box and a free box naming the item it stands in for.</summary>
        static byte[] Clip(Item i)
        {
            // The clip holds only an ftyp and a free box, with no movie header or media data, so
            // no player can show frames from it; a served MP4 video normally carries both.
            var ms = new MemoryStream();
            Box(ms, "ftyp", Encoding.ASCII.GetBytes("isom\0\0\u0002\0isomiso2mp41"));
            Box(ms, "free", Encoding.UTF8.GetBytes($"Stand-in clip {i.CdnId}: {i.Headline}"));
            return ms.ToArray();
        }

        static void Box(Stream s, string type, byte[] data)
        {
            var size = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(size, data.Length + 8);
            s.Write(size);
            s.Write(Encoding.ASCII.GetBytes(type));
            s.Write(data);
        }

        /// <summary>A 64x36 PNG shaded in a colour derived from key.</summary>
        static byte[] Png(string key)
        {
            const int w = 64, h = 36;
            var seed = key.Aggregate(17u, (a, c) => a * 31 + c);
            var raw = new byte[h * (w * 3 + 1)];
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w * 3; x++)
                    raw[y * (w * 3 + 1) + 1 + x] = (byte)((seed >> (x % 3 * 8)) + y * 3);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
                zs.Write(raw);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = ~body.Aggregate(0xFFFFFFFFu, (c, b) =>
            {
                c ^= b;
                for (var k = 0; k < 8; k++)
                    c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
                return c;
            });
            var buffer = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            s.Write(buffer);
            s.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(buffer, crc);
            s.Write(buffer);
        }
    }
}
