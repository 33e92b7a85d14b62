// Stand-in for the LorreTra cloud data server and its sign-in (OpenID Connect) server, since
// neither can be had here. It answers, on 127.0.0.1 only, the endpoints that the API client (001)
// calls, and keeps what it is sent in memory: discovery, keys, token (password and refresh grants;
// a wrong password is refused), userinfo, the region config, teams, permissions, sync/core and
// sync/tests, ids, records with ETags and If-Match, child lists, athlete photos, recording media
// with its upload target (a blob PUT), test queries, software updates, app data and settings.
// It grants no licence: nothing it answers carries an activation flag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public class StandInCloudServer : IDisposable
    {
        public const string DefaultUser = "coach@example.com";
        public const string DefaultPassword = "standin";

        private static readonly JsonSerializerSettings JsonIn = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        private static readonly string[] Collections = { "attributetypes", "attributevalues", "athletes", "athletemedia", "recordings", "recordingmedia", "tests" };

        private class Rec
        {
            public JObject Json;
            public long Stamp;
            public bool Deleted;
            public byte[] Data;
        }

        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Dictionary<Guid, Rec>> _data = Collections.ToDictionary(c => c, c => new Dictionary<Guid, Rec>());
        private readonly Dictionary<string, JToken> _keyValues = new Dictionary<string, JToken>();
        private readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<Guid, string> _uploadSigs = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, byte[]> _blobs = new Dictionary<Guid, byte[]>();
        private readonly string _keyModulus, _keyExponent;
        private long _stamp = 1;

        public string User { get; }
        public string Password { get; }
        public Guid UserId { get; } = Guid.NewGuid();
        public Guid TeamId { get; } = Guid.NewGuid();
        public string TeamName { get; } = "Stand-in team";
        public string RegionCode { get; } = "EU";
        public string BaseUri { get; }
        public string ConfigUri => BaseUri + "/config.json";

        /// <summary>
        /// Software updates offered, app id to version; other app ids get 404.
        /// </summary>
        public Dictionary<string, string> SoftwareUpdates { get; } = new Dictionary<string, string>();

        public StandInCloudServer(string user = DefaultUser, string password = DefaultPassword, int port = 0)
        {
            User = user;
            Password = password;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUri = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUri + "/");
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var p = rsa.ExportParameters(false);
                _keyModulus = Base64Url(p.Modulus);
                _keyExponent = Base64Url(p.Exponent);
            }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        /// <summary>
        /// Makes every access token given so far invalid, as when they expire.
        /// </summary>
        public void RevokeAccessTokens()
        {
            lock (_lock) _accessTokens.Clear();
        }

        /// <summary>
        /// The content uploaded to a recording media's upload address, or null.
        /// </summary>
        public byte[] GetUploadedContent(Guid mediaId)
        {
            lock (_lock) return _blobs.TryGetValue(mediaId, out var data) ? data : null;
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json";
            public byte[] Body;
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        private static Reply Json(object value, int status = 200) => new Reply { Status = status, Body = Encoding.UTF8.GetBytes(value is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(value)) };
        private static Reply Error(int status, string message) => Json(new JObject { ["error"] = new JObject { ["message"] = message } }, status);
        private static Reply AuthError(string error, string description) => Json(new JObject { ["error"] = error, ["error_description"] = description }, 400);

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var request = context.Request;
                byte[] body;
                using (var ms = new System.IO.MemoryStream())
                {
                    request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                lock (_lock) reply = Route(request, body);
            }
            catch (Exception ex)
            {
                reply = Error(500, ex.Message);
            }
            var response = context.Response;
            response.StatusCode = reply.Status;
            foreach (var h in reply.Headers) response.Headers[h.Key] = h.Value;
            if (reply.Body != null)
            {
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            response.Close();
        }

        private Reply Route(HttpListenerRequest request, byte[] body)
        {
            var method = request.HttpMethod;
            var seg = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var path = string.Join("/", seg);

            // Sign-in server
            if (path == ".well-known/openid-configuration") return Json(Discovery());
            if (path == ".well-known/openid-configuration/jwks")
                return Json(new JObject { ["keys"] = new JArray(new JObject { ["kty"] = "RSA", ["use"] = "sig", ["kid"] = "standin", ["alg"] = "RS256", ["n"] = _keyModulus, ["e"] = _keyExponent }) });
            if (path == "connect/token" && method == "POST") return Token(Encoding.UTF8.GetString(body));
            if (path == "config.json") return Json(Config());
            if (seg.Length == 3 && seg[0] == "blob" && method == "PUT") return PutBlob(request, seg[2], body);

            var user = Bearer(request);
            if (user == null) return Error(401, "Unauthorized");
            if (path == "connect/userinfo") return Json(new JObject { ["sub"] = UserId.ToString(), ["name"] = User, ["email"] = User });
            if (path == "v2019q2/teams") return Json(new JArray(Team()));
            if (seg.Length < 3 || seg[0] != "api" || seg[1] != "v1") return Error(404, "Not found");

            var res = seg[2];
            var rest = seg.Skip(3).ToArray();
            var id = rest.Length > 0 && Guid.TryParse(rest[0], out var g) ? g : (Guid?)null;
            switch (res)
            {
                case "teams":
                    return id == TeamId ? Json(Team()) : Error(404, "No such team");
                case "permissions":
                    return Json(new JArray(Permission()));
                case "sync":
                    if (rest.Length == 1 && rest[0] == "core") return Json(SyncCore(Parse(body)));
                    if (rest.Length == 1 && rest[0] == "tests") return Json(SyncTests(Parse(body)));
                    break;
                case "softwareupdate":
                    if (rest.Length == 1 && SoftwareUpdates.TryGetValue(rest[0], out var version))
                        return Json(new JObject { ["AppId"] = rest[0], ["Version"] = version, ["ReleaseDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd"), ["DownloadUrl"] = BaseUri + "/downloads/" + rest[0] });
                    return Error(404, "No software update");
                case "appdata":
                case "settings":
                    if (rest.Length == 2) return KeyValue(method, res + "/" + rest[0] + "/" + rest[1], body);
                    break;
                case "tests":
                    if (rest.Length == 1 && rest[0] == "query" && method == "POST") return Json(Query(Parse(body)));
                    break;
                case "recordingmedia":
                    if (id != null && rest.Length == 2 && method == "POST") return UploadStep(id.Value, rest[1], Parse(body));
                    break;
                case "athletes":
                    if (id != null && rest.Length == 2 && rest[1] == "photo") return Photo(method, id.Value, request, body);
                    break;
            }
            if (!_data.ContainsKey(res)) return Error(404, "Not found");
            if (rest.Length == 1 && rest[0] == "ids" && method == "POST")
                return Json(Enumerable.Range(0, Math.Max(1, (int?)Parse(body)["Count"] ?? 1)).Select(i => Guid.NewGuid()).ToList());
            if (rest.Length == 0 && method == "GET") return Json(new JArray(Live(res).Select(r => r.Json)));
            if (rest.Length == 0 && method == "POST") return Create(res, request, body, null);
            if (id == null) return Error(404, "Not found");
            if (rest.Length == 1) return Item(method, res, id.Value, request, body);
            if (rest.Length == 2)
            {
                var child = rest[1];
                if (res == "attributetypes" && child == "attributevalues") return Json(new JArray(Live("attributevalues").Where(r => G(r.Json["AttributeTypeId"]) == id).Select(r => r.Json)));
                if (res == "recordings" && child == "tests") return Json(new JArray(Live("tests").Where(r => G(r.Json["RecordingId"]) == id).Select(r => r.Json)));
                if (res == "athletes" && child == "media") return Json(new JArray(Live("athletemedia").Where(r => G(r.Json["AthleteId"]) == id).Select(r => r.Json)));
                if (res == "recordings" && child == "media")
                {
                    if (method == "GET") return Json(new JArray(Live("recordingmedia").Where(r => G(r.Json["RecordingId"]) == id).Select(r => r.Json)));
                    var media = Parse(body);
                    if (Find("recordings", id.Value) == null) return Error(404, "No such recording");
                    if (method == "POST") { media["RecordingId"] = id.Value; return Create("recordingmedia", request, null, media); }
                    if (method == "PUT") return Item("PUT", "recordingmedia", G(media["Id"]) ?? Guid.Empty, request, body);
                }
            }
            return Error(404, "Not found");
        }

        // Sign-in

        private JObject Discovery() => new JObject
        {
            ["issuer"] = BaseUri,
            ["jwks_uri"] = BaseUri + "/.well-known/openid-configuration/jwks",
            ["authorization_endpoint"] = BaseUri + "/connect/authorize",
            ["token_endpoint"] = BaseUri + "/connect/token",
            ["userinfo_endpoint"] = BaseUri + "/connect/userinfo",
            ["scopes_supported"] = new JArray("openid", "offline_access", "api.lorretra", "api.cloud"),
            ["grant_types_supported"] = new JArray("password", "refresh_token"),
            ["response_types_supported"] = new JArray("code"),
            ["subject_types_supported"] = new JArray("public"),
            ["id_token_signing_alg_values_supported"] = new JArray("RS256"),
        };

        private Reply Token(string form)
        {
            var f = form.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            f.TryGetValue("grant_type", out var grant);
            if (grant == "password")
            {
                if (!f.TryGetValue("username", out var u) || !f.TryGetValue("password", out var p) || u != User || p != Password)
                    return AuthError("invalid_grant", "invalid_username_or_password");
            }
            else if (grant == "refresh_token")
            {
                if (!f.TryGetValue("refresh_token", out var r) || !_refreshTokens.Remove(r))
                    return AuthError("invalid_grant", "invalid_refresh_token");
            }
            else return AuthError("unsupported_grant_type", null);

            var access = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = User;
            _refreshTokens[refresh] = User;
            // The reply advertises expires_in 3600, but this stub keeps each access token valid
            // until RevokeAccessTokens is called or the server stops, whereas an OAuth server
            // refuses a token once that lifetime has passed.
            return Json(new JObject { ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["refresh_token"] = refresh, ["scope"] = "offline_access openid api.lorretra api.cloud" });
        }

        private string Bearer(HttpListenerRequest request)
        {
            var auth = request.Headers["Authorization"];
            // Only the exact, case-sensitive prefix "Bearer " is accepted here; HTTP treats the
            // authentication scheme name case-insensitively, so a server that follows the standard
            // would also accept "bearer".
            if (auth == null || !auth.StartsWith("Bearer ")) return null;
            return _accessTokens.TryGetValue(auth.Substring(7).Trim(), out var user) ? user : null;
        }

        // Region config, teams, permissions

        private JObject Config() => new JObject
        {
            ["Version"] = 1,
            ["Regions"] = new JArray(new JObject
            {
                ["Code"] = RegionCode,
                ["Name"] = "Stand-in region",
                ["IdentityApiBaseAddress"] = BaseUri,
                ["TeamsApiBaseAddress"] = BaseUri,
                ["PermissionsApiBaseAddress"] = BaseUri,
                ["AthletesApiBaseAddress"] = BaseUri,
                ["LorreTraDataServerBaseAddress"] = BaseUri,
            }),
        };

        private JObject Team() => new JObject { ["Id"] = TeamId, ["Name"] = TeamName, ["DataRegion"] = RegionCode };

        private JObject Permission() => new JObject
        {
            ["Permissions"] = "ReadUser, CreateAttribute, UpdateAttribute, DeleteAttribute, ReadAthlete, CreateAthlete, UpdateAthlete, DeleteAthlete, ReadTest, CreateTest, UpdateTest, DeleteTest",
            ["LastModified"] = DateTime.UtcNow,
        };

        // Records

        private static JObject Parse(byte[] body) => body == null || body.Length == 0 ? new JObject() : (JsonConvert.DeserializeObject<JToken>(Encoding.UTF8.GetString(body), JsonIn) as JObject ?? new JObject());

        private static Guid? G(JToken token) => token != null && token.Type != JTokenType.Null && Guid.TryParse(token.ToString(), out var g) && g != Guid.Empty ? g : (Guid?)null;

        private IEnumerable<Rec> Live(string collection) => _data[collection].Values.Where(r => !r.Deleted);

        private Rec Find(string collection, Guid id) => _data[collection].TryGetValue(id, out var rec) && !rec.Deleted ? rec : null;

        private void Touch(Rec rec)
        {
            rec.Stamp = ++_stamp;
            rec.Json["LastModified"] = DateTime.UtcNow;
            rec.Json["ETag"] = Guid.NewGuid().ToString("N");
        }

        private static bool IfMatch(HttpListenerRequest request, Rec rec)
        {
            var tag = request.Headers["If-Match"];
            // Only one tag is compared, after its quotes are trimmed; standard HTTP If-Match also
            // accepts "*" for any existing record and a comma-separated list of tags, and this
            // stub answers both with 412 unless the header text happens to equal the stored ETag.
            return tag == null || tag.Trim().Trim('"') == (string)rec.Json["ETag"];
        }

        private Reply Create(string collection, HttpListenerRequest request, byte[] body, JObject json)
        {
            byte[] data = null;
            if (json == null)
            {
                if ((request.ContentType ?? "").StartsWith("multipart/"))
                {
                    var parts = Multipart(request.ContentType, body);
                    json = Parse(parts.FirstOrDefault(p => p.Item1 == null).Item2);
                    data = parts.FirstOrDefault(p => p.Item1 == "data").Item2;
                }
                else json = Parse(body);
            }
            var id = G(json["Id"]) ?? Guid.NewGuid();
            if (_data[collection].TryGetValue(id, out var existing) && !existing.Deleted) return Error(409, "Record already exists");
            json["Id"] = id;
            json["Created"] = DateTime.UtcNow;
            if (collection == "recordingmedia")
            {
                json["Status"] = 0; // Empty: nothing uploaded yet
                NewUploadUrl(id, json);
            }
            var rec = new Rec { Json = json, Data = data };
            Touch(rec);
            _data[collection][id] = rec;
            return Json(rec.Json, 201);
        }

        private Reply Item(string method, string collection, Guid id, HttpListenerRequest request, byte[] body)
        {
            var rec = Find(collection, id);
            if (rec == null) return Error(404, "No such record");
            if (method == "GET")
            {
                var accept = request.Headers["Accept"] ?? "";
                if (accept.Contains("application/json") || (collection != "recordings" && collection != "athletemedia")) return Json(rec.Json);
                if (rec.Data == null) return Error(404, "No data");
                return new Reply { ContentType = "application/octet-stream", Body = rec.Data };
            }
            if (!IfMatch(request, rec)) return Error(412, "ETag does not match");
            if (method == "DELETE")
            {
                if (collection == "recordings") return Error(405, "Recordings cannot be deleted");
                rec.Deleted = true;
                rec.Stamp = ++_stamp;
                return new Reply { Status = 204 };
            }
            if (method != "PUT") return Error(405, "Method not allowed");
            foreach (var p in Parse(body).Properties().Where(p => p.Name != "Id" && p.Name != "Created" && p.Name != "ETag"))
                rec.Json[p.Name] = p.Value;
            Touch(rec);
            return Json(rec.Json);
        }

        private Reply Photo(string method, Guid athleteId, HttpListenerRequest request, byte[] body)
        {
            if (Find("athletes", athleteId) == null) return Error(404, "No such athlete");
            var photo = Live("athletemedia").FirstOrDefault(r => G(r.Json["AthleteId"]) == athleteId && (bool?)r.Json["IsPhoto"] == true);
            if (method == "DELETE")
            {
                if (photo == null) return Error(404, "No photo");
                return Item("DELETE", "athletemedia", G(photo.Json["Id"]).Value, request, body);
            }
            if (method != "POST") return Error(405, "Method not allowed");
            if (photo != null) { photo.Deleted = true; photo.Stamp = ++_stamp; }
            var reply = Create("athletemedia", request, body, null);
            if (reply.Status == 201)
            {
                var rec = _data["athletemedia"].Values.OrderBy(r => r.Stamp).Last();
                rec.Json["AthleteId"] = athleteId;
                rec.Json["IsPhoto"] = true;
                rec.Json["ContentUrl"] = BaseUri + "/api/v1/athletemedia/" + ((Guid)rec.Json["Id"]).ToString("N");
                reply = Json(rec.Json, 201);
            }
            return reply;
        }

        // Recording media upload: the server record gives an upload address (with a signature),
        // the content is PUT there, then the upload is marked complete.

        private void NewUploadUrl(Guid mediaId, JObject media)
        {
            var sig = Guid.NewGuid().ToString("N");
            _uploadSigs[mediaId] = sig;
            media["ContentUrl"] = $"{BaseUri}/blob/media/{mediaId:N}?sig={sig}";
            media["ContentUrlExpires"] = DateTime.UtcNow.AddHours(1);
        }

        private Reply UploadStep(Guid mediaId, string step, JObject input)
        {
            var rec = Find("recordingmedia", mediaId);
            if (rec == null) return Error(404, "No such recording media");
            if (step == "uploadrefresh")
            {
                NewUploadUrl(mediaId, rec.Json);
            }
            else if (step == "uploadcomplete")
            {
                if (!_blobs.TryGetValue(mediaId, out var content)) return Error(409, "No content uploaded");
                if (input["ContentLength"] != null && (long)input["ContentLength"] != content.Length) return Error(400, "Content length does not match the upload");
                rec.Json["ContentLength"] = content.Length;
                if (input["Duration"] != null && input["Duration"].Type != JTokenType.Null) rec.Json["Duration"] = input["Duration"];
                rec.Json["Status"] = 1; // Uploaded
            }
            else return Error(404, "Not found");
            Touch(rec);
            return Json(rec.Json);
        }

        private Reply PutBlob(HttpListenerRequest request, string name, byte[] body)
        {
            // Only the sig query value is checked, not the ContentUrlExpires time, and no
            // x-ms-blob-type header is needed; Azure Blob Storage refuses a SAS address after it
            // expires and rejects a Put Blob request that lacks that header.
            if (!Guid.TryParse(name, out var mediaId) || !_uploadSigs.TryGetValue(mediaId, out var sig) || request.QueryString["sig"] != sig)
                return new Reply { Status = 403, ContentType = "application/xml", Body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>AuthenticationFailed</Code><Message>Upload address not valid</Message></Error>"), Headers = { ["x-ms-error-code"] = "AuthenticationFailed" } };
            _blobs[mediaId] = body;
            var media = Find("recordingmedia", mediaId);
            if (media != null) { media.Json["Status"] = 2; Touch(media); } // Uploading: content received, not completed
            var reply = new Reply { Status = 201 };
            reply.Headers["ETag"] = "\"" + Guid.NewGuid().ToString("N") + "\"";
            reply.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
            reply.Headers["x-ms-request-server-encrypted"] = "true";
            reply.Headers["x-ms-version"] = request.Headers["x-ms-version"] ?? "2021-12-02";
            reply.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            return reply;
        }

        // Sync: each change takes the next stamp; a sync answers what changed after the stamp it
        // is given (0: everything) and the current stamp as the new position.

        private JObject SyncSet(IEnumerable<Rec> records, long after, Func<JObject, JObject> shape = null)
        {
            var changed = records.Where(r => r.Stamp > after).ToList();
            var modified = changed.Where(r => !r.Deleted).Select(r => shape == null ? r.Json : shape(r.Json)).ToList();
            var deleted = after == 0 ? new List<Guid>() : changed.Where(r => r.Deleted).Select(r => (Guid)r.Json["Id"]).ToList();
            return new JObject
            {
                ["ModifiedCount"] = modified.Count,
                ["RemovedCount"] = 0,
                ["DeletedCount"] = deleted.Count,
                ["Modified"] = new JArray(modified),
                ["Removed"] = new JArray(),
                ["Deleted"] = new JArray(deleted),
            };
        }

        private static HashSet<Guid> Ids(JToken list) => list == null || list.Type != JTokenType.Array ? null : new HashSet<Guid>(list.Select(t => G(t)).Where(g => g != null).Select(g => g.Value));

        private JObject SyncCore(JObject input)
        {
            var after = (long?)input["LastSyncStamp"] ?? 0;
            var athletes = Ids(input["AthleteIds"]);
            var result = new JObject
            {
                ["Permissions"] = SyncSet(after == 0 ? new[] { new Rec { Json = Permission(), Stamp = 1 } } : new Rec[0], 0),
                ["AttributeTypes"] = SyncSet(_data["attributetypes"].Values, after),
                ["AttributeValues"] = SyncSet(_data["attributevalues"].Values, after),
                ["Athletes"] = SyncSet(_data["athletes"].Values.Where(r => athletes == null || athletes.Contains((Guid)r.Json["Id"])), after),
                ["AthleteMedia"] = SyncSet(_data["athletemedia"].Values.Where(r => athletes == null || athletes.Contains(G(r.Json["AthleteId"]) ?? Guid.Empty)), after),
            };
            return Totals(result, "AttributeTypes", "AttributeValues", "Athletes", "AthleteMedia");
        }

        private Guid? AthleteOfTest(JObject test) => G(Find("recordings", G(test["RecordingId"]) ?? Guid.Empty)?.Json["AthleteId"]);

        private DateTimeOffset? Recorded(JObject recording) => DateTimeOffset.TryParse((string)recording?["Recorded"], out var d) ? d : (DateTimeOffset?)null;

        private JObject SyncTests(JObject input)
        {
            var after = (long?)input["LastSyncStamp"] ?? 0;
            var athletes = Ids(input["AthleteIds"]);
            var recordedAfter = DateTimeOffset.TryParse((string)input["RecordedAfter"], out var ra) ? ra : (DateTimeOffset?)null;
            Func<JObject, bool> recordingIn = r => (athletes == null || athletes.Contains(G(r["AthleteId"]) ?? Guid.Empty)) && (recordedAfter == null || Recorded(r) > recordedAfter);
            var withTrials = (string)input["IncludeInTests"] != "Nothing";
            var result = new JObject
            {
                ["Tests"] = SyncSet(_data["tests"].Values.Where(t => recordingIn(Find("recordings", G(t.Json["RecordingId"]) ?? Guid.Empty)?.Json ?? new JObject { ["AthleteId"] = null })), after,
                    t => withTrials ? t : (JObject)new JObject(t.Properties().Where(p => p.Name != "Trials"))),
                ["Recordings"] = SyncSet(_data["recordings"].Values.Where(r => recordingIn(r.Json)), after),
                ["TestMedia"] = SyncSet(new Rec[0], after),
            };
            return Totals(result, "Tests", "Recordings", "TestMedia");
        }

        private JObject Totals(JObject result, params string[] sets)
        {
            result["SyncStamp"] = _stamp;
            result["TotalModified"] = sets.Sum(s => (int)result[s]["ModifiedCount"]);
            result["TotalRemoved"] = 0;
            result["TotalDeleted"] = sets.Sum(s => (int)result[s]["DeletedCount"]);
            result["TotalPending"] = 0;
            return result;
        }

        // Test query: the tests of the athletes, types and time range asked for, newest first, at
        // most TopNPerAthlete for each athlete.

        private JArray Query(JObject query)
        {
            var athletes = Ids(query["AthleteIds"]);
            var types = query["TestTypes"] is JArray t && t.Count > 0 ? new HashSet<string>(t.Select(x => (string)x)) : null;
            var after = DateTimeOffset.TryParse((string)query["RecordedAfter"], out var a) ? a : (DateTimeOffset?)null;
            var before = DateTimeOffset.TryParse((string)query["RecordedBefore"], out var b) ? b : (DateTimeOffset?)null;
            var top = (int?)query["TopNPerAthlete"];
            var items = Live("tests").Select(r => r.Json)
                .Select(test => new { test, recording = Find("recordings", G(test["RecordingId"]) ?? Guid.Empty)?.Json })
                .Where(x => x.recording != null)
                .Select(x => new { x.test, x.recording, athlete = G(x.recording["AthleteId"]) ?? Guid.Empty, recorded = Recorded(x.recording) ?? DateTimeOffset.MinValue })
                .Where(x => (athletes == null || athletes.Contains(x.athlete)) && (types == null || types.Contains((string)x.test["TestType"]))
                    && (after == null || x.recorded > after) && (before == null || x.recorded < before))
                .OrderByDescending(x => x.recorded)
                .GroupBy(x => x.athlete)
                .SelectMany(grp => top.HasValue && top > 0 ? grp.Take(top.Value) : grp);
            return new JArray(items.Select(x => new JObject
            {
                ["AthleteId"] = x.athlete,
                ["RecordingId"] = G(x.recording["Id"]),
                ["Recorded"] = x.recording["Recorded"],
                ["MediaCount"] = Live("recordingmedia").Count(m => G(m.Json["RecordingId"]) == G(x.recording["Id"])),
                ["TestId"] = x.test["Id"],
                ["TestType"] = x.test["TestType"],
                ["Param"] = x.test["Param"],
                ["Weight"] = x.test["Weight"] ?? 0,
                ["Notes"] = x.test["Notes"],
                ["Analysed"] = x.test["Analysed"],
                ["AnalysisInfo"] = x.test["AnalysisInfo"],
                ["Trials"] = (string)query["Include"] == "Trials" ? x.test["Trials"] : null,
                ["AttributeValueIds"] = x.test["AttributeValueIds"],
            }));
        }

        // App data and settings: JSON values by app id and key; a missing one reads as {}.

        private Reply KeyValue(string method, string key, byte[] body)
        {
            switch (method)
            {
                case "GET":
                    return Json(_keyValues.TryGetValue(key, out var value) ? value : new JObject());
                case "PUT":
                    _keyValues[key] = JsonConvert.DeserializeObject<JToken>(Encoding.UTF8.GetString(body), JsonIn);
                    return new Reply { Status = 204 };
                case "DELETE":
                    return _keyValues.Remove(key) ? new Reply { Status = 204 } : Error(404, "No such key");
            }
            return Error(405, "Method not allowed");
        }

        // Multipart form data: (name, bytes) of each part; a part without a name is the JSON one.

        private static List<Tuple<string, byte[]>> Multipart(string contentType, byte[] body)
        {
            var boundary = contentType.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var parts = new List<Tuple<string, byte[]>>();
            var pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                var start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                start += 2; // CRLF after the delimiter
                var next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                var headers = Encoding.ASCII.GetString(body, start, headerEnd - start);
                var content = body.Skip(headerEnd + 4).Take(next - 2 - (headerEnd + 4)).ToArray();
                var nameAt = headers.IndexOf("name=", StringComparison.OrdinalIgnoreCase);
                string name = null;
                if (nameAt >= 0)
                {
                    name = headers.Substring(nameAt + 5).Split(';', '\r', '\n')[0].Trim().Trim('"');
                }
                parts.Add(Tuple.Create(name, content));
                pos = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
