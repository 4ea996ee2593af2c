// Stand-in for the game's server (accounts, sync, news, leaderboard): serves on 127.0.0.1 for runs and tests; accounts kept in memory.
//
// Run: mono bin/Debug/net48/GameServer.exe PORT   (serves http://127.0.0.1:PORT/, one line printed per request)
// The engine stand-in points every URL the game asks for at http://127.0.0.1:PORT, keeping path and query,
// so requests are told apart by path alone. Fields come from the POST body (urlencoded or multipart, as WWWForm
// sends them) or the GET query. Every JSON value is a string, as SimpleJSON's ToString() == "\"ok\"" checks need.
//
//   /checkconnection.html   -> "ok"  (callers only check that the request did not fail)
//   /web/login              name,email,password,udid,social,game -> {"status":"ok","msg":"register"|"login"|"guest"}
//                           or, wrong password, {"status":"error","msg":"wrong password","error":"2"}
//   /web/sync               name,email,password,udid,game, playerprefs_ENC(key)=ENC(key_udid_value), ppsocial_ENC(key)=...
//                           -> [{"status":"ok","playerprefs":[["key","value"],...],"ppsocial":[["social_x","value"],...]}]
//                           (the values the account held before this call, else the ones just sent; then keeps the sent ones)
//   /web/forgotpassword     email,title,text -> {"status":"ok","msg":"EMAIL"} or {"status":"error","msg":"unknown email","error":"1"}
//   /web/changeusername     name,email,password,udid,game -> {"status":"ok","msg":"NAME"} or an error as above
//   /web/leaderboardspec    name,email,password,udid,game,pp_id -> [["name","my_money"],...] best 10 accounts
//   /web/usergame/info      game,name,email,password,udid[,last_update] -> {"status":"ok","last_update":"UNIX","time_now":"UNIX",
//                           "notifications":{"type":"0","id":"0","value":"0"}} or {"status":"error","msg":...,"error":...}
//   /web/game/info          game -> {"version":"1.1","notifications":[{"id","title","text","type","item_cat","items","value","from","to"},...]}
//                           read at each request from InfoFile, game-info.json beside the exe (its fields: see the README)
//   anything else           -> 404
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SimpleJSON;

public static class Program {
    // PrefController.EncryptString's parameters: Rijndael, 256-bit block, ECB, PKCS7, UTF-8 text, base64.
    const string Key = "KEY_PLACEHOLDER_0123456789ABCDEF";
    const string IV = "IV_PLACEHOLDER_0123456789ABCDEFG";
    /// <summary>The version and notifications /web/game/info serves; tests may point it at a file of their own.</summary>
    public static string InfoFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game-info.json");

    class Account {
        public string Name, Email, Password, Udid, Social = "inApp";
        public long LastUpdate;
        public Dictionary<string, string> Prefs = new Dictionary<string, string>(), PpSocial = new Dictionary<string, string>();
    }

    static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

    static int Main(string[] args) {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535) {
            Console.Error.WriteLine("usage: GameServer PORT");
            return 2;
        }
        Start(port);
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Serves on 127.0.0.1:port from a background thread (tests start it in their own process).</summary>
    public static HttpListener Start(int port) {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(HttpListener listener) {
        while (listener.IsListening) {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch (Exception) { return; }
            string path = ctx.Request.Url.AbsolutePath, note = "", type = "application/json", body;
            int status = 200;
            if (path.Length > 1) path = path.TrimEnd('/');
            try {
                lock (accounts) body = Handle(path, ReadFields(ctx.Request), ref status, ref type, out note);
            } catch (Exception e) {
                status = 500; type = "text/plain"; body = "server error"; note = e.GetType().Name + ": " + e.Message;
            }
            try {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type + "; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            } catch (Exception e) {
                note += " (reply failed: " + e.Message + ")";
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + path + " " + status + " " + note);
        }
    }

    static string Handle(string path, Dictionary<string, string> f, ref int status, ref string type, out string note) {
        string email = F(f, "email"), err, code;
        Account a;
        note = email;
        switch (path) {
            case "/checkconnection.html":
                type = "text/html";
                return "ok";

            case "/web/login":
                if (email == "") { note = "guest"; return Ok("guest"); }
                if (!accounts.TryGetValue(email, out a)) {
                    a = new Account { Name = F(f, "name"), Email = email, Password = F(f, "password"), Udid = F(f, "udid") };
                    if (F(f, "social") != "" && F(f, "social") != "inApp") a.Social = F(f, "social");
                    accounts[email] = a;
                    note = "register " + email;
                    return Ok("register");
                }
                if (a.Password != F(f, "password")) { note = "wrong password " + email; return Err("wrong password", "2"); }
                a.Udid = F(f, "udid");
                note = "login " + email;
                return Ok("login");

            case "/web/sync": {
                a = Auth(f, out err, out code);
                if (a == null) {
                    note = err + " " + email;
                    return "[{\"status\":\"error\",\"msg\":" + Q(err) + ",\"error\":" + Q(code) + ",\"playerprefs\":[],\"ppsocial\":[]}]";
                }
                var prefs = new Dictionary<string, string>();
                var social = new Dictionary<string, string>();
                int bad = 0;
                foreach (var kv in f) {
                    bool pp = kv.Key.StartsWith("playerprefs_"), ps = kv.Key.StartsWith("ppsocial_");
                    if (!pp && !ps) continue;
                    try {
                        string key = Decrypt(kv.Key.Substring(pp ? 12 : 9));
                        string val = Decrypt(kv.Value), prefix = key + "_" + F(f, "udid") + "_";
                        if (!val.StartsWith(prefix)) { bad++; continue; }
                        (pp ? prefs : social)[key] = val.Substring(prefix.Length);
                    } catch (Exception) { bad++; }
                }
                string reply = "[{\"status\":\"ok\",\"playerprefs\":" + Pairs(Merge(prefs, a.Prefs)) + ",\"ppsocial\":" + Pairs(Merge(social, a.PpSocial)) + "}]";
                foreach (var kv in prefs) a.Prefs[kv.Key] = kv.Value;
                foreach (var kv in social) a.PpSocial[kv.Key] = kv.Value;
                note = email + " prefs=" + prefs.Count + " social=" + social.Count + (bad > 0 ? " undecodable=" + bad : "");
                return reply;
            }

            case "/web/forgotpassword":
                if (!accounts.ContainsKey(email)) { note = "unknown " + email; return Err("unknown email", "1"); }
                note = email + " (no mail sent by the stand-in)";
                return "{\"status\":\"ok\",\"msg\":" + Q(email) + "}";

            case "/web/changeusername":
                a = Auth(f, out err, out code);
                if (a == null) { note = err + " " + email; return Err(err, code); }
                a.Name = F(f, "name");
                note = email + " -> " + a.Name;
                return "{\"status\":\"ok\",\"msg\":" + Q(a.Name) + "}";

            case "/web/leaderboardspec": {
                var best = accounts.Values.Select(x => new { x.Name, Score = Money(x) })
                                          .OrderByDescending(x => x.Score).ThenBy(x => x.Name).Take(10).ToList();
                note = best.Count + " rows";
                return "[" + string.Join(",", best.Select(x => "[" + Q(x.Name) + "," + Q(x.Score.ToString()) + "]")) + "]";
            }

            case "/web/usergame/info": {
                a = Auth(f, out err, out code);
                if (a == null) { note = err + " " + email; return Err(err, code); }
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (f.ContainsKey("last_update")) a.LastUpdate = now;
                note = email + " last_update=" + a.LastUpdate;
                return "{\"status\":\"ok\",\"last_update\":" + Q(a.LastUpdate.ToString()) + ",\"time_now\":" + Q(now.ToString())
                     + ",\"notifications\":{\"type\":\"0\",\"id\":\"0\",\"value\":\"0\"}}";
            }

            case "/web/game/info": {
                JSONNode info = JSON.Parse(File.ReadAllText(InfoFile)), notes = info["notifications"];
                note = "version " + info["version"].Value + ", " + notes.Count + " notifications";
                return "{\"version\":" + Q(info["version"]) + ",\"notifications\":["
                     + string.Join(",", Enumerable.Range(0, notes.Count).Select(i => Note(notes[i]))) + "]}";
            }

            default:
                status = 404; type = "text/plain"; note = "not found";
                return "not found";
        }
    }

    static Account Auth(Dictionary<string, string> f, out string err, out string code) {
        Account a;
        err = code = null;
        if (!accounts.TryGetValue(F(f, "email"), out a)) { err = "unknown account"; code = "1"; return null; }
        if (a.Password != F(f, "password")) { err = "wrong password"; code = "2"; return null; }
        return a;
    }

    static int Money(Account a) {
        string s; int n;
        return a.Prefs.TryGetValue("my_money", out s) && int.TryParse(s, out n) ? n : 0;
    }

    static Dictionary<string, string> Merge(Dictionary<string, string> sent, Dictionary<string, string> kept) {
        var r = new Dictionary<string, string>(sent);
        foreach (var kv in kept) r[kv.Key] = kv.Value;
        return r;
    }

    static string Decrypt(string b64) {
        byte[] data = Convert.FromBase64String(b64.Replace(' ', '+')); // a '+' left unescaped in a form reads back as ' '
        using (var r = new RijndaelManaged()) {
            r.BlockSize = 256;
            r.Mode = CipherMode.ECB;
            r.Key = Encoding.UTF8.GetBytes(Key);
            r.IV = Encoding.UTF8.GetBytes(IV);
            using (ICryptoTransform d = r.CreateDecryptor())
                return Encoding.UTF8.GetString(d.TransformFinalBlock(data, 0, data.Length));
        }
    }

    static Dictionary<string, string> ReadFields(HttpListenerRequest req) {
        var f = new Dictionary<string, string>();
        ParseUrlEncoded(req.Url.Query.TrimStart('?'), f);
        if (!req.HasEntityBody) return f;
        string body;
        using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
        string ct = req.ContentType ?? "";
        int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0) {
            string boundary = "--" + ct.Substring(b + 9).Split(';')[0].Trim().Trim('"');
            foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None)) {
                int h = part.IndexOf("\r\n\r\n"), n = part.IndexOf("name=\"");
                if (h < 0 || n < 0 || n > h) continue;
                string val = part.Substring(h + 4);
                if (val.EndsWith("\r\n")) val = val.Substring(0, val.Length - 2);
                f[part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6)] = val;
            }
        } else {
            ParseUrlEncoded(body, f);
        }
        return f;
    }

    static void ParseUrlEncoded(string s, Dictionary<string, string> f) {
        foreach (string pair in s.Split('&')) {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
            f[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
        }
    }

    static string F(Dictionary<string, string> f, string name) {
        string v;
        return f.TryGetValue(name, out v) ? v : "";
    }

    static string Ok(string msg) { return "{\"status\":\"ok\",\"msg\":" + Q(msg) + "}"; }

    static string Err(string msg, string code) { return "{\"status\":\"error\",\"msg\":" + Q(msg) + ",\"error\":" + Q(code) + "}"; }

    static string Pairs(Dictionary<string, string> d) {
        return "[" + string.Join(",", d.Select(kv => "[" + Q(kv.Key) + "," + Q(kv.Value) + "]")) + "]";
    }

    static string Note(JSONNode n) {
        return "{" + string.Join(",", new[] { "id", "title", "text", "type", "item_cat", "items", "value", "from", "to" }.Select(k => Q(k) + ":" + Q(n[k]))) + "}";
    }

    // A JSON string literal.
    static string Q(string s) {
        var sb = new StringBuilder("\"");
        foreach (char c in s ?? "") {
            if (c == '"' || c == '\\') sb.Append('\\').Append(c);
            else if (c == '\n') sb.Append("\\n");
            else if (c == '\r') sb.Append("\\r");
            else if (c == '\t') sb.Append("\\t");
            else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        return sb.Append('"').ToString();
    }
}
