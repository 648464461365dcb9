// Part of the sync service replacement (see Program.cs), a stand-in for the vendor's sync web service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SyncService
{
    /// <summary>
    /// The service's data folder: users.xml (companies and their users) and one folder per company
    /// (company-{ID}) holding forms/, images/, lists.xml with lists/, workflows.xml, dispatches.xml,
    /// and what clients upload (submissions/, content/, feedback/). Everything is plain XML, CSV or
    /// image files, read on each request.
    /// </summary>
    public class DataStore
    {
        private readonly string _root;

        public DataStore(string root)
        {
            _root = root;
        }

        /// <summary>
        /// The User element for an e-mail address (ignoring case), or null. Its parent is the Company.
        /// </summary>
        public XElement FindUser(string email)
        {
            return XDocument.Load(Path.Combine(_root, "users.xml")).Root.Elements("Company").Elements("User")
                .FirstOrDefault(u => string.Equals((string)u.Attribute("Email"), email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The SSO token of a single sign-on user whose password is the given one, else null.
        /// </summary>
        public string SingleSignOnToken(string email, string password)
        {
            XElement user = FindUser(email);
            string token = user == null ? null : (string)user.Attribute("SSOToken");
            return !string.IsNullOrEmpty(token) && password == (string)user.Attribute("Password") ? token : null;
        }

        public string CompanyFolder(XElement user, string name)
        {
            string folder = Path.Combine(_root, "company-" + (string)user.Parent.Attribute("ID"), name);
            return folder;
        }

        public IEnumerable<XElement> Forms(XElement user)
        {
            string folder = CompanyFolder(user, "forms");
            if (!Directory.Exists(folder))
                return Enumerable.Empty<XElement>();
            return Directory.GetFiles(folder, "*.xml").OrderBy(f => f).Select(f => XDocument.Load(f).Root).ToList();
        }

        public XElement Form(XElement user, string formID)
        {
            return Forms(user).FirstOrDefault(f => (string)f.Attribute("ID") == formID);
        }

        /// <summary>
        /// An image file of the company, images/{ID}.png or .jpg, or null.
        /// </summary>
        public byte[] Image(XElement user, string imageID)
        {
            string folder = CompanyFolder(user, "images");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, imageID + ".*").FirstOrDefault() : null;
            return file == null ? null : File.ReadAllBytes(file);
        }

        /// <summary>
        /// Reads a company XML file such as lists.xml, workflows.xml or dispatches.xml; an absent file
        /// gives an empty root of the given name.
        /// </summary>
        public XElement Load(XElement user, string fileName, string rootName)
        {
            string file = CompanyFolder(user, fileName);
            return File.Exists(file) ? XDocument.Load(file).Root : new XElement(rootName);
        }

        public void Save(XElement user, string fileName, XElement root)
        {
            string file = CompanyFolder(user, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            root.Save(file);
        }

        /// <summary>
        /// The lines of a reference list's CSV file, lists/{ID}.csv: a header line, then the rows.
        /// </summary>
        public string[] ListLines(XElement user, string listID)
        {
            string file = Path.Combine(CompanyFolder(user, "lists"), listID + ".csv");
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToArray() : null;
        }

        public List<XElement> Submissions(XElement user)
        {
            string folder = CompanyFolder(user, "submissions");
            if (!Directory.Exists(folder))
                return new List<XElement>();
            return Directory.GetFiles(folder, "*.xml").Select(f => XDocument.Load(f).Root).ToList();
        }

        public XElement Submission(XElement user, string guid)
        {
            return Submissions(user).FirstOrDefault(s => (string)s.Attribute("GUID") == guid);
        }

        public void SaveSubmission(XElement user, XElement submission)
        {
            Save(user, Path.Combine("submissions", SafeName((string)submission.Attribute("GUID")) + ".xml"), submission);
        }

        /// <summary>
        /// Stores one uploaded chunk of a photo or video; the last chunk joins them into content/{GUID}.
        /// </summary>
        public void SaveContentChunk(XElement user, string contentGUID, int index, bool last, string base64)
        {
            string folder = CompanyFolder(user, "content");
            Directory.CreateDirectory(folder);
            string name = SafeName(contentGUID);
            File.WriteAllText(Path.Combine(folder, name + ".part" + index), base64);
            if (!last)
                return;

            string[] parts = Directory.GetFiles(folder, name + ".part*")
                .OrderBy(p => int.Parse(p.Substring(p.LastIndexOf(".part") + 5))).ToArray();
            byte[] joined = Convert.FromBase64String(string.Concat(parts.Select(File.ReadAllText)));
            File.WriteAllBytes(Path.Combine(folder, name), joined);
            foreach (string part in parts)
                File.Delete(part);
        }

        public byte[] Content(XElement user, string contentGUID)
        {
            string file = Path.Combine(CompanyFolder(user, "content"), SafeName(contentGUID));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// Keeps a text (feedback, a support request, a password reset) as a file in a folder of the
        /// data root.
        /// </summary>
        public void Keep(string folder, string title, string text)
        {
            string path = Path.Combine(_root, folder);
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + SafeName(title) + ".txt"), text);
        }

        private static string SafeName(string name)
        {
            return string.Concat((name ?? "").Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '@' ? c : '_'));
        }
    }
}
