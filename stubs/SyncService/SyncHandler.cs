// Part of the sync service replacement (see Program.cs), a stand-in for the vendor's sync web service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;

namespace SyncService
{
    /// <summary>
    /// Answers one Requests document as the client builds it (AppFunctions.Sync) with the
    /// SyncResult document its parsers read (AppFunctions.ProcessResponse, UserForms): one Response
    /// per Request, echoing its GUID as RequestID, with Error, ErrorDesc and a Data payload.
    /// </summary>
    public class SyncHandler
    {
        private const int PageSize = 25;

        /// <summary>
        /// What the free plan holds. A company with more users, or using other features (its
        /// Features attribute), gets the paywall answer for uploads, feedback and media.
        /// </summary>
        private const int FreePlanUsers = 2;
        private static readonly string[] FreePlanFeatures = { "Workflows", "Dispatch", "Reference lists" };

        private static readonly REQUEST_TYPE[] PaywalledTypes =
        {
            REQUEST_TYPE.UPLOAD_RESPONSE, REQUEST_TYPE.EDIT_UPLOAD_RESPONSE, REQUEST_TYPE.UPLOAD_CONTENT,
            REQUEST_TYPE.SHOW_USER_FEEDBACK, REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE, REQUEST_TYPE.UPDATE_INDIVIDUAL_PLAN,
        };

        private readonly DataStore _store;
        private readonly object _lock = new object();

        public SyncHandler(DataStore store)
        {
            _store = store;
        }

        public SyncReply Handle(string body)
        {
            lock (_lock)
            {
                XElement requests = XElement.Parse(body);
                XElement user = _store.FindUser((string)requests.Attribute("Username"));
                XElement responses = new XElement("Responses");
                foreach (XElement request in requests.Elements("Upload").Concat(requests.Elements("Download")).Elements("Request"))
                {
                    REQUEST_TYPE type;
                    Enum.TryParse((string)request.Attribute("Type"), out type);
                    // A column of a reference list is answered with its raw text alone.
                    if (type == REQUEST_TYPE.DOWNLOAD_REF_LIST_COL)
                        return new SyncReply { Body = CredentialError(requests, user) == 0 ? ListColumn(user, request) : "", IsRawText = true };
                    responses.Add(Answer(requests, user, type, request));
                }
                return new SyncReply { Body = new XElement("SyncResult", responses).ToString(SaveOptions.DisableFormatting) };
            }
        }

        private XElement Answer(XElement requests, XElement user, REQUEST_TYPE type, XElement request)
        {
            XElement data = request.Element("Data") ?? new XElement("Data");
            int error = 0;
            string description = "";
            XElement payload = null;

            // VERIFY_SSO comes before the single sign-on page, so it carries no token yet.
            if (type != REQUEST_TYPE.FORGOT_PASSWORD && type != REQUEST_TYPE.REQUEST_CONTACT_SUPPORT && type != REQUEST_TYPE.VERIFY_SSO)
                error = CredentialError(requests, user);
            else if (type == REQUEST_TYPE.VERIFY_SSO && Attr(user, "SSOToken").Length == 0)
                error = (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS;

            if (error == (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS)
                description = "Invalid username or password.";
            else if (error == (int)REQUEST_RESULT_CODE.REQUIRES_FULL_REDOWNLOAD)
                description = "This account signs in through single sign-on.";
            else if (PaywalledTypes.Contains(type) && (payload = FreemiumPayload(user, type == REQUEST_TYPE.UPDATE_INDIVIDUAL_PLAN)) != null)
            {
                error = (int)REQUEST_RESULT_CODE.USER_FREEMIUM;
                description = "Your company's plan does not cover this.";
            }
            else
            {
                switch (type)
                {
                    case REQUEST_TYPE.VERIFY_USERID: payload = UserPayload(user); break;
                    case REQUEST_TYPE.VERIFY_SSO: payload = new XElement("User", new XAttribute("ID", Attr(user, "ID"))); break;
                    case REQUEST_TYPE.FORGOT_PASSWORD:
                        XElement resetUser = _store.FindUser((string)requests.Attribute("Username"));
                        if (resetUser == null)
                        {
                            error = (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS;
                            description = "No account uses that e-mail address.";
                        }
                        else
                            _store.Keep("mail", Attr(resetUser, "Email"), "A password reset was asked for " + Attr(resetUser, "Email") + ".");
                        break;
                    case REQUEST_TYPE.GET_FORM_LIST: payload = FormList(user, data); break;
                    case REQUEST_TYPE.GET_SINGLE_FORM:
                        payload = new XElement("Forms", data.Descendants("Form").Select(f => _store.Form(user, (string)f.Attribute("ID")))
                            .Where(f => f != null && IsVisible(f, user)).Select(ClientForm));
                        break;
                    case REQUEST_TYPE.DOWNLOAD_IMAGE: payload = Images(user, data); break;
                    case REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE: payload = TempImages(user, data); break;
                    case REQUEST_TYPE.DOWNLOAD_REF_LIST: payload = RefLists(user, data); break;
                    case REQUEST_TYPE.GET_WORK_FLOW: payload = Workflows(user, data); break;
                    case REQUEST_TYPE.WORKFLOW_ITEMS: payload = WorkflowItems(user, data); break;
                    case REQUEST_TYPE.WF_ITEMDETAIL:
                    case REQUEST_TYPE.EDIT_ALL_SUBMISSION_DATA:
                        payload = new XElement("DIs", data.Descendants("Sub").Select(s => _store.Submission(user, (string)s.Attribute("GUID")))
                            .Where(s => s != null && CanSee(user, s)).Select(s => SubmissionItem(user, s, type == REQUEST_TYPE.WF_ITEMDETAIL)));
                        break;
                    case REQUEST_TYPE.GET_DISPATCH_ITEM: payload = Dispatches(user, data); break;
                    case REQUEST_TYPE.UPDATE_DISPATCH_STATUS: SetDispatchStatus(user, data.Elements("DI").Select(d => (string)d.Attribute("ID")), "sent", "received"); break;
                    case REQUEST_TYPE.UPLOAD_RESPONSE:
                    case REQUEST_TYPE.EDIT_UPLOAD_RESPONSE: StoreResponse(user, data.Element("ResultForm")); break;
                    case REQUEST_TYPE.UPLOAD_CONTENT:
                        XElement content = data.Element("Content");
                        _store.SaveContentChunk(user, (string)content.Attribute("ContentGUID"), (int)content.Attribute("ContentIndex"),
                            (string)content.Attribute("ContentLast") == "true", (string)content.Attribute("Value"));
                        break;
                    case REQUEST_TYPE.SUBMISSION_HISTORY: payload = SubmissionHistory(user, request); break;
                    case REQUEST_TYPE.WORKFLOW_HISTORY: payload = WorkflowHistoryPage(user, request); break;
                    case REQUEST_TYPE.SHOW_USER_FEEDBACK:
                        _store.Keep("feedback", Attr(user, "Email"), (string)data.Element("Feedback")?.Attribute("Text") ?? "");
                        break;
                    case REQUEST_TYPE.REQUEST_CONTACT_SUPPORT:
                        XElement logs = data.Element("MailLogs");
                        XElement file = data.Element("File");
                        _store.Keep("support", (string)requests.Attribute("Username"), logs != null
                            ? (string)logs.Attribute("UserInput") + "\n\n" + (string)logs.Attribute("Logs")
                            : (string)file?.Attribute("Name") + "\n\n" + (string)file?.Element("FileData"));
                        break;
                }
            }

            return new XElement("Response",
                new XAttribute("RequestID", (string)request.Attribute("GUID") ?? ""),
                new XAttribute("Error", error),
                new XAttribute("ErrorDesc", description),
                new XElement("Data", payload));
        }

        /// <summary>
        /// 0 when the envelope's Password (or, after single sign-on, Token) is the user's; a user with
        /// an SSOToken who signs in by password is told to use single sign-on.
        /// </summary>
        private static int CredentialError(XElement requests, XElement user)
        {
            string token = (string)requests.Attribute("Token");
            if (user == null)
                return (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS;
            if (token != null)
                return token.Length > 0 && token == Attr(user, "SSOToken") ? 0 : (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS;
            if ((string)requests.Attribute("Password") != Attr(user, "Password"))
                return (int)REQUEST_RESULT_CODE.INVALID_CREDENTIALS;
            return Attr(user, "SSOToken").Length > 0 ? (int)REQUEST_RESULT_CODE.REQUIRES_FULL_REDOWNLOAD : 0;
        }

        #region Users and plan

        private static XElement UserPayload(XElement user)
        {
            XElement reply = new XElement("User");
            foreach (string name in new[] { "First", "Last" })
                reply.Add(new XAttribute(name, Attr(user, name)));
            reply.Add(new XAttribute("Company", Attr(user.Parent, "Name")));
            foreach (string name in new[] { "HIPAA", "LoginHours", "Workflow", "ID", "LogoImageID", "ShowWorkflowHistory", "AllowAdminEdit", "SendLogs", "SendLogType" })
                reply.Add(new XAttribute(name, Attr(user, name)));
            reply.Add(new XElement("Roles", new XElement("Role", new XAttribute("Name", Attr(user, "Role")))));
            return reply;
        }

        /// <summary>
        /// The FreemiumModel the client reads with a 5100 reply, or null while the user's company stays
        /// within the free plan. A plan purchase (billing) always gets it: no plan is ever paid for.
        /// </summary>
        private static XElement FreemiumPayload(XElement user, bool billing)
        {
            List<XElement> users = user.Parent.Elements("User").ToList();
            List<string> losingFeatures = Attr(user.Parent, "Features").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(f => !FreePlanFeatures.Contains(f)).ToList();
            bool losingUsers = users.Count > FreePlanUsers;
            if (!losingUsers && losingFeatures.Count == 0 && !billing)
                return null;

            XElement admin = users.FirstOrDefault(IsAdmin);
            return Serialized(new FreemiumModel
            {
                IsAdmin = IsAdmin(user) ? 1 : 0,
                LosingUsers = losingUsers ? 1 : 0,
                LosingFeatures = losingFeatures.Count > 0 ? 1 : 0,
                AdminName = admin == null ? "" : FullName(admin),
                Features = losingFeatures.Select(f => new Feature { Description = f }).ToList(),
            });
        }

        private static bool IsAdmin(XElement user)
        {
            return string.Equals(Attr(user, "Role"), "COMPANY_ADMIN", StringComparison.OrdinalIgnoreCase);
        }

        private XElement UserByEmail(XElement user, string email)
        {
            XElement found = _store.FindUser(email);
            return found != null && Attr(found.Parent, "ID") == Attr(user.Parent, "ID") ? found : null;
        }

        private string NameOf(XElement user, string email)
        {
            XElement found = UserByEmail(user, email);
            return found == null ? email ?? "" : FullName(found);
        }

        private static string FullName(XElement user)
        {
            return Attr(user, "First") + " " + Attr(user, "Last");
        }

        #endregion

        #region Forms, images and reference lists

        private static bool IsVisible(XElement form, XElement user)
        {
            string owner = Attr(form, "Username");
            return owner.Length == 0 || string.Equals(owner, Attr(user, "Email"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Forms the client lacks or holds at another version, in full; forms it holds that are gone
        /// with Version -1.
        /// </summary>
        private XElement FormList(XElement user, XElement data)
        {
            Dictionary<string, string> held = Held(data.Elements("Form"), "ID", "Version");

            XElement forms = new XElement("Forms");
            foreach (XElement form in _store.Forms(user).Where(f => IsVisible(f, user)))
            {
                string version;
                if (!held.TryGetValue(Attr(form, "ID"), out version) || version != Attr(form, "Version").TrimStart('-'))
                    forms.Add(ClientForm(form));
                held.Remove(Attr(form, "ID"));
            }
            foreach (string id in held.Keys)
                forms.Add(new XElement("Form", new XAttribute("ID", id), new XAttribute("Version", "-1")));
            return forms;
        }

        /// <summary>
        /// A stored form definition as UserForms.LoadForms reads it: section, sheet and entry types
        /// written by name in the data go out as the numbers of their enums.
        /// </summary>
        private static XElement ClientForm(XElement form)
        {
            XElement copy = new XElement(form);
            foreach (XElement section in copy.Elements("Section"))
            {
                TypeNumber<SECTION_TYPE>(section);
                foreach (XElement sheet in section.Elements())
                {
                    TypeNumber<SHEET_TYPE>(sheet);
                    foreach (XElement entry in sheet.Elements("Entry"))
                        TypeNumber<ENTRY_TYPE>(entry);
                }
            }
            return copy;
        }

        private static void TypeNumber<T>(XElement element) where T : struct, Enum
        {
            XAttribute type = element.Attribute("Type");
            T value;
            if (type != null && Enum.TryParse(type.Value, out value))
                type.Value = Convert.ToInt64(value).ToString();
        }

        /// <summary>
        /// The images of the user's forms (and the company logo) that the client does not hold at the
        /// version it names; the client names a form image by its form's version.
        /// </summary>
        private XElement Images(XElement user, XElement data)
        {
            Dictionary<string, string> wanted = new Dictionary<string, string>();
            foreach (XElement form in _store.Forms(user).Where(f => IsVisible(f, user) && Attr(f, "ImageID") != "0"))
                wanted[Attr(form, "ImageID")] = Attr(form, "Version");
            if (Attr(user, "LogoImageID") != "0")
                wanted[Attr(user, "LogoImageID")] = "1";

            XElement images = new XElement("Images");
            foreach (KeyValuePair<string, string> image in wanted)
            {
                byte[] bytes = _store.Image(user, image.Key);
                bool held = data.Elements("Image").Any(i => (string)i.Attribute("ID") == image.Key && (string)i.Attribute("Version") == image.Value);
                if (bytes != null && !held)
                    images.Add(new XElement("Image", new XAttribute("ID", image.Key), new XAttribute("Version", image.Value), Convert.ToBase64String(bytes)));
            }
            return images;
        }

        /// <summary>
        /// The photos stored for one response value (id is its ValueID): the listed indexes of its
        /// extras, or its own content when no indexes are given.
        /// </summary>
        private XElement TempImages(XElement user, XElement data)
        {
            XElement wanted = data.Descendants("IMG").First();
            string indexes = (string)wanted.Attribute("indexes") ?? "";
            XElement value = _store.Submissions(user).Where(s => CanSee(user, s)).SelectMany(s => s.Descendants("Response"))
                .FirstOrDefault(r => Attr(r, "ValueID") == (string)wanted.Attribute("id"));
            XElement images = new XElement("IMGs");
            if (value == null)
                return images;

            if (indexes.Length == 0)
            {
                string guid = Attr(value, "ContentGUID").Length > 0 ? Attr(value, "ContentGUID") : Attr(value.Descendants("Extra").FirstOrDefault(), "ContentGUID");
                byte[] bytes = _store.Content(user, guid);
                if (bytes != null)
                    images.Add(new XElement("IMG", Convert.ToBase64String(bytes)));
            }
            foreach (string index in indexes.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct())
            {
                byte[] bytes = _store.Content(user, Attr(value.Descendants("Extra").FirstOrDefault(x => Attr(x, "index") == index), "ContentGUID"));
                if (bytes != null)
                    images.Add(new XElement("IMG", new XAttribute("Index", index), Convert.ToBase64String(bytes)));
            }
            return images;
        }

        /// <summary>
        /// Reference lists (lists.xml) the client lacks or holds at another version, with their column
        /// count from lists/{ID}.csv; lists it holds that are gone with Version -1.
        /// </summary>
        private XElement RefLists(XElement user, XElement data)
        {
            Dictionary<string, string> held = Held(data.Elements("List"), "ID", "Version");

            XElement lists = new XElement("Lists");
            foreach (XElement list in _store.Load(user, "lists.xml", "Lists").Elements("List"))
            {
                string version;
                string[] lines = _store.ListLines(user, Attr(list, "ID"));
                if (lines != null && (!held.TryGetValue(Attr(list, "ID"), out version) || version != Attr(list, "Version")))
                    lists.Add(new XElement("List", list.Attribute("ID"), list.Attribute("Version"), list.Attribute("Name"),
                        new XAttribute("ColumnCount", lines[0].Split(',').Length)));
                held.Remove(Attr(list, "ID"));
            }
            foreach (string id in held.Keys)
                lists.Add(new XElement("List", new XAttribute("ID", id), new XAttribute("Version", "-1")));
            return lists;
        }

        /// <summary>
        /// One column of a reference list as raw text: its header line, then one value a line.
        /// </summary>
        private string ListColumn(XElement user, XElement request)
        {
            XElement list = request.Descendants("List").First();
            string[] lines = _store.ListLines(user, (string)list.Attribute("ID"));
            int column = (int)list.Attribute("ColumnIndexes");
            if (lines == null)
                return "";
            return string.Join("\n", lines.Select(l => l.Split(',')).Select(cells => column < cells.Length ? cells[column].Trim() : ""));
        }

        #endregion

        #region Workflows and dispatches

        /// <summary>
        /// Every workflow of the company; workflows the client holds that are gone with Version -1.
        /// </summary>
        private XElement Workflows(XElement user, XElement data)
        {
            XElement workflows = new XElement(_store.Load(user, "workflows.xml", "Workflows"));
            foreach (string id in data.Elements("Workflow").Select(w => (string)w.Attribute("ID")).Distinct().ToList())
            {
                if (!workflows.Elements("Workflow").Any(w => Attr(w, "ID") == id))
                    workflows.Add(new XElement("Workflow", new XAttribute("ID", id), new XAttribute("Version", "-1")));
            }
            return workflows;
        }

        /// <summary>
        /// The hand-offs now assigned to the user that the client does not hold at that hand-off, and
        /// HandoffsId -1 for stored ones it holds that have moved on (not those it has yet to upload).
        /// </summary>
        private XElement WorkflowItems(XElement user, XElement data)
        {
            Dictionary<string, string> held = Held(data.Descendants("Sub"), "GUID", "HandoffsId");

            XElement subs = new XElement("Subs");
            List<XElement> all = _store.Submissions(user);
            foreach (XElement submission in all.Where(s => Attr(s, "AssignedUserId") == Attr(user, "ID")))
            {
                string handoff;
                if (!held.TryGetValue(Attr(submission, "GUID"), out handoff) || handoff != Attr(submission, "HandoffId"))
                    subs.Add(new XElement("Sub", submission.Attribute("GUID"), new XAttribute("HandoffsId", Attr(submission, "HandoffId")), new XAttribute("Name", Attr(submission, "Name"))));
                held.Remove(Attr(submission, "GUID"));
            }
            foreach (string guid in held.Keys.Where(g => all.Any(s => Attr(s, "GUID") == g)))
                subs.Add(new XElement("Sub", new XAttribute("GUID", guid), new XAttribute("HandoffsId", "-1"), new XAttribute("Name", "")));
            return subs;
        }

        /// <summary>
        /// Dispatches assigned to the user that are open, each sent once (then "sent": the client
        /// does not list a dispatch it has yet to confirm); those it holds that were withdrawn or
        /// given to someone else with FormID -1.
        /// </summary>
        private XElement Dispatches(XElement user, XElement data)
        {
            List<string> held = data.Elements("DI").Select(d => (string)d.Attribute("ID")).ToList();
            List<XElement> mine = _store.Load(user, "dispatches.xml", "DIs").Elements("DI")
                .Where(d => string.Equals(Attr(d, "AssignedTo"), Attr(user, "Email"), StringComparison.OrdinalIgnoreCase)).ToList();

            XElement items = new XElement("DIs");
            foreach (XElement dispatch in mine.Where(d => !held.Contains(Attr(d, "ID")) && Attr(d, "Status") == "open"))
            {
                XElement copy = new XElement(dispatch);
                copy.Attribute("AssignedTo").Remove();
                copy.Attribute("Status").Remove();
                items.Add(copy);
            }
            foreach (string id in held.Distinct().Where(id => !mine.Any(d => Attr(d, "ID") == id && Attr(d, "Status") != "withdrawn")))
                items.Add(new XElement("DI", new XAttribute("ID", id), new XAttribute("FormID", "-1")));
            SetDispatchStatus(user, items.Elements("DI").Select(d => Attr(d, "ID")).ToList(), "open", "sent");
            return items;
        }

        private void SetDispatchStatus(XElement user, IEnumerable<string> ids, string from, string to)
        {
            XElement dispatches = _store.Load(user, "dispatches.xml", "DIs");
            foreach (XElement dispatch in dispatches.Elements("DI").Where(d => ids.Contains(Attr(d, "ID")) && (from == null || Attr(d, "Status") == from)))
                dispatch.SetAttributeValue("Status", to);
            _store.Save(user, "dispatches.xml", dispatches);
        }

        #endregion

        #region Submissions

        /// <summary>
        /// Stores an uploaded ResultForm as submissions/{GUID}.xml (an edit replaces the values of the
        /// submission it names), numbers its values, passes a workflow on to the hand-off's user or
        /// completes it, and completes the dispatch it answers.
        /// </summary>
        private void StoreResponse(XElement user, XElement resultForm)
        {
            string now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            List<XElement> all = _store.Submissions(user);
            XElement form = _store.Form(user, Attr(resultForm, "FormID"));
            NumberValues(resultForm, form, all);

            XElement submission = all.FirstOrDefault(s => Attr(s, "GUID") == Attr(resultForm, "GUID"));
            if (submission == null)
            {
                submission = new XElement("Submission", resultForm.Attribute("GUID"),
                    new XAttribute("Num", all.Select(s => (int)s.Attribute("Num")).DefaultIfEmpty(0).Max() + 1),
                    new XAttribute("User", Attr(user, "Email")), new XAttribute("Version", 0));
            }
            submission.SetAttributeValue("Version", (int)submission.Attribute("Version") + 1);
            submission.SetAttributeValue("FormID", Attr(resultForm, "FormID"));
            submission.SetAttributeValue("Date", Attr(resultForm, "DateTime"));
            submission.SetAttributeValue("Updated", now);
            submission.SetAttributeValue("Name", DisplayName(resultForm, form));
            KeepUnchangedContent(resultForm, submission.Element("ResultForm"));
            submission.Elements("ResultForm").Remove();
            submission.AddFirst(resultForm);

            if (Attr(resultForm, "WorkflowId").Length > 0 && Attr(resultForm, "WorkflowId") != "0")
                PassOn(user, submission, resultForm, now);
            if (Attr(resultForm, "DispatchItemID").Length > 0)
                SetDispatchStatus(user, new[] { Attr(resultForm, "DispatchItemID") }, null, "completed");
            _store.SaveSubmission(user, submission);
        }

        /// <summary>
        /// An edit sends a photo it kept (EDIT_ALL_SUBMISSION_DATA gave it as "Captured") as
        /// "No Change" without its content: it keeps the content of the stored value of that ValueID.
        /// </summary>
        private static void KeepUnchangedContent(XElement resultForm, XElement stored)
        {
            foreach (XElement value in resultForm.Elements("Response"))
            {
                XElement before = stored?.Elements("Response").FirstOrDefault(r => Attr(r, "ValueID") == Attr(value, "ValueID"));
                if (before == null)
                    continue;
                if (Attr(value, "Value") == "No Change")
                {
                    value.SetAttributeValue("Value", Attr(before, "Value"));
                    value.SetAttributeValue("ContentGUID", (string)before.Attribute("ContentGUID"));
                }
                foreach (XElement extra in value.Descendants("Extra").Where(x => Attr(x, "ContentGUID").Length == 0))
                    extra.SetAttributeValue("ContentGUID", Attr(before.Descendants("Extra").FirstOrDefault(x => Attr(x, "index") == Attr(extra, "index")), "ContentGUID"));
            }
        }

        /// <summary>
        /// Gives values without one a ValueID unique in the company, and links each value of a detail
        /// section (MultiKey) to the nearest earlier value of a Multiple sheet that it names.
        /// </summary>
        private static void NumberValues(XElement resultForm, XElement form, List<XElement> all)
        {
            long next = all.SelectMany(s => s.Descendants("Response")).Concat(resultForm.Elements("Response"))
                .Select(r => Long(Attr(r, "ValueID"))).DefaultIfEmpty(0).Max() + 1;
            SHEET_TYPE type;
            HashSet<string> multiEntries = new HashSet<string>((form == null ? Enumerable.Empty<XElement>() : form.Elements("Section").Elements())
                .Where(sheet => Enum.TryParse(Attr(sheet, "Type"), out type) && type == SHEET_TYPE.Multiple)
                .Elements("Entry").Select(e => Attr(e, "ID")));

            List<XElement> earlier = new List<XElement>();
            foreach (XElement value in resultForm.Elements("Response"))
            {
                if (Long(Attr(value, "ValueID")) == 0)
                    value.SetAttributeValue("ValueID", next++);
                if (Long(Attr(value, "ParentID")) == 0 && Attr(value, "MultiKey").Length > 0)
                {
                    XElement parent = earlier.LastOrDefault(p => multiEntries.Contains(Attr(p, "EntryID")) && Attr(p, "Value") == Attr(value, "MultiKey"));
                    if (parent != null)
                        value.SetAttributeValue("ParentID", Attr(parent, "ValueID"));
                }
                earlier.Add(value);
            }
        }

        /// <summary>
        /// Records a workflow step: with a HandoffId the submission is assigned to the hand-off's user
        /// (HandoffUserId, else HandoffEmail); a rejected one goes back to the user who handed it on,
        /// at the hand-off by which that user had it (0: from the start); without one the workflow
        /// is complete.
        /// </summary>
        private void PassOn(XElement user, XElement submission, XElement resultForm, string now)
        {
            if (Attr(submission, "StartedBy").Length == 0)
                submission.SetAttributeValue("StartedBy", Attr(user, "Email"));
            submission.SetAttributeValue("LastUser", Attr(user, "Email"));
            string handoff = Attr(resultForm, "HandoffId");
            List<XElement> steps = submission.Elements("Step").ToList();
            bool rejected = Attr(resultForm, "HandoffRejected") == "true" && steps.Count > 0;
            if (handoff.Length == 0 && !rejected)
            {
                submission.SetAttributeValue("HandoffId", "");
                submission.SetAttributeValue("AssignedUserId", "");
                submission.SetAttributeValue("Completed", now);
                submission.SetAttributeValue("CompletedBy", Attr(user, "Email"));
                return;
            }

            XElement to = user.Parent.Elements("User").FirstOrDefault(u => Attr(u, "ID") == Attr(resultForm, "HandoffUserId"))
                ?? UserByEmail(user, Attr(resultForm, "HandoffEmail"));
            string name = Attr(_store.Load(user, "workflows.xml", "Workflows").Descendants("Handoff").FirstOrDefault(h => Attr(h, "ID") == handoff), "StateName");
            if (rejected)
            {
                name = Attr(steps.Last(), "Name");
                to = UserByEmail(user, Attr(steps.Last(), "By"));
                handoff = Attr(steps.Take(steps.Count - 1).LastOrDefault(s => Attr(s, "AssignedTo") == Attr(to, "Email")), "HandoffId");
                handoff = handoff.Length > 0 ? handoff : "0";
            }
            submission.SetAttributeValue("HandoffId", handoff);
            submission.SetAttributeValue("AssignedUserId", Attr(to, "ID"));
            submission.SetAttributeValue("Completed", null);
            submission.SetAttributeValue("CompletedBy", null);
            submission.Add(new XElement("Step",
                new XAttribute("HandoffId", handoff),
                new XAttribute("Name", name),
                new XAttribute("AssignedTo", to == null ? Attr(resultForm, "HandoffEmail") : Attr(to, "Email")),
                new XAttribute("Date", now),
                new XAttribute("Rejected", rejected ? "true" : "false"),
                new XAttribute("Note", Attr(resultForm, "HandoffRejectedNote")),
                new XAttribute("By", Attr(user, "Email"))));
        }

        /// <summary>
        /// The value of the first sheet's DisplayEntryID entry, which names the submission.
        /// </summary>
        private static string DisplayName(XElement resultForm, XElement form)
        {
            string entryID = form == null ? "" : form.Elements("Section").Elements().Select(s => Attr(s, "DisplayEntryID")).FirstOrDefault(id => id.Length > 0 && id != "0") ?? "";
            return Attr(resultForm.Elements("Response").FirstOrDefault(r => Attr(r, "EntryID") == entryID), "Value");
        }

        /// <summary>
        /// An admin of the company sees every submission; others those they took part in.
        /// </summary>
        private static bool CanSee(XElement user, XElement submission)
        {
            return IsAdmin(user) || TookPart(user, submission);
        }

        /// <summary>
        /// The submitter and everyone the workflow passed through took part in a submission.
        /// </summary>
        private static bool TookPart(XElement user, XElement submission)
        {
            string email = Attr(user, "Email");
            return Attr(submission, "User") == email || Attr(submission, "AssignedUserId") == Attr(user, "ID")
                || submission.Elements("Step").Any(s => Attr(s, "AssignedTo") == email || Attr(s, "By") == email);
        }

        private bool CanEdit(XElement user, XElement submission)
        {
            XElement form = _store.Form(user, Attr(submission, "FormID"));
            return form != null && Attr(form, "Editable") != "0"
                && (Attr(submission, "User") == Attr(user, "Email") || (IsAdmin(user) && Attr(user, "AllowAdminEdit") == "true"));
        }

        /// <summary>
        /// A stored submission as WF_ITEMDETAIL and EDIT_ALL_SUBMISSION_DATA give it: a DI with one
        /// DIEntry a value, photos and videos kept here as "Captured" with their extras.
        /// </summary>
        private XElement SubmissionItem(XElement user, XElement submission, bool asHandoff)
        {
            XElement resultForm = submission.Element("ResultForm");
            XElement item = new XElement("DI",
                new XAttribute("GUID", Attr(submission, "GUID")),
                new XAttribute("FormID", Attr(submission, "FormID")),
                resultForm.Attribute("DepartmentID"),
                new XAttribute("WorkflowId", Attr(resultForm, "WorkflowId")),
                new XAttribute("Description", Attr(submission, "Name")));
            if (asHandoff)
            {
                XElement step = submission.Elements("Step").LastOrDefault();
                item.Add(new XAttribute("HandoffsId", Attr(submission, "HandoffId")),
                    new XAttribute("Rejected", step == null ? "false" : Attr(step, "Rejected")),
                    new XAttribute("WorkflowRejectionNote", Attr(step, "Note")),
                    new XAttribute("WorkflowRejector", step != null && Attr(step, "Rejected") == "true" ? NameOf(user, Attr(step, "By")) : ""));
            }
            foreach (XElement value in resultForm.Elements("Response"))
            {
                bool captured = Attr(value, "ContentGUID").Length > 0 || value.Descendants("Extra").Any();
                XElement entry = new XElement("DIEntry",
                    new XAttribute("id", Attr(value, "EntryID")),
                    new XAttribute("value", captured ? "Captured" : Attr(value, "Value")),
                    new XAttribute("valueid", Attr(value, "ValueID")),
                    new XAttribute("parentid", Long(Attr(value, "ParentID")) == 0 ? "" : Attr(value, "ParentID")),
                    new XAttribute("displayed", Attr(value, "Displayed").ToLowerInvariant()));
                if (value.Descendants("Extra").Any())
                    entry.Add(new XElement("Extras", value.Descendants("Extra").Select(x => new XElement("Extra", new XAttribute("index", Attr(x, "index")), new XAttribute("type", Attr(x, "type"))))));
                item.Add(entry);
            }
            return item;
        }

        /// <summary>
        /// One page of the user's submissions (all the company's for an admin asking for all users),
        /// filtered by forms, dates and text, newest first.
        /// </summary>
        private XElement SubmissionHistory(XElement user, XElement request)
        {
            bool allUsers = Attr(request, "AllUsers") == "True" && IsAdmin(user);
            string[] formIDs = Attr(request, "FormID").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            DateTime from = Attr(request, "FromDate").Length > 0 ? DateTime.ParseExact(Attr(request, "FromDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue;
            DateTime to = Attr(request, "ToDate").Length > 0 ? DateTime.ParseExact(Attr(request, "ToDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MaxValue.Date;
            string text = Attr(request, "SearchText");

            List<XElement> found = _store.Submissions(user)
                .Where(s => allUsers || Attr(s, "User") == Attr(user, "Email"))
                .Where(s => formIDs.Length == 0 || formIDs.Contains(Attr(s, "FormID")))
                .Where(s => Submitted(s).Date >= from && Submitted(s).Date <= to)
                .Where(s => text.Length == 0 || Matches(s, FormName(user, s), text))
                .OrderByDescending(s => Long(Attr(s, "Date"))).ToList();
            return new XElement("Subs",
                new XAttribute("CurrentPage", PageNumber(request)),
                new XAttribute("TotalPages", PageCount(found)),
                PageItems(request, found).Select(s => new XElement("Sub",
                    s.Attribute("GUID"), s.Attribute("FormID"),
                    new XAttribute("FormName", FormName(user, s)),
                    s.Attribute("Num"), s.Attribute("Name"),
                    new XAttribute("Date", Submitted(s).ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture)),
                    new XAttribute("CanView", "True"),
                    new XAttribute("CanEdit", CanEdit(user, s) ? "True" : "False"),
                    s.Attribute("Version"),
                    new XAttribute("UserFullName", NameOf(user, Attr(s, "User"))))));
        }

        /// <summary>
        /// The request's Page, counted from 1; PageSize items a page.
        /// </summary>
        private static int PageNumber(XElement request)
        {
            return Math.Max(1, (int)Long(Attr(request, "Page")));
        }

        private static int PageCount(List<XElement> found)
        {
            return (found.Count + PageSize - 1) / PageSize;
        }

        private static IEnumerable<XElement> PageItems(XElement request, List<XElement> found)
        {
            return found.Skip((PageNumber(request) - 1) * PageSize).Take(PageSize);
        }

        /// <summary>
        /// One page of the workflows the user started or took part in, filtered as ucFilterWorkflowHistory
        /// names it (AssignedToMe, AssignedToSomeoneElse, Completed) or by text, and most recently
        /// moved first. Each hand-off step is one Handoff, dated when it was handed on, newest first.
        /// </summary>
        private XElement WorkflowHistoryPage(XElement user, XElement request)
        {
            string filter = Attr(request, "Filter");
            Func<XElement, bool> open = s => Attr(s, "Completed").Length == 0;
            Func<XElement, bool> filtered = filter == "AssignedToMe" ? s => open(s) && Attr(s, "AssignedUserId") == Attr(user, "ID")
                : filter == "AssignedToSomeoneElse" ? s => open(s) && Attr(s, "AssignedUserId") != Attr(user, "ID")
                : filter == "Completed" ? s => !open(s)
                : s => filter.Length == 0 || Matches(s, FormName(user, s), filter);
            List<XElement> found = _store.Submissions(user)
                .Where(s => Attr(s, "StartedBy").Length > 0 && TookPart(user, s))
                .Where(filtered)
                .OrderByDescending(s => Long(Attr(s, "Updated"))).ToList();
            return Serialized(new WorkflowHistory
            {
                CurrentPage = PageNumber(request),
                TotalPages = PageCount(found),
                ListOfWorkflows = PageItems(request, found).Select(s => new Workflow
                {
                    GUID = Attr(s, "GUID"),
                    Name = Attr(s, "Name"),
                    Num = Attr(s, "Num"),
                    FormID = Long(Attr(s, "FormID")),
                    FormName = FormName(user, s),
                    Version = Attr(s, "Version"),
                    StartedBy = NameOf(user, Attr(s, "StartedBy")),
                    StartedInitial = Initials(NameOf(user, Attr(s, "StartedBy"))),
                    CompletedBy = Attr(s, "CompletedBy").Length > 0 ? NameOf(user, Attr(s, "CompletedBy")) : "",
                    CompletedDate = Attr(s, "Completed"),
                    LastWorkflowUser = NameOf(user, Attr(s, "LastUser")),
                    Handoffs = s.Elements("Step").Reverse().Select(st => new Handoff
                    {
                        id = Attr(st, "HandoffId"),
                        Name = Attr(st, "Name"),
                        AssignedTo = NameOf(user, Attr(st, "AssignedTo")),
                        AssignedToInitials = Initials(NameOf(user, Attr(st, "AssignedTo"))),
                        AssignedDate = Long(Attr(st, "Date")),
                        SubmittedDate = Long(Attr(st, "Date")),
                        Rejected = Attr(st, "Rejected"),
                        WorkflowRejectionNote = Attr(st, "Note"),
                    }).ToList(),
                }).ToList(),
            });
        }

        /// <summary>
        /// An object of the client's as XmlSerializer writes it, which is how the client reads it.
        /// </summary>
        private static XElement Serialized<T>(T value)
        {
            XDocument document = new XDocument();
            using (System.Xml.XmlWriter writer = document.CreateWriter())
                new XmlSerializer(typeof(T)).Serialize(writer, value, new XmlSerializerNamespaces(new[] { System.Xml.XmlQualifiedName.Empty }));
            return document.Root;
        }

        /// <summary>
        /// The PDF of a stored submission that the user may see, or null; the password is the
        /// user's SSO token when the user has one.
        /// </summary>
        public byte[] SubmissionPdf(string email, string password, string guid)
        {
            lock (_lock)
            {
                XElement user = _store.FindUser(email);
                if (user != null && password != (Attr(user, "SSOToken").Length > 0 ? Attr(user, "SSOToken") : Attr(user, "Password")))
                    user = null;
                XElement submission = user == null ? null : _store.Submission(user, guid);
                if (submission == null || !CanSee(user, submission))
                    return null;

                XElement form = _store.Form(user, Attr(submission, "FormID"));
                List<string> lines = new List<string>
                {
                    FormName(user, submission) + " #" + Attr(submission, "Num") + (Attr(submission, "Name").Length > 0 ? " - " + Attr(submission, "Name") : ""),
                    "Submitted by " + NameOf(user, Attr(submission, "User")) + " on " + Submitted(submission).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + ", version " + Attr(submission, "Version"),
                    "",
                };
                foreach (XElement value in submission.Element("ResultForm").Elements("Response").Where(r => Attr(r, "Displayed") != "False"))
                {
                    XElement entry = form?.Descendants("Entry").FirstOrDefault(e => Attr(e, "ID") == Attr(value, "EntryID"));
                    ENTRY_TYPE type;
                    bool captured = Attr(value, "ContentGUID").Length > 0 || value.Descendants("Extra").Any()
                        || (Enum.TryParse(Attr(entry, "Type"), out type) && type == ENTRY_TYPE.SIGNATURE);
                    lines.Add((Long(Attr(value, "ParentID")) == 0 ? "" : "    ") + (entry == null ? Attr(value, "EntryID") : Attr(entry, "Label")) + ": " + (captured ? "(captured)" : Attr(value, "Value")));
                }
                return SubmissionPdfWriter.Write(lines);
            }
        }

        private string FormName(XElement user, XElement submission)
        {
            return Attr(_store.Form(user, Attr(submission, "FormID")), "Name");
        }

        private static bool Matches(XElement submission, string formName, string text)
        {
            return new[] { Attr(submission, "Name"), Attr(submission, "Num"), formName }
                .Concat(submission.Descendants("Response").Select(r => Attr(r, "Value")))
                .Any(v => v.Contains(text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The time the client gave (seconds from 1970 of its UTC save time), as UTC.
        /// </summary>
        private static DateTime Submitted(XElement submission)
        {
            return DateTimeOffset.FromUnixTimeSeconds(Long(Attr(submission, "Date"))).DateTime;
        }

        private static string Initials(string name)
        {
            return string.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpperInvariant(w[0])));
        }

        #endregion

        /// <summary>
        /// What the client says it holds: one attribute of each element, by another (its ID).
        /// </summary>
        private static Dictionary<string, string> Held(IEnumerable<XElement> elements, string key, string value)
        {
            Dictionary<string, string> held = new Dictionary<string, string>();
            foreach (XElement element in elements)
                held[Attr(element, key)] = Attr(element, value);
            return held;
        }

        private static string Attr(XElement element, string name)
        {
            return element == null ? "" : (string)element.Attribute(name) ?? "";
        }

        private static long Long(string text)
        {
            long value;
            return long.TryParse(text, out value) ? value : 0;
        }
    }
}
