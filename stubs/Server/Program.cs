// Stand-in for the app's REST server (the API behind DalviniaService.BaseURL, reached through
// DALVINIA_API_URL): content from data.json; users, tokens, their products, learned topics and
// quizzes kept in memory by this process.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

// Serves the app's REST API from data.json and from state kept in memory. Field initializers run
// in textual order, so Data is parsed before Index builds the id lookups. The static constructor
// then maps each category to its product, indexes answers by id, turns the files table into bytes
// and seeds accounts from the users list. Handlers that touch accounts go through Locked, which
// takes the shared lock and finds the caller by the X-ACCESS-TOKEN header; Me answers 401 when no
// account matches. Listed data is built from copies made by Clone, with id arrays expanded by Map.
DalviniaServer.Create(args).Run();

public static class DalviniaServer
{
    static readonly object Lock = new object();
    static readonly JsonObject Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
    static readonly Dictionary<string, JsonObject> Qualifications = Index("qualifications"), Subjects = Index("subjects"), Examiners = Index("examiners"), Products = Index("products");
    static readonly Dictionary<string, JsonObject> Categories = new(), Answers = new(), Quizzes = new();
    static readonly Dictionary<string, string> CategoryProduct = new();
    static readonly Dictionary<string, byte[]> Files = new();
    static readonly List<Account> Accounts = new();
    static readonly Dictionary<string, Account> Tokens = new();
    // A 1x1 PNG: the cover images and question thumbnails.
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    class Account
    {
        public string Id, Email, Password, PushToken;
        public JsonObject User;
        public JsonObject Avatar;
        public List<string> Products = new();
        public Dictionary<string, string> Learned = new();
        public List<string> Viewed = new();
        public List<JsonObject> Quizzes = new();
        public Dictionary<string, int> Scores = new();
        public Dictionary<string, string> Subjects = new();
        public HashSet<string> Qualifications = new();
    }

    /// <summary>Whether a user's push token (what the server would notify through) is this one.</summary>
    public static bool HoldsPushToken(string token)
    {
        lock (Lock) return Accounts.Any(a => a.PushToken == token);
    }

    /// <summary>Whether any user has this topic marked learned.</summary>
    public static bool HoldsLearned(string categoryId)
    {
        lock (Lock) return Accounts.Any(a => a.Learned.ContainsKey(categoryId));
    }

    static DalviniaServer()
    {
        foreach (var product in Products.Values)
        {
            foreach (JsonObject category in product["categories"].AsArray())
            {
                Categories[(string)category["id"]] = category;
                CategoryProduct[(string)category["id"]] = (string)product["id"];
            }
            foreach (var question in product["questions"].AsArray())
                foreach (JsonObject answer in question["answers"].AsArray())
                    Answers[(string)answer["id"]] = answer;
        }
        foreach (var file in Data["files"].AsObject())
            Files["files/" + file.Key] = FileBytes(file.Key, file.Value);
        foreach (JsonObject user in Data["users"].AsArray())
        {
            var account = new Account { Id = (string)user["id"], Email = (string)user["email"], Password = (string)user["password"], User = Clone(user, "password", "products") };
            account.Products.AddRange(user["products"].AsArray().Select(p => (string)p));
            Accounts.Add(account);
        }
    }

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = builder.Build();
        // --latency <ms>: every answer comes that much later, as over a slow network.
        if (int.TryParse(app.Configuration["latency"], out var latency))
            app.Use(async (c, next) => { await Task.Delay(latency); await next(); });

        app.MapPost("/users", async Task<IResult> (HttpContext c) => Locked(c, await Body(c, "user"), (me, user) =>
        {
            string email = (string)user["email"];
            if ((bool?)user["anonymous"] != true && string.IsNullOrWhiteSpace(email))
                return Error(400, "Validation Error", "can't be blank", "email");
            if (!string.IsNullOrWhiteSpace(email) && Accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
                return Error(400, "Validation Error", "has already been taken", "email");
            var account = new Account { Id = Guid.NewGuid().ToString(), Email = email, Password = (string)user["password"], User = Clone(user, "password", "password_confirmation", "products", "assets", "authentication_token") };
            account.User["anonymous"] = string.IsNullOrWhiteSpace(email);
            Accounts.Add(account);
            return Json(UserJson(c, account, NewToken(account)));
        }));

        app.MapPost("/users/login", async Task<IResult> (HttpContext c) => Locked(c, await Body(c), (me, body) =>
        {
            var account = Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, (string)body["email"], StringComparison.OrdinalIgnoreCase));
            if (account == null)
                return Error(404, "Not Found", "no user with that email");
            if (body["password"] != null && (string)body["password"] != account.Password)
                return Error(401, "Unauthorized", "wrong password");
            return Json(UserJson(c, account, NewToken(account)));
        }));

        app.MapPost("/users/reset", async Task<IResult> (HttpContext c) => Locked(c, await Body(c), (me, body) =>
            Accounts.Any(a => a.Email != null && string.Equals(a.Email, (string)body["email"], StringComparison.OrdinalIgnoreCase))
                ? Results.Ok() : Error(404, "Not Found", "no user with that email")));

        app.MapGet("/qualifications", (HttpContext c) =>
        {
            string json = new JsonArray(Qualifications.Keys.Select(id => (JsonNode)Qualification(id, false)).ToArray()).ToJsonString();
            string etag = "\"" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(json))) + "\"";
            c.Response.Headers.ETag = etag;
            if (c.Request.Headers.IfNoneMatch == etag)
                return Results.StatusCode(304);
            return Results.Text(json, "application/json");
        });

        app.MapGet("/qualifications/{id}", (string id) => Qualifications.ContainsKey(id) ? Json(Qualification(id, true)) : Error(404, "Not Found", "no such qualification"));

        app.MapGet("/products/{id}", (HttpContext c, string id) => Locked(c, null, (me, _) =>
        {
            if (Quizzes.TryGetValue(id, out var quiz))
                return Json(quiz);
            if (!Products.ContainsKey(id))
                return Error(404, "Not Found", "no such product");
            if (me != null && !me.Products.Contains(id))
                me.Products.Add(id);
            return Json(Product(c, id));
        }));

        app.MapGet("/products/{id}/related", (string id) => Products.TryGetValue(id, out var product)
            ? Json(new JsonArray(product["related"].AsArray().Select(r => (JsonNode)Summary((string)r)).ToArray()))
            : Error(404, "Not Found", "no such product"));

        app.MapPost("/products", async Task<IResult> (HttpContext c) => Locked(c, await Body(c), (me, form) =>
        {
            if (me == null)
                return Error(401, "Unauthorized", "sign in first");
            var quiz = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["type"] = "quiz",
                ["title"] = (string)form["product"]?["name"],
                ["created_at"] = DateTimeOffset.UtcNow.ToString("o"),
                ["created_by_id"] = me.Id,
                ["question_pack_id"] = (string)form["product"]?["question_pack_id"],
                ["result"] = (int?)form["attempt"] ?? 0,
                ["total_questions"] = form["questions"]?.AsArray().Count ?? 0,
            };
            foreach (var answer in form["answers"]?.AsObject() ?? new JsonObject())
                if (answer.Value != null && Answers.TryGetValue((string)answer.Value, out var a) && (bool)a["correct"])
                    me.Scores[answer.Key] = me.Scores.GetValueOrDefault(answer.Key) + 1;
            me.Quizzes.Add(quiz);
            Quizzes[(string)quiz["id"]] = quiz;
            return Json(quiz.DeepClone());
        }));

        app.MapPut("/users/me", async Task<IResult> (HttpContext c) => Me(c, await Body(c), (me, body) =>
        {
            if (body["push_token"] != null)
                me.PushToken = (string)body["push_token"];
            return Results.Ok();
        }));

        app.MapPut("/users/{id}", async Task<IResult> (HttpContext c, string id) => Me(c, await Body(c), (me, form) =>
        {
            if (me.Id != id)
                return Error(401, "Unauthorized", "not this user");
            if (form["avatar"] is JsonObject avatar)
            {
                Files["files/avatar-" + me.Id] = Convert.FromBase64String((string)avatar["base64_data"]);
                me.Avatar = new JsonObject { ["id"] = (string)me.Avatar?["id"] ?? Guid.NewGuid().ToString(), ["meta"] = "avatar", ["content_type"] = (string)avatar["content_type"], ["path"] = "files/avatar-" + me.Id };
            }
            if (form["add_qualification"] != null)
                me.Qualifications.Add((string)form["add_qualification"]);
            if (form["remove_qualification"] != null)
                me.Qualifications.Remove((string)form["remove_qualification"]);
            foreach (var added in form["add_subject"]?.AsObject() ?? new JsonObject())
                me.Subjects[(string)added.Value] = added.Key;
            foreach (var removed in form["remove_subject"]?.AsObject() ?? new JsonObject())
                me.Subjects.Remove((string)removed.Value);
            return Json(UserJson(c, me, null));
        }));

        app.MapDelete("/users/me/products/{id}", (HttpContext c, string id) => Me(c, null, (me, _) =>
        {
            me.Products.Remove(id);
            return Results.Ok();
        }));

        app.MapGet("/users/me/quizzes", (HttpContext c, string question_pack_id) => Me(c, null, (me, _) =>
            Json(new JsonArray(me.Quizzes.Where(q => (string)q["question_pack_id"] == question_pack_id).Select(q => (JsonNode)new JsonObject { ["quiz"] = q.DeepClone() }).ToArray()))));

        app.MapGet("/users/me/learned", (HttpContext c, string product_id) => Me(c, null, (me, _) =>
            Json(new JsonArray(me.Learned.Where(l => CategoryProduct[l.Key] == product_id).Select(l => (JsonNode)Learnt(l.Key, l.Value)).ToArray()))));

        app.MapPost("/users/me/learned", async Task<IResult> (HttpContext c) => Me(c, await Body(c, "learnt"), (me, learnt) => Learn(me, (string)learnt["category_id"], (string)learnt["level"])));

        app.MapPut("/users/me/learned/{categoryId}", async Task<IResult> (HttpContext c, string categoryId) => Me(c, await Body(c, "learnt"), (me, learnt) => Learn(me, categoryId, (string)learnt["level"])));

        app.MapPost("/users/me/viewed", async Task<IResult> (HttpContext c) => Me(c, await Body(c, "viewed"), (me, viewed) =>
        {
            string id = (string)viewed["category_id"];
            if (!Categories.ContainsKey(id))
                return Error(404, "Not Found", "no such category");
            me.Viewed.Add(id);
            return Json(new JsonObject { ["category_id"] = id });
        }));

        app.MapGet("/users/me/scores", (HttpContext c) => Me(c, null, (me, _) =>
            Json(new JsonArray(me.Scores.Select(s => (JsonNode)new JsonObject { ["id"] = s.Key, ["score"] = s.Value }).ToArray()))));

        // The most specific advert whose ids all match the ones asked with.
        app.MapGet("/users/me/advertisement", (HttpContext c) => Me(c, null, (me, _) =>
        {
            var keys = new[] { "qualification_id", "subject_id", "examiner_id", "product_id" };
            var advert = Data["adverts"].AsArray()
                .Where(a => keys.All(k => a[k] == null || (string)a[k] == c.Request.Query[k]))
                .OrderByDescending(a => keys.Count(k => a[k] != null)).FirstOrDefault();
            if (advert == null)
                return Error(404, "Not Found", "no advert");
            return Json(new JsonObject { ["id"] = (int)advert["id"], ["target_url"] = (string)advert["target_url"] });
        }));

        app.MapGet("/files/{name}", (string name) => Locked(null, null, (me, _) => Files.TryGetValue("files/" + name, out var bytes)
            ? Results.Bytes(bytes, name.EndsWith(".zip") ? "application/zip" : "image/png")
            : Results.NotFound()));

        // The app's remote settings; end of life is unset unless the server is started with
        // --end_of_life_android "message" (or that environment variable).
        app.MapGet("/environment", () => Json(new JsonObject { ["end_of_life_android"] = app.Configuration["end_of_life_android"] }));

        return app;
    }

    static IResult Learn(Account me, string categoryId, string level)
    {
        if (categoryId == null || !Categories.ContainsKey(categoryId))
            return Error(404, "Not Found", "no such category");
        if (level == "none")
            me.Learned.Remove(categoryId);
        else
            me.Learned[categoryId] = level ?? "learnt";
        return Json(Learnt(categoryId, level ?? "learnt"));
    }

    static JsonObject Learnt(string categoryId, string level)
    {
        return new JsonObject { ["category_id"] = categoryId, ["level"] = level, ["category"] = new JsonObject { ["id"] = categoryId, ["name"] = (string)Categories[categoryId]["name"] } };
    }

    static JsonObject Qualification(string id, bool full)
    {
        var q = Clone(Qualifications[id]);
        q["subjects"] = Map(q["subjects"], s => full ? Subject(s) : new JsonObject { ["id"] = s, ["name"] = (string)Subjects[s]["name"] });
        q["products"] = Map(q["products"], Summary);
        return q;
    }

    static JsonObject Subject(string id)
    {
        var s = Clone(Subjects[id]);
        s["products"] = Map(s["products"], Summary);
        s["examiners"] = Map(s["examiners"], e =>
        {
            var examiner = Clone(Examiners[e]);
            examiner["products"] = Map(examiner["products"], Summary);
            return examiner;
        });
        return s;
    }

    // A product as listed: without its content, which GET products/{id} gives.
    static JsonObject Summary(string id)
    {
        var p = Clone(Products[id], "categories", "questions", "assets", "related");
        if (p["sample_product"] != null)
            p["sample_product"] = Summary((string)p["sample_product"]);
        return p;
    }

    static JsonObject Product(HttpContext c, string id)
    {
        var p = Clone(Products[id], "related");
        if (p["sample_product"] != null)
            p["sample_product"] = Summary((string)p["sample_product"]);
        foreach (var asset in p["assets"].AsArray())
            asset["path"] = Url(c, (string)asset["path"]);
        return p;
    }

    static JsonObject UserJson(HttpContext c, Account account, string token)
    {
        var user = Clone(account.User);
        user["id"] = account.Id;
        if (token != null)
            user["authentication_token"] = token;
        user["products"] = Map(new JsonArray(account.Products.Select(p => (JsonNode)p).ToArray()), Summary);
        if (account.Avatar != null)
        {
            var avatar = Clone(account.Avatar);
            avatar["path"] = Url(c, (string)avatar["path"]);
            user["assets"] = new JsonArray(avatar);
        }
        return user;
    }

    static string NewToken(Account account)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        Tokens[token] = account;
        return token;
    }

    static IResult Locked(HttpContext c, JsonObject body, Func<Account, JsonObject, IResult> handle)
    {
        lock (Lock)
        {
            Account me = null;
            if (c != null)
                Tokens.TryGetValue(c.Request.Headers["X-ACCESS-TOKEN"].ToString(), out me);
            return handle(me, body);
        }
    }

    // users/me/*: only with a valid token.
    static IResult Me(HttpContext c, JsonObject body, Func<Account, JsonObject, IResult> handle)
    {
        return Locked(c, body, (me, b) => me == null ? Error(401, "Unauthorized", "invalid access token") : handle(me, b));
    }

    static async Task<JsonObject> Body(HttpContext c, string wrapper = null)
    {
        var body = (await JsonNode.ParseAsync(c.Request.Body))?.AsObject() ?? new JsonObject();
        return wrapper == null ? body : body[wrapper] as JsonObject ?? new JsonObject();
    }

    static IResult Json(JsonNode node)
    {
        return Results.Text(node.ToJsonString(), "application/json");
    }

    static IResult Error(int status, string type, string message, string field = null)
    {
        var body = new JsonObject { ["error"] = new JsonObject { ["type"] = type, ["message"] = message } };
        if (field != null)
            body["fields"] = new JsonObject { [field] = new JsonArray(message) };
        return Results.Text(body.ToJsonString(), "application/json", statusCode: status);
    }

    static string Url(HttpContext c, string path)
    {
        return c.Request.Scheme + "://" + c.Request.Host + "/" + path;
    }

    static JsonArray Map(JsonNode ids, Func<string, JsonObject> make)
    {
        return new JsonArray(ids.AsArray().Select(id => (JsonNode)make((string)id)).ToArray());
    }

    static JsonObject Clone(JsonObject source, params string[] without)
    {
        var copy = source.DeepClone().AsObject();
        foreach (var key in without)
            copy.Remove(key);
        return copy;
    }

    static Dictionary<string, JsonObject> Index(string table)
    {
        return Data[table].AsArray().ToDictionary(n => (string)n["id"], n => n.AsObject());
    }

    // A JSON object in the data file becomes a zip of its entries; *.png names get the PNG above.
    static byte[] FileBytes(string name, JsonNode content)
    {
        if (content is JsonObject entries)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var entry in entries)
                    using (var s = zip.CreateEntry(entry.Key).Open())
                        s.Write(FileBytes(entry.Key, entry.Value));
            return stream.ToArray();
        }
        return name.EndsWith(".png") ? Png : Encoding.UTF8.GetBytes((string)content);
    }
}
