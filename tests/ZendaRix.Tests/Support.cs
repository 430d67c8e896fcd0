/*
 * Shared test scaffolding: one backend server runs for the whole test collection, and helpers
 * drive a Phone through its text screen and call the backend's HTTP API directly. Settings come
 * from App.config beside the test binaries, and Site and every API URL are built from its Url and
 * CustomerName keys. All test classes join collection "app" and share BackendFixture, and
 * parallelization is off for the whole assembly, so static state such as Dirs and the HttpClient
 * is used by one test at a time. Temp directories made through NewDir are deleted when the fixture
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;
using ZendaRixDevice;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendaRix.Tests
{
    public sealed class BackendFixture : IDisposable
    {
        readonly WebApplication app = ZendaRix.Server.Backend.Create(new string[0]);
        public BackendFixture()
        {
            app.StartAsync().GetAwaiter().GetResult();
        }
        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            // Deletion is recursive, and an IOException is swallowed so that one locked directory
            // does not stop cleanup of the rest.
            foreach (var dir in AppTest.Dirs) try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<BackendFixture> { }

    [Collection("app")]
    public abstract class AppTest
    {
        /// <summary>
        /// Every add element anywhere in App.config becomes an entry; a duplicate key makes
        /// ToDictionary throw, which fails type initialization for every test class.
        /// </summary>
        protected static readonly Dictionary<string, string> Cfg = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "App.config"))
            .Descendants("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
        protected static readonly string Site = new Uri(Cfg["Url"]).GetLeftPart(UriPartial.Authority);
        static readonly HttpClient Http = new HttpClient();

        internal static readonly List<string> Dirs = new List<string>();
        protected static string NewDir() { var dir = Directory.CreateTempSubdirectory("zendarix-").FullName; Dirs.Add(dir); return dir; }
        /// <summary>
        /// Passing dir lets a test restart a phone on an existing data directory; otherwise a
        /// fresh, tracked directory is used.
        /// </summary>
        protected static Phone Start(string dir = null, string uri = null)
        {
            var p = Phone.Start(dir ?? NewDir(), uri);
            p.IdleTimeout = TimeSpan.FromSeconds(10);
            return p;
        }

        /// <summary>Number of the element on the first line showing text: the last [N] before it (or on the line, for an expander).</summary>
        protected static int Num(string screen, string text, bool lastOnLine = false)
        {
            foreach (var line in screen.Split('\n'))
            {
                int at = line.IndexOf(text, StringComparison.Ordinal);
                if (at < 0) continue;
                // Without lastOnLine only markers left of the match count: in "[3] Nom [4]
                // Identifiant", "Identifiant" gives 4. With lastOnLine, "Options [7]" gives 7.
                var m = Regex.Matches(lastOnLine ? line : line.Substring(0, at), @"\[(\d+)\]");
                // A line containing the text but no marker is skipped, and the search goes on to
                // later lines.
                if (m.Count > 0) return int.Parse(m[m.Count - 1].Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException($"« {text} » n'est pas touchable à l'écran :\n{screen}");
        }

        /// <summary>Asserts that the screen shows every text (the whole screen in the failure message).</summary>
        protected static string See(string screen, params string[] texts)
        {
            foreach (var t in texts)
                if (!screen.Contains(t, StringComparison.Ordinal)) throw new Xunit.Sdk.XunitException($"« {t} » absent de l'écran :\n{screen}");
            return screen;
        }

        protected static void NotSee(string screen, params string[] texts)
        {
            foreach (var t in texts)
                if (screen.Contains(t, StringComparison.Ordinal)) throw new Xunit.Sdk.XunitException($"« {t} » ne devrait pas être à l'écran :\n{screen}");
        }

        /// <summary>
        /// Each helper re-reads the screen just before acting, so element numbers always match the
        /// current state.
        /// </summary>
        protected static string Tap(Phone p, string text) => p.Do("tap " + Num(p.Screen(), text));
        protected static string Expand(Phone p, string text) => p.Do("tap " + Num(p.Screen(), text, true));
        protected static string Type(Phone p, string field, string value) => p.Do($"type {Num(p.Screen(), field)} {value}");
        /// <summary>
        /// The item is looked up on the screen shown after the menu opens.
        /// </summary>
        protected static string Menu(Phone p, string item) { Tap(p, "☰ menu"); return Tap(p, item); }

        protected static Phone Login(string code, string pwd = null, string dir = null, Phone p = null)
        {
            p ??= Start(dir);
            Type(p, "Identifiant", code);
            // With no password, the lowercased code is typed, so code "ABC" types "abc".
            Type(p, "Mot de passe", pwd ?? code.ToLowerInvariant());
            Tap(p, "CONNEXION");
            return p;
        }

        protected static Phone DevModeOn(Phone p)
        {
            // Five taps on the login logo must bring up the developer-mode confirmation, which is
            // asserted and then dismissed.
            for (int i = 0; i < 5; i++) Tap(p, "LogoLogin");
            Assert.Contains("Le mode développeur est désormais activé.", p.Screen());
            Tap(p, "Ok");
            return p;
        }

        protected static string FileOf(Phone p, string name)
        {
            var path = Path.Combine(p.DataDirectory, name);
            // Returns null rather than throwing when the phone has not written the file.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Uses &amp; or ? depending on whether the path already has a query, so "/api/x?a=1" gets
        /// "&amp;CustomerName=" appended.
        /// </summary>
        static string Url(string path) => Site + path + (path.Contains('?') ? "&" : "?") + "CustomerName=" + Cfg["CustomerName"];

        static HttpRequestMessage Request(HttpMethod method, string path, object body = null)
        {
            var r = new HttpRequestMessage(method, Url(path));
            // Every API request carries the ClePrivee setting in the TokenMobileApp header.
            r.Headers.Add("TokenMobileApp", Cfg["ClePrivee"]);
            if (body != null) r.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            return r;
        }

        protected static JsonNode Api(string path)
        {
            using var r = Http.Send(Request(HttpMethod.Get, path));
            // A non-success status throws before parsing; the blocking Send and Result keep every
            // helper synchronous.
            return JsonNode.Parse(r.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
        }

        protected static void Post(string path, object body) => Http.Send(Request(HttpMethod.Post, path, body)).EnsureSuccessStatusCode();

        /// <summary>
        /// Goes straight to Site, without the CustomerName parameter or the token header.
        /// </summary>
        protected static void StoreVersion(string version) =>
            Http.Send(new HttpRequestMessage(HttpMethod.Put, Site + "/store/version?package=com.companyname.ZendaRix&version=" + version)).EnsureSuccessStatusCode();

        /// <summary>
        /// The same to value is sent as both histoDestinataires and topic.
        /// </summary>
        protected static void Notify(string id, string title, string to, string pageName = "", string pageUrl = "") =>
            Post("/api/notifications/envoi", new { idNotif = id, title, content = "Contenu " + title, histoDestinataires = to, topic = to, pageName, pageUrl });

        /// <summary>
        /// First throws if no history entry has that Id, and AsArray throws if the response is not
        /// an array.
        /// </summary>
        protected static JsonNode Histo(string idTiers, string id) => Api("/api/notifications/histo?IdTiers=" + idTiers).AsArray().First(n => (string)n["Id"] == id);
        /// <summary>
        /// The first eight hex digits of a dashless GUID.
        /// </summary>
        protected static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);
    }
}
