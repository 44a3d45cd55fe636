// Stand-in for the app's web server (the real one can't be had here): the endpoints of the Lite, ODLite and
// FGLite API clients. Sign-in is a plain stand-in (the accounts in data/users.json); the API key is checked on
// api/me/* and api/odlite/me/*; the licence endpoints always refuse and the receipt check answers not paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SysaTix.Server
{
    internal static class Endpoints
    {
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { PropertyNamingPolicy = null };

        public static void Map(WebApplication app, ServerState s)
        {
            // Request log, then the API key on the user's resources.
            app.Use(async (ctx, next) =>
            {
                HttpRequest r = ctx.Request;
                ctx.Response.OnStarting(() =>
                {
                    s.Requests.Enqueue($"{r.Method} {r.Path}{r.QueryString} {ctx.Response.StatusCode}");
                    return Task.CompletedTask;
                });
                if (r.Path.StartsWithSegments("/api/me") || r.Path.StartsWithSegments("/api/odlite/me"))
                {
                    string key = r.Headers["X-API-KEY"];
                    lock (s.Lock)
                    {
                        Session session = s.Sessions.FirstOrDefault(x => x.ApiKey != null && x.ApiKey == key);
                        ctx.Items["user"] = s.Users.FirstOrDefault(u => u.Id == session?.UserId);
                    }
                    if (ctx.Items["user"] == null)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                }
                await next();
            });

            #region Sign-in
            app.MapPost("/api/auth/login", async (HttpRequest r) =>
            {
                JsonNode body = await Body(r);
                string sessionKey = r.Headers["X-SESSION-KEY"];
                lock (s.Lock)
                {
                    User user = string.IsNullOrEmpty(sessionKey)
                        ? s.Users.FirstOrDefault(u => u.Id == (string)body?["Id"] && u.Password == (string)body?["Password"])
                        : s.Users.FirstOrDefault(u => u.SessionKey == sessionKey);
                    if (user == null)
                        return Error(400, "LoginFail", "The ID or the password is wrong.");
                    var session = new Session { UserId = user.Id };
                    s.Sessions.Add(session);
                    return Keys(session);
                }
            });
            app.MapGet("/api/auth/keys/APIKey", (HttpRequest r) =>
            {
                lock (s.Lock)
                {
                    Session session = s.Sessions.FirstOrDefault(x => x.Identity == r.Headers["X-ACCESS-KEY"]);
                    // The key serves the app that signed in: its first key request names it, later ones must match.
                    if (session == null || (session.AppType ??= r.Headers["X-APP-TYPE"]) != r.Headers["X-APP-TYPE"])
                        return Results.Unauthorized();
                    session.ApiKey = NewKey();
                    return Json(new { Key = session.ApiKey });
                }
            });
            app.MapPut("/api/auth/refresh", async (HttpRequest r) =>
            {
                JsonNode body = await Body(r);
                lock (s.Lock)
                {
                    Session session = s.Sessions.FirstOrDefault(x => x.Refresh == (string)body?["RefreshKey"]);
                    return session == null ? Results.Unauthorized() : Keys(session);
                }
            });
            app.MapPut("/api/auth/logout", (HttpRequest r) =>
            {
                lock (s.Lock)
                    return s.Sessions.RemoveAll(x => x.Identity == r.Headers["X-ACCESS-KEY"]) > 0 ? Results.Ok() : Results.Unauthorized();
            });
            #endregion

            #region App meta and update history (no key)
            app.MapGet("/api/meta/app/{type}", (string type, HttpRequest r) =>
            {
                if (!s.Meta.TryGetValue(type, out JsonObject meta))
                    return Results.NotFound();
                var info = (JsonObject)meta.DeepClone();
                info["Url"] = Base(r) + (string)meta["Url"];
                info["HistoryUrl"] = Base(r) + (string)meta["HistoryUrl"];
                return Json(info);
            });
            app.MapGet("/update", () => Results.Text("The latest SysaTix is installed from this server's update page.\n"));
            app.MapGet("/update/history.lng", () => Results.File(Path.Combine(s.DataPath, "history.lng"), "application/octet-stream"));
            #endregion

            #region Licence (always refused) and user
            app.MapPost("/api/me/licenses/devices", (HttpRequest r) => r.Query.ContainsKey("check")
                ? Json(new { CheckUserDeviceRegisteredResult = new { IsRegistered = false } })
                : Json(new { UserDeviceRegistrationResult = new { IsSuccess = false, IsMasterCode = false, Reason = "InvalidCouponCode" } }));
            app.MapGet("/api/me", (HttpContext c) =>
            {
                User u = Me(c);
                return Json(new { u.Id, u.Name, u.NickName, u.ImageUrl, CurrentRemaingRPoint = u.RPoint });
            });
            app.MapGet("/api/odlite/me", (HttpContext c) =>
            {
                User u = Me(c);
                return Json(new { u.Id, u.Name, u.Office, EmailAddress = u.Id, IsAvailable = false, IsPromotionPeriod = false });
            });
            app.MapPost("/api/odlite/me/receipt", (HttpContext c) =>
                Json(new { Me(c).Id, ResponseType = "ReceiptNotBeAuthorized", ExpireDate = DateTime.MinValue, IsEnabled = false }));
            #endregion

            #region ODLite teeth library
            app.MapGet("/api/odlite/me/library/list/files", (HttpRequest r) => Json(new { FileUri = Base(r) + "library/list.xml" }));
            app.MapGet("/api/odlite/me/library/files", (HttpRequest r) => Library(s, r, ".stl", "FileUri"));
            app.MapGet("/api/odlite/me/library/images", (HttpRequest r) => Library(s, r, ".jpg", "ThumbnailUri"));
            app.MapGet("/library/{**path}", (string path) =>
            {
                string file = Path.GetFullPath(Path.Combine(s.DataPath, "library", path));
                return file.StartsWith(Path.Combine(s.DataPath, "library")) && File.Exists(file)
                    ? Results.File(file, "application/octet-stream") : Results.NotFound();
            });
            #endregion

            #region Orders
            app.MapGet("/api/me/orders", (HttpContext c) =>
            {
                IQueryCollection q = c.Request.Query;
                lock (s.Lock)
                {
                    List<OrderRecord> list = Mine(s, c).Where(o => !q.ContainsKey("statusType") || string.Equals(o.StatusType, q["statusType"], StringComparison.OrdinalIgnoreCase)).ToList();
                    if (q.ContainsKey("count"))
                        return Json(new { Count = list.Count });
                    // Pages count from 1, as the order list asks for them.
                    if (int.TryParse(q["page"], out int page) && int.TryParse(q["rowsPerPage"], out int rows) && rows > 0)
                        list = list.Skip((Math.Max(page, 1) - 1) * rows).Take(rows).ToList();
                    return Json(list.Select(Info).ToList());
                }
            });
            app.MapGet("/api/me/orders/{no}", (string no, HttpContext c) =>
            {
                lock (s.Lock)
                {
                    OrderRecord order = Mine(s, c).FirstOrDefault(o => o.OrderNo == no);
                    return order == null ? Results.NotFound() : Json(Info(order));
                }
            });
            app.MapPost("/api/me/orders", async (HttpContext c) =>
            {
                JsonNode body = await Body(c.Request);
                string no = (string)body?["OrderNo"];
                lock (s.Lock)
                {
                    if (string.IsNullOrEmpty(no) || s.Orders.Any(o => o.OrderNo == no))
                        return Error(400, "SystemError", $"The order number '{no}' is missing or already used.");
                    s.Orders.Add(new OrderRecord
                    {
                        UserId = Me(c).Id, OrderNo = no, Identifier = (string)body["Identifier"], PatientName = (string)body["PatientName"],
                        OrderDate = DateTime.Now.ToString("yyyy-MM-dd"), SurgeryDate = string.Empty, StatusType = "Order", Items = body["Items"]?.DeepClone()
                    });
                    return Results.Ok();
                }
            });
            // Confirm and ConfirmButModified confirm the order, Rework sends it back (OrderManager sets the same).
            app.MapPut("/api/me/orders", async (HttpContext c) =>
            {
                JsonNode body = await Body(c.Request);
                string modify = c.Request.Query["modifyType"];
                string status = modify == "Rework" ? "Rework" : modify == "Confirm" || modify == "ConfirmButModified" ? "Confirm" : null;
                lock (s.Lock)
                {
                    OrderRecord order = Mine(s, c).FirstOrDefault(o => o.OrderNo == (string)body?["OrderNo"]);
                    if (order == null)
                        return Results.NotFound();
                    if (status == null)
                        return Error(400, "SystemError", $"Unknown modifyType '{modify}'.");
                    order.StatusType = status;
                    order.Items = body["Items"]?.DeepClone();
                    return Results.Ok();
                }
            });
            #endregion

            #region Attached files
            app.MapGet("/api/me/orders/{no}/files", (string no, HttpContext c) =>
            {
                lock (s.Lock)
                {
                    OrderRecord order = Mine(s, c).FirstOrDefault(o => o.OrderNo == no);
                    if (order == null)
                        return Results.NotFound();
                    IEnumerable<FileRecord> files = order.Files;
                    // latest: the newest file of each kind (extension).
                    if (c.Request.Query.ContainsKey("latest"))
                    {
                        var newest = order.Files.GroupBy(f => Path.GetExtension(f.FileName).ToLowerInvariant())
                            .Select(g => g.OrderBy(f => f.CreateDate, StringComparer.Ordinal).Last()).ToHashSet();
                        files = order.Files.Where(newest.Contains);
                    }
                    return Json(files.Select(f => new
                    {
                        f.FileType, f.FileName, Url = Base(c.Request) + $"files/{no}/{Uri.EscapeDataString(f.StoredName ?? f.FileName)}", f.CreateDate
                    }).ToList());
                }
            });
            app.MapPost("/api/me/orders/{no}/files", async (string no, HttpContext c) =>
            {
                JsonNode body = await Body(c.Request);
                lock (s.Lock)
                {
                    OrderRecord order = Mine(s, c).FirstOrDefault(o => o.OrderNo == no);
                    if (order == null)
                        return Results.NotFound();
                    order.Pending.Clear();
                    foreach (JsonNode candidate in body?.AsArray() ?? new JsonArray())
                    {
                        string name = (string)candidate["FileName"];
                        order.Pending.Add(new FileRecord { FileType = candidate["FileType"]?.DeepClone(), FileName = name, StoredName = Guid.NewGuid().ToString("N") + Path.GetExtension(name) });
                    }
                    return Json(order.Pending.Select(f => new
                    {
                        f.FileName, UploadFileName = f.StoredName, UploadUrl = Base(c.Request) + $"uploads/{no}/{f.StoredName}"
                    }).ToList());
                }
            });
            // The upload itself: multipart form with the bytes in "file" (FileManager.FileUpload), no key.
            app.MapPost("/uploads/{no}/{name}", async (string no, string name, HttpRequest r) =>
            {
                IFormFile file = r.HasFormContentType ? (await r.ReadFormAsync()).Files["file"] : null;
                if (file == null)
                    return Error(400, "SystemError", "No file in the form field 'file'.");
                var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                lock (s.Lock)
                {
                    FileRecord pending = s.Orders.FirstOrDefault(o => o.OrderNo == no)?.Pending.FirstOrDefault(f => f.StoredName == name);
                    if (pending == null)
                        return Results.NotFound();
                    pending.Bytes = bytes.ToArray();
                    return Results.Ok();
                }
            });
            // Success attaches the uploaded files to the order; Fail drops the registration.
            app.MapPut("/api/me/orders/{no}/files", (string no, HttpContext c) =>
            {
                lock (s.Lock)
                {
                    OrderRecord order = Mine(s, c).FirstOrDefault(o => o.OrderNo == no);
                    if (order == null)
                        return Results.NotFound();
                    if (c.Request.Query["fileuploadStatusType"] == "Success")
                    {
                        string missing = string.Join(", ", order.Pending.Where(f => f.Bytes == null).Select(f => f.FileName));
                        if (missing.Length > 0)
                            return Error(400, "SystemError", "Not uploaded: " + missing);
                        foreach (FileRecord f in order.Pending)
                            f.CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        order.Files.AddRange(order.Pending);
                    }
                    order.Pending.Clear();
                    return Results.Ok();
                }
            });
            app.MapMethods("/files/{no}/{name}", new[] { "GET", "HEAD" }, (string no, string name) =>
            {
                lock (s.Lock)
                {
                    FileRecord f = s.Orders.FirstOrDefault(o => o.OrderNo == no)?.Files.LastOrDefault(x => (x.StoredName ?? x.FileName) == name);
                    if (f == null)
                        return Results.NotFound();
                    return Results.Bytes(f.Bytes ?? File.ReadAllBytes(Path.Combine(s.DataPath, f.Source)), "application/octet-stream");
                }
            });
            #endregion
        }

        private static IResult Json(object value)
        {
            return Results.Json(value, s_Json);
        }

        /// <summary>A refusal the client reads as ErrorResponse: 400 with {"code", "message"}.</summary>
        private static IResult Error(int status, string code, string message)
        {
            return Results.Json(new { code, message }, s_Json, statusCode: status);
        }

        private static IResult Keys(Session session)
        {
            session.Identity = NewKey();
            session.Refresh = NewKey();
            return Json(new { AccessKey = new { Key = session.Identity }, RefreshKey = new { Key = session.Refresh } });
        }

        private static IResult Library(ServerState s, HttpRequest r, string extension, string field)
        {
            string path = $"{r.Query["groupType"]}/{r.Query["groupId"]}/{r.Query["itemId"]}{extension}";
            if (path.Contains("..") || !File.Exists(Path.Combine(s.DataPath, "library", path)))
                return Results.NotFound();
            return Json(new Dictionary<string, string> { { field, Base(r) + "library/" + path } });
        }

        private static object Info(OrderRecord o)
        {
            return new { o.OrderNo, o.Identifier, o.PatientName, o.OrderDate, o.SurgeryDate, o.StatusType };
        }

        private static User Me(HttpContext c)
        {
            return (User)c.Items["user"];
        }

        private static IEnumerable<OrderRecord> Mine(ServerState s, HttpContext c)
        {
            return s.Orders.Where(o => o.UserId == Me(c).Id);
        }

        private static async Task<JsonNode> Body(HttpRequest r)
        {
            string text = await new StreamReader(r.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        private static string Base(HttpRequest r)
        {
            return $"{r.Scheme}://{r.Host}{r.PathBase}/";
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
