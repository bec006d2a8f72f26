// Stand-in for the map game's REST server (a game's server, not rebuilt), answering at
// api2.game.example in-process through WebHosts. It keeps its players and sessions in
// map-server.json in the --data folder and answers, from that state, the calls of the account
// part of the game: user/signup, user/login, user/loginFB (the Facebook account the token was
// issued for, found by its e-mail), logout, user/me, user/chatChannels (the chat channels of the
// 1°, 10° and 30° cells around a position) and user/forgotPassword (the mail is printed); teams
// (near, join, create) and invites (user/invite, user/checkReferrerCode). A session is a cookie.
// A failure answers a 4xx status with {"success":false,"error":"..."}.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public static partial class MapGameServer
{
    public const string Host = "api2.game.example";
    const string Root = "/api/";
    const string SessionCookie = "sid";

    public static void Register()
    {
        WebHosts.Register(Host, Answer);
    }

    static string FilePath
    {
        get { return Path.Combine(UnityEngine.Engine.DataPath, "map-server.json"); }
    }

    static JObject Load()
    {
        return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject { ["players"] = new JArray(), ["sessions"] = new JObject() };
    }

    static void Save(JObject state)
    {
        File.WriteAllText(FilePath, state.ToString());
    }

    static WebResponse Answer(WebRequest request)
    {
        // Repeated slashes in a path count as one, as most web servers take them.
        string path = string.Join("/", request.Uri.AbsolutePath.Split('/').Where(p => p.Length > 0));
        if (!("/" + path + "/").StartsWith(Root))
            return Fail(404, "Not found");
        path = path.Substring(Root.Length - 1);
        JObject state = Load();
        string sid;
        request.Cookies.TryGetValue(SessionCookie, out sid);
        JObject me = sid == null ? null : Player(state, "_id", (string)state["sessions"][sid]);
        string call = request.Method + " " + path;
        switch (call)
        {
            case "POST user/signup": return Signup(state, request);
            case "POST user/login": return Login(state, Player(state, "email", Field(request, "email")), Field(request, "password"), false);
            case "POST user/loginFB": return LoginFacebook(state, Field(request, "access_token"));
            case "GET user/forgotPassword": return ForgotPassword(state, Query(request, "email"));
            case "GET logout":
                if (sid != null)
                    ((JObject)state["sessions"]).Remove(sid);
                Save(state);
                WebResponse bye = Ok(new JObject());
                bye.SetCookies[SessionCookie] = null;
                return bye;
        }
        if (call == "GET user/me" || call == "GET user/chatChannels")
        {
            if (me == null)
                return Fail(401, "You are not logged in");
            if (call == "GET user/me")
                return Ok(new JObject { ["user"] = Public(me) });
            return Channels(Query(request, "lat"), Query(request, "lon"));
        }
        // The grid and a building are also read by a new player's tutorial, before any login.
        if (call == "GET area/fetchGridByTerritory" || call.StartsWith("GET buildings/"))
            return World(state, me, request, path);
        WebResponse teams = TeamsAndInvites(state, me, request, path);
        if (teams != null)
            return teams;
        WebResponse world = me == null ? null : World(state, me, request, path) ?? Action(state, me, request, path);
        if (world != null)
            return world;
        return Fail(404, "Not found");
    }

    /// <summary>
    /// Teams and invites: GET team/near/{lat}/{lon}/{radius km}, POST team/join/{id}, POST
    /// team/create (name, lat, lon: a team of the player's faction, the player its first member),
    /// POST user/invite (emails: the mail with the player's referral code, its id, is printed),
    /// POST user/checkReferrerCode (hash: the player whose code it is). A player is in one team.
    /// </summary>
    static WebResponse TeamsAndInvites(JObject state, JObject me, WebRequest request, string path)
    {
        string[] parts = path.Split('/');
        string call = request.Method + " " + (parts.Length > 2 ? parts[0] + "/" + parts[1] : path);
        if (call != "GET team/near" && call != "POST team/join" && call != "POST team/create" && call != "POST user/invite" && call != "POST user/checkReferrerCode")
            return null;
        if (call == "POST user/checkReferrerCode")
        {
            JObject referrer = Player(state, "_id", Field(request, "hash"));
            return referrer == null ? Fail(404, "Unknown referral code") : Ok(new JObject { ["referrer"] = Public(referrer) });
        }
        if (me == null)
            return Fail(401, "You are not logged in");
        JArray all = (JArray)(state["teams"] ?? (state["teams"] = new JArray()));
        if (call == "GET team/near" && parts.Length == 5)
        {
            double lat = Number(parts[2]), lon = Number(parts[3]), radius = Number(parts[4]);
            return Ok(new JObject { ["teams"] = new JArray(all.Where(t => Kilometres(lat, lon, (double)t["lat"], (double)t["lon"]) <= radius)) });
        }
        if (call == "POST team/join" && parts.Length == 3)
        {
            JObject team = all.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == parts[2]);
            if (team == null)
                return Fail(404, "No such team");
            if ((string)team["faction"] != (string)me["faction"])
                return Fail(403, "This team is of the other faction");
            return Ok(new JObject { ["team"] = Join(state, team, me) });
        }
        if (call == "POST team/create")
        {
            string name = Field(request, "name");
            if (string.IsNullOrEmpty(name))
                return Fail(400, "A team needs a name");
            if (all.Any(t => (string)t["name"] == name))
                return Fail(409, "This team name is already taken");
            JObject team = new JObject { ["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["name"] = name, ["faction"] = me["faction"],
                ["lat"] = Number(Field(request, "lat")), ["lon"] = Number(Field(request, "lon")), ["_teamMembers"] = new JArray() };
            all.Add(team);
            return Ok(new JObject { ["team"] = Join(state, team, me) });
        }
        if (call == "POST user/invite")
        {
            string[] emails = (Field(request, "emails") ?? "").Split(',').Select(e => e.Trim()).Where(e => e.Length > 0).ToArray();
            if (emails.Length == 0 || emails.Any(e => !e.Contains("@")))
                return Fail(400, "Invalid email");
            foreach (string email in emails)
                UnityEngine.Debug.Log("[map server] mail to " + email + ": " + me["username"] + " invites you to the game; referral code " + me["_id"]);
            return Ok(new JObject());
        }
        return Fail(404, "Not found");
    }

    static JObject Join(JObject state, JObject team, JObject me)
    {
        foreach (JArray members in state["teams"].Select(t => (JArray)t["_teamMembers"]))
            foreach (JToken member in members.Where(m => (string)m == (string)me["_id"]).ToList())
                member.Remove();
        ((JArray)team["_teamMembers"]).Add(me["_id"]);
        Save(state);
        return team;
    }

    static double Kilometres(double lat1, double lon1, double lat2, double lon2)
    {
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }

    static WebResponse Signup(JObject state, WebRequest request)
    {
        string email = Field(request, "email");
        string password = Field(request, "password");
        string faction = Field(request, "faction");
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(Field(request, "username")))
            return Fail(400, "Email, username and password are required");
        if (faction != "human" && faction != "evolved")
            return Fail(400, "Unknown faction");
        if (Player(state, "email", email) != null)
            return Fail(409, "This email is already in use");
        if (Player(state, "username", Field(request, "username")) != null)
            return Fail(409, "This username is already taken");
        string salt = Guid.NewGuid().ToString("N");
        JObject player = new JObject
        {
            ["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24),
            ["email"] = email,
            ["username"] = Field(request, "username"),
            ["salt"] = salt,
            ["passwordHash"] = Hash(salt, password),
            ["faction"] = faction,
            ["deviceId"] = Field(request, "deviceId"),
            ["referrer"] = Field(request, "hash"),
            ["resources"] = new JObject { ["coin"] = 0, ["energy"] = 0 },
            ["resourcesTotal"] = new JObject { ["coin"] = 0, ["energy"] = 0 },
            ["resourceLimit"] = new JObject { ["coin"] = 1000, ["energy"] = 1000 },
            ["power"] = 100,
            ["experiencePoint"] = 0,
            ["level"] = 1,
            ["firstPosition"] = new JArray(Number(Field(request, "lon")), Number(Field(request, "lat")))
        };
        ((JArray)state["players"]).Add(player);
        return Login(state, player, password, false);
    }

    static WebResponse Login(JObject state, JObject player, string password, bool trusted)
    {
        if (player == null)
            return Fail(404, "No user with this email");
        if (!trusted && Hash((string)player["salt"], password ?? "") != (string)player["passwordHash"])
            return Fail(401, "Wrong password");
        string sid = Guid.NewGuid().ToString("N");
        state["sessions"][sid] = player["_id"];
        Save(state);
        WebResponse response = Ok(new JObject { ["user"] = Public(player) });
        response.SetCookies[SessionCookie] = sid;
        return response;
    }

    static WebResponse LoginFacebook(JObject state, string token)
    {
        string[] account = Facebook.Unity.FB.AccountOf(token);
        if (account == null)
            return Fail(401, "Invalid Facebook access token");
        JObject player = Player(state, "email", account[2]);
        if (player == null)
            return Fail(404, "No user for this Facebook account");
        player["facebookId"] = account[0];
        return Login(state, player, null, true);
    }

    static WebResponse ForgotPassword(JObject state, string email)
    {
        if (Player(state, "email", email) == null)
            return Fail(404, "No user with this email");
        UnityEngine.Debug.Log("[map server] mail to " + email + ": a link to reset your password");
        return Ok(new JObject());
    }

    /// <summary>The chat channels of a position: its 1° cell (city), 10° cell (region) and 30° cell (country).</summary>
    static WebResponse Channels(string lat, string lon)
    {
        double la = Number(lat), lo = Number(lon);
        Func<double, string> cell = size => "N" + Math.Floor(la / size) * size + "E" + Math.Floor(lo / size) * size;
        return Ok(new JObject { ["level_3"] = "city_" + cell(1), ["level_2"] = "region_" + cell(10), ["level_1"] = "country_" + cell(30) });
    }

    static JObject Public(JObject player)
    {
        JObject copy = (JObject)player.DeepClone();
        copy.Remove("salt");
        copy.Remove("passwordHash");
        return copy;
    }

    static JObject Player(JObject state, string key, string value)
    {
        return value == null ? null : state["players"].OfType<JObject>().FirstOrDefault(p => (string)p[key] == value);
    }

    static string Field(WebRequest request, string name)
    {
        string value;
        return request.Fields.TryGetValue(name, out value) ? value : null;
    }

    static string Query(WebRequest request, string name)
    {
        foreach (string pair in request.Uri.Query.TrimStart('?').Split('&'))
        {
            string[] kv = pair.Split('=', 2);
            if (kv.Length == 2 && kv[0] == name)
                return Uri.UnescapeDataString(kv[1]);
        }
        return null;
    }

    /// <summary>A number as the app sends it (in its culture: a decimal comma is read too).</summary>
    static double Number(string text)
    {
        double value;
        return double.TryParse((text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    static string Hash(string salt, string password)
    {
        using (SHA256 sha = SHA256.Create())
            return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
    }

    static WebResponse Ok(JObject body)
    {
        body["success"] = true;
        return new WebResponse { Body = body.ToString(Newtonsoft.Json.Formatting.None) };
    }

    static WebResponse Fail(int status, string error)
    {
        return new WebResponse { StatusCode = status, Body = new JObject { ["success"] = false, ["error"] = error }.ToString(Newtonsoft.Json.Formatting.None) };
    }
}
