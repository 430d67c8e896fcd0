// Stand-in for the farm co-operative's extranet back end (its site, its API for the mobile app and the app
// store's version lookup): serves what the ZendaRix app calls, computed from data/*.json and from each request.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ZendaRix.Server
{
    public static class Backend
    {
        public const string SessionCookie = "ZendaRixSession";
        static readonly JsonSerializerOptions ReadOpts = new() { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true, PropertyNameCaseInsensitive = true };
        static readonly JsonSerializerOptions WriteOpts = new() { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] Mois = { "Janv.", "Févr.", "Mars", "Avr.", "Mai", "Juin", "Juil.", "Août", "Sept.", "Oct.", "Nov.", "Déc." };

        public static WebApplication Create(string[] args)
        {
            var dir = AppContext.BaseDirectory;
            var cfg = XDocument.Load(Path.Combine(dir, "App.config")).Descendants("appSettings").Elements("add")
                .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            var s = new State(Path.Combine(dir, "data"), cfg);
            var o = s.Origin;

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = dir });
            builder.WebHost.UseUrls(o);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            // Every API call carries the app's private key; CustomerName, when given, names one of the co-operative's databases.
            app.Use(async (c, next) =>
            {
                if (c.Request.Path.StartsWithSegments("/api"))
                {
                    if (c.Request.Headers["TokenMobileApp"].ToString() != cfg["ClePrivee"])
                    {
                        c.Response.StatusCode = 401;
                        await c.Response.WriteAsync("TokenMobileApp invalide");
                        return;
                    }
                    if (Q(c, "CustomerName") != "" && !s.Customers.Contains(Q(c, "CustomerName")))
                    {
                        c.Response.StatusCode = 400;
                        await c.Response.WriteAsync("CustomerName inconnu");
                        return;
                    }
                }
                await next();
            });

            // ---- API ----
            app.MapGet("/api/login", (HttpContext c) =>
            {
                var accounts = s.Accounts(Q(c, "CodeExtranet"), Q(c, "Pwd"));
                // A fresh login starts on the login's first account: the site forgets the one chosen before.
                if (accounts.Count > 0) lock (s) s.Chosen.Remove(Q(c, "CodeExtranet").ToUpperInvariant());
                return Json(accounts);
            });
            app.MapGet("/api/login/entite", (HttpContext c) =>
                Results.Text(s.Users.Any(u => Str(u, "ID") == Q(c, "IdTiers") && Str(u, "Status") == "Actif") ? "true" : "false"));
            app.MapGet("/api/tiers/atc", (HttpContext c) => Q(c, "UserType") switch
            {
                "ATC" => Json(s.Users.Where(u => s.TypeOf(u) == "Agris" && Q(c, "IdAtc") != "" && Str(u, "ID_ATC_PRINCIPAL") == Q(c, "IdAtc"))),
                "Administratifs" => Json(s.Users.Where(u => s.TypeOf(u) == "Agris")),
                _ => Bad("UserType doit valoir ATC ou Administratifs")
            });
            app.MapGet("/api/pages", (HttpContext c) =>
            {
                if (Q(c, "RootKey") != "")
                    return Json(Q(c, "RootKey").Equals(s.Site.RootKey, StringComparison.OrdinalIgnoreCase) ? s.Children(s.Root.Id).Select(s.PageDto) : new object[0]);
                if (Q(c, "ParentId") != "")
                    return Json(s.Children(Q(c, "ParentId")).Select(s.PageDto));
                if (Q(c, "Url") != "")
                {
                    var url = Q(c, "Url").Split('?')[0].TrimEnd('/');
                    return Json(s.Site.Pages.Where(p => s.PageUrl(p).Equals(url, StringComparison.OrdinalIgnoreCase)).Select(s.PageDto));
                }
                return Bad("RootKey, ParentId ou Url requis");
            });
            app.MapGet("/api/produits", () => Json(s.Products.Select(p => new
            {
                p.Code_Barre, p.Title, p.Conditionnement,
                Images = p.Images.Select(i => new { ThumbnailUrl = s.Abs(i.ThumbnailUrl) })
            })));

            // envoi: push to each topic and a history entry; push: the push alone
            foreach (var (route, withHisto) in new[] { ("/api/notifications/envoi", true), ("/api/notifications/push", false) })
                app.MapPost(route, async (HttpContext c) =>
                {
                    var b = await Body(c);
                    if (b == null || Str(b, "idNotif") == "" || Topics(Str(b, "topic")).Length == 0)
                        return Bad("idNotif et topic requis");
                    lock (s)
                    {
                        foreach (var t in Topics(Str(b, "topic")))
                            s.Pushes.Add(new Push(Str(b, "idNotif"), Str(b, "title"), Str(b, "content"), t, Str(b, "pageName"), Str(b, "pageUrl"), Now()));
                        if (withHisto)
                            s.AddHisto(new Histo(Str(b, "idNotif"), Str(b, "title"), Str(b, "content"), DateTime.Now,
                                Str(b, "histoDestinataires") != "" ? Str(b, "histoDestinataires") : Str(b, "topic"),
                                Str(b, "histoExpediteur"), Str(b, "histoProvenance"), Str(b, "histoSociete"), Str(b, "pageName"), Str(b, "pageUrl")));
                    }
                    return Results.Text("OK");
                });
            app.MapGet("/api/notifications/push", (HttpContext c) =>
            {
                lock (s) return Json(s.Pushes.Where(p => Q(c, "topic") == "" || p.topic == Q(c, "topic")).ToList());
            });
            app.MapGet("/api/notifications/histo", (HttpContext c) =>
            {
                var id = Q(c, "IdTiers");
                if (id == "") return Bad("IdTiers requis");
                lock (s)
                    return Json(s.Histos.Where(h => Topics(h.Destinataires).Any(d => d == id || d == "all"))
                        .OrderByDescending(h => h.Date)
                        .Select(h => new { h.Id, h.Titre, h.Contenu, Date = h.Date.ToString("yyyy-MM-ddTHH:mm:ss"), IsLu = s.Reads.Contains((h.Id, id)), h.PageName, h.PageUrl })
                        .ToList());
            });
            app.MapPost("/api/notifications/histo/ajout", async (HttpContext c) =>
            {
                var b = await Body(c);
                if (b == null || Str(b, "id") == "" || Str(b, "destinataires") == "")
                    return Bad("id et destinataires requis");
                var date = DateTime.TryParseExact(Str(b, "date"), new[] { "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                    || DateTime.TryParse(Str(b, "date"), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.Now;
                lock (s)
                    s.AddHisto(new Histo(Str(b, "id"), Str(b, "titre"), Str(b, "contenu"), date, Str(b, "destinataires"),
                        Str(b, "expediteur"), Str(b, "provenance"), Str(b, "societe"), "", ""));
                return Results.Text("OK");
            });
            app.MapPost("/api/notifications/histo/lu", async (HttpContext c) =>
            {
                var b = await Body(c);
                if (b == null || Str(b, "idNotif") == "" || Str(b, "nomTiers") == "")
                    return Bad("idNotif et nomTiers requis");
                lock (s)
                {
                    if (!s.Histos.Any(h => h.Id == Str(b, "idNotif"))) return Missing("Notification inconnue");
                    s.Reads.Add((Str(b, "idNotif"), Str(b, "nomTiers")));
                }
                return Results.Text("OK");
            });

            app.MapGet("/api/widgets/queryds", (HttpContext c) =>
            {
                if (Q(c, "entityFilter") != "Marches" || Q(c, "queryType") != "cotations")
                    return Bad("entityFilter=Marches et queryType=cotations attendus");
                return Json(s.Cotations(Q(c, "idFilter")));
            });
            app.MapGet("/api/widgets/commune", (HttpContext c) =>
            {
                var commune = s.Communes.FirstOrDefault(x => x.CodeInsee == Q(c, "codeInsee"));
                return commune == null ? Missing("Commune inconnue") : Json(commune);
            });
            app.MapGet("/api/widgets/meteo", (HttpContext c) =>
            {
                if (!double.TryParse(Q(c, "lat"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(Q(c, "lon"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                    return Bad("lat et lon attendus (ex. 49.25)");
                var commune = s.Communes.Where(x => s.Meteo.ContainsKey(x.CodeInsee))
                    .OrderBy(x => Math.Pow(x.Lat - lat, 2) + Math.Pow((x.Lon - lon) * Math.Cos(lat * Math.PI / 180), 2)).First();
                return Json(new { WeathersDaily = s.Weather(commune) });
            });

            // ---- App store ----
            app.MapGet("/store/version", (HttpContext c) =>
            {
                lock (s) return s.Store.TryGetValue(Q(c, "package"), out var v) ? Results.Text(v) : Missing("Application inconnue");
            });
            // Any caller can set a package's listed version here, with no key, and the value lasts
            // only in memory. On a real app store, the listed version changes only when a new
            // release is published.
            app.MapPut("/store/version", (HttpContext c) =>
            {
                if (Q(c, "package") == "" || !Regex.IsMatch(Q(c, "version"), @"^\d+(\.\d+){0,3}$"))
                    return Bad("package et version (ex. 1.5.0) requis");
                lock (s) s.Store[Q(c, "package")] = Q(c, "version");
                return Results.Text("OK");
            });

            // ---- Site ----
            app.MapGet("/connexionmobileapp", (HttpContext c) =>
            {
                var old = c.Request.Cookies[SessionCookie];
                if (old != null) lock (s) s.Sessions.Remove(old);
                if (Q(c, "Deconnexion") == "true")
                {
                    c.Response.Cookies.Delete(SessionCookie);
                    return Results.Redirect(o + "/deconnexion");
                }
                var accounts = s.Accounts(Q(c, "CodeExtranet"), Q(c, "Pwd"));
                var first = accounts.FindIndex(u => Str(u, "Status") == "Actif");
                // The account last chosen with MultiTiersIndex for this login is opened again.
                lock (s) if (s.Chosen.TryGetValue(Q(c, "CodeExtranet").ToUpperInvariant(), out var chosen) && chosen < accounts.Count && Str(accounts[chosen], "Status") == "Actif") first = chosen;
                if (first < 0 || (Q(c, "CustomerName") != "" && !s.Customers.Contains(Q(c, "CustomerName"))))
                    return Results.Redirect(o + "/echecconnexionmobileapp");
                var token = Guid.NewGuid().ToString("N");
                lock (s) s.Sessions[token] = new Session { Accounts = accounts, Index = first };
                c.Response.Cookies.Append(SessionCookie, token, new CookieOptions { Path = "/", HttpOnly = true });
                return Results.Redirect(s.HomeUrl(accounts[first]));
            });
            app.MapGet("/extranet/{**path}", (HttpContext c, string path) =>
            {
                Session se;
                lock (s) se = s.Sessions.GetValueOrDefault(c.Request.Cookies[SessionCookie] ?? "");
                if (se == null) return Results.Redirect(o + "/echecconnexionmobileapp");
                var page = string.IsNullOrEmpty(path) ? s.Root : s.Site.Pages.FirstOrDefault(p => p.Path.Equals(path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                if (page == null) return Html("Page introuvable", "<p>Cette page n'existe pas.</p>", 404);

                var notes = new StringBuilder();
                if (Q(c, "MultiTiersIndex") != "")
                {
                    if (int.TryParse(Q(c, "MultiTiersIndex"), out var i) && i >= 0 && i < se.Accounts.Count)
                    {
                        se.Index = i; se.ActingAs = null;
                        lock (s) s.Chosen[Str(se.User, "Code_Extranet").ToUpperInvariant()] = i;
                        return Results.Redirect(o + c.Request.Path + QueryString.Create(c.Request.Query.Where(q => q.Key != "MultiTiersIndex")));
                    }
                    else notes.Append("<p>Compte inconnu : ").Append(E(Q(c, "MultiTiersIndex"))).Append("</p>\n");
                }
                if (Q(c, "DalvorioListIDTiers") != "")
                {
                    var cust = s.CustomersOf(se.User).FirstOrDefault(u => Str(u, "ID") == Q(c, "DalvorioListIDTiers"));
                    if (cust != null) se.ActingAs = cust;
                    else notes.Append("<p>Client inconnu : ").Append(E(Q(c, "DalvorioListIDTiers"))).Append("</p>\n");
                }
                var who = $"<p>Connecté : {E(Str(se.User, "Nom_Prenom"))}</p>\n";
                if (!s.Allowed(page, s.TypeOf(se.User)))
                    return Html("Accès refusé", who + $"<p>La page « {E(page.Title)} » n'est pas accessible à votre profil.</p>\n", 403);

                var body = new StringBuilder(who);
                if (se.ActingAs != null) body.Append($"<p>Client : {E(Str(se.ActingAs, "Nom_Prenom"))}</p>\n");
                body.Append(notes);
                var links = s.Children(page.Id).Where(p => p.ShowInNavigation && s.Allowed(p, s.TypeOf(se.User))).Select(p => new Link { Text = p.Title, Page = p.Path })
                    .Concat(page.Home ? s.Site.HomeLinks : new List<Link>())
                    .Select(l => (l.Text, Href: l.Page != null ? s.PageUrl(s.Site.Pages.First(p => p.Path == l.Page)) : s.Abs(l.Href)))
                    .DistinctBy(l => l.Href).ToList();
                if (links.Count > 0)
                    body.Append("<ul>\n").Append(string.Concat(links.Select(l => $"<li><a href=\"{E(l.Href)}\">{E(l.Text)}</a></li>\n"))).Append("</ul>\n");
                body.Append(s.PageContent(page.Content, se, c));
                return Html(page.Title, body.ToString());
            });
            // A document by its name in the query (OpenExtranetPDF.aspx) or in the path (/docs/NAME.pdf).
            IResult Document(HttpContext c, string fileName)
            {
                var logins = s.Accounts(Q(c, "CodeExtranet"), Q(c, "Pwd")).Where(u => Str(u, "Status") == "Actif").ToList();
                if (logins.Count == 0) return Results.Text("Accès refusé", statusCode: 403);
                var customer = Q(c, "IdTiers") == "" ? logins[0]
                    : logins.Concat(logins.SelectMany(s.CustomersOf)).FirstOrDefault(u => Str(u, "ID") == Q(c, "IdTiers"));
                if (customer == null) return Results.Text("Accès refusé à ce tiers", statusCode: 403);
                var doc = s.Documents.FirstOrDefault(d => d.FileName.Equals(fileName.Split('/').Last(), StringComparison.OrdinalIgnoreCase));
                if (doc == null) return Results.Text("Document introuvable", statusCode: 404);
                var lines = new List<string> { doc.Title, "Document : " + doc.FileName };
                lines.AddRange(doc.Lines.Select(l => Regex.Replace(l, @"\{(\w+)\}", m => m.Groups[1].Value == "Date" ? DateTime.Today.ToString("dd/MM/yyyy") : Str(customer, m.Groups[1].Value))));
                return Results.Bytes(Pdf(lines), "application/pdf");
            }
            app.MapGet("/OpenExtranetPDF.aspx", (HttpContext c) => Document(c, Q(c, "DocumentFileName")));
            app.MapGet("/docs/{name}.pdf", (HttpContext c, string name) => Document(c, name + ".pdf"));
            app.MapGet("/docs/tarifs.xls", () => Results.File(Encoding.UTF8.GetBytes("Code barre\tArticle\tConditionnement\tPrix\n" +
                string.Concat(s.Products.Select(p => $"{p.Code_Barre}\t{p.Title}\t{p.Conditionnement}\t{p.Prix}\n"))), "application/vnd.ms-excel", "tarifs.xls"));
            app.MapGet("/images/{file}", (string file) =>
                s.Products.Any(p => p.Images.Any(i => i.ThumbnailUrl == "/images/" + file)) ? Results.Bytes(Png(file), "image/png") : Results.NotFound());

            app.MapGet("/echecconnexionmobileapp", () => Html("Échec de connexion", "<p>Identifiant ou mot de passe incorrect, ou compte inactif.</p>\n"));
            app.MapGet("/deconnexion", () => Html("Déconnexion", "<p>Vous êtes déconnecté.</p>\n"));
            // The page reports a reset e-mail, with the address masked from its second character
            // up to the "@". This stub sends no e-mail and sets no new password, both of which a
            // real password reset does.
            app.MapGet("/motdepasse", (HttpContext c) =>
            {
                var u = s.Users.FirstOrDefault(x => Q(c, "CodeExtranet") != "" && Str(x, "Code_Extranet").Equals(Q(c, "CodeExtranet"), StringComparison.OrdinalIgnoreCase));
                var msg = Q(c, "CodeExtranet") == "" ? "<p>Saisissez votre code extranet pour recevoir un nouveau mot de passe.</p>\n<form><input name=\"CodeExtranet\"><button>Envoyer</button></form>\n"
                    : u == null ? "<p>Code extranet inconnu.</p>\n" : $"<p>Un e-mail de réinitialisation a été envoyé à {E(Regex.Replace(Str(u, "Email"), @"(?<=^.).*(?=@)", "***"))}.</p>\n";
                return Html("Mot de passe oublié", msg);
            });
            app.MapGet("/presentation", () => Html("Présentation de l'application",
                $"<p>{E(cfg["AppName"])} : votre extranet, vos cotations et la météo de votre commune sur votre téléphone.</p>\n"));
            app.MapGet("/contact", () => Html("Contact", $"<p>{E(cfg["AppName"])} - service adhérents, du lundi au vendredi.</p>\n"));
            return app;
        }

        // ---- helpers ----
        static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();
        static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        static string[] Topics(string list) => (list ?? "").Split(',').Select(t => t.Trim()).Where(t => t != "").ToArray();
        static IResult Bad(string message) => Results.Text(message, statusCode: 400);
        static IResult Missing(string message) => Results.Text(message, statusCode: 404);
        static IResult Json(object value) => Results.Json(value, WriteOpts);
        internal static string E(string text) => (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        internal static string Str(JsonObject o, string name) =>
            o?.FirstOrDefault(kv => kv.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString() ?? "";

        static async Task<JsonObject> Body(HttpContext c)
        {
            try { return JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject; }
            catch (JsonException) { return null; }
        }

        static IResult Html(string title, string body, int status = 200) => Results.Content(
            $"<!DOCTYPE html>\n<html lang=\"fr\"><head><meta charset=\"utf-8\"><title>{E(title)}</title></head>\n<body>\n<h1>{E(title)}</h1>\n{body}</body></html>\n",
            "text/html; charset=utf-8", Encoding.UTF8, status);

        // One page, uncompressed, Helvetica in WinAnsi: each line is drawn with "(..) Tj".
        static byte[] Pdf(IEnumerable<string> lines)
        {
            string Esc(string t) => t.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace('€', '\u0080');
            var content = "BT /F1 14 Tf 50 780 Td 20 TL\n" + string.Concat(lines.Select(l => $"({Esc(l)}) Tj T*\n")) + "ET";
            var objs = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
            }
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(x => $"{x:D10} 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        // A 16x16 thumbnail whose colour comes from the file name.
        static byte[] Png(string seed)
        {
            int h = seed.Aggregate(17, (a, ch) => a * 31 + ch);
            const int n = 16;
            var raw = new byte[n * (1 + 3 * n)];
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                    for (int k = 0; k < 3; k++) raw[y * (1 + 3 * n) + 1 + 3 * x + k] = (byte)(h >> (8 * k));
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
                var be = new byte[4];
                BinaryPrimitives.WriteUInt32BigEndian(be, (uint)data.Length); png.Write(be);
                png.Write(td);
                BinaryPrimitives.WriteUInt32BigEndian(be, ~crc); png.Write(be);
            }
            var ihdr = new byte[13];
            BinaryPrimitives.WriteUInt32BigEndian(ihdr, n); BinaryPrimitives.WriteUInt32BigEndian(ihdr.AsSpan(4), n);
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk("IHDR", ihdr); Chunk("IDAT", z.ToArray()); Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        // ---- data and in-memory state ----
        class State
        {
            public readonly string Origin;
            public readonly Dictionary<string, string> Cfg;
            public readonly HashSet<string> Customers;
            public readonly List<JsonObject> Users;
            public readonly SiteData Site;
            public readonly PageData Root;
            public readonly string PagesDate;
            public readonly List<Product> Products;
            public readonly List<Commune> Communes;
            public readonly List<CotationRow> CotationRows;
            public readonly Dictionary<string, List<JsonObject>> Meteo;
            public readonly List<DocumentTemplate> Documents;
            public readonly Dictionary<string, string> Store;
            public readonly List<Push> Pushes = new();
            public readonly List<Histo> Histos = new();
            public readonly HashSet<(string, string)> Reads = new();
            public readonly Dictionary<string, Session> Sessions = new();
            public readonly Dictionary<string, int> Chosen = new();

            public State(string dir, Dictionary<string, string> cfg)
            {
                T Load<T>(string name) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, name)), ReadOpts);
                Cfg = cfg;
                Origin = new Uri(cfg["Url"]).GetLeftPart(UriPartial.Authority);
                Customers = new HashSet<string>(cfg["CustomerNameList"].Split(';').Append(cfg["CustomerName"]));
                Users = Load<List<JsonObject>>("users.json");
                Site = Load<SiteData>("pages.json");
                Root = Site.Pages.First(p => p.ParentId == null);
                PagesDate = File.GetLastWriteTime(Path.Combine(dir, "pages.json")).ToString("yyyy-MM-ddTHH:mm:ss");
                Products = Load<List<Product>>("products.json");
                Communes = Load<List<Commune>>("communes.json");
                CotationRows = Load<List<CotationRow>>("cotations.json");
                Meteo = Load<Dictionary<string, List<JsonObject>>>("meteo.json");
                Documents = Load<List<DocumentTemplate>>("documents.json");
                Store = Load<Dictionary<string, string>>("store.json");
            }

            public string Abs(string href) => href != null && href.StartsWith("/") ? Origin + href : href;

            // Every account of a login: same code extranet (any case) and the exact password.
            public List<JsonObject> Accounts(string code, string pwd) => code == "" || pwd == "" ? new List<JsonObject>()
                : Users.Where(u => Str(u, "Code_Extranet").Equals(code, StringComparison.OrdinalIgnoreCase) && Str(u, "Mot_De_Passe") == pwd).ToList();

            // Same order as the app's UserObject.GetUserType.
            public string TypeOf(JsonObject u) =>
                new[] { "ATC", "Administratifs", "Collaborateur", "Agris" }.FirstOrDefault(t => Cfg[t].Split(',').Contains(Str(u, "ID_Type_Tiers"))) ?? "Agris";

            public IEnumerable<JsonObject> CustomersOf(JsonObject staff) => TypeOf(staff) switch
            {
                "ATC" => Users.Where(u => TypeOf(u) == "Agris" && Str(u, "ID_ATC_PRINCIPAL") == Str(staff, "ID_ATC_PRINCIPAL")),
                "Administratifs" => Users.Where(u => TypeOf(u) == "Agris"),
                _ => Enumerable.Empty<JsonObject>()
            };

            public string HomeUrl(JsonObject u) => Cfg[TypeOf(u) switch
            {
                "Collaborateur" => "UrlAccueilCollab",
                "ATC" => "UrlAccueilTC",
                "Administratifs" => "UrlAccueilAdmin",
                _ => "Url"
            }];

            public bool Allowed(PageData p, string type) => p.IntranetPermissions == "" || type switch
            {
                "Collaborateur" => p.IntranetPermissions.Contains("Collaborateur"),
                "ATC" => p.IntranetPermissions.Contains("ATC"),
                "Administratifs" => p.IntranetPermissions.Contains("Administratif"),
                _ => false
            };

            public IEnumerable<PageData> Children(string id) => Site.Pages.Where(p => p.ParentId == id);
            public string PageUrl(PageData p) => p == Root ? Cfg["Url"] : Origin + "/extranet/" + p.Path;

            public object PageDto(PageData p)
            {
                var crumbs = new List<string>();
                for (var x = p; x != null; x = Site.Pages.FirstOrDefault(q => q.Id == x.ParentId)) crumbs.Insert(0, x.Title);
                return new
                {
                    p.Id, LastModified = PagesDate, p.Title, p.ParentId, RootId = Root.Id, p.ShowInNavigation, NodeType = "Standard",
                    RedirectUrl = (object)null, HasChildren = Children(p.Id).Any(), Breadcrumb = crumbs, AvailableLanguages = new[] { "fr" },
                    PublicationDate = PagesDate, PageUrl = PageUrl(p), HasVisibleAndPublishedChildren = Children(p.Id).Any(c => c.ShowInNavigation),
                    p.IntranetPermissions, ApprovalWorkflowState = "Published", p.ShowInApplication, p.AuthorizedProfil
                };
            }

            public List<CotationInfo> Cotations(string idTiers) => CotationRows.Where(r => r.IdTiers == idTiers).Select(r =>
            {
                var d = DateTime.Today.AddMonths(r.MoisEcheance);
                return new CotationInfo(r.PRODUIT, Mois[d.Month - 1] + " " + d.Year, r.PRIX);
            }).ToList();

            public List<JsonObject> Weather(Commune commune) => Meteo[commune.CodeInsee].Where(d => (int)d["Offset"] >= 0).OrderBy(d => (int)d["Offset"]).Select(d =>
            {
                var day = DateTime.Today.AddDays((int)d["Offset"]);
                var w = new JsonObject { ["Date"] = day.ToString("yyyy-MM-ddTHH:mm:ss") };
                foreach (var kv in d.Where(kv => kv.Key != "Offset" && kv.Key != "Lever" && kv.Key != "Coucher")) w[kv.Key] = kv.Value.DeepClone();
                w["LeverDuSoleil"] = day.Add(TimeSpan.Parse((string)d["Lever"])).ToString("yyyy-MM-ddTHH:mm:ss");
                w["CoucherDuSoleil"] = day.Add(TimeSpan.Parse((string)d["Coucher"])).ToString("yyyy-MM-ddTHH:mm:ss");
                return w;
            }).ToList();

            public void AddHisto(Histo h)
            {
                Histos.RemoveAll(x => x.Id == h.Id);
                Histos.Add(h);
            }

            // What a page computes for the session's customer (the account, or the customer a staff member acts for).
            public string PageContent(string kind, Session se, HttpContext c)
            {
                var u = se.ActingAs ?? se.User;
                var sb = new StringBuilder();
                switch (kind)
                {
                    case "cotations":
                        var rows = Cotations(Str(u, "ID"));
                        if (rows.Count == 0) return "<p>Aucune cotation.</p>\n";
                        sb.Append("<table>\n<tr><th>Produit</th><th>Échéance</th><th>Prix</th></tr>\n");
                        foreach (var r in rows) sb.Append($"<tr><td>{E(r.PRODUIT)}</td><td>{E(r.ECHEANCE)}</td><td>{E(r.PRIX)}</td></tr>\n");
                        return sb.Append("</table>\n").ToString();
                    case "meteo":
                        var commune = Communes.FirstOrDefault(x => x.CodeInsee == Str(u, "Code_Insee"));
                        if (commune == null || !Meteo.ContainsKey(commune.CodeInsee)) return "<p>Commune inconnue.</p>\n";
                        sb.Append($"<h2>{E(commune.NomComm)}</h2>\n<ul>\n");
                        foreach (var w in Weather(commune))
                            sb.Append($"<li>{E(DateTime.Parse((string)w["Date"]).ToString("dd/MM"))} : {E((string)w["Icone"])}, {(double)w["TemperatureMin"]:0}°/{(double)w["TemperatureMax"]:0}°, pulvérisation : {((bool)w["CrenauxDePulverisation"] ? "oui" : "non")}</li>\n");
                        return sb.Append("</ul>\n").ToString();
                    case "informations":
                        foreach (var f in new[] { "Code", "Civilite", "Nom_Prenom", "Adresse1", "Code_Postal", "Ville", "Telephone", "Email" })
                            sb.Append($"<p>{f} : {E(Str(u, f))}</p>\n");
                        return sb.ToString();
                    case "documents":
                        return string.Concat(Documents.Select(d => $"<p><a href=\"{E(Origin + "/OpenExtranetPDF.aspx?DocumentFileName=" + d.FileName)}\">{E(d.Title)}</a></p>\n"));
                    case "recherche":
                        var q = Q(c, "search");
                        if (q == "") return "<p>Aucune recherche.</p>\n";
                        var found = Products.Where(p => p.Code_Barre == q || p.Title.Contains(q, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (found.Count == 0) return $"<p>Aucun produit trouvé pour « {E(q)} ».</p>\n";
                        sb.Append($"<p>Résultat pour « {E(q)} » :</p>\n");
                        foreach (var p in found) sb.Append($"<p>{E(p.Title)} ({E(p.Code_Barre)}) - conditionnement {E(p.Conditionnement)} - {E(p.Prix)}</p>\n");
                        return sb.ToString();
                    case "commande-rapide":
                        sb.Append($"<p>Commande rapide n° {E(Q(c, "searchId"))}</p>\n");
                        var items = Q(c, "searchQuery").Split(';', StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length == 0) return sb.Append("<p>Aucun article.</p>\n").ToString();
                        sb.Append("<table>\n<tr><th>Article</th><th>Code</th><th>Quantité</th></tr>\n");
                        lock (this) se.Basket.Clear();
                        foreach (var item in items)
                        {
                            var parts = item.Split(',');
                            var p = Products.FirstOrDefault(x => x.Code_Barre == parts[0]);
                            var qty = parts.Length > 1 ? parts[1].Replace('V', '.') : "?";
                            sb.Append($"<tr><td>{E(p?.Title ?? "Article inconnu")}</td><td>{E(parts[0])}</td><td>{E(qty)}</td></tr>\n");
                            if (p != null && double.TryParse(qty, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                                lock (this) se.Basket[p.Code_Barre] = n;
                        }
                        return sb.Append("</table>\n<p>Votre panier contient cette commande.</p>\n").ToString();
                    case "panier":
                        if (se.Basket.Count == 0) return "<p>Votre panier est vide.</p>\n";
                        foreach (var kv in se.Basket)
                            sb.Append($"<p>{E(Products.First(p => p.Code_Barre == kv.Key).Title)} : {kv.Value.ToString(CultureInfo.InvariantCulture)}</p>\n");
                        return sb.ToString();
                    default:
                        return "";
                }
            }
        }

        class Session
        {
            public List<JsonObject> Accounts;
            public int Index;
            public JsonObject ActingAs;
            public readonly Dictionary<string, double> Basket = new();
            public JsonObject User => Accounts[Index];
        }

        record CotationInfo(string PRODUIT, string ECHEANCE, string PRIX);
        record Push(string idNotif, string title, string content, string topic, string pageName, string pageUrl, string date);
        record Histo(string Id, string Titre, string Contenu, DateTime Date, string Destinataires, string Expediteur, string Provenance, string Societe, string PageName, string PageUrl);

        class SiteData { public string RootKey { get; set; } public List<Link> HomeLinks { get; set; } public List<PageData> Pages { get; set; } }
        class Link { public string Text { get; set; } public string Page { get; set; } public string Href { get; set; } }
        class PageData
        {
            public string Id { get; set; }
            public string ParentId { get; set; }
            public string Path { get; set; }
            public string Title { get; set; }
            public bool ShowInNavigation { get; set; }
            public bool ShowInApplication { get; set; }
            public string IntranetPermissions { get; set; } = "";
            public string AuthorizedProfil { get; set; } = "";
            public bool Home { get; set; }
            public string Content { get; set; }
        }
        class Product
        {
            public string Code_Barre { get; set; }
            public string Title { get; set; }
            public string Conditionnement { get; set; }
            public string Prix { get; set; }
            public List<ImageData> Images { get; set; } = new();
        }
        class ImageData { public string ThumbnailUrl { get; set; } }
        class Commune
        {
            public string CodeInsee { get; set; }
            public string NomComm { get; set; }
            public string GeoPoint2D { get; set; }
            [System.Text.Json.Serialization.JsonIgnore] public double Lat => double.Parse(GeoPoint2D.Split(',')[0], CultureInfo.InvariantCulture);
            [System.Text.Json.Serialization.JsonIgnore] public double Lon => double.Parse(GeoPoint2D.Split(',')[1], CultureInfo.InvariantCulture);
        }
        class CotationRow { public string IdTiers { get; set; } public string PRODUIT { get; set; } public int MoisEcheance { get; set; } public string PRIX { get; set; } }
        class DocumentTemplate { public string FileName { get; set; } public string Title { get; set; } public List<string> Lines { get; set; } }
    }
}
