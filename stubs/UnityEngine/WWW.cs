// Stand-in for Unity 4's WWW and WWWForm: real HTTP GET and form POST, off the main thread.
// The environment variable KART_SERVER (e.g. http://127.0.0.1:18555) replaces the scheme and
// host of every URL, so that the game server stand-in answers; without it the named hosts are
// asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                    sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        volatile bool done;
        string body = "", failure;
        byte[] raw = new byte[0];
        public string url;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            string target = Rewrite(url);
            new Thread(() => Fetch(target, postData)) { IsBackground = true }.Start();
        }

        internal static string Rewrite(string url)
        {
            string server = Environment.GetEnvironmentVariable("KART_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            var u = new Uri(url);
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        void Fetch(string target, byte[] post)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(target);
                // Unity's WWW has no timeout, while here a request fails after 10 seconds.
                req.Timeout = 10000;
                if (post != null)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = post.Length;
                    using (var s = req.GetRequestStream()) s.Write(post, 0, post.Length);
                }
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var s = resp.GetResponseStream())
                using (var m = new MemoryStream())
                {
                    s.CopyTo(m);
                    raw = m.ToArray();
                    body = Encoding.UTF8.GetString(raw);
                }
            }
            catch (WebException e)
            {
                failure = e.Response is HttpWebResponse ? (int)((HttpWebResponse)e.Response).StatusCode + " " + ((HttpWebResponse)e.Response).StatusDescription : e.Message;
            }
            catch (Exception e) { failure = e.Message; }
            done = true;
        }

        public bool isDone { get { return done; } }
        /// <summary>
        /// Unlike Unity, progress jumps from 0 to 1 with nothing in between.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public string text { get { return done ? body : ""; } }
        public byte[] bytes { get { return done ? raw : new byte[0]; } }
        /// <summary>
        /// This is empty, so the request runs to its end, while Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
