// A small working replacement for the vendor's sync web service that the client logs in to and
// synchronises with (POST https://{WEBSERVICE_URL}/sync/sync?email=...). It is not the vendor's
// service: it answers the client's requests from the data in its own folder.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace SyncService
{
    public static class Program
    {
        /// <summary>
        /// Starts the service on 127.0.0.1. Arguments: --port N (default 8443) and --data DIR (default
        /// "data" beside the program). A data folder that does not exist yet is seeded from SampleData.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = 8443;
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataDir = Path.GetFullPath(args[i + 1]);
            }

            if (!Directory.Exists(dataDir))
                CopyFolder(Path.Combine(AppContext.BaseDirectory, "SampleData"), dataDir);

            X509Certificate2 certificate = LoadOrCreateCertificate(dataDir);
            DataStore store = new DataStore(dataDir);
            SyncHandler handler = new SyncHandler(store);

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.ConfigureKestrel(options =>
                options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
            WebApplication app = builder.Build();

            app.MapPost("/sync/sync", async (HttpContext context) =>
            {
                string body = await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync();
                SyncReply reply = handler.Handle(body);
                context.Response.ContentType = reply.IsRawText ? "text/plain; charset=utf-8" : "text/xml; charset=utf-8";
                await context.Response.WriteAsync(reply.Body, Encoding.UTF8);
            });

            // The PDF of a stored submission: GET /sync/pdf?email={user}&guid={submission GUID}, with
            // the user's password (or SSO token) as Basic authorization.
            app.MapGet("/sync/pdf", (HttpContext context) =>
            {
                string basic = context.Request.Headers.Authorization.ToString();
                string credentials = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))) : "";
                byte[] pdf = handler.SubmissionPdf(context.Request.Query["email"], credentials.Substring(credentials.IndexOf(':') + 1), context.Request.Query["guid"]);
                return pdf == null ? Results.NotFound() : Results.File(pdf, "application/pdf", context.Request.Query["guid"] + ".pdf");
            });

            // A plain stand-in for the single sign-on page that the client's sign-in dialog opens
            // (GET /sso/signin?email=...): the user's password here sends the browser on to an
            // address carrying the user's SSO token, which the dialog takes as the credential.
            app.MapGet("/sso/signin", (HttpContext context) => Results.Content(
                "<html><body><p>Stand-in sign-on page of the sync service replacement, not a real identity provider.</p><form method=\"post\">Password for " + WebUtility.HtmlEncode(context.Request.Query["email"]) +
                " <input type=\"password\" name=\"password\"/><input type=\"submit\" value=\"Sign in\"/></form></body></html>",
                "text/html"));
            app.MapPost("/sso/signin", async (HttpContext context) =>
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                string token = store.SingleSignOnToken(context.Request.Query["email"], form["password"]);
                return token == null ? Results.Unauthorized() : Results.Redirect("/sso/done?token=" + Uri.EscapeDataString(token));
            });
            // The address the dialog reads the token from answers with a plain page, not a 404.
            app.MapGet("/sso/done", () => Results.Content("<html><body><p>Signed in.</p></body></html>", "text/html"));

            Console.WriteLine("Sync service on https://127.0.0.1:" + port + "/sync/sync");
            Console.WriteLine("Data folder: " + dataDir);
            Console.WriteLine("Certificate to trust: " + Path.Combine(dataDir, "sync-service.cer"));
            app.Run();
        }

        /// <summary>
        /// Loads the service's certificate, or makes a self-signed one for localhost and 127.0.0.1 at
        /// first start, keeping the key in sync-service.pfx and writing sync-service.cer for the user
        /// to trust.
        /// </summary>
        private static X509Certificate2 LoadOrCreateCertificate(string dataDir)
        {
            string pfxPath = Path.Combine(dataDir, "sync-service.pfx");
            if (!File.Exists(pfxPath))
            {
                using (RSA rsa = RSA.Create(2048))
                {
                    CertificateRequest request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName("localhost");
                    names.AddIpAddress(IPAddress.Loopback);
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5)))
                    {
                        File.WriteAllBytes(pfxPath, made.Export(X509ContentType.Pfx));
                        File.WriteAllBytes(Path.Combine(dataDir, "sync-service.cer"), made.Export(X509ContentType.Cert));
                    }
                }
            }
            return X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }

    /// <summary>
    /// One reply body: a SyncResult document, or the raw column text of a reference list.
    /// </summary>
    public class SyncReply
    {
        public string Body { get; set; }
        public bool IsRawText { get; set; }
    }
}
