/*
 * Moves data between the device and the sync server. Sync wraps each SyncRequest in a Requests
 * envelope under a new GUID, posts it and strips the SyncResult wrapper from the reply.
 * ProcessResults then matches each Response to its request and calls the ProcessResponse handler
 * for that type. The handlers turn server XML into forms, workflows, submissions, reference lists
 * and user settings, using UserForms for form trees; UserForms also builds the ResultForm XML that
 * uploads carry. Shared static state links the steps: ResponseManager.CurrentResponse around
 * response building, ResponseToUpload before each upload, and ReferenceDataList filled before its
 * columns are requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;

using CanvasDAL;

using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.Common.Model;
using Canvas.ViewModel;
using static Canvas.Common.ApplicationEnums;
using Canvas.Common.Enumeration;
using Canvas.DataTypes;
using Canvas.Extensions;
using Canvas.FieldFactory;
using Canvas.Interfaces;
using Canvas.UserControls;
using System.Windows.Threading;
using Canvas.Services;
using Canvas.MessageServices;
using Canvas.FieldFactory.Common;

namespace Canvas.CommonLibrary
{
    /// <summary>
    /// Groups the work into three nested classes. UserForms builds and stores form definitions and
    /// turns responses into upload XML. ProcessResponse handles each kind of server reply. Sync
    /// writes requests, sends them and routes the replies back to ProcessResponse. The handlers and
    /// helpers are static and share state through AppEnvironment and ResponseManager rather than
    /// through instances.
    /// </summary>
    public class AppFunctions
    {
        /// <summary>
        /// Builds the sync endpoint from the configured host, with the signed-in user as the email
        /// query value. HttpUtility.UrlEncode escapes characters that would change the query, so a
        /// user "x+y" is sent as "x%2by"; unescaped, a '+' in a query string is read as a space.
        /// </summary>
        public static string WebServiceURL
        {
            get
            {
                return "https://" + AppEnvironment.WebServicesURL + "/sync/sync?email=" + HttpUtility.UrlEncode(AppEnvironment.User.CurrentUser);
            }
        }

        /// <summary>
        /// Static, so every caller in the process shares this one list.
        /// </summary>
        public static List<PhotoFieldModel> ImageUploadData { get; set; }

        #region User Forms Methods
        /// <summary>
        /// Static helpers for form definitions and submissions. LoadForms builds VMForm trees from
        /// server XML into AppEnvironment.FormList, and SaveFormList writes that list to SQLite.
        /// LoadSubmissionHistory fills AppEnvironment.SubmissionList. CreateXMLResults and its Add*
        /// helpers turn a stored response into the ResultForm element that upload requests carry.
        /// </summary>
        public class UserForms
        {
            /// <summary>
            /// Parses Form elements from the XML text and appends one VMForm per form meant for the
            /// current user to AppEnvironment.FormList, which it never clears; ProcessFormsUpdate
            /// clears it and passes one Form element per call. A form is added only after all its
            /// children are read. An exception partway through therefore drops that form, ends the
            /// whole call through the catch below, and leaves forms added earlier in place.
            /// </summary>
            public static void LoadForms(string outerXML)
            {
                // Maps a Main section's ID to its VMSection so sheets can find the section they
                // open as a detail. Keys are boxed longs and Hashtable compares them with Equals,
                // so every lookup converts to long first; a boxed int of the same number would not
                // match. Only Main sections are registered, and the table lives for one call, so
                // links reach only sections in the same XML.
                Hashtable FieldXREF = new Hashtable();
                XmlDocument formXML = new XmlDocument();

                Canvas.Extensions.BackGroundWorker.DoEvents();
                try
                {
                    formXML.LoadXml(outerXML);
                    // Hold the compression settings of the form being read; both are reset to zero
                    // at the start of each Form, so one form's values never carry into the next.
                    int iImageSize = 0;
                    int iImageQuality = 0;

                    // Walks the top-level nodes of the parsed text; anything not named Form, such
                    // as an XML declaration or a comment, is skipped by the name check below.
                    foreach (XmlNode fNode in formXML.ChildNodes)
                    {
                        if (fNode.Name == "Form")
                        {
                                // Section index counter shared by the Main and Collection
                                // branches, so sections get SecIndex values in document order
                                // without collisions: a Main, Collection, Main sequence gets 0, 1
                                // and 2.
                                int j = 0;
                                iImageQuality = 0;
                                iImageSize = 0;
                                // A form is kept when its Username equals the signed-in user
                                // ignoring case, or when the attribute is empty, which makes it
                                // visible to every user. The constructor below reads ID, Name,
                                // Username and ImageID straight from Attributes, so a Form missing
                                // any of them throws and the catch ends the load.
                                if (string.Compare(XmlHook.GetAttributeValue(fNode, "Username"), AppEnvironment.User.CurrentUser, true) == 0 ||
                                    XmlHook.GetAttributeValue(fNode, "Username").Length == 0)
                                {
                                    // Recall defaults to on when RemRecall is absent. When the
                                    // attribute is present, only the exact text "1" turns it on,
                                    // so "0", "true" or an empty value all turn it off.
                                    bool RememberRecall = true;
                                    if (fNode.Attributes["RemRecall"] != null)
                                    {
                                        RememberRecall = (string.Compare(fNode.Attributes["RemRecall"].Value.ToString(), "1") == 0) ? true : false;
                                    }
                                    
                                    VMForm Form = new VMForm(Convert.ToInt64(fNode.Attributes["ID"].Value), 
                                                    Convert.ToString(XmlHook.GetAttributeValue(fNode, "Version")),
                                                    Convert.ToString(fNode.Attributes["Name"].Value),
                                                    RememberRecall,
                                                    Convert.ToString(fNode.Attributes["Username"].Value),
                                                    Parser.GetInt64(fNode.Attributes["ImageID"].Value));
                                    
                                    // The integer from AllowEmail is cast straight to
                                    // FOR_EMAIL_OPTIONS; C# does not check enum casts, so a number
                                    // with no named member is stored as is.
                                    Form.EmailOption = (FOR_EMAIL_OPTIONS)Convert.ToInt32(XmlHook.GetAttributeValue(fNode, "AllowEmail"));
                                    Form.Status = Convert.ToString(fNode.Attributes["Status"].Value);
                                    // Status, ShowMenu, Editable, ParentID and WorkflowId are read
                                    // without null checks, so each Form element must carry these
                                    // attributes.
                                    Form.ShowMenu = Parser.GetBool(fNode.Attributes["ShowMenu"].Value, false);
                                    Form.FormEditable = Convert.ToInt32(fNode.Attributes["Editable"].Value);
                                    Form.ParentID = Convert.ToInt64(fNode.Attributes["ParentID"].Value);
                                    Form.WorkFlowID = Parser.GetInt64(fNode.Attributes["WorkflowId"].Value);
                                    Form.RememberRecallEnabled = RememberRecall;

                                    // Compression settings are optional. Convert.ToInt16 limits
                                    // them to -32768..32767, so a value such as 40000 throws
                                    // OverflowException and the catch ends the load. When the
                                    // attribute is absent, the form keeps whatever VMForm starts
                                    // with.
                                    if (fNode.Attributes["CompressionDimension"] != null)
                                    {
                                        iImageSize = Convert.ToInt16(fNode.Attributes["CompressionDimension"].Value);
                                        Form.FormImageSizeMax = iImageSize;
                                    }

                                    if (fNode.Attributes["CompressionQuality"] != null)
                                    {
                                        iImageQuality = Convert.ToInt16(fNode.Attributes["CompressionQuality"].Value);
                                        Form.FormImageQuality = iImageQuality;
                                    }

                                    if (fNode.Attributes["WorkflowId"] != null)
                                    {
                                        Form.WorkFlowID = Parser.GetInt64(fNode.Attributes["WorkflowId"].Value);
                                    }

                                    // FolderList is created for every form, even one with no
                                    // Folders element, so later code can enumerate it without a
                                    // null check; DepartmentList is only created when a
                                    // Departments element appears.
                                    VMFolders objFolder = null;
                                    Form.FolderList = new List<VMFolders>();

                                    foreach (XmlNode childNode in fNode.ChildNodes)
                                    {
                                        // Attributes is null on text and comment nodes, so the
                                        // extra check passes over child nodes that are not
                                        // elements.
                                        if (childNode.Name.Equals("Folders") && childNode.Attributes != null)
                                        {
                                            foreach (XmlNode innerchildNode in childNode.ChildNodes)
                                            {
                                                if (innerchildNode.Name.Equals("Folder"))
                                                {
                                                    objFolder = new VMFolders();
                                                    // A Folder without an ID gets 0, but Name is read
                                                    // directly and must be present. Each folder also
                                                    // records the parent form's ID, which SaveFormList
                                                    // passes along with the form.
                                                    objFolder.FolderID = innerchildNode.Attributes["ID"] != null ? Parser.GetInt64(innerchildNode.Attributes["ID"].Value) : 0;
                                                    objFolder.FolderName = Parser.GetStr(innerchildNode.Attributes["Name"].Value);
                                                    objFolder.FormID = Convert.ToInt64(fNode.Attributes["ID"].Value);
                                                    Form.FolderList.Add(objFolder);
                                                }
                                            }
                                        }

                                        if (childNode.Name.Equals("Departments") && childNode.Attributes != null)
                                        {
                                            // The list is replaced for each Departments element,
                                            // so if a form carried two, only the departments of
                                            // the last one would remain.
                                            Form.DepartmentList = new List<VMDepartment>();
                                            foreach (XmlNode innerchildNode in childNode.ChildNodes)
                                            {
                                                if (innerchildNode.Name.Equals("Department"))
                                                {
                                                    Form.DepartmentList.Add(new VMDepartment(Parser.GetInt64(innerchildNode.Attributes["ID"].Value), Parser.GetStr(innerchildNode.Attributes["Name"].Value)));
                                                }
                                            }
                                        }

                                        // Section Type is compared as text with the integer value
                                        // of the enum member, so only the exact digits match. A
                                        // padded value, such as one with a leading zero or
                                        // surrounding spaces, falls through both branches and the
                                        // section is ignored.
                                        if (childNode.Name.Equals("Section"))
                                        {
                                            if (childNode.Attributes["Type"].Value.Equals(Parser.GetInt(SECTION_TYPE.Main).ToString()))
                                            {
                                                // Main sections hold the detail pages that Multiple
                                                // sheets point to; each is stored in FieldXREF after
                                                // its sheets are read.
                                                VMSection Section = new VMSection(Parser.GetInt64(childNode.Attributes["ID"].Value),
                                                    Convert.ToInt64(fNode.Attributes["ID"].Value),
                                                    j,
                                                    (SECTION_TYPE)Parser.GetInt(childNode.Attributes["Type"].Value),
                                                    Parser.GetStr(childNode.Attributes["Name"].Value));
                                                j++;

                                                // m numbers the sheets of this section in order. k
                                                // numbers sheet-level conditions across all sheets
                                                // of the section, not per sheet: with two sheets
                                                // holding two conditions and one condition,
                                                // CondIndex runs 0, 1, then 2.
                                                int m = 0;
                                                int k = 0;

                                                foreach (XmlNode innerchildNode in childNode.ChildNodes)
                                                {
                                                    if (childNode.Name.Equals("Section"))
                                                    {
                                                        // Each child of a Main section becomes a VMSheet
                                                        // indexed by m; its ID, MultiSec, Type and Name
                                                        // attributes must all be present.
                                                        VMSheet Sheet = new VMSheet(Convert.ToInt64(innerchildNode.Attributes["ID"].Value),
                                                        Convert.ToInt64(fNode.Attributes["ID"].Value),
                                                        Convert.ToInt64(childNode.Attributes["ID"].Value),
                                                        Parser.GetInt64(innerchildNode.Attributes["MultiSec"].Value),
                                                        m,
                                                        (SHEET_TYPE)Convert.ToInt32(innerchildNode.Attributes["Type"].Value),
                                                        0,
                                                        Convert.ToString(innerchildNode.Attributes["Name"].Value));
                                                        m++;
                                                        // AllowDuplicate, DisplayEntryID and Style must
                                                        // exist as attributes, because .Value is read before
                                                        // the empty check; an empty value keeps the sheet's
                                                        // default. Convert.ToBoolean accepts only true or
                                                        // false text, in any case, so "1" throws
                                                        // FormatException and ends the load.
                                                        if (!String.IsNullOrEmpty(innerchildNode.Attributes["AllowDuplicate"].Value))
                                                        {
                                                            Sheet.AllowDuplicates = Convert.ToBoolean(innerchildNode.Attributes["AllowDuplicate"].Value);
                                                        }
                                                        if (!String.IsNullOrEmpty(innerchildNode.Attributes["DisplayEntryID"].Value))
                                                        {
                                                            Sheet.DisplayEntryID = Convert.ToInt64(innerchildNode.Attributes["DisplayEntryID"].Value);
                                                        }
                                                        if (!String.IsNullOrEmpty(innerchildNode.Attributes["Style"].Value))
                                                        {
                                                            Sheet.SheetStyle = Convert.ToInt32(innerchildNode.Attributes["Style"].Value);
                                                        }
                                                        // i gives entries their position in the sheet. n
                                                        // numbers entry-level conditions across the whole
                                                        // sheet rather than per entry, unlike the Collection
                                                        // branch, which restarts at zero for each entry.
                                                        // entryGrps carries group state from one entry to
                                                        // the next within this sheet.
                                                        int i = 0;
                                                        int n = 0;
                                                        EntryGroup entryGrps = new EntryGroup();
                                                        foreach (XmlNode cNode in innerchildNode.ChildNodes)
                                                        {
                                                            switch (cNode.Name)
                                                            {
                                                                case "Entry":
                                                                    {
                                                                        // ID, Label, Type, Default, Min, Max, Length and
                                                                        // Required are all read straight from Attributes;
                                                                        // only ReceiptLabel and Mask go through XmlHook.
                                                                        VMEntry Entry = new VMEntry(
                                                                            Parser.GetInt64(cNode.Attributes["ID"].Value), 
                                                                            Parser.GetStr(cNode.Attributes["Label"].Value),
                                                                            (ENTRY_TYPE)Parser.GetInt(cNode.Attributes["Type"].Value),
                                                                            Parser.GetStr(cNode.Attributes["Default"].Value),
                                                                            Parser.GetStr(cNode.Attributes["Min"].Value), 
                                                                            Parser.GetStr(cNode.Attributes["Max"].Value),
                                                                            Parser.GetInt(cNode.Attributes["Length"].Value), 
                                                                            Parser.GetBool(cNode.Attributes["Required"].Value, false), 
                                                                            Parser.GetStr(XmlHook.GetAttributeValue(cNode, "ReceiptLabel")),
                                                                            Parser.GetStr(XmlHook.GetAttributeValue(cNode, "Mask")));

                                                                        // Only Entry nodes advance the index, so sheet-level
                                                                        // Condition nodes between entries leave no gaps:
                                                                        // entries at child positions 0, 2 and 3 get indexes
                                                                        // 0, 1 and 2.
                                                                        Entry.Index = i;
                                                                        i++;

                                                                        Entry.ListID = Parser.GetInt64(XmlHook.GetAttributeValue(cNode, "RefDataID"));
                                                                        Entry.ListColumn = XmlHook.GetAttributeValue(cNode, "RefDataCol");
                                                                        Entry.ParentEntryID = Parser.GetInt64(XmlHook.GetAttributeValue(cNode, "RefEntryID"));
                                                                        // Convert.ToBoolean accepts only true or false text,
                                                                        // in any case and with surrounding spaces; "1" or an
                                                                        // empty string throws FormatException. The
                                                                        // Collection branch reads the same attributes
                                                                        // through Parser.GetBool with a false default
                                                                        // instead.
                                                                        Entry.IsReadOnly = Convert.ToBoolean(XmlHook.GetAttributeValue(cNode,"ReadOnly"));
                                                                        Entry.IsVisible = Convert.ToBoolean(XmlHook.GetAttributeValue(cNode, "Visible"));
                                                                        Entry.Style = Parser.GetInt(XmlHook.GetAttributeValue(cNode, "Style"));

                                                                        // Group info is set while a style-10 barcode is
                                                                        // still typed Barcode, because the retype to Photo
                                                                        // comes after this call; moving the retype above it
                                                                        // would change what SetGroupInfo sees.
                                                                        EntryGroup.SetGroupInfo(Entry, ref entryGrps);
                                                                        
                                                                        // determine entry type based on entry 
                                                                        if (Entry.Type == ENTRY_TYPE.Barcode && Entry.Style == 10) //photo type
                                                                        {
                                                                            Entry.Type = ENTRY_TYPE.Photo;
                                                                        }

                                                                        Entry.ReceiptLabel = XmlHook.GetAttributeValue(cNode, "ReceiptLabel");

                                                                        // These calculated types need the SourceEntryId
                                                                        // attribute, which is read directly; an entry of one
                                                                        // of these types without it throws and ends the
                                                                        // load.
                                                                        if (Entry.Type == ENTRY_TYPE.Summation || Entry.Type == ENTRY_TYPE.IfThen || Entry.Type == ENTRY_TYPE.GPSDistance)
                                                                        {
                                                                            Entry.SummationSourceEntryID = Parser.GetInt64(cNode.Attributes["SourceEntryId"].Value);
                                                                        }
                                                                        if (Entry.Type == ENTRY_TYPE.City)
                                                                        {
                                                                            Entry.IsCityCalculatedType = true;
                                                                        }
                                                                        if (Entry.Type == ENTRY_TYPE.State)
                                                                        {
                                                                            Entry.IsStateCalculatedType = true;
                                                                        }
                                                                        if (Entry.Type == ENTRY_TYPE.ZipCode)
                                                                        {
                                                                            Entry.IsZipCodeCalculatedType = true;
                                                                        }
                                                                        // An entry's own children add choice values,
                                                                        // arithmetic operators and visibility conditions;
                                                                        // other child names are ignored.
                                                                        foreach (XmlNode entryChildNode in cNode.ChildNodes)
                                                                        {
                                                                            switch (entryChildNode.Name)
                                                                            {
                                                                                case "Value":
                                                                                    VMEntryValue EntryValue = new VMEntryValue(Parser.GetStr(entryChildNode.Attributes["Value"].Value));
                                                                                    EntryValue.ValueEntryID = Entry.ID;
                                                                                    Entry.ValueList.Add(EntryValue);
                                                                                    break;
                                                                                // An Operator is an Operation when its Value holds
                                                                                // non-space text and a Condition otherwise: Value
                                                                                // "5" gives Operation, while Value "  " gives
                                                                                // Condition. In this branch the Value attribute must
                                                                                // exist, since Trim is called on it directly.
                                                                                case "Operator":
                                                                                    ENTRY_OPERATION_TYPE operationType = ENTRY_OPERATION_TYPE.Condition;
                                                                                    if (entryChildNode.Attributes["Value"].Value.Trim().Length > 0)
                                                                                    {
                                                                                        operationType = ENTRY_OPERATION_TYPE.Operation;
                                                                                    }
                                                                                    VMEntryOperation EntryOperation = new VMEntryOperation(
                                                                                        (OPERATIONS)Convert.ToInt64(entryChildNode.Attributes["OperationId"].Value),
                                                                                        operationType,
                                                                                        Convert.ToInt64(entryChildNode.Attributes["EntryId"].Value),
                                                                                        Parser.GetValue(entryChildNode.Attributes["Value"].Value));
                                                                                    Entry.OperationList.Add(EntryOperation);
                                                                                    break;
                                                                                case "Condition":
                                                                                    VMCondition EntryCondition = new VMCondition(
                                                                                        (CONDITIONS)Convert.ToInt64(XmlHook.GetAttributeValue(entryChildNode, "ConditionId")),
                                                                                        (CONDITION_OPERATORS)Convert.ToInt32(XmlHook.GetAttributeValue(entryChildNode, "Operator")),
                                                                                        Parser.GetInt64(XmlHook.GetAttributeValue(entryChildNode, "EntryId")),
                                                                                        Parser.GetStr(XmlHook.GetAttributeValue(entryChildNode, "Value")));
                                                                                    // n is not reset per entry here, so CondIndex
                                                                                    // numbers conditions across every entry in the
                                                                                    // sheet: two conditions on the first entry and one
                                                                                    // on the second get 0, 1 and 2.
                                                                                    EntryCondition.CondIndex = n;
                                                                                    EntryCondition.EntryID = Entry.ID;
                                                                                    EntryCondition.CondFormId = Form.ID;
                                                                                    
                                                                                    Entry.ConditionList.Add(EntryCondition);
                                                                                    n++;
                                                                                    break;
                                                                                    
                                                                            }
                                                                        }

                                                                        // The entry joins the sheet only after its values,
                                                                        // operators and conditions have been read.
                                                                        Sheet.EntryList.Add(Entry);
                                                                        break;
                                                                    }
                                                                // A Condition directly under a sheet belongs to the
                                                                // sheet rather than to an entry. It is tagged with
                                                                // the sheet and form IDs and indexed with k, which
                                                                // spans all sheets of this Main section.
                                                                case "Condition":
                                                                    VMCondition Condition = new VMCondition(
                                                                        (CONDITIONS)Convert.ToInt64(XmlHook.GetAttributeValue(cNode, "ConditionId")),
                                                                        (CONDITION_OPERATORS)Convert.ToInt32(XmlHook.GetAttributeValue(cNode, "Operator")),
                                                                        Convert.ToInt64(XmlHook.GetAttributeValue(cNode, "EntryId")),
                                                                        Parser.GetStr(XmlHook.GetAttributeValue(cNode, "Value")));
                                                                    Condition.CondIndex = k;
                                                                    Condition.SheetID = Sheet.SheetID;
                                                                    Condition.CondFormId = Form.ID;
                                                                    k++;
                                                                    Sheet.ConditionList.Add(Condition);
                                                                    break;
                                                            }
                                                        }
                                                        Section.SheetList.Add(Sheet);
                                                    }
                                                }

                                                // A Main section is registered only after all its
                                                // sheets are read, and only in this call's
                                                // FieldXREF.
                                                Form.SectionList.Add(Section);
                                                FieldXREF[Convert.ToInt64(Section.ID)] = Section;
                                            }
                                            // This is a separate test rather than an else, so a
                                            // section whose Type matches neither member is skipped
                                            // entirely.
                                            if (childNode.Attributes["Type"].Value.Equals(Parser.GetInt(SECTION_TYPE.Collection).ToString()))
                                            {
                                                VMSection Section = new VMSection(Parser.GetInt64(childNode.Attributes["ID"].Value),
                                                    Convert.ToInt64(fNode.Attributes["ID"].Value),
                                                    j,
                                                    (SECTION_TYPE) Parser.GetInt(childNode.Attributes["Type"]),
                                                    Parser.GetStr(childNode.Attributes["Name"].Value));
                                                j++;

                                                // Here k numbers sheets, while n, declared per sheet
                                                // below, numbers the sheet-level conditions.
                                                int k = 0;
                                                foreach (XmlNode innerchildNode in childNode.ChildNodes)
                                                {
                                                       // Every child node of a Collection section is read
                                                       // as a sheet, with no name check, so such a section
                                                       // may contain only sheet elements; a comment or text
                                                       // node would throw on its missing attributes.
                                                       VMSheet Sheet = new VMSheet(Convert.ToInt64(innerchildNode.Attributes["ID"].Value),
                                                        Convert.ToInt64(fNode.Attributes["ID"].Value),
                                                        Convert.ToInt64(childNode.Attributes["ID"].Value),
                                                        Parser.GetInt64(innerchildNode.Attributes["MultiSec"].Value),
                                                        k,
                                                        (SHEET_TYPE)Convert.ToInt32(innerchildNode.Attributes["Type"].Value),
                                                        0,
                                                        Parser.GetStr(innerchildNode.Attributes["Name"].Value));
                                                        k++;
                                                        // AllowDuplicate must exist as an attribute, but
                                                        // Parser.GetBool reads its text with a false
                                                        // default. DisplayEntryID and Style are optional in
                                                        // this branch, unlike in Main sections.
                                                        if (!String.IsNullOrEmpty(innerchildNode.Attributes["AllowDuplicate"].Value))
                                                        {
                                                            Sheet.AllowDuplicates = Parser.GetBool(innerchildNode.Attributes["AllowDuplicate"].Value, false);
                                                        }
                                                        if (innerchildNode.Attributes["DisplayEntryID"] != null)
                                                        {
                                                            Sheet.DisplayEntryID = Parser.GetInt64(innerchildNode.Attributes["DisplayEntryID"].Value);
                                                        }
                                                        if (innerchildNode.Attributes["Style"] != null)
                                                        {
                                                            Sheet.SheetStyle = Parser.GetInt(innerchildNode.Attributes["Style"].Value);
                                                        }
                                                        // Links the sheet to its detail section now, when
                                                        // that Main section was read earlier in the same
                                                        // XML. The Hashtable indexer returns null for a
                                                        // missing key instead of throwing, so an ID of 0, or
                                                        // one not yet seen, just leaves MultiSection unset.
                                                        if (FieldXREF[Convert.ToInt64(Sheet.MultiSectionID)] != null)
                                                        {
                                                            Sheet.MultiSection = (VMSection) FieldXREF[Convert.ToInt64(Sheet.MultiSectionID)];
                                                        }
                                                        
                                                        // Per sheet, i indexes entries, n numbers
                                                        // sheet-level conditions, and entryGrps carries
                                                        // group state between the sheet's entries.
                                                        int i = 0;
                                                        int n = 0;
                                                        EntryGroup entryGrps = new EntryGroup();
                                                        foreach (XmlNode cNode in innerchildNode.ChildNodes)
                                                        {
                                                            switch(cNode.Name)
                                                            {
                                                                case "Entry":   
                                                                    VMEntry Entry = new VMEntry(
                                                                        Parser.GetInt64(cNode.Attributes["ID"].Value), 
                                                                        Parser.GetStr(cNode.Attributes["Label"].Value), 
                                                                        (ENTRY_TYPE)Parser.GetInt(cNode.Attributes["Type"].Value), 
                                                                        Parser.GetStr(cNode.Attributes["Default"].Value), 
                                                                        Parser.GetStr(cNode.Attributes["Min"].Value), 
                                                                        Parser.GetStr(cNode.Attributes["Max"].Value), 
                                                                        Parser.GetInt(cNode.Attributes["Length"].Value), 
                                                                        Parser.GetBool(cNode.Attributes["Required"].Value, false), 
                                                                        Parser.GetStr(XmlHook.GetAttributeValue(cNode, "ReceiptLabel")),
                                                                        Parser.GetStr(XmlHook.GetAttributeValue(cNode, "Mask")));
                                                                    // Entry.Index is taken before i is incremented
                                                                    // below, so entries are numbered 0, 1, 2 in the
                                                                    // order of Entry nodes.
                                                                    Entry.Index = i;
                                                                    Entry.ListID = Parser.GetInt64(XmlHook.GetAttributeValue(cNode, "RefDataID"));
                                                                    Entry.ListColumn = XmlHook.GetAttributeValue(cNode, "RefDataCol");
                                                                    Entry.ParentEntryID = Parser.GetInt64(XmlHook.GetAttributeValue(cNode, "RefEntryID"));
                                                                    Entry.IsReadOnly = Parser.GetBool(XmlHook.GetAttributeValue(cNode,"ReadOnly"),false);
                                                                    Entry.IsVisible = Parser.GetBool(XmlHook.GetAttributeValue(cNode, "Visible"),false);
                                                                    Entry.Style = Parser.GetInt(XmlHook.GetAttributeValue(cNode, "Style"));

                                                                    EntryGroup.SetGroupInfo(Entry, ref entryGrps);
                                                                    
                                                                    // determine entry type based on entry 
                                                                    if (Entry.Type == ENTRY_TYPE.Barcode && Entry.Style == 10) //photo type
                                                                    {
                                                                        Entry.Type = ENTRY_TYPE.Photo;
                                                                    }

                                                                    i++;

                                                                    if (Entry.Type == ENTRY_TYPE.Summation) 
                                                                    {
                                                                        Entry.SummationSourceEntryID = (long) Parser.GetInt(cNode.Attributes["SourceEntryId"].Value);
                                                                    }

                                                                    // SourceEntryId is required for Summation, IfThen
                                                                    // and GPSDistance entries. GPS entries must carry
                                                                    // GPSAccuracy, GPSTimeout and GPSAccuracyRequired;
                                                                    // these GPS settings are read only in Collection
                                                                    // sections.
                                                                    switch (Entry.Type)
                                                                    {
                                                                        case ENTRY_TYPE.Summation:
                                                                        case ENTRY_TYPE.IfThen:
                                                                        case ENTRY_TYPE.GPSDistance:
                                                                            Entry.SummationSourceEntryID = Parser.GetInt64(cNode.Attributes["SourceEntryId"].Value);
                                                                            break;
                                                                        case ENTRY_TYPE.GPS:
                                                                            Entry.GPSAccuracy = Parser.GetInt(cNode.Attributes["GPSAccuracy"].Value);
                                                                            Entry.GPSTimeout = Parser.GetInt(cNode.Attributes["GPSTimeout"].Value);
                                                                            Entry.GPSReq = Parser.GetBool(cNode.Attributes["GPSAccuracyRequired"].Value, false);
                                                                            break;
                                                                    }

                                                                    if (Entry.Type == ENTRY_TYPE.City)
                                                                    {
                                                                        Entry.IsCityCalculatedType = true;
                                                                    }
                                                                    if (Entry.Type == ENTRY_TYPE.State)
                                                                    {
                                                                        Entry.IsStateCalculatedType = true;
                                                                    }
                                                                    if (Entry.Type == ENTRY_TYPE.ZipCode)
                                                                    {
                                                                        Entry.IsZipCodeCalculatedType = true;
                                                                    }

                                                                    // entryCondIndex numbers conditions within a single entry. It
                                                                    // restarts at zero for each entry.
                                                                    int entryCondIndex=0;
                                                                    foreach (XmlNode entryChildNode in cNode.ChildNodes)
                                                                    {
                                                                        switch(entryChildNode.Name)
                                                                        {
                                                                            case "Value":
                                                                                VMEntryValue EntryValue = new VMEntryValue(
                                                                                    Parser.GetStr(entryChildNode.Attributes["Value"].Value));
                                                                                EntryValue.ValueEntryID = Entry.ID;
                                                                                Entry.ValueList.Add(EntryValue);

                                                                                break;
                                                                            case "Operator":


                                                                                ENTRY_OPERATION_TYPE operationType = ENTRY_OPERATION_TYPE.Condition;

                                                                                // A missing or blank Value makes the operator a
                                                                                // Condition, while text such as "5" makes it an
                                                                                // Operation.
                                                                                if (entryChildNode.Attributes["Value"] != null)
                                                                                {
                                                                                    if (entryChildNode.Attributes["Value"].Value.Trim().Length > 0)
                                                                                    {
                                                                                        operationType = ENTRY_OPERATION_TYPE.Operation;
                                                                                    }
                                                                                }

                                                                                VMEntryOperation EntryOperation = new VMEntryOperation(
                                                                                    (OPERATIONS)Convert.ToInt64(entryChildNode.Attributes["OperationId"].Value),
                                                                                    operationType,
                                                                                    Convert.ToInt64(entryChildNode.Attributes["EntryId"].Value),
                                                                                    Parser.GetValue(entryChildNode.Attributes["Value"].Value));
                                                                                Entry.OperationList.Add(EntryOperation);

                                                                                break;
                                                                            // Each entry-level condition records the owning
                                                                            // entry's ID and the form's ID, besides its own
                                                                            // ConditionId, Operator, EntryId and Value.
                                                                            case "Condition":
                                                                                VMCondition EntryCondition = new VMCondition(
                                                                                    (CONDITIONS)Convert.ToInt64(XmlHook.GetAttributeValue(entryChildNode, "ConditionId")),
                                                                                    (CONDITION_OPERATORS)Convert.ToInt32(XmlHook.GetAttributeValue(entryChildNode, "Operator")),
                                                                                    Parser.GetInt64(XmlHook.GetAttributeValue(entryChildNode, "EntryId")),
                                                                                    Parser.GetStr(XmlHook.GetAttributeValue(entryChildNode, "Value")));
                                                                                EntryCondition.CondIndex = entryCondIndex;
                                                                                EntryCondition.EntryID = Entry.ID;
                                                                                EntryCondition.CondFormId = Form.ID;
                                                                                
                                                                                Entry.ConditionList.Add(EntryCondition);

                                                                                entryCondIndex++;
                                                                                break;
                                                                        }
                                                                    }

                                                                    Sheet.EntryList.Add(Entry);
                                                                    break;
                                                                // Sheet-level conditions in a Collection sheet are
                                                                // numbered per sheet by n, which starts at zero for
                                                                // every sheet; in Main sections k spans the whole
                                                                // section.
                                                                case "Condition":
                                                                    VMCondition Condition = new VMCondition(
                                                                        (CONDITIONS)Convert.ToInt64(XmlHook.GetAttributeValue(cNode, "ConditionId")),
                                                                        (CONDITION_OPERATORS)Convert.ToInt32(XmlHook.GetAttributeValue(cNode, "Operator")),
                                                                        Convert.ToInt64(XmlHook.GetAttributeValue(cNode, "EntryId")),
                                                                        Parser.GetStr(XmlHook.GetAttributeValue(cNode, "Value")));
                                                                    Condition.CondIndex = n;
                                                                    Condition.SheetID = Sheet.SheetID;
                                                                    Condition.CondFormId = Form.ID;
                                                                    n++;
                                                                    Sheet.ConditionList.Add(Condition);
                                                                    break;
                                                            }
                                                            
                                                        }
                                                        Section.SheetList.Add(Sheet);
                                               }
                                                // Collection sections are added to the form but
                                                // never to FieldXREF, so no sheet can use one as its
                                                // detail section.
                                                Form.SectionList.Add(Section);
                                                
                                            }    
                                        }
                                    }
                                    // Only forms meant for this user reach the global list;
                                    // SaveFormList later writes whatever the list holds.
                                    AppEnvironment.FormList.Add(Form);
                                }
                        }
                    }

                    // Second pass over the Main sections read in this call. Once every Main
                    // section is known, it links their sheets to their detail sections, so the
                    // order of Main sections within the XML no longer matters for them. A
                    // MultiSectionID of 0 or below means the sheet has no detail section.
                    foreach (var key in FieldXREF.Keys)
                    {
                        VMSection Section = (VMSection)FieldXREF[key];
                        foreach (VMSheet Sheet in Section.SheetList)
                        {
                            if (Sheet.MultiSectionID > 0 && FieldXREF[Sheet.MultiSectionID] != null)
                            {
                                Sheet.MultiSection = (VMSection)FieldXREF[Sheet.MultiSectionID];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged. The method returns normally, and FormList keeps
                    // the forms added before the failure.
                    Logging.LogMessage("UserForms", "LoadForms", ex.Message, LOG_LEVEL.ERROR);
                }

            }

            /// <summary>
            /// Writes every form in AppEnvironment.FormList inside one SQLite transaction. A form
            /// that already has dispatch items or stored data only gets its header, departments and
            /// folders updated; its sections, sheets and entries stay as stored. Any other form is
            /// saved with its whole tree, parent before child. Any exception rolls back every form,
            /// is logged and shows a message box; nothing is rethrown.
            /// </summary>
            public static void SaveFormList()
            {
                using (SQLiteTransaction tr = CanvasDAL.BaseRepository.CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    try
                    {
                        foreach (VMForm f in AppEnvironment.FormList)
                        {
                            // The || evaluates left to right, so GetFormData is only queried when
                            // the form has no dispatch items.
                            if(ResponseManager.FormHasDispatchCount(f.ID) || VMForm.GetFormData(f.ID) != null)
                            {
                                // Version is a string and goes through Convert.ToInt32, so a
                                // retired form carried as "-4" is stored as -4. Booleans such as
                                // ShowMenu become 0 or 1 through Convert.ToInt16.
                                f.Update(f.ID, Convert.ToInt32(f.Version), f.Name, Parser.GetInt(f.EmailOption), f.FormUserName, f.ImageID, f.Status, Convert.ToInt16(f.ShowMenu), f.FormEditable, f.ParentID, Convert.ToInt64(f.WorkFlowID), f.RememberRecallEnabled, f.FormImageSizeMax, f.FormImageQuality, f.DepartmentList, f.FolderList);
                            }
                            else
                            {
                                f.Save(f.ID, Convert.ToInt32(f.Version), f.Name, Parser.GetInt(f.EmailOption), f.FormUserName, f.ImageID, f.Status, Convert.ToInt16(f.ShowMenu), f.FormEditable, f.ParentID, Convert.ToInt64(f.WorkFlowID), f.RememberRecallEnabled, f.FormImageSizeMax, f.FormImageQuality, f.DepartmentList, f.FolderList);

                                // Saved top-down: the form, then each section, its sheets, and
                                // each sheet's entries, all within the same transaction.
                                foreach (VMSection section in f.SectionList)
                                {
                                    section.Save(section.ID, section.SecFormID, section.SecIndex, section.SecTypeID, section.Name);
                                    foreach (VMSheet sheet in section.SheetList)
                                    {
                                        sheet.Save();
                                        foreach (VMEntry entry in sheet.EntryList)
                                        {
                                            // Booleans and IDs are narrowed to int through
                                            // Parser.GetInt and Style is passed as text. The
                                            // entry's values, conditions and operations are handed
                                            // over with it in the same call.
                                            entry.Save(entry.ID, f.ID, sheet.SheetID, Parser.GetInt(entry.Type), entry.Label, entry.Index, entry.Minimum, entry.Maximum, entry.Length, entry.Mask, Parser.GetInt(entry.IsReadOnly), entry._strDefault,
                                                Parser.GetInt(entry.Required), Parser.GetStr(entry.Style), entry.ReceiptLabel, Parser.GetInt(entry.IsVisible), Parser.GetInt(entry.SummationSourceEntryID), Parser.GetInt(entry.ListID),
                                                entry.ListColumn, Parser.GetInt(entry.ParentEntryID), Parser.GetInt(entry.GPSReq), entry.GPSAccuracy, entry.GPSTimeout, entry.GroupID, entry.GroupType, entry.AddressEntryType,
                                                entry.ValueList, entry.ConditionList, entry.OperationList);

                                        }
                                    }
                                }
                            }
                        }

                        // Commit runs only after every form succeeds, so a failure on the last
                        // form still undoes the first.
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback happens before the log entry and the dialog, so the database is
                        // back in its prior state while the message is shown.
                        tr.Rollback();
                        Logging.LogMessage("UserForms", "SaveFormList", ex.Message, LOG_LEVEL.ERROR);
                        MessageBox.Show("Database synchronization failed for user forms.");
                    }
                }
            }

            

            /// <summary>
            /// Appends one VMSubmissionHistory per Sub node to AppEnvironment.SubmissionList
            /// without clearing the list first, so clearing between pages is up to the caller. A
            /// failure on any node is logged and stops the rest, keeping the entries added before
            /// it.
            /// </summary>
            public static void LoadSubmissionHistory(XmlNodeList submissions)
            {

                try
                {
                    VMSubmissionHistory s;
                    foreach (XmlNode Node in submissions)
                    {
                       
                        s = null;
                        // GUID, FormID, FormName, Num, Name, Date, CanView and CanEdit must all be
                        // present, as they are read without null checks.
                        s = new VMSubmissionHistory(Parser.GetStr(Node.Attributes["GUID"].Value), Parser.GetInt64(Node.Attributes["FormID"].Value), Convert.ToString(Node.Attributes["FormName"].Value),
                                                    Node.Attributes["Num"].Value, Parser.GetStr(Node.Attributes["Name"].Value), Parser.GetStr(Node.Attributes["Date"].Value), Parser.GetBool(Node.Attributes["CanView"],false), Parser.GetBool(Node.Attributes["CanEdit"],false));

                        // Version is optional and keeps the constructor's value when absent.
                        if(Node.Attributes["Version"] != null)
                        {
                            s.Version = Parser.GetInt(Node.Attributes["Version"].Value);
                        }
                        if (!String.IsNullOrEmpty(Node.Attributes["FormID"].Value))
                        {
                            s.FormID = Convert.ToInt64(Node.Attributes["FormID"].Value);
                        }
                        // CanEdit and CanView are set again from the attribute text through
                        // Convert.ToBoolean, which accepts only true or false in any case; "1"
                        // throws and ends the loop through the catch.
                        s.CanEdit = Convert.ToBoolean(Node.Attributes["CanEdit"].Value);
                        s.CanView = Convert.ToBoolean(Node.Attributes["CanView"].Value);
                        s.Num = Node.Attributes["Num"].Value;
                        s.SubmTimeAgo = Extensions.UI_Common.GetTimeLabel(Node.Attributes["Date"].Value, new System.Globalization.CultureInfo("en-US"));
                        // UserFullName is read, and is then required, only when the history covers
                        // all users.
                        if (VMSubmissionHistory.AllUsers)
                            s.SubmBy = Node.Attributes["UserFullName"].Value;
                        AppEnvironment.SubmissionList.Add(s);
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogMessage("UserForms", "LoadSubmissionHistory", ex.Message, LOG_LEVEL.ERROR);
                }
            }


            /// <summary>
            /// Builds the ResultForm element sent for a response: header attributes from the
            /// response and the signed-in user, then one Response child per answered entry from
            /// AddResponseDetails. Returns the element's OuterXml, or the text "false" if anything
            /// throws; CreateUploadRequests passes the result straight to LoadXml.
            /// </summary>
            public static string CreateXMLResults(ResponseViewModel response)
            {
                string strXML;
                try
                {

                    XmlDocument doc = new XmlDocument();

                    XmlNode ResultForm = doc.CreateNode(XmlNodeType.Element, "", "ResultForm", "");

                    // ResponseDT must match MM/dd/yyyy HH:mm:ss exactly under the invariant
                    // culture; a single-digit month or a missing seconds part throws
                    // FormatException, which is caught below.
                    DateTime dtResponse = DateTime.ParseExact(response.ResponseDT, @"MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    // Converts ticks to whole seconds since the Unix epoch. The constant is
                    // DateTime's tick count at that epoch and a tick is 100 ns, so dividing by
                    // 10,000 gives milliseconds and then by 1,000 gives seconds. A time
                    // 15,000,000,000 ticks past the epoch gives 1,500,000 ms and then 1,500.
                    // Integer division drops fractions, and the parsed time carries no offset, so
                    // its clock value is counted as is.
                    long epoch = ((dtResponse.Ticks - 621355968000000000) / 10000) / 1000;

                    ResultForm.Attributes.Append(doc.NewAtribute("DateTime", epoch.ToString()));
                    ResultForm.Attributes.Append(doc.NewAtribute("FormID", response.ResponseFormID.ToString()));
                    ResultForm.Attributes.Append(doc.NewAtribute("Username", AppEnvironment.User.Username));
                    ResultForm.Attributes.Append(doc.NewAtribute("Device", AppEnvironment.Device));
                    
                    // Addresses are comma-separated. Empty pieces are dropped but spaces are not
                    // trimmed, so "x,,y" yields two Email elements and "x, y" yields "x" and " y".
                    if (response.ResponseEmailAddress != null)
                    {
                        XmlNode Emails = doc.CreateNode(XmlNodeType.Element, "", "EmailAddresses", "");

                        string[] emails = response.ResponseEmailAddress.Split(new char[] { ',' },
                                          StringSplitOptions.RemoveEmptyEntries);

                        foreach (string s in emails)
                        {
                            XmlNode Email = doc.CreateNode(XmlNodeType.Element, "", "Email", "");
                            Email.Attributes.Append(doc.NewAtribute("Address", s));
                            Emails.AppendChild(Email);
                        }

                        ResultForm.AppendChild(Emails);
                    }
                   
                    // DepartmentID is only written for a positive ID. DispatchItemID below is
                    // always written, and left empty for a zero or negative ID.
                    if (response.ResponseDeptID > 0)
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("DepartmentID", response.ResponseDeptID.ToString()));
                    }

                    ResultForm.Attributes.Append(doc.NewAtribute("DispatchItemID", (response.ResponseDispatchID > 0) ? response.ResponseDispatchID.ToString() : string.Empty));

                    // An edit carries the master GUID as GUID, its own local ID as EditGUID, and
                    // Edit 1. A new submission sends its own ID as GUID with Edit 0.
                    // CreateUploadRequests fills an empty GUID with a fresh one before sending.
                    if (!string.IsNullOrEmpty(response.ResponseMasterGUID))
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("GUID", response.ResponseMasterGUID));
                        ResultForm.Attributes.Append(doc.NewAtribute("EditGUID", response.ResponseID));
                        ResultForm.Attributes.Append(doc.NewAtribute("Edit", "1"));
                    }
                    else
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("GUID", response.ResponseID));
                        ResultForm.Attributes.Append(doc.NewAtribute("Edit", "0"));
                    }

                    
                    // WorkflowId is always written, even when it is 0. HandoffId is written empty
                    // when there is no positive handoff ID.
                    ResultForm.Attributes.Append(doc.NewAtribute("WorkflowId", response.ResponseWorkFlowID.ToString()));

                    if (response.ResponseHandOffID > 0)
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffId", Convert.ToString(response.ResponseHandOffID)));
                    }
                    else
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffId", ""));
                    }
                    ResultForm.Attributes.Append(doc.NewAtribute("HandoffEmail", response.ResponseHandOffEmail));
                    ResultForm.Attributes.Append(doc.NewAtribute("HandoffUserId", Parser.GetStr(response.ResponseHandOffUserID)));
                    // HandoffRejected is sent as the text true or false, and the rejection note
                    // and name are only included when it is true.
                    string rejectStatus = "false";

                    if (Parser.GetBool(response.ResponseHandOffRejected, false))
                    {
                        rejectStatus = "true";
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffRejected", rejectStatus));
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffRejectedNote", response.ResponseHandOffRejectNote));
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffRejectedName", response.ResponseHandOffRejectName));
                    }
                    else
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("HandoffRejected", rejectStatus));
                    }
                    // Building the XML writes back into the response: ResponseHandOffRejected is
                    // overwritten with Parser.GetInt of the true or false text chosen above.
                    response.ResponseHandOffRejected = Parser.GetInt(rejectStatus);

                    // AdminEdit is only added when Helper reports an admin edit; otherwise the
                    // attribute is omitted rather than sent as False.
                    if (Helper.IsAdminEdit())
                    {
                        ResultForm.Attributes.Append(doc.NewAtribute("AdminEdit", "True"));
                    }

                    // The Response children are created through responseNode.OwnerDocument, which
                    // is doc, so they belong to the same document as ResultForm.
                    AddResponseDetails(response, ResultForm);
                    
                    doc.AppendChild(ResultForm);

                    strXML = ResultForm.OuterXml;
                }
                catch (Exception ex)
                {
                    // The exception is logged with its details, and the literal "false" is
                    // returned in place of XML.
                    Logging.LogException("UserForms", "CreateXMLResults", ex);
                    strXML = "false";
                }

                return strXML;

            }

            #region Save WorkFlow Methods

            /// <summary>
            /// Saves work flow and all important information in local DB
            /// </summary>
            /// <param name="vmWorkFlow"></param>
            public static void SaveCompleteWorkFlow(VMWorkFlow vmWorkFlow)
            {
                // Saves a workflow definition with its handoffs and each handoff's email
                // recipients. Handoffs are saved under the workflow's FlowID, and emails under
                // both the handoff ID and the FlowID, so both IDs must be set before this call.
                using (SQLiteTransaction tr = CanvasDAL.BaseRepository.CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    try
                    {
                        // The workflow, its handoffs and their emails save in one transaction. Any
                        // exception rolls back everything and goes on to ProcessWorkFlow, which logs it.
                        vmWorkFlow.Save();

                        // A null or empty handoff list saves only the workflow row. Likewise, a
                        // handoff with no emails, such as one whose recipient was given through
                        // EmailEntryID, saves no email rows.
                        if (vmWorkFlow.ListOfHandoffs != null && vmWorkFlow.ListOfHandoffs.Count > 0)
                        {
                            foreach(VMHandOff handoff in vmWorkFlow.ListOfHandoffs)
                            {                            
                                handoff.Save(vmWorkFlow.FlowID, handoff);

                                if (handoff.ListOfEmails != null && handoff.ListOfEmails.Count > 0)
                                {
                                    foreach (VMHandOffEmail email in handoff.ListOfEmails)
                                    {
                                        email.Save(handoff.ID, vmWorkFlow.FlowID, email);
                                    }
                                }
                            }
                        }

                        tr.Commit();

                        Logging.LogMessage("UserForms.cs", "SaveCompleteWorkFlow", "Workflow definition saved on device", LOG_LEVEL.ERROR);
                    }
                    catch
                    {
                        // Rollback undoes the partial save, then the bare throw passes the
                        // original exception, with its stack trace, up to ProcessWorkFlow.
                        tr.Rollback();
                        throw;
                    }
                }
            }


            #endregion

            #region Add Response Methods

            /// <summary>
            /// Starts serialization from the Collection sections only; Main sections are reached
            /// only as detail sections of Multiple sheets. The form comes from VMForm.GetFormData
            /// by the response's form ID; a null result throws in the loop, and CreateXMLResults
            /// then returns "false".
            /// </summary>
            private static void AddResponseDetails(ResponseViewModel response, XmlNode responseNode)
            {
                VMForm form = VMForm.GetFormData(response.ResponseFormID);

                foreach (VMSection section in form.SectionList)
                {
                    if (section.Type == SECTION_TYPE.Collection)
                    {
                        AddSectionDetails(form, section, response, responseNode, null);
                    }
                }
            }

            /// <summary>
            /// Passes the same parent row to every sheet, so all entries of a detail section are
            /// matched under that row.
            /// </summary>
            private static void AddSectionDetails(VMForm form, VMSection section, ResponseViewModel response, XmlNode responseNode, ResponseDataViewModel parentData)
            {
                foreach (VMSheet sheet in section.SheetList)
                {
                    AddSheetDetails(form, sheet, response, responseNode, parentData);
                }
            }

            /// <summary>
            /// Multiple sheets list rows, and their first entry is the row key. Each stored value
            /// of it under parentData becomes a Response, followed at once by the responses of the
            /// detail section for that row, through a recursive call; for rows A and B this gives
            /// A, A's details, B, B's details. Other sheets emit one Response per entry that has
            /// data under the parent row.
            /// </summary>
            private static void AddSheetDetails(VMForm form, VMSheet sheet, ResponseViewModel response, XmlNode responseNode, ResponseDataViewModel parentData)
            {

                if (sheet.Type == SHEET_TYPE.Multiple)
                {
                    // A Multiple sheet with no entries throws ArgumentOutOfRangeException here.
                    VMEntry multipleEntry = sheet.EntryList[0]; //this should be the single entry on collection sheets
                    List<ResponseDataViewModel> responseList = response.GetResponseValuesForEntryKeyValue(multipleEntry.ID, parentData);

                    VMSection detailsection = null;
                    // A MultiSectionID of 0 or less means the rows have no detail page, so only
                    // the row values are written.
                    if (sheet.MultiSectionID > 0)
                    {
                        detailsection = FormUtility.FindDetailSection(sheet.MultiSectionID, form);
                    }

                    foreach (ResponseDataViewModel rdvm in responseList)
                    {
                        AddResponseDataDetails(rdvm, responseNode);
                        if (detailsection != null)
                        {
                            AddSectionDetails(form, detailsection, response, responseNode, rdvm);
                        }
                    }
                }
                else
                {
                    foreach (VMEntry entry in sheet.EntryList)
                    {
                        // Top-level sheets pass a null parent ID; inside a detail section, the
                        // row's RespDataID selects the data belonging to that row.
                        string parentDataID = null;
                        
                        if (parentData != null)
                        {
                            parentDataID = parentData.RespDataID;
                        }

                        ResponseDataViewModel rdvm = response.GetResponseObjectForEntryID(entry.ID, parentDataID);   

                        // Entries with no stored data are skipped rather than sent empty.
                        if (rdvm != null)
                        {
                            AddResponseDataDetails(rdvm, responseNode);
                        }
                    }
                }
            }

            /// <summary>
            /// Writes one Response element for a stored value. It carries the entry ID, the value,
            /// an optional content GUID and multi key, the server value and parent IDs, and whether
            /// the value was displayed. Image extras become Extra children with an empty FileName;
            /// extras of other types are left out.
            /// </summary>
            private static void AddResponseDataDetails(ResponseDataViewModel responseData, XmlNode responseNode)
            {
                XmlDocument doc = responseNode.OwnerDocument;

                XmlNode response = doc.CreateNode(XmlNodeType.Element, "", "Response", "");

                response.Attributes.Append(doc.NewAtribute("EntryID", responseData.RespDataEntryID.ToString()));

                string value = responseData.RespDataValue;

                // A hidden answer (Displayed 0) is sent with an empty Value. Any other number
                // keeps the value, but only exactly 1 is sent as Displayed True, so a 2 would send
                // the value with Displayed False.
                if (responseData.RespDataDisplayed == 0)
	            {
                     value = string.Empty;
	            }

                response.Attributes.Append(doc.NewAtribute("Value", value));

                if (!string.IsNullOrEmpty(responseData.RespDataContentGUID))
                {
                    response.Attributes.Append(doc.NewAtribute("ContentGUID", responseData.RespDataContentGUID.ToString()));
                }

                if (!string.IsNullOrEmpty(responseData.RespDataMultiKey))
                {
                    response.Attributes.Append(doc.NewAtribute("MultiKey", responseData.RespDataMultiKey.ToString()));
                }
                
                // ValueID and ParentID are always written, even when they are zero.
                response.Attributes.Append(doc.NewAtribute("ValueID", responseData.RespDataSysValueID.ToString()));
                response.Attributes.Append(doc.NewAtribute("ParentID", responseData.RespDataSysParentID.ToString()));
                response.Attributes.Append(doc.NewAtribute("Displayed", (responseData.RespDataDisplayed == 1) ? "True" : "False"));
                // The Extras element is added whenever any extras exist, so a value whose extras
                // are all non-image still gets an empty Extras child.
                if (responseData.ResponseDataExtras.Count > 0)
                {
                    XmlNode Extras = doc.CreateNode(XmlNodeType.Element, "", "Extras", "");
                    foreach (ResponseDataExtraViewModel image in responseData.ResponseDataExtras)
                    {
                        // The type comparison is case-sensitive, so an extra typed "Image" is not
                        // sent.
                        if (image.RespExtraType.Equals("image"))
                        {
                            XmlNode Attachment = doc.CreateNode(XmlNodeType.Element, "", "Extra", "");
                            Attachment.Attributes.Append(doc.NewAtribute("type", image.RespExtraType,true));
                            Attachment.Attributes.Append(doc.NewAtribute("index", image.RespExtraIndex.ToString()));
                            Attachment.Attributes.Append(doc.NewAtribute("ContentGUID", image.RespExtraContentGUID));
                            Attachment.Attributes.Append(doc.NewAtribute("Value", image.RespExtraStatus));
                            Attachment.Attributes.Append(doc.NewAtribute("FileName", ""));
                            Extras.AppendChild(Attachment);
                        }
                    }
                    response.AppendChild(Extras);
                }

                responseNode.AppendChild(response);
            }

            #endregion
        }

        #endregion
        #region Process Request Methods

        /// <summary>
        /// Holds the static handlers that turn each kind of server reply into view models, database
        /// rows and AppEnvironment state; Sync.ProcessResults calls one per reply, chosen by
        /// request type. The instance properties below fulfil IDispatchItemEntry.
        /// </summary>
        public class ProcessResponse : IDispatchItemEntry
        {
            private long _entryID;
            public long EntryID
            {
                get { return _entryID; }
                set { _entryID = value; }
            }

            private long _serverValueID;
            public long ServerValueID
            {
                get { return _serverValueID; }
                set { _serverValueID = value; }
            }

            private long _serverParentID;
            public long ServerParentID
            {
                get { return _serverParentID; }
                set { _serverParentID = value; }
            }

            private string _value;
            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }

            /// <summary>
            /// Scratch view models shared across calls of the workflow handlers. Each Sub or DI
            /// replaces them, and ProcessWorkFlowItemDetail sets oResponseViewModel back to null
            /// after saving each item.
            /// </summary>
            private static ResponseViewModel oResponseViewModel;
            private static ResponseDataViewModel oResponseDataViewModel;

            /// <summary>
            /// Parse all form xml coming form server
            /// </summary>
            /// <param name="ResponseData"></param>
            public static void ProcessFormsUpdate(string ResponseData)
            {
                // Replaces the in-memory form list from a Forms reply. FormList is cleared, each
                // Form with a version other than -1 is loaded on its own through LoadForms, and a
                // version of -1 deletes that form locally. SaveFormList then writes everything
                // loaded in one transaction. Malformed XML or a non-numeric Version throws out of
                // this method to ProcessResults, which records error 999.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ResponseData);

                XmlNodeList oXmlNodeList = doc.SelectNodes("Forms/Form");
                AppEnvironment.FormList.Clear();
                foreach (XmlNode oNode in oXmlNodeList)
                {
                    // Version -1 is the delete marker; any other integer, including other negative
                    // numbers, is loaded.
                    if (Convert.ToInt32(oNode.Attributes["Version"].Value) != -1)
                    {
                        // Status must equal "retired" exactly, case included. Taking Math.Abs
                        // before negating keeps the result stable: "4" becomes "-4", and a version
                        // already sent as "-4" stays "-4" rather than flipping back.
                        if (oNode.Attributes["Status"] != null && Convert.ToString(oNode.Attributes["Status"].Value).Equals("retired"))
                        {
                            // A retired form is stored with its version negated, which the app list
                            // reads as retired and the requests and labels send and show unsigned.
                            oNode.Attributes["Version"].Value = (-Math.Abs(Convert.ToInt32(oNode.Attributes["Version"].Value))).ToString();
                        }
                        // Each call gets a single Form element, so the FieldXREF links are limited
                        // to that form's own sections.
                        UserForms.LoadForms(oNode.OuterXml);
                    }
                    else
                    {

                        // Deleted forms are not added to FormList, so SaveFormList below never
                        // sees them.
                        VMForm.Delete(Convert.ToInt64(oNode.Attributes["ID"].Value));

                    }
                }
                
                // Runs once after every Form has been handled, so a failure in SaveFormList rolls
                // back all forms from this reply together.
                UserForms.SaveFormList();
            }

            /// <summary>
            /// Parse all images coming form server
            /// </summary>
            /// <param name="ResponseData"></param>
            public static bool ProcessImageUpdate(string ResponseData)
            {
                // Stores each Image element (ID, Version and base64 text) through VMImage.Save. It
                // then reloads the stored table into AppEnvironment.Images and appends a VMImage
                // per row to AppEnvironment.ImageList, which is not cleared here. Failures after
                // parsing are logged and the method still returns true; malformed XML throws
                // before the try.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ResponseData);
                try
                {
                    XmlNodeList oXmlNodeList = doc.SelectNodes("Images/Image");
                    VMImage currentImage = new VMImage();

                    foreach (XmlNode oNode in oXmlNodeList)
                    {
                        // ID and Version are required; the image itself is the element's inner
                        // text.
                        currentImage = new VMImage(Convert.ToInt64(oNode.Attributes["ID"].Value), 
                                                    Convert.ToInt32(oNode.Attributes["Version"].Value), 
                                                    Convert.ToString(oNode.InnerText));
                        currentImage.Save(currentImage.ImageID, currentImage.ImageVersion, currentImage.ImageString);                       
                    }
                    // The table is fetched after all saves, so it holds every stored image, not
                    // only those in this reply.
                    AppEnvironment.Images = currentImage.Fetch();

                    // Each row is read through its ImageID, ImageVersion and ImageString columns.
                    foreach (DataRow dr in AppEnvironment.Images.Rows)
                    {
                        currentImage = new VMImage(Convert.ToInt64(dr["ImageID"]), 
                                                    Convert.ToInt32(dr["ImageVersion"]), 
                                                    Convert.ToString(dr["ImageString"]));                      
                        AppEnvironment.ImageList.Add(currentImage);
                    }

                }
                catch (Exception ex)
                {
                    Logging.LogMessage("Sync.ProcessResponse", "ProcessImageUpdate", ex.Message, LOG_LEVEL.ERROR);
                }
                return true;
            }

            /// <summary>
            /// Parse all response data on login
            /// </summary>
            /// <param name="ResponseData"></param>
            public static bool ProcessUserVerification(string ResponseData)
            {
                // Applies the signed-in user's profile from a User element. Names, company and ID
                // are written to both Common.AppEnv and AppEnvironment.User so that the two stay
                // in step. The company-admin flag is reset and then set from the first Role.
                // Returns true; a reply without a User root leaves userNode null and throws to the
                // caller.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ResponseData);

                XmlNode userNode = doc.SelectSingleNode("User");
                if (userNode.Attributes.Count > 0)
                {
                    string firstName = XmlHook.GetAttributeValue(userNode, "First");
                    Canvas.Common.Common.AppEnv.FirstName = firstName;
                    AppEnvironment.User.FirstName = firstName;
                    string lastName = XmlHook.GetAttributeValue(userNode, "Last");
                    Canvas.Common.Common.AppEnv.LastName = lastName;
                    AppEnvironment.User.LastName = lastName;
                    string company = XmlHook.GetAttributeValue(userNode, "Company");
                    Canvas.Common.Common.AppEnv.CompanyName = company;
                    AppEnvironment.User.CompanyName = company;
                    // This HIPAA flag also decides whether ProcessResults writes raw replies to
                    // the log.
                    AppEnvironment.HIPAA = Parser.GetBool(XmlHook.GetAttributeValue(userNode, "HIPAA"), false);
                    // LoginHours changes only for a positive value: "12" sets 12, while "0" or a
                    // negative number keeps the previous setting.
                    AppEnvironment.LoginHours = Parser.GetInt(XmlHook.GetAttributeValue(userNode, "LoginHours")) > 0 ? Parser.GetInt(XmlHook.GetAttributeValue(userNode, "LoginHours")) : AppEnvironment.LoginHours;
                    AppEnvironment.WorkFlowEnabled = Parser.GetBool(XmlHook.GetAttributeValue(userNode, "Workflow"),false);
                    string userId = XmlHook.GetAttributeValue(userNode, "ID");                   
                    Canvas.Common.Common.AppEnv.UserID = userId;
                    AppEnvironment.User.ID = userId;
                    AppEnvironment.User.LogoImageID = Parser.GetInt(XmlHook.GetAttributeValue(userNode, "LogoImageID"));
                    AppEnvironment.User.IsShowWorkflowHistoryEnable = Parser.GetBool(XmlHook.GetAttributeValue(userNode, "ShowWorkflowHistory"),false);
                    AppEnvironment.User.AllowAdminEdit = Parser.GetBool(XmlHook.GetAttributeValue(userNode, "AllowAdminEdit"),false);

                    // SendLogType is taken only when SendLogs is true; otherwise it is forced to
                    // 0, whatever SendLogType says.
                    if (Parser.GetBool(XmlHook.GetAttributeValue(userNode, "SendLogs"), false))
                    {
                        AppEnvironment.SendLogType = Parser.GetInt(XmlHook.GetAttributeValue(userNode, "SendLogType"));
                    }
                    else
                    {
                        AppEnvironment.SendLogType = 0;
                    }
                }


                //Check if user has the company admin role assigned
                AppEnvironment.IsCompanyAdminRole = false;
                // This runs even when the User element had no attributes. Only the first Role
                // under Roles is examined, and the match is case-insensitive through ToUpper, so
                // "company_admin" also counts; any later roles are ignored.
                var userRolesNode = userNode.SelectSingleNode("Roles");
                if (userRolesNode != null)
                {
                    var userRole = userRolesNode.SelectSingleNode("Role");
                    if (userRole != null && userRole.Attributes != null && userRole.Attributes.Count > 0)
                    {
                        var roleType = Parser.GetStr(XmlHook.GetAttributeValue(userRole, "Name"));
                        if(!string.IsNullOrWhiteSpace(roleType) && roleType.ToUpper() == "COMPANY_ADMIN")
                            AppEnvironment.IsCompanyAdminRole = true;
                    }
                }

                return true;
            }

            /// <summary>
            /// Process submission history
            /// </summary>
            /// <param name="ResponseData"></param>
            public static void ProcessSubmitHistory(string ResponseData)
            {
                // Reads paging from the Subs root and hands every Sub to LoadSubmissionHistory,
                // which appends to the list. XmlNodeList returns null for an index past the end,
                // so a reply without a Subs root skips the paging update instead of throwing.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ResponseData);

                XmlNodeList oXmlNodeListSubRoot = doc.SelectNodes("Subs");

                if (oXmlNodeListSubRoot[0] != null)
                {
                    // Convert.ToInt16 caps page numbers at 32767, and CurrentPage and TotalPages
                    // must both exist whenever Subs does.
                    AppEnvironment.SubmissionListCurrentPage = Convert.ToInt16(oXmlNodeListSubRoot[0].Attributes["CurrentPage"].Value);
                    AppEnvironment.SubmissionListTotalPage = Convert.ToInt16(oXmlNodeListSubRoot[0].Attributes["TotalPages"].Value);
                }
                XmlNodeList oXmlNodeList = doc.SelectNodes("Subs/Sub");
                UserForms.LoadSubmissionHistory(oXmlNodeList);
            }
            
            /// <summary>
            /// Process the Dispatch result
            /// </summary>
            /// <param name="requestID"></param>
            /// <param name="strData"></param>
            public static void ProcessDispatch(string requestID, string strData)
            {

                // Turns dispatch items into local responses. A DI with FormID -1 was withdrawn:
                // its stored response is deleted when it has no ResponseDT, otherwise only
                // detached, and is listed in UnassignedSubmissions either way. Any other DI
                // becomes a new DISPATCH response with its values, default data for the affected
                // pages and detail rows for Multiple entries, and is saved twice. Each DI runs in
                // its own try, so one bad item is logged and the rest continue.
                ResponseViewModel response = null;
                ResponseDataViewModel responseData = null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strData);

                XmlNodeList oXmlNodeList = doc.SelectNodes("DIs/DI");
                string guid = "";
                // Maps a server value ID to the data built from it within one DI, so that a
                // child's parentid can find its parent. Parents must come before their children in
                // the XML; a child whose parent comes later is left unlinked.
                Dictionary<long, ResponseDataViewModel> dataValueToRespDataMap = null; //(Key = respondata val id, value = respondatavmobject)
                // The list is replaced on each call, so it only names submissions withdrawn by
                // this reply.
                AppEnvironment.UnassignedSubmissions = new List<ResponseViewModel>();

                foreach(XmlNode oNode in oXmlNodeList)
                {
                    try
                    {
                        dataValueToRespDataMap = new System.Collections.Generic.Dictionary<long, ResponseDataViewModel>();

                        long formid = Convert.ToInt64(oNode.Attributes["FormID"].Value);

                        long diitemid = Convert.ToInt64(oNode.Attributes["ID"].Value);

                        if (formid == -1)
                        {
                            response = ResponseManager.GetResponseByDispatchID(diitemid);

                            //if the dispatch item has no item properties defined, delete it
                            if (response.ResponseDT.Length == 0)
                            {
                                response.Delete();
                            }
                            else
                            {
                                response.ResponseDispatchID = 0;
                                response.UpdateResponseDispatchID(response.ResponseID, response.ResponseDispatchID);
                            }

                            AppEnvironment.UnassignedSubmissions.Add(response);
                        }
                        else
                        {

                            // Each received DI becomes a new response with a fresh local GUID; an
                            // existing response for the same dispatch is not reused here.
                            guid = System.Guid.NewGuid().ToString();

                            response = new ResponseViewModel();

                            response.ResponseID = guid;

                            // A missing Description gives an empty name, and a missing
                            // DepartmentID gives 0.
                            response.ResponseName = oNode.Attributes["Description"] != null ? oNode.Attributes["Description"].Value : "";
                            response.ResponseDispatchID = oNode.Attributes["ID"].Value != null ? Convert.ToInt64(oNode.Attributes["ID"].Value) : 0;
                            response.ResponseFormID = formid;
                            response.ResponseDeptID = oNode.Attributes["DepartmentID"] != null ? Convert.ToInt64(oNode.Attributes["DepartmentID"].Value) : 0;
                            // ScheduledAt is required, and a negative value is stored as 0, so -5
                            // becomes 0.
                            response.ResponseScheduledAt = Convert.ToInt64(oNode.Attributes["ScheduledAt"].Value);
                            if (response.ResponseScheduledAt < 0)
                            {
                                response.ResponseScheduledAt = 0;
                            }

                            // DISPATCH is the status SyncUpdateDispatchStatus later selects to
                            // report these items back, after which it switches them to NEW.
                            response.ResponseStatus = (int)RESPONSE_STATUS.DISPATCH;

                            List<ResponseDataViewModel> responseDataList = new List<ResponseDataViewModel>();

                            // Used as a set of the entry IDs this DI fills; key and value are the
                            // same ID, and a repeated entry ID is recorded once.
                            Dictionary<long, long> diVals = new Dictionary<long, long>();//(Key = entryID, value = entryID)

                            foreach (XmlNode childNode in oNode.ChildNodes)
                            {
                                if (childNode.Name.Equals("DIEntry"))
                                {
                                    responseData = new ResponseDataViewModel();
                                    responseData.RespDataID = System.Guid.NewGuid().ToString();

                                    responseData.RespDataResponseGUID = guid;
                                    // DIEntry attributes are lower case here, and id, value,
                                    // valueid and parentid are all read without null checks.
                                    responseData.RespDataEntryID = Convert.ToInt64(childNode.Attributes["id"].Value);

                                    if (!diVals.ContainsKey(responseData.RespDataEntryID))
                                    {
                                        diVals.Add(responseData.RespDataEntryID, responseData.RespDataEntryID);
                                    }

                                    responseData.RespDataValue = childNode.Attributes["value"].Value;
                                    responseData.RespDataSysValueID = Convert.ToInt64(childNode.Attributes["valueid"].Value);

                                    responseData.RespDataDisplayed = 1;
                                    // A repeated valueid makes Dictionary.Add throw, which ends
                                    // this DI through its catch.
                                    dataValueToRespDataMap.Add(responseData.RespDataSysValueID, responseData);

                                    // A non-empty parentid links the value to a row value seen
                                    // earlier. With a parent valueid 10 holding "Pump A", a child
                                    // with parentid 10 gets MultiKey "Pump A", the parent's local
                                    // RespDataID and SysParentID 10. If the parent has not been
                                    // seen, nothing is linked and SysParentID stays unset.
                                    if (!string.IsNullOrEmpty(childNode.Attributes["parentid"].Value))
                                    {
                                        long ParentID = Convert.ToInt64(childNode.Attributes["parentid"].Value);

                                        if (dataValueToRespDataMap.ContainsKey(ParentID))
                                        {
                                            ResponseDataViewModel parentResponseData;
                                            dataValueToRespDataMap.TryGetValue(ParentID, out parentResponseData);
                                            if (parentResponseData != null)
                                            {
                                                responseData.RespDataMultiKey = parentResponseData.RespDataValue;
                                                responseData.RespDataParentDataID = parentResponseData.RespDataID;
                                                responseData.RespDataSysParentID = ParentID;
                                            }
                                        }
                                    }
                                    responseDataList.Add(responseData);
                                }
                            }


                            //for each entryID that exists in the dispatch item
                            Dictionary<long, VMSection> sectionMap = new Dictionary<long, VMSection>();//Key = SectionID, value = VMSection object
                            // sectionMap holds the form's Main sections by ID, which are the pages
                            // that Multiple rows open. MultiSectionMap maps the first entry of a
                            // dispatched Multiple sheet to that sheet's detail section ID.
                            // IDtoRespDataMap is filled below, keyed by server value ID.
                            Dictionary<long, long> MultiSectionMap = new Dictionary<long, long>();//(Key = Multi entryID, value = VMSection ID)
                            Dictionary<long, ResponseDataViewModel> IDtoRespDataMap = new Dictionary<long, ResponseDataViewModel>();//(Key = Entry ID, value = Response Data object)
                            
                            // CurrentResponse is set before the ResponseManager calls below and
                            // cleared before the second save; CurrentForm is read only after this
                            // point.
                            ResponseManager.CurrentResponse = response;
                            ReferenceDataManager.SetFormReferenceLists(VMForm.RefListIDs);

                            // Finds every sheet holding at least one dispatched entry. A Multiple
                            // sheet records its first entry and detail section, even inside a Main
                            // section. Any other sheet in a Main section creates nothing. A
                            // Collection sheet gets InitializeResponseData for every entry with no
                            // parent, so the whole page has data, not just the dispatched fields.
                            foreach (VMSection section in ResponseManager.CurrentForm.SectionList)
                            {
                                if (section.SecTypeID == (long)SECTION_TYPE.Main) //multi
                                {
                                    sectionMap.Add(section.ID, section);
                                }
                                //if section includes one of the diVals, you want it's entries and send em

                                foreach (VMSheet vmSheet in section.SheetList)
                                {
                                    bool foundEntryInSheet = false;

                                    foreach (VMEntry vmEntry in vmSheet.EntryList)
                                    {
                                        if (diVals.ContainsKey(vmEntry.ID))
                                        {
                                            foundEntryInSheet = true;
                                            break;
                                        }
                                    }

                                    if (foundEntryInSheet)
                                    {
                                        foreach (VMEntry entry in vmSheet.EntryList)
                                        {
                                            // Only the first entry of a Multiple sheet is its row
                                            // key, so the loop records it and stops.
                                            if (vmSheet.Type == SHEET_TYPE.Multiple) //Multiple
                                            {
                                                MultiSectionMap.Add(entry.ID, vmSheet.MultiSectionID);
                                                break;
                                            }

                                            if (section.SecTypeID == (long)SECTION_TYPE.Main)
                                            {
                                                break; //only set collections (parent entries)
                                            }

                                            // The replace step below removes data with the same
                                            // entry and server parent before adding a dispatched
                                            // value, so these defaults give way to the dispatched
                                            // values.
                                            responseData = ResponseManager.InitializeResponseData(entry, null);

                                            if (entry.Type == ENTRY_TYPE.SingleSelect || entry.Type == ENTRY_TYPE.MultipleSelect)
                                            {
                                                if (!string.IsNullOrEmpty(entry.DefaultValue) || entry.DefaultValue != "BLANK")
                                                {
                                                    responseData.RespDataValue = string.Empty;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Adds the dispatched values. Row-key values are added as they are, so
                            // rows "A" and "B" give two data items. Each row is followed by
                            // default data for every non-Multiple sheet of its detail section,
                            // linked to that row through MultiKey, ParentDataID and SysParentID.
                            // Every other value first removes any data for the same entry under
                            // the same server parent, then is added.
                            foreach (ResponseDataViewModel rvm in responseDataList)
                            {
                                if (MultiSectionMap.ContainsKey(rvm.RespDataEntryID))
                                {
                                    response.AddResponseData(rvm);
                                    long sectionID = MultiSectionMap[rvm.RespDataEntryID];

                                    // Only Main sections are in sectionMap, so a detail section of
                                    // any other type gets no default rows.
                                    if (sectionMap.ContainsKey(sectionID))
                                    {
                                        VMSection multiSection = sectionMap[sectionID];
                                        foreach (VMSheet sheet in multiSection.SheetList)
                                        {
                                            foreach (VMEntry entry in sheet.EntryList)
                                            {
                                                // A Multiple sheet inside the detail section is
                                                // skipped, so rows nested below a detail page are
                                                // not created here.
                                                if (sheet.Type == SHEET_TYPE.Multiple) //Multiple
                                                {
                                                    break;
                                                }
                                                ResponseDataViewModel newResponseData = ResponseManager.InitializeResponseData(entry, null);
                                                newResponseData.RespDataParentDataID = rvm.RespDataID;
                                                newResponseData.RespDataSysParentID = rvm.RespDataSysValueID;
                                                newResponseData.RespDataMultiKey = rvm.RespDataValue;
                                                response.AddResponseData(newResponseData);
                                            }
                                        }
                                    }


                                    IDtoRespDataMap.Add(rvm.RespDataSysValueID, rvm);
                                }
                                else
                                {
                                    //for non-Multiple response data items we must delete them before adding them

                                    List<ResponseDataViewModel> existingData = response.GetResponseValuesForEntryID(rvm.RespDataEntryID);
                                    // Only data whose server parent ID equals the incoming one is
                                    // removed, so a top-level value replaces a top-level value for
                                    // the same entry and leaves values under rows alone.
                                    foreach (ResponseDataViewModel existingObj in existingData)
                                    {
                                        if (existingObj.RespDataSysParentID == rvm.RespDataSysParentID)
                                        {
                                            response.RemoveResponseData(existingObj);
                                        }
                                    }

                                    response.AddResponseData(rvm);
                                }
                            }


                            // The first save stores the combined data. The loop below then adjusts
                            // each value, and the second save, with its first flag true, stores
                            // the result.
                            response.Save(false, false, false, false, true);

                            //update the parent values in the response data table on dispatch items
                            foreach (ResponseDataViewModel rvm in response.ResponseDataList)
                            {
                                // Each value's entry type is taken from the current form before
                                // the value is validated.
                                VMEntry entry = ResponseManager.CurrentForm.GetEntry(rvm.RespDataEntryID);
                                rvm.RespDataEntryType = entry.Type;
                                bool isMultiEntry = MultiSectionMap.ContainsKey(rvm.RespDataEntryID);

                                // Row-key values are never validated here; any other value that
                                // fails IsValid for its entry is cleared before the parent-value
                                // step.
                                if (!isMultiEntry)
                                {
                                    //if not valid value, dont do the set parent value calls
                                    if (!rvm.IsValid(entry, isMultiEntry))
                                    {
                                        //clear the value (because for example a multiselect inserts a dispatch item entry for each value with the string of values), that's handled in material manifest functions and the base app.
                                        rvm.RespDataValue = "";
                                    }
                                }

                                //if allow other, also don't do it
                                if (entry.Type != ENTRY_TYPE.DropDown || entry.IsAllowOther())
                                {
                                    //if they are an empty string (except bool type entries)
                                    //or are in aboveentries (don't check..some might be empty strings)
                                    if (rvm.RespDataValue.Trim().Length > 0 || responseDataList.Contains(rvm))
                                    {
                                        // Reached for every type except a DropDown without
                                        // allow-other, and only for values that have text or come
                                        // from this DI's own list. SetParentValue is called once
                                        // more, for every value, after UpdateData.
                                        ResponseManager.SetParentValue(response, rvm, entry);
                                    }
                                }


                                //if default, need to mark updated because material manifest app, when creates dis
                                //it changes the default value on dis side.  need to send to the device
                                var isDefault = true;

                                // isDefault is false only for a select entry whose value and
                                // default are both empty. A MultipleSelect with value "" and
                                // default "" passes false, while value "" with default "Red"
                                // passes true; every other type passes true.
                                if (entry.Type == ENTRY_TYPE.SingleSelect || entry.Type == ENTRY_TYPE.MultipleSelect)
                                {
                                    if (string.IsNullOrEmpty(rvm.RespDataValue) && string.IsNullOrEmpty(entry.DefaultValue))
                                    {
                                        isDefault = false;
                                    }
                                }

                                rvm.UpdateData(entry, isDefault);
                                
                                //set parent value if needed
                                ResponseManager.SetParentValue(response, rvm, entry);

                            }
                            // Cleared before the second save, after the last ResponseManager call
                            // for this DI.
                            ResponseManager.CurrentResponse = null;

                            response.Save(true, false, false, false, true);
                            dataValueToRespDataMap = null;

                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure ends only this DI; the loop moves on to the next one.
                        Logging.LogException("ProcessResponse", "ProcessDispatch", ex);
                    }
 
                }
            }

            /// <summary>
            /// Parse workflow history response
            /// </summary>
            /// <param name="responseData"></param>
            public static void ProcessWorkflowHistory(string responseData)
            {
                // A null result is ignored; otherwise the workflow history view parses the object.
                var workflowHistory = Common.Helpers.ConvertXMLToObject<WorkflowHistory>(responseData);
                if (workflowHistory != null)
                {
                    UI_WorkflowHistory.ParseWorkFlowResponse(workflowHistory);
                }
            }

            /// <summary>
            /// Parse all workflow related data come from server
            /// </summary>
            /// <param name="requestID"></param>
            /// <param name="responseXML"></param>
            internal static void ProcessWorkFlow(string requestID, string responseXML)
            {
                // Processes Workflow elements one by one, each in its own try. Version -1 deletes
                // the workflow and its handoff emails, but only when no response or form still
                // counts it; otherwise the workflow stays and a log line says why. Any other
                // version rebuilds the definition with its handoffs and recipients and saves it
                // through SaveCompleteWorkFlow; errors that method rethrows land in this catch.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(responseXML);

                XmlNodeList oXmlNodeList = doc.SelectNodes("Workflows/Workflow");

                if (oXmlNodeList != null)
                {
                    foreach (XmlNode oNode in oXmlNodeList)
                    {

                        try
                        {
                            long flowID = Convert.ToInt64(oNode.Attributes["ID"].Value);
                            int workFlowVersion = Convert.ToInt32(oNode.Attributes["Version"].Value);

                            if (workFlowVersion == -1)
                            {
                                Logging.LogMessage("ProcessResponse", "ProcessWorkFlow", string.Format("Workflow delete received: {0} ({1})", flowID, workFlowVersion), LOG_LEVEL.ERROR);
                                // Deletion happens only when the count is exactly 0; any remaining
                                // use keeps the workflow.
                                if (ResponseManager.GetResponseAndFormCountForWorkFlow(flowID) == 0)
                                {
                                    VMWorkFlow.DeleteWorkFlow(flowID);
                                    VMHandOffEmail.DeleteWorkFlowHandOffEmail(flowID);
                                }
                                else
                                    Logging.LogMessage("ProcessResponse", "ProcessWorkFlow", string.Format("Workflow {0} not deleted due to pending submissions.", flowID), LOG_LEVEL.ERROR);
                            }
                            else
                            {
                                long formID = Convert.ToInt64(oNode.Attributes["FormID"].Value);
                                int wfVersion = Convert.ToInt32(oNode.Attributes["Version"].Value);
                                // FormID, Version and InitialStateName are required on every
                                // Workflow that is not being deleted.
                                string formState = oNode.Attributes["InitialStateName"].Value.ToString();

                                VMWorkFlow workFlow = new VMWorkFlow();
                                workFlow.FlowID = flowID;
                                workFlow.FlowFormID = formID;
                                workFlow.FlowVersion = wfVersion;
                                workFlow.FormInitialState = formState;
                                workFlow.ListOfHandoffs = new List<VMHandOff>();

                                XmlNodeList oHandoffs = oNode.SelectNodes("Handoffs/Handoff");

                                foreach (XmlNode aHandOff in oHandoffs)
                                {
                                    // Each handoff needs ID, SheetId, SheetNextUserResumesAfter,
                                    // EditExisting, CanReject and StateName. The two flags go
                                    // through Convert.ToBoolean, so they must read true or false,
                                    // in any case.
                                    VMHandOff objHandOff = new VMHandOff(
                                        new VMHandOff()
                                        {
                                            ID = Convert.ToInt64(aHandOff.Attributes["ID"].Value),
                                            SheetID = Convert.ToInt64(aHandOff.Attributes["SheetId"].Value),
                                            StartSheetID = Convert.ToInt64(aHandOff.Attributes["SheetNextUserResumesAfter"].Value),
                                            CanEdit = Convert.ToBoolean(aHandOff.Attributes["EditExisting"].Value),
                                            CanReject = Convert.ToBoolean(aHandOff.Attributes["CanReject"].Value),
                                            StateName = aHandOff.Attributes["StateName"].Value.ToString(),
                                            ListOfEmails = new List<VMHandOffEmail>()
                                        });

                                    workFlow.ListOfHandoffs.Add(objHandOff);

                                    //Get Email address and assign to handoff                                    
                                    XmlNodeList oEmailNodeList = aHandOff.SelectNodes("Emails/Email");

                                    // Recipients are either fixed Email elements or, when there
                                    // are none, the first Entry element, whose text is stored as
                                    // EmailEntryID. That text must be plain digits:
                                    // <Entry>123</Entry> gives 123, while any markup inside
                                    // throws.
                                    if (oEmailNodeList.Count > 0)
                                    {

                                        foreach (XmlNode oEmailNode in oEmailNodeList)
                                        {

                                            // UserId and Email attributes are required, and the
                                            // display name is the element's text.
                                            VMHandOffEmail objEmail = new VMHandOffEmail(new VMHandOffEmail()
                                                {
                                                    UserID = Convert.ToInt64(oEmailNode.Attributes["UserId"].Value),
                                                    EmailAddress = oEmailNode.Attributes["Email"].Value.ToString(),
                                                    EmailName = oEmailNode.InnerText
                                                });

                                            objHandOff.ListOfEmails.Add(objEmail);
                                        }
                                    }
                                    else
                                    {
                                        // Get entryID
                                        oEmailNodeList = aHandOff.SelectNodes("Emails/Entry");
                                        if (oEmailNodeList.Count > 0)
                                        {
                                            objHandOff.EmailEntryID = Convert.ToInt64(oEmailNodeList[0].InnerXml);
                                        }
                                    }
                                }
                                
                                // Saved per workflow, so a failure rolls back only this workflow's
                                // rows and the next workflow is still processed.
                                UserForms.SaveCompleteWorkFlow(workFlow);                                
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.LogMessage("ProcessResponse", "ProcessWorkFlow", ex.Message, LOG_LEVEL.ERROR);

                        }

                    }
                }
            }

            /// <summary>
            /// Parse all workflow data related to items on users device
            /// </summary>
            /// <param name="requestID"></param>
            /// <param name="responseXML"></param>
            /// <param name="syncRequests"></param>
            public static void ProcessWorkFlowItemUpdate(string requestID, string responseXML, ref ArrayList syncRequests)
            {

                // For each Sub in the reply, a HandoffsId of -1 deletes the stored response. When
                // Delete returns 1, the response's name, or its ID when the name is empty, goes
                // into AppEnvironment.SubmissionsRemoved. Any other Sub queues a WF_ITEMDETAIL
                // request for its GUID on the shared queue, which the sync loops keep draining, so
                // the details arrive later in the same run unless an earlier request fails.
                // Nothing here is caught, so an error reaches ProcessResults, which records 999.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(responseXML);

                XmlNodeList oXmlNodeList = doc.SelectNodes("Subs/Sub");

                if (oXmlNodeList != null)
                {

                    foreach (XmlNode oNode in oXmlNodeList)
                    {
                        oResponseViewModel = new ResponseViewModel();
                        oResponseViewModel.ResponseID = oNode.Attributes["GUID"].Value;

                        // HandoffsId must exist. An empty value leaves ResponseHandOffID at its
                        // initial value, so only an explicit -1 leads to a delete.
                        if (!string.IsNullOrEmpty(oNode.Attributes["HandoffsId"].Value))
                        {
                            oResponseViewModel.ResponseHandOffID = Convert.ToInt64(oNode.Attributes["HandoffsId"].Value);
                        }
                        //DeleteCode
                        if (oResponseViewModel.ResponseHandOffID == -1)
                        {
                            // The fresh view model is swapped for the stored one, so Delete and
                            // the name refer to the response on the device.
                            oResponseViewModel = ResponseManager.GetResponseByID(oNode.Attributes["GUID"].Value, false);
                            if (oResponseViewModel.Delete() == 1)
                            {
                                // The header line is written once, when the builder is first
                                // created; each removed item then adds its line and a blank line.
                                if (AppEnvironment.SubmissionsRemoved == null)
                                {
                                    AppEnvironment.SubmissionsRemoved = new StringBuilder();
                                    AppEnvironment.SubmissionsRemoved.AppendLine("The following submissions have been removed:").AppendLine();
                                }

                                if (oResponseViewModel.ResponseName.Length > 0)
                                {
                                    AppEnvironment.SubmissionsRemoved.AppendLine(oResponseViewModel.ResponseName);
                                    AppEnvironment.SubmissionsRemoved.AppendLine("");
                                }
                                else
                                {
                                    AppEnvironment.SubmissionsRemoved.AppendLine(oResponseViewModel.ResponseID);
                                    AppEnvironment.SubmissionsRemoved.AppendLine("");
                                }
                            }
                        }
                        else
                        {
                            // Name is required only for Subs that are kept, and the request built
                            // below carries just the GUID.
                            oResponseViewModel.ResponseName = oNode.Attributes["Name"].Value;
                            Dictionary<string, string> Extras = new Dictionary<string, string>();
                            Extras["GUID"] = oNode.Attributes["GUID"].Value;

                            syncRequests.Add(Sync.CreateReq(REQUEST_TYPE.WF_ITEMDETAIL, Extras));
                        }
                    }
                }
            }

            /// <summary>
            /// Parse all the workflow data related to items on users device
            /// </summary>
            /// <param name="requestID"></param>
            /// <param name="strData"></param>
            public static void ProcessWorkFlowItemDetail(string requestID, string strData)
            {
                // Stores each DI as a workflow item handed to this user. The server GUID becomes
                // both ResponseID and ResponseMasterGUID, so CreateXMLResults later sends the item
                // as an edit with Edit 1. Captured values record "No Change", inline photo or
                // video data is split into chunks, and hidden empty values take the entry's
                // initial value. Each saved item is named in AppEnvironment.SubmissionsReceived.
                // Nothing is caught here, so an error stops the remaining DIs.
                XmlDocument doc = new XmlDocument();
                Dictionary<string, ResponseDataViewModel> dataValueToRespDataMap = null; //(Key = respondata val id, value = respondatavmobject)
                doc.LoadXml(strData);

                XmlNodeList oXmlNodeList = doc.SelectNodes("DIs/DI");

                if (oXmlNodeList.Count > 0)
                {
                    foreach (XmlNode oNode in oXmlNodeList)
                    {
                        oResponseViewModel = new ResponseViewModel();
                        oResponseViewModel.ResponseFormID = Convert.ToInt64(oNode.Attributes["FormID"].Value);
                        // DepartmentID is optional; a missing or empty value gives 0.
                        oResponseViewModel.ResponseDeptID = ((oNode.Attributes["DepartmentID"] != null) && (oNode.Attributes["DepartmentID"].Value != null) && (oNode.Attributes["DepartmentID"].Value.Length > 0)) ? Convert.ToInt64(oNode.Attributes["DepartmentID"].Value) : 0;
                        oResponseViewModel.ResponseID = oNode.Attributes["GUID"].Value;

                        if (oNode.Attributes["HandoffsId"].Value.ToString().Length > 0)
                        {
                            oResponseViewModel.ResponseHandOffID = Convert.ToInt64(oNode.Attributes["HandoffsId"].Value);
                        }
                        oResponseViewModel.ResponseWorkFlowID = Convert.ToInt64(oNode.Attributes["WorkflowId"].Value);
                        oResponseViewModel.ResponseName = oNode.Attributes["Description"].Value;

                        // Only the exact text "false" gives 0; "False", "0" or anything else
                        // counts as rejected.
                        oResponseViewModel.ResponseHandOffRejected = (oNode.Attributes["Rejected"].Value == "false") ? 0 : 1;
                        oResponseViewModel.ResponseHandOffRejectNote = oNode.Attributes["WorkflowRejectionNote"].Value;
                        oResponseViewModel.ResponseHandOffRejectName = oNode.Attributes["WorkflowRejector"].Value;
                        oResponseViewModel.ResponseMasterGUID = oResponseViewModel.ResponseID;

                        // Maps each entry ID of the form to its type and default; an entry ID not
                        // in the form makes the lookup below throw KeyNotFoundException.
                        Dictionary<long, EntryWithDefaultValue> entryType = VMEntry.GetFormEntryTypeHash(oResponseViewModel.ResponseFormID);

                        dataValueToRespDataMap = new Dictionary<string, ResponseDataViewModel>();

                        string guid = oNode.Attributes["GUID"].Value;

                        foreach (XmlNode childNode in oNode.ChildNodes)
                        {
                            if (childNode.Name.Equals("DIEntry"))
                            {
                                oResponseDataViewModel = new ResponseDataViewModel();

                                // Set for every DIEntry, before GetInitialValue below reads
                                // CurrentResponse to find the parent, and cleared after the save.
                                ResponseManager.CurrentResponse = oResponseViewModel;
                                
                                oResponseDataViewModel.RespDataID = System.Guid.NewGuid().ToString();
                                oResponseDataViewModel.RespDataResponseGUID = guid;
                                oResponseDataViewModel.RespDataEntryID = Convert.ToInt64(childNode.Attributes["id"].Value);

                                ENTRY_TYPE eType = entryType[oResponseDataViewModel.RespDataEntryID].EntryType;

                                // For Captured, the value and each listed Extra are recorded as
                                // "No Change" with an empty content GUID. AddResponseDataDetails
                                // later sends that status back as the Extra's Value.
                                if (childNode.Attributes["value"].Value == "Captured")
                                {
                                    oResponseDataViewModel.RespDataValue = "No Change";
                                    if (childNode.SelectNodes("Extras/Extra").Count > 0)
                                    {
                                        foreach (XmlNode imageNode in childNode.SelectNodes("Extras/Extra"))
                                        {
                                            ResponseDataExtraViewModel imageObj = new ResponseDataExtraViewModel();
                                            imageObj.RespDataID = oResponseDataViewModel.RespDataID;
                                            imageObj.RespExtraContentGUID = string.Empty;
                                            imageObj.RespExtraResponseGUID = oResponseDataViewModel.RespDataResponseGUID;
                                            imageObj.RespExtraIndex = Convert.ToInt32(imageNode.Attributes["index"].Value);
                                            imageObj.RespExtraType = imageNode.Attributes["type"].Value;
                                            imageObj.RespExtraStatus = "No Change";
                                            oResponseDataViewModel.ResponseDataExtras.Add(imageObj);
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-empty photo or video text is treated as base64 image
                                    // data. It gets a new content GUID, is cut into chunks by
                                    // SplitImageToChunks and kept in RespDataChunkObj, and the
                                    // value itself becomes "No Change". Other types keep the text
                                    // as their value.
                                    if ((eType == ENTRY_TYPE.Photo || eType == ENTRY_TYPE.Video) && !string.IsNullOrEmpty(childNode.Attributes["value"].Value))
                                    {
                                        string contentGUID = System.Guid.NewGuid().ToString();
                                        oResponseDataViewModel.RespDataContentGUID = contentGUID;
                                        oResponseDataViewModel.RespDataContentGUIDTemp = contentGUID;

                                        var compressObject = ImageProcessor.GetImageCompressObject;

                                        oResponseDataViewModel.RespDataChunkObj = new PhotoFieldModel()
                                        {
                                            ImageChunks = ImageProcessor.SplitImageToChunks(childNode.Attributes["value"].Value),
                                            EntryID = oResponseDataViewModel.RespDataEntryID,
                                            ImageBase64String = childNode.Attributes["value"].Value,
                                            ContentGUID = contentGUID
                                        };
                                        oResponseDataViewModel.RespDataValue = "No Change";
                                    }
                                    else
                                    {
                                        oResponseDataViewModel.RespDataValue = childNode.Attributes["value"].Value;
                                    }
                                }
                                // ParentDataID first holds the server parentid text. Below, it is
                                // replaced by the local parent's RespDataID only if the parent was
                                // read earlier, so the initial-value lookup just after this still
                                // sees the server text.
                                oResponseDataViewModel.RespDataParentDataID = childNode.Attributes["parentid"].Value;
                                oResponseDataViewModel.RespDataSysValueID = Convert.ToInt64(childNode.Attributes["valueid"].Value);
                                oResponseDataViewModel.RespDataDisplayed = ((childNode.Attributes["displayed"].Value == "true") ? 1 : 0);
                                // A hidden value that arrived empty is filled from the entry's
                                // initial value, which is looked up with the parent data found
                                // through CurrentResponse.
                                if (oResponseDataViewModel.RespDataDisplayed == 0 && oResponseDataViewModel.RespDataValue.Length == 0)
                                {
                                    VMEntry entry = ResponseManager.CurrentForm.GetEntry(oResponseDataViewModel.RespDataEntryID);
                                    oResponseDataViewModel.RespDataValue = ResponseManager.GetInitialValue(entry, ResponseManager.CurrentResponse.GetResponseObject(oResponseDataViewModel.RespDataParentDataID));
                                }

                                // Keyed by value ID as text. A repeated valueid throws
                                // ArgumentException and, with no catch here, stops the whole
                                // reply.
                                dataValueToRespDataMap.Add(oResponseDataViewModel.RespDataSysValueID.ToString(), oResponseDataViewModel);

                                if (!string.IsNullOrEmpty(childNode.Attributes["parentid"].Value))
                                {
                                    string ParentID = childNode.Attributes["parentid"].Value;
                                    // Unlike ProcessDispatch, SysParentID is set from any
                                    // non-empty parentid, even when that parent was not seen.
                                    oResponseDataViewModel.RespDataSysParentID = Convert.ToInt64(ParentID);
                                    
                                    if (dataValueToRespDataMap.ContainsKey(ParentID))
                                    {
                                        ResponseDataViewModel parentResponseData;
                                        dataValueToRespDataMap.TryGetValue(ParentID, out parentResponseData);
                                        if (parentResponseData != null)
                                        {
                                            oResponseDataViewModel.RespDataMultiKey = parentResponseData.RespDataValue;
                                            oResponseDataViewModel.RespDataParentDataID = parentResponseData.RespDataID;
                                        }
                                    }
                                }


                                oResponseViewModel.AddResponseData(oResponseDataViewModel);
                            }
                        }

                        oResponseViewModel.Save(true, false, false, false, true);
                        ResponseManager.CurrentResponse = null;

                        // The header is written only when the builder is null, so received items
                        // accumulate across calls until something sets
                        // AppEnvironment.SubmissionsReceived back to null.
                        if (AppEnvironment.SubmissionsReceived == null)
                        {
                            AppEnvironment.SubmissionsReceived = new StringBuilder();
                            AppEnvironment.SubmissionsReceived.AppendLine("The following submissions have been received:").AppendLine();
                        }

                        // Each line reads as the response name with the form name in parentheses,
                        // followed by a blank line.
                        AppEnvironment.SubmissionsReceived.AppendLine(oResponseViewModel.ResponseName + " (" + VMForm.GetFormNameByFormID(oResponseViewModel.ResponseFormID) + ")");
                        AppEnvironment.SubmissionsReceived.AppendLine("");

                        oResponseViewModel = null;
                    }
                }
            }

            #region Ref Data Lists

            /// <summary>
            /// Reads the Lists/List elements under the reply's Data node. A negative Version
            /// deletes that list locally through Destroy; any other list is kept in memory with its
            /// name and column count for the column downloads. Version must be an integer, as
            /// long.Parse throws otherwise.
            /// </summary>
            public static void ProcessRefDataList(System.Xml.XmlNode oXmlDoc)
            {
                // A new list is started on every call, so only lists from this reply are later
                // downloaded column by column and saved.
                ReferenceDataManager.ReferenceDataList = new List<VMRefDataLists>();

                XmlNodeList oXmlNodeList = oXmlDoc.SelectNodes("Lists/List");

                foreach (XmlNode oNode in oXmlNodeList)
                {
                    VMRefDataLists list = new VMRefDataLists(Convert.ToInt64(oNode.Attributes["ID"].Value), oNode.Attributes["Version"].Value);

                    //if version is a negative, delete it, otherwise add or update it in the current in-memory list
                    if (long.Parse(list.Version) < 0)
                    {
                        list.Destroy();
                    }
                    else
                    {
                        list.Name = oNode.Attributes["Name"].Value;
                        list.ColumnCount = Convert.ToInt32(oNode.Attributes["ColumnCount"].Value);
                        ReferenceDataManager.ReferenceDataList.Add(list);
                    }
                }

            }

            //sometimes this could be just one column, or could be in go mode a whole list
            public static ArrayList ProcessRefDataListColumn(string RefListColData, SyncRequest request, IDictionary<string, string> listData)
            {
                // Stores one downloaded column. The reply here is plain text, not XML: the first
                // line is the column header and the rest is the data, so "Color\nRed\nBlue" gives
                // header "Color" and data "Red\nBlue". Lines are split on '\n' only, so CRLF text
                // keeps a '\r' on each line. An unknown list ID adds nothing. Errors become error
                // 111 in the returned list, which is otherwise empty.
                ArrayList alResults = new ArrayList();

                //lists will be stored in memory until the download process is over.  Let just have a corresponding
                //pair of entryID's to refdatalistid's so that they can be written to their respective tables top -> bottom
                try
                {
                    // int.Parse throws OverflowException for an ID above Int32.MaxValue, and the
                    // catch turns that into error 111.
                    VMRefDataLists list = ReferenceDataManager.ReferenceDataList.Find(x => x.ID == int.Parse(listData["ID"]));

                    if (list != null)
                    {

                        string[] lines = RefListColData.Split('\n');

                        // First line is the header
                        if (lines.Length > 0)
                        {
                            VMRefDataListsColumn listCol = new VMRefDataListsColumn(lines[0]);
                            // string.Join with start 1 and count Length-1 takes every line after
                            // the header, so a one-line reply gives empty data.
                            listCol.Data = string.Join("\n", lines, 1, lines.Length - 1);
                            list.ColumnsNamesAndData.Add(listCol);
                        }
                    }
                }
                catch (Exception ex)
                {
                    GenericObject error = new GenericObject(111, ex.Message);
                    alResults.Add(error);
                }

                return alResults;
            }

            #endregion

            /// <summary>
            /// Loads a submission the server sent back for editing or copying. For an edit, the
            /// stored copy is deleted and the data is stored under a new local ID, with
            /// ResponseMasterGUID set to the server GUID and type EDITED or EDITED_BY_ADMIN. A copy
            /// only gets a new ID, so it uploads as a new submission. editAsNew clears signature
            /// and photo values. Nothing is caught, so an error goes to ProcessResults.
            /// </summary>
            public static void ProcessEditSubmission(string responseXML, bool editAsNew)
            {

                ResponseViewModel response = null;
                ResponseDataViewModel responseData = null;

                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(responseXML);

                XmlNodeList xmlResponseSubmissions = xmlResponse.SelectNodes("DIs/DI");

                if (xmlResponseSubmissions != null)
                {
                    if (xmlResponseSubmissions.Count > 0)
                    {
                        foreach (XmlNode xmlResponseSubmissionNode in xmlResponseSubmissions)
                        {
                            response = new ResponseViewModel();
                            response.ResponseStatus = (int)RESPONSE_STATUS.NEW;

                            if (Helper.IsEditSubmission())
                            {
                                response.ResponseID = xmlResponseSubmissionNode.Attributes["GUID"].Value;
                                response.ResponseMasterGUID = xmlResponseSubmissionNode.Attributes["GUID"].Value;
                                // Delete runs while ResponseID still holds the server GUID; the
                                // new local ID is assigned only afterwards.
                                response.Delete();

                                response.ResponseID = System.Guid.NewGuid().ToString();
                                // EditSubmissionSubmID now names the new local response, replacing
                                // the GUID that the EDIT_ALL_SUBMISSION_DATA request sent.
                                AppEnvironment.EditSubmissionSubmID = response.ResponseID;
                                if (AppEnvironment.IsAdminEditSubmission)
                                {
                                    response.ResponseType = (int)SUBMISSION_TYPE.EDITED_BY_ADMIN;
                                }
                                else
                                {
                                    response.ResponseType = (int)SUBMISSION_TYPE.EDITED;
                                }
                            }
                            else
                            {
                                response.ResponseID = System.Guid.NewGuid().ToString();
                                AppEnvironment.EditSubmissionSubmID = response.ResponseID;
                            }
                            response.ResponseName = xmlResponseSubmissionNode.Attributes["Description"].Value;
                            response.ResponseFormID = Convert.ToInt64(xmlResponseSubmissionNode.Attributes["FormID"].Value);

                            if (xmlResponseSubmissionNode.Attributes["DepartmentID"] != null)
                            {
                                response.ResponseDeptID = Convert.ToInt64(xmlResponseSubmissionNode.Attributes["DepartmentID"].Value);
                            }

                            // CurrentResponse is set before SetFormReferenceLists and the
                            // CurrentForm lookups below, and it is cleared after the save.
                            ResponseManager.CurrentResponse = response;
                            ReferenceDataManager.SetFormReferenceLists(VMForm.RefListIDs);

                            // WorkflowId must exist, even if empty; an empty value leaves the
                            // workflow unset.
                            if (!string.IsNullOrEmpty(xmlResponseSubmissionNode.Attributes["WorkflowId"].Value))
                            {
                                response.ResponseWorkFlowID = Convert.ToInt64(xmlResponseSubmissionNode.Attributes["WorkflowId"].Value);
                            }

                            Dictionary<long, EntryWithDefaultValue> entryType = VMEntry.GetFormEntryTypeHash(response.ResponseFormID);

                            foreach (XmlNode xmlResponseSubmissionEntryNode in xmlResponseSubmissionNode.ChildNodes)
                            {
                                if (xmlResponseSubmissionEntryNode.Name.Equals("DIEntry"))
                                {
                                    responseData = new ResponseDataViewModel();
                                    responseData.RespDataID = System.Guid.NewGuid().ToString();
                                    responseData.RespDataResponseGUID = response.ResponseID;

                                    if (!string.IsNullOrEmpty(xmlResponseSubmissionEntryNode.Attributes["id"].Value))
                                    {
                                        responseData.RespDataEntryID = Convert.ToInt64(xmlResponseSubmissionEntryNode.Attributes["id"].Value);
                                    }

                                    // An entry ID missing from the form throws
                                    // KeyNotFoundException, which ends the whole reply.
                                    EntryWithDefaultValue entryEdit = entryType[responseData.RespDataEntryID];
                                    ENTRY_TYPE eType = entryEdit.EntryType;

                                    //if editAsNew, then for specified entry types, we don't want any value
                                    bool keepValue = true;
                                    if (editAsNew)
                                    {
                                        // Only Signature and Photo lose their values when copying
                                        // as new: a copied signature starts empty, while text,
                                        // video and other types keep their values.
                                        keepValue = (eType != ENTRY_TYPE.Signature && eType != ENTRY_TYPE.Photo);
                                    }

                                    if (keepValue)
                                    {
                                        // Same handling as ProcessWorkFlowItemDetail: Captured
                                        // becomes "No Change" with one "No Change" extra per Extra
                                        // element, and inline photo or video data is chunked under
                                        // a new content GUID.
                                        if (xmlResponseSubmissionEntryNode.Attributes["value"].Value == "Captured")
                                        {
                                            responseData.RespDataValue = "No Change";
                                            if (xmlResponseSubmissionEntryNode.SelectNodes("Extras/Extra").Count > 0)
                                            {
                                                foreach (XmlNode imageNode in xmlResponseSubmissionEntryNode.SelectNodes("Extras/Extra"))
                                                {
                                                    ResponseDataExtraViewModel imageObj = new ResponseDataExtraViewModel();
                                                    imageObj.RespDataID = responseData.RespDataID;
                                                    imageObj.RespExtraContentGUID = string.Empty;
                                                    imageObj.RespExtraResponseGUID = responseData.RespDataResponseGUID;
                                                    imageObj.RespExtraIndex = Convert.ToInt32(imageNode.Attributes["index"].Value);
                                                    imageObj.RespExtraType = imageNode.Attributes["type"].Value;
                                                    imageObj.RespExtraStatus = "No Change";
                                                    responseData.ResponseDataExtras.Add(imageObj);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if ((eType == ENTRY_TYPE.Photo || eType == ENTRY_TYPE.Video) && !string.IsNullOrEmpty(xmlResponseSubmissionEntryNode.Attributes["value"].Value))
                                            {
                                                string contentGUID = System.Guid.NewGuid().ToString();
                                                responseData.RespDataContentGUID = contentGUID;
                                                responseData.RespDataContentGUIDTemp = contentGUID;

                                                var compressObject = ImageProcessor.GetImageCompressObject;

                                                responseData.RespDataChunkObj = new PhotoFieldModel()
                                                {
                                                    ImageChunks = ImageProcessor.SplitImageToChunks(xmlResponseSubmissionEntryNode.Attributes["value"].Value),
                                                    EntryID = responseData.RespDataEntryID,
                                                    ImageBase64String = xmlResponseSubmissionEntryNode.Attributes["value"].Value,
                                                    ContentGUID = contentGUID
                                                };

                                                responseData.RespDataValue = "No Change";
                                            }
                                            else
                                            {
                                                responseData.RespDataValue = xmlResponseSubmissionEntryNode.Attributes["value"].Value;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        responseData.RespDataValue = string.Empty;
                                    }

                                    // valueid is optional text; when it is empty,
                                    // RespDataSysValueID keeps its initial value and no child can
                                    // link to this value.
                                    if (!string.IsNullOrEmpty(xmlResponseSubmissionEntryNode.Attributes["valueid"].Value))
                                    {
                                        responseData.RespDataSysValueID = long.Parse(xmlResponseSubmissionEntryNode.Attributes["valueid"].Value);
                                    }

                                    //does it have a parent id
                                    if (!string.IsNullOrEmpty(xmlResponseSubmissionEntryNode.Attributes["parentid"].Value))
                                    {
                                        // The parent's DIEntry must come earlier in this DI,
                                        // because Find searches only data already added. The child
                                        // then takes the parent's local ID and uses the parent's
                                        // value as its MultiKey.
                                        long parentID = long.Parse(xmlResponseSubmissionEntryNode.Attributes["parentid"].Value);
                                        responseData.RespDataSysParentID = parentID;
                                        ResponseDataViewModel parentResponse = response.ResponseDataList.Find(x => x.RespDataSysValueID == parentID);

                                        //then we need the parentdata id
                                        responseData.RespDataParentDataID = parentResponse.RespDataID;
                                        responseData.RespDataMultiKey = parentResponse.RespDataValue;
                                    }

                                    // displayed is compared in lower case, so "True" counts. A
                                    // hidden value that is empty falls back to the entry's default
                                    // when one exists.
                                    if (!string.IsNullOrEmpty(xmlResponseSubmissionEntryNode.Attributes["displayed"].Value))
                                    {
                                        responseData.RespDataDisplayed = xmlResponseSubmissionEntryNode.Attributes["displayed"].Value.ToLower() == "true" ? 1 : 0;
                                        if (responseData.RespDataDisplayed == 0
                                            && string.IsNullOrEmpty(responseData.RespDataValue)
                                            && !string.IsNullOrEmpty(entryEdit.EntryDefaultValue))
                                            responseData.RespDataValue = entryEdit.EntryDefaultValue;
                                    }

                                    VMEntry vmEntryMod = ResponseManager.CurrentForm.GetEntry(responseData.RespDataEntryID);
                                    
                                    // Parent values are set, then reference data is updated, then
                                    // the data is added to the response, all before the next
                                    // DIEntry is read.
                                    ResponseManager.SetParentValue(response, responseData, vmEntryMod);                                    

                                    responseData.UpdateReferenceData(vmEntryMod);

                                    response.AddResponseData(responseData);
                                }
                            }

                            // Saved once per DI, after all its entries; CurrentResponse is then
                            // cleared.
                            response.Save(true, false, false, false, true);
                            ResponseManager.CurrentResponse = null;
                        }

                    }
                }
            }

            /// <summary>
            /// Collects the base64 text of each IMG element into a Hashtable keyed by its Index
            /// text, or "0" when absent, and replaces AppEnvironment.TempImagesBase64 with it. Keys
            /// are strings, so "1" and "01" are separate keys. A repeated index makes Hashtable.Add
            /// throw, and that error reaches the catch in ProcessResults.
            /// </summary>
            internal static void DownloadAndSaveImage(string strData)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strData);

                XmlNodeList oXmlNodeList = doc.SelectNodes("IMGs/IMG");

                Hashtable bitMapHash = new Hashtable();

                foreach (XmlNode node in oXmlNodeList)
                {
                    string nodeIndex = "0";
                    if (node.Attributes["Index"] != null)
                    {
                        nodeIndex = XmlHook.GetAttributeValue(node, "Index");
                    }

                    string imageData = node.InnerXml;
                    bitMapHash.Add(nodeIndex, imageData);
                }

                AppEnvironment.TempImagesBase64 = bitMapHash;
            }

            /// <summary>
            /// Only the user ID is applied, to both Common.AppEnv and AppEnvironment.User; the
            /// method returns true whether or not the User element had attributes.
            /// </summary>
            public static bool ProcessSSOVerification(string ResponseData)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ResponseData);

                XmlNode userNode = doc.SelectSingleNode("User");
                if (userNode.Attributes.Count > 0)
                {
                    string userId = XmlHook.GetAttributeValue(userNode, "ID");
                    Canvas.Common.Common.AppEnv.UserID = userId;
                    AppEnvironment.User.ID = userId;
                }
                return true;
            }

            /// <summary>
            /// Maps the freemium reply, read after error 5100, to AppEnvironment.Freemium_Type. For
            /// admins, each pair of LosingUsers and LosingFeatures flags (0 or 1) picks one of four
            /// types, and feature descriptions are joined only when features are lost. Non-admins
            /// record the admin's name and get a type only when LosingUsers is 1. Any other
            /// combination keeps the Default that ResetFreemiumValues set at the start of
            /// ProcessResults.
            /// </summary>
            public static void ProcessFreemium(string responseData)
            {
                var objFreemium = Common.Helpers.ConvertXMLToObject<FreemiumModel>(responseData);
                if (objFreemium != null)
                {
                    #region Admin user
                    if (objFreemium.IsAdmin == 1)
                    {
                        // Loosing Users = 0 and Losing features = 0
                        if (objFreemium.LosingUsers == 0 && objFreemium.LosingFeatures == 0)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.No_Users_No_Features;
                        }
                        //Loosing Users = 0 and Loosing features = 1
                        else if (objFreemium.LosingUsers == 0 && objFreemium.LosingFeatures == 1)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.No_Users_Features;
                            SetLosingFeatures(objFreemium.Features);
                        }
                        // Loosing Users = 1 and Loosing features = 0
                        else if (objFreemium.LosingUsers == 1 && objFreemium.LosingFeatures == 0)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.Users_No_Features;
                        }
                        // Loosing Users = 1 and Loosing features = 1
                        else if (objFreemium.LosingUsers == 1 && objFreemium.LosingFeatures == 1)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.Users_Features;
                            SetLosingFeatures(objFreemium.Features);
                        }
                    }
                    #endregion
                    #region Non-admin user
                    else
                    {
                        AppEnvironment.AdminName = objFreemium.AdminName;
                        // Loosing Users = 1 and Loosing features = 0
                        if (objFreemium.LosingUsers == 1 && objFreemium.LosingFeatures == 0)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.Users_No_Features_Submitter;
                        }
                        // Loosing Users = 1 and Loosing features = 1
                        else if (objFreemium.LosingUsers == 1 && objFreemium.LosingFeatures == 1)
                        {
                            AppEnvironment.Freemium_Type = Freemium_Type.Users_Features_Submitter;
                        }
                    }
                    #endregion
                }
            }

            /// <summary>
            /// Joins feature descriptions as an English list: one feature gives "A", two give "A
            /// and B", and three or more give "A, B and C". An empty list leaves the text empty.
            /// </summary>
            private static void SetLosingFeatures(List<Feature> features)
            {
                AppEnvironment.LosingFeaturesDetails = string.Empty;

                if (features.Count > 0)
                {
                    if (features.Count == 1)
                    {
                        AppEnvironment.LosingFeaturesDetails = features.First().Description;
                    }
                    else if (features.Count == 2)
                    {
                        AppEnvironment.LosingFeaturesDetails = features.First().Description + " and " + features.Last().Description;
                    }
                    else
                    {
                        Feature lastFeature = features.Last();
                        IEnumerable<Feature> features_without_last = features.Take(features.Count - 1);
                        foreach (Feature item in features_without_last)
                        {
                            // The empty check decides which item starts the text, so an empty
                            // first description is absorbed: "", "B", "C" gives "B and C".
                            if (string.IsNullOrEmpty(AppEnvironment.LosingFeaturesDetails))
                            {
                                AppEnvironment.LosingFeaturesDetails = item.Description;
                            }
                            else
                            {
                                AppEnvironment.LosingFeaturesDetails = string.Format("{0}, {1}", AppEnvironment.LosingFeaturesDetails, item.Description);
                            }
                        }
                        AppEnvironment.LosingFeaturesDetails = string.Format("{0} and {1}", AppEnvironment.LosingFeaturesDetails, lastFeature.Description);
                    }
                }
            }

            /// <summary>
            /// Called at the start of every ProcessResults, so the freemium state reflects only the
            /// latest reply.
            /// </summary>
            public static void ResetFreemiumValues()
            {
                AppEnvironment.IsSyncFailedDueToFreemium = false;
                AppEnvironment.LosingFeaturesDetails = string.Empty;
                AppEnvironment.AdminName = string.Empty;
                AppEnvironment.Freemium_Type = Freemium_Type.Default;
            }
        }

        #endregion

        #region Synchronization Methods

        public class Sync
        {
            #region Create & Process Sync Request

            /// <summary>
            /// Creates download request object
            /// </summary>
            /// <param name="Request"></param>
            /// <param name="RequestDoc"></param>
            /// <param name="DownloadNode"></param>
            /// <param name="RequestList"></param>
            /// <returns></returns>
            static int CreateDownloadRequests(SyncRequest Request, XmlDocument RequestDoc, ref XmlNode DownloadNode, ref Hashtable RequestList)
            {
                XmlNode RequestNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                string guid = Guid.NewGuid().ToString();
                RequestList[guid] = Request;
                RequestNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                RequestNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                if (Request.Type == REQUEST_TYPE.SUBMISSION_HISTORY)
                {
                    string id = String.IsNullOrEmpty(VMSubmissionHistory.AppID) ? "" : VMSubmissionHistory.AppID;
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("FormID", id));
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("Page", AppEnvironment.SubmissionListCurrentPage.ToString()));
                    // advanced search
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("FromDate", VMSubmissionHistory.FromDate ?? ""));
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("ToDate", VMSubmissionHistory.ToDate ?? ""));
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("SearchText", VMSubmissionHistory.SearchText ?? ""));
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("AllUsers", VMSubmissionHistory.AllUsers.ToString()));
                }

                if (Request.Type == REQUEST_TYPE.WORKFLOW_HISTORY)
                {                    
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("Page", UI_WorkflowHistory.WorkflowHistoryCurrentPage.ToString()));
                    // Filter
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("Filter", VMWorkflowHistory.FilterText ?? ""));
                }

                XmlNode Data = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");
                XmlNode RequestParams = Data;

                if (Request.Type == REQUEST_TYPE.EDIT_ALL_SUBMISSION_DATA)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "Subs", "");
                    XmlNode subNode = RequestDoc.CreateNode(XmlNodeType.Element, "Sub", "");
                    subNode.Attributes.Append(RequestDoc.NewAtribute("FormID", AppEnvironment.EditSubmissionFormID.ToString()));
                    subNode.Attributes.Append(RequestDoc.NewAtribute("GUID", AppEnvironment.EditSubmissionSubmID));
                    RequestParams.AppendChild(subNode);
                }
                else if (Request.Type == REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "IMGs", "");
                }
                else if (Request.Type == REQUEST_TYPE.WORKFLOW_ITEMS)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "Subs", "");
                }
                else if (Request.Type == REQUEST_TYPE.WF_ITEMDETAIL)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "Subs", "");
                }
                else if (Request.Type == REQUEST_TYPE.GET_SINGLE_FORM)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "Forms", "");
                    XmlNode form = RequestDoc.CreateNode(XmlNodeType.Element, "Form", "");
                    form.Attributes.Append(RequestDoc.NewAtribute("ID", AppEnvironment.EditSubmissionFormID.ToString()));
                    RequestParams.AppendChild(form);
                }

                if (Request.Type == REQUEST_TYPE.FORGOT_PASSWORD)
                {
                    RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "ForgotPassword", "");
                    RequestParams.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.User.Username));
                }

                if (Request.Type == REQUEST_TYPE.DOWNLOAD_IMAGE)
                {
                    DataTable images = GetImages();

                    AppEnvironment.Images = images;

                    foreach (VMForm Form in AppEnvironment.FormList)
                    {   
                            DataRow imageIDRow = images.Rows.Find(Form.ImageID);
                            if (imageIDRow != null && imageIDRow["ImageString"] != null)
                            {
                                RequestParams = RequestDoc.CreateNode(XmlNodeType.Element, "", "Image", "");
                                RequestParams.Attributes.Append(RequestDoc.NewAtribute("ID", Form.ImageID.ToString()));
                                RequestParams.Attributes.Append(RequestDoc.NewAtribute("Version", Form.Version));
                                Data.AppendChild(RequestParams);
                            } 
                    }
                }

                if (Request.Type == REQUEST_TYPE.GET_FORM_LIST)
                {
                    RequestNode.Attributes.Append(RequestDoc.NewAtribute("SendImage", "false"));
                }

                foreach (SyncRequestParameter reqP in Request.Parameters)
                {
                    reqP.AddNodeAndAttributes(RequestParams, RequestDoc);
                }

                if (RequestParams.Name != Data.Name)
                {
                    Data.AppendChild(RequestParams);
                }
                
                RequestNode.AppendChild(Data);
                DownloadNode.AppendChild(RequestNode);
                
                return DownloadNode.OuterXml.Length;
            }

            /// <summary>
            /// Processes response from server
            /// </summary>
            /// <param name="ResponseString"></param>
            /// <param name="RequestList"></param>
            /// <returns></returns>
            static ArrayList ProcessResults(string ResponseString, Hashtable RequestList, ref ArrayList SyncRequests)
            {
                string requestID = string.Empty;
                if (!AppEnvironment.HIPAA)
                {
                    Logging.LogMessage("AppFunctions", "ProcessResults", ResponseString, LOG_LEVEL.VERBOSE);
                }
                AppFunctions.ProcessResponse.ResetFreemiumValues();

                ArrayList aLErrors = new ArrayList();

                if (ResponseString.Length > 0)
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(ResponseString);

                        XmlNodeList oXmlNodeList = doc.SelectNodes("Responses/Response");

                        foreach (XmlNode oNode in oXmlNodeList)
                        {
                            if (oNode.Attributes != null)
                            {
                                requestID = oNode.Attributes["RequestID"].Value;
                                
                                SyncRequest request = (SyncRequest)RequestList[requestID];
                                REQUEST_TYPE requestType = request.Type;
                                
                                int resultCode = Convert.ToInt32(oNode.Attributes["Error"].Value);
                                string resultDesc = oNode.Attributes["ErrorDesc"].Value;

                                XmlNode oDataNode = oNode.SelectSingleNode("Data");

                                string responseData = "";

                                if (oDataNode.HasChildNodes && !string.IsNullOrEmpty(oDataNode.InnerXml))
                                {
                                    responseData = oDataNode.InnerXml;
                                }

                                if (resultCode == 0 && responseData.Length > 0)
                                {
                                    //requestID is the guid of the request that corresponds with the xml id for the request on the device

                                    switch (requestType)
                                    {
                                        case REQUEST_TYPE.VERIFY_USERID:
                                            AppFunctions.ProcessResponse.ProcessUserVerification(responseData);
                                            break;
                                        case REQUEST_TYPE.GET_FORM_LIST:
                                        case REQUEST_TYPE.GET_SINGLE_FORM:
                                            AppFunctions.ProcessResponse.ProcessFormsUpdate(responseData);
                                            break;
                                        case REQUEST_TYPE.DOWNLOAD_IMAGE:
                                            AppFunctions.ProcessResponse.ProcessImageUpdate(responseData);
                                            break;
                                        case REQUEST_TYPE.SUBMISSION_HISTORY:
                                            AppFunctions.ProcessResponse.ProcessSubmitHistory(responseData);
                                            break;
                                        case REQUEST_TYPE.GET_DISPATCH_ITEM:
                                            AppFunctions.ProcessResponse.ProcessDispatch(requestID, responseData);
                                            break;
                                        case REQUEST_TYPE.GET_WORK_FLOW:
                                            AppFunctions.ProcessResponse.ProcessWorkFlow(requestID, responseData);
                                            break;
                                        case REQUEST_TYPE.WORKFLOW_ITEMS:
                                            AppFunctions.ProcessResponse.ProcessWorkFlowItemUpdate(requestID, responseData, ref SyncRequests);
                                            break;
                                        case REQUEST_TYPE.WF_ITEMDETAIL:
                                            AppFunctions.ProcessResponse.ProcessWorkFlowItemDetail(requestID, responseData);
                                            break;
                                        case REQUEST_TYPE.EDIT_ALL_SUBMISSION_DATA:
                                            // A copy as new (SubmissionType New) is "edit as new":
                                            // its signature and photo values are cleared.
                                            AppFunctions.ProcessResponse.ProcessEditSubmission(responseData, (AppEnvironment.SubmissionType == SubmissionTypes.New));
                                            break;
                                        case REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE:
                                            AppFunctions.ProcessResponse.DownloadAndSaveImage(responseData);
                                            break;
                                        case REQUEST_TYPE.DOWNLOAD_REF_LIST:
                                            AppFunctions.ProcessResponse.ProcessRefDataList(oDataNode);
                                            break;
                                        case REQUEST_TYPE.VERIFY_SSO:
                                            AppFunctions.ProcessResponse.ProcessSSOVerification(responseData);
                                            break;
                                        case REQUEST_TYPE.WORKFLOW_HISTORY:
                                            AppFunctions.ProcessResponse.ProcessWorkflowHistory(responseData);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    if (resultCode > 0)
                                    {
                                        if (resultCode == 5100)
                                        {
                                            Logging.LogMessage("Sync", "ProcessResult", "Freemium error code has been received", LOG_LEVEL.ERROR);
                                            AppFunctions.ProcessResponse.ProcessFreemium(responseData);
                                        }
                                        GenericObject error = new GenericObject(resultCode, resultDesc);
                                        aLErrors.Add(error);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GenericObject error = new GenericObject(999, "Error Processing Response");
                        aLErrors.Add(error);
                        Logging.LogMessage("Sync", "ProcessResults", ex.Message, LOG_LEVEL.ERROR);
                    }
                }
                return aLErrors;
            }

            public static bool SyncReq(ArrayList SyncRequests, bool UploadData, UserControls.ucSynchronizeProgress ucSync)
            {
                bool SyncStatus = false;

                AppUtils.SpinCursor(true);

                ucSync.Visibility = Visibility.Visible;

                ucSync.SyncRequests = SyncRequests;
                ucSync.isSyncSilent = false;
                bool retry = true;
                while (retry)
                {
                    AppUtils.SpinCursor(true);
                    ucSync.Sync();
                    if (ucSync.SyncStatus == SYNC_STATUS.ERROR)
                    {
                        AppUtils.SpinCursor(false);
                        retry = (MessageBox.Show("Synchronization failed. Do you wish to retry?", "Synchronization Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes);
                    }
                    else
                    {
                        retry = false;
                    }

                }

                AppUtils.SpinCursor(false);

                return SyncStatus;
            }

            /// <summary>
            /// Checks Sync requests and calles appropriate functions
            /// </summary>
            /// <param name="SyncRequests"></param>
            /// <returns></returns>
            public static SYNC_STATUS Synchronize(ref ArrayList SyncRequests)
            {
                SYNC_STATUS result = SYNC_STATUS.WARN;
                SubsReceived = string.Empty;
                SubsRemoved = string.Empty;

                while (SyncRequests.Count > 0)
                {

                    SyncRequest currentRequest = (SyncRequest)SyncRequests[0];

                    result = SynchronizeRequest(currentRequest, ref SyncRequests);

                    if (result == SYNC_STATUS.OK)
                    {
                        SyncRequests.Remove(currentRequest);
                    }
                    else
                    {
                        return result;
                    }

                }

                if (SubsReceived.Length > 0)
                {
                    SubsReceived = "The following submissions have been received:" + SubsReceived;
                    MessageBox.Show(SubsReceived, "Notification Message", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None);
                }

                if (SubsRemoved.Length > 0)
                {
                    SubsRemoved = "The following submissions have been removed:" + SubsRemoved;
                    MessageBox.Show(SubsRemoved, "Notification Message", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None);
                }


                return result;
            }

            /// <summary>
            /// Checks Sync requests and calles appropriate functions
            /// </summary>
            /// <param name="SyncRequests"></param>
            /// <returns></returns>
            public static SYNC_STATUS UcSynchronize(ref ArrayList SyncRequests, UserControls.ucSynchronizeProgress SyncPop)
            {
                SYNC_STATUS result = SYNC_STATUS.OK;
                SubsReceived = string.Empty;
                SubsRemoved = string.Empty;

                while (SyncRequests.Count > 0)
                {

                    SyncRequest currentRequest = (SyncRequest)SyncRequests[0];

                    switch (currentRequest.Type)
                    {
                        case REQUEST_TYPE.UPDATE_DISPATCH_STATUS:
                            result = SyncUpdateDispatchStatus(currentRequest, SyncRequests);
                            break;
                        case REQUEST_TYPE.UPLOAD_CONTENT:
                            result = SyncUploadContent(currentRequest, SyncRequests);
                            break;
                        case REQUEST_TYPE.UPLOAD_RESPONSE:
                        case REQUEST_TYPE.EDIT_UPLOAD_RESPONSE:
                            result = SyncUploadResponse(currentRequest, SyncRequests);
                            break;
                        case REQUEST_TYPE.DOWNLOAD_REF_LIST:
                            result = SyncRefListData(currentRequest, SyncRequests);
                            break;
                        default:
                            result = UcSynchronizeRequest(currentRequest, ref SyncRequests);
                            break;
                    }

                    if (result == SYNC_STATUS.OK)
                    {
                        if (currentRequest.Type == REQUEST_TYPE.REQUEST_CONTACT_SUPPORT)
                        {
                            Logging.LogFileCleanUp();
                        }
                        SyncRequests.Remove(currentRequest);
                    }
                    else
                    {
                        return result;
                    }

                }

                return result;
            }

            /// <summary>
            /// Processes request, opens and connection and route result to proper function
            /// </summary>
            /// <param name="SyncRequest"></param>
            /// <param name="SyncRequests"></param>
            /// <returns></returns>
            private static SYNC_STATUS SynchronizeRequest(SyncRequest SyncRequest, ref ArrayList SyncRequests)
            {
                Hashtable RequestList = new Hashtable();
                ArrayList SyncRemoveFiles = new ArrayList();

                XMLWrapper.SyncID = System.Guid.NewGuid().ToString();

                XmlDocument RequestDoc = new XmlDocument();
                XmlNode Request = RequestDoc.CreateNode(XmlNodeType.Element, "", "Requests", "");

                Request.Attributes.Append(RequestDoc.NewAtribute("Synchronization", XMLWrapper.SyncID));
                string authStringToUse = "Password";
                var sso = CanvasSSO.GetSSO();
                 if (sso == CanvasSSO.SSO_CANVAS)
                {
                    authStringToUse = "Token";
                }
                if (SyncRequest.Type == REQUEST_TYPE.FORGOT_PASSWORD)
                {
                    Request.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.User.ResetEmailID));
                    Request.Attributes.Append(RequestDoc.NewAtribute(authStringToUse, ""));
                }
                else if (SyncRequest.Type == REQUEST_TYPE.REQUEST_CONTACT_SUPPORT)
                {
                    Request.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.ContactSupportEmail));
                    Request.Attributes.Append(RequestDoc.NewAtribute(authStringToUse, "testpassword"));

                }
                else
                {
                    Request.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.User.CurrentUser));
                    Request.Attributes.Append(RequestDoc.NewAtribute(authStringToUse, AppEnvironment.User.CurrentPassword));

                }
                Request.Attributes.Append(RequestDoc.NewAtribute("DeviceType", AppSpecific.DeviceType.ToString()));
                Request.Attributes.Append(RequestDoc.NewAtribute("Device", AppEnvironment.Device));
                Request.Attributes.Append(RequestDoc.NewAtribute("Version", AppSettings.VERSION));
                Request.Attributes.Append(RequestDoc.NewAtribute("DeviceInfo", AppSpecific.GetDeviceInfo().ToString()));
                
                XmlNode UploadReq = RequestDoc.CreateNode(XmlNodeType.Element, "", "Upload", "");

                XmlNode DownloadReq = RequestDoc.CreateNode(XmlNodeType.Element, "", "Download", "");

                int size = RequestDoc.OuterXml.Length;
                SyncRequest request = SyncRequest;

                switch (request.Type)
                {
                    case REQUEST_TYPE.UPDATE_DISPATCH_STATUS:
                    case REQUEST_TYPE.UPLOAD_CONTENT:
                    case REQUEST_TYPE.UPLOAD_RESPONSE:
                        size += CreateUploadRequests(ref request, RequestDoc, ref UploadReq, ref RequestList, null);
                        break;
                    case REQUEST_TYPE.REQUEST_CONTACT_SUPPORT:
                    case REQUEST_TYPE.SHOW_USER_FEEDBACK:
                        size += CreateUploadRequests(ref request, RequestDoc, ref DownloadReq, ref RequestList, null);
                        break;
                    default:
                        size += CreateDownloadRequests(request, RequestDoc, ref DownloadReq, ref RequestList);
                        break;
                }

                Request.AppendChild(UploadReq);
                Request.AppendChild(DownloadReq);
                int dRequests = Request.SelectNodes("Download/Request").Count;
                int uRequests = Request.SelectNodes("Upload/Request").Count;

                string IOResult = string.Empty;
                SYNC_STATUS result = SYNC_STATUS.OK;

                try
                {

                    if (WebService.SendtoServer(Request.OuterXml))
                    {
                        StreamReader srRead = File.OpenText(AppEnvironment.TemporaryFile);
                        IOResult = srRead.ReadToEnd();
                        srRead.Close();
                        File.Delete(AppEnvironment.TemporaryFile);
                    }

                    if (IOResult.Length > 0)
                    {
                        string SyncStart = "<SyncResult>";
                        string SyncEnd = "</SyncResult>";

                        int DataStart = IOResult.IndexOf(SyncStart) + SyncStart.Length;
                        int DataEnd = IOResult.IndexOf(SyncEnd) - DataStart;

                        IOResult = IOResult.Substring(DataStart, DataEnd);
                        bool cleanSyncQueue = true;

                        try
                        {
                            int requestCount = 0;
                            ArrayList aLErrors = null;
                            aLErrors = ProcessResults(IOResult, RequestList, ref SyncRequests);
                            ArrayList handledCodes = new ArrayList();//contains synced results i.e. already processed
                            // handledCodes holds the codes already handled, so each distinct
                            // result code is shown or acted on only once per reply, even when
                            // several requests fail with it.
                            foreach (GenericObject error in aLErrors)
                            {
                                bool alreadyHandled = false;
                                foreach (long id in handledCodes)
                                {
                                    if (id == error.ID)
                                    {	
                                        alreadyHandled = true;
                                    }
                                }

                                if (!alreadyHandled)
                                {
                                    string ErrorMessage = error.Description.ToString() + " (" + error.ID.ToString() + ")";
                                    
                                    string theTitle = "Error";
                                    if (error.ID > 8999)
                                    {
                                        theTitle = "Information";
                                    }
                                    else if (error.ID > 4999)
                                    {
                                        cleanSyncQueue = false;
                                    }

                                    switch (error.ID)
                                    {
                                        case (long)REQUEST_RESULT_CODE.ERROR_USER_INVALID:
                                            if (AppSettings.APP_WEBSERVICE_URL_ALTERNATE.Length > 0 && AppEnvironment.WebServicesURLAuthenticated.Length == 0)
                                            {
                                                if (String.Compare(AppEnvironment.WebServicesURL,AppSettings.APP_WEBSERVICE_URL) == 0)
                                                {
                                                    //change server and rerun sync
                                                    AppEnvironment.WebServicesURL = AppSettings.APP_WEBSERVICE_URL_ALTERNATE;
                                                    
                                                    return Synchronize(ref SyncRequests);
                                                }
                                                else
                                                {
                                                    //set back to default
                                                    AppEnvironment.WebServicesURL = AppSettings.APP_WEBSERVICE_URL;
                                                }
                                                
                                            }
                                            else
                                            {
                                                MessageBox.Show(ErrorMessage, theTitle);
                                            }
                                            break;
                                        case (long)REQUEST_RESULT_CODE.REQUIRES_FULL_REDOWNLOAD:
                                            MessageService.ShowMessage("User is SSO Configured", error.Description.ToString(), ExMsgStyling.BtnOk);
                                            return SYNC_STATUS.CLEAR_APP;            // Account is configured for ping federate.
                                        default:
                                            MessageBoxResult msgResult = MessageService.ShowMessage("Invalid UserName/Password", ErrorMessage + "Do you wish to reset your password? If yes check your email for reset.", ExMsgStyling.BtnYesNo);
                                            if (msgResult == MessageBoxResult.Yes)
                                            {
                                                return SYNC_STATUS.RESET_PWD;
                                            }
                                            break;
                                    }
                                }
                                handledCodes.Add(error.ID);
                            }

                            if (aLErrors.Count <= requestCount)
                            {
                                result = SYNC_STATUS.OK;
                                AppEnvironment.WebServicesURLAuthenticated = AppEnvironment.WebServicesURL;

                                if (SyncRequest.Type == REQUEST_TYPE.VERIFY_USERID)
                                {
                                    AppConfiguration.SaveServerResponse();
                                }

                                if (SyncRequest.Type == REQUEST_TYPE.DOWNLOAD_REF_LIST)
                                {
                                    result = SYNC_STATUS.GET_WORKFLOW;
                                }
                            }
                            else
                            {
                                if (cleanSyncQueue)
                                {
                                    result = SYNC_STATUS.ERROR;
                                }
                                else
                                {
                                    result = SYNC_STATUS.WARN;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.LogMessage("Sync", "Synchronize", ex.Message, LOG_LEVEL.WARNING);
                            MessageService.ShowMessage("Error Processing Result", ex.Message);
                            result = SYNC_STATUS.ERROR;
                        }
                    }
                    else
                    {
                        string theTitle = "Error";
                        string ErrorMessage = "Response not received from server, please try again.  If the error occurs, please contact support.";

                        MessageService.ShowMessage(theTitle, ErrorMessage, ExMsgStyling.BtnOk);

                        result = SYNC_STATUS.ERROR;
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowMessage("Error", ex.Message);
                    result = SYNC_STATUS.ERROR;
                }

                if (result == SYNC_STATUS.ERROR | (int)AppEnvironment.LogLevel >= (int)LOG_LEVEL.INFORMATION)
                {
                    if (!Directory.Exists(AppEnvironment.RequestsDirectory))
                    {
                        Directory.CreateDirectory(AppEnvironment.RequestsDirectory);
                    }
                    if (!Directory.Exists(AppEnvironment.ResultsDirectory))
                    {
                        Directory.CreateDirectory(AppEnvironment.ResultsDirectory);
                    }
                    Request.Attributes[authStringToUse].Value = string.Empty;
                    RequestDoc.AppendChild(Request);
                    RequestDoc.Save(AppEnvironment.RequestsDirectory + "\\" + XMLWrapper.SyncID + ".xml");

                    if (IOResult.Length > 0)
                    {
                        XmlDocument resultDoc = new XmlDocument();
                        resultDoc.LoadXml(IOResult);
                        resultDoc.Save(AppEnvironment.ResultsDirectory + "\\" + XMLWrapper.SyncID + ".xml");
                    }

                }
                else
                {
                    if (Directory.Exists(AppEnvironment.ResultsDirectory))
                    {
                        foreach (string Old in Directory.GetFiles(AppEnvironment.ResultsDirectory, "*.*"))
                        {
                            File.Delete(Old);

                        }
                    }
                    if (Directory.Exists(AppEnvironment.RequestsDirectory))
                    {
                        foreach (string Old in Directory.GetFiles(AppEnvironment.RequestsDirectory, "*.*"))
                        {
                            File.Delete(Old);

                        }
                    }
                }

                if (result == SYNC_STATUS.OK)
                {
                    foreach (string filePath in SyncRemoveFiles)
                    {

                        int counter = 0;
                        //delete signature file
                        if (filePath.IndexOf("Sig_") > -1)
                        {
                            while (System.IO.File.Exists(filePath))
                            {
                                try
                                {
                                    Canvas.Extensions.BackGroundWorker.DoEvents();
                                    System.IO.File.Delete(filePath);
                                    if (counter > 100)
                                    {
                                        break;
                                    }
                                    counter++;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else if (AppEnvironment.ShowImagePrompt.Equals(AppSettings.APP_CONFIG_IMAGEPROMPT_DELETE))
                        {
                            Logging.LogMessage("Sync", "Synchronize", "Auto delete file: " + filePath, LOG_LEVEL.ERROR);
                            while (System.IO.File.Exists(filePath))
                            {
                                Logging.LogMessage("Sync", "Synchronize", "Attmpeting to delete existing file: " + filePath, LOG_LEVEL.ERROR);
                                try
                                {
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                                    System.IO.File.Delete(filePath);

                                    if (counter > 100)
                                    {
                                        break;
                                    }
                                    counter++;
                                }
                                catch (Exception ex)
                                {
                                    Logging.LogMessage("Sync", "Synchronize", "Error deleting file: " + filePath + " - " + ex.Message, LOG_LEVEL.ERROR);
                                }
                            }

                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Processes request, gets called from the UcSynchronize (UI) from the UcSynchronize.xaml.cs
            /// </summary>
            /// <param name="SyncRequest"></param>
            /// <param name="SyncRequests"></param>
            /// <returns></returns>
            private static SYNC_STATUS UcSynchronizeRequest(SyncRequest SyncRequest, ref ArrayList SyncRequests, IDictionary<string, string> values = null)
            {
                Hashtable RequestList = new Hashtable();

                XMLWrapper.SyncID = System.Guid.NewGuid().ToString();

                XmlDocument RequestDoc = new XmlDocument();
                XmlNode Request = RequestDoc.CreateNode(XmlNodeType.Element, "", "Requests", "");

                Request.Attributes.Append(RequestDoc.NewAtribute("Synchronization", XMLWrapper.SyncID));
                string authStringToUse = "Password";
                var sso = CanvasSSO.GetSSO();
                if (sso == CanvasSSO.SSO_CANVAS)
                {
                    authStringToUse = "Token";
                }
                if (SyncRequest.Type == REQUEST_TYPE.FORGOT_PASSWORD)
                {
                    Request.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.User.ResetEmailID));
                    Request.Attributes.Append(RequestDoc.NewAtribute(authStringToUse, ""));
                }
                else
                {
                    Request.Attributes.Append(RequestDoc.NewAtribute("Username", AppEnvironment.User.CurrentUser));
                    Request.Attributes.Append(RequestDoc.NewAtribute(authStringToUse, AppEnvironment.User.CurrentPassword));

                }
                Request.Attributes.Append(RequestDoc.NewAtribute("DeviceType", AppSpecific.DeviceType.ToString()));
                Request.Attributes.Append(RequestDoc.NewAtribute("Device", AppEnvironment.Device));
                Request.Attributes.Append(RequestDoc.NewAtribute("Version", AppSettings.VERSION));
                Request.Attributes.Append(RequestDoc.NewAtribute("DeviceInfo", AppSpecific.GetDeviceInfo().ToString()));
                
                XmlNode UploadReq = RequestDoc.CreateNode(XmlNodeType.Element, "", "Upload", "");

                XmlNode DownloadReq = RequestDoc.CreateNode(XmlNodeType.Element, "", "Download", "");

                int size = RequestDoc.OuterXml.Length;
                SyncRequest request = SyncRequest;

                switch (request.Type)
                {
                    case REQUEST_TYPE.UPLOAD_RESPONSE:
                    case REQUEST_TYPE.EDIT_UPLOAD_RESPONSE:
                    case REQUEST_TYPE.UPDATE_DISPATCH_STATUS:
                    case REQUEST_TYPE.UPLOAD_CONTENT:
                    case REQUEST_TYPE.SHOW_USER_FEEDBACK:
                    case REQUEST_TYPE.DOWNLOAD_ALL_LOGS:
                        size += CreateUploadRequests(ref request, RequestDoc, ref UploadReq, ref RequestList, values);
                        break;
                    case REQUEST_TYPE.REQUEST_CONTACT_SUPPORT:
                        size += CreateUploadRequests(ref request, RequestDoc, ref DownloadReq, ref RequestList, null);
                        break;
                    default:
                        size += CreateDownloadRequests(request, RequestDoc, ref DownloadReq, ref RequestList);
                        break;
                }


                Request.AppendChild(UploadReq);
                Request.AppendChild(DownloadReq);
                int dRequests = Request.SelectNodes("Download/Request").Count;
                int uRequests = Request.SelectNodes("Upload/Request").Count;

                string IOResult = string.Empty;
                SYNC_STATUS result = SYNC_STATUS.OK;


                try
                {

                    if (WebService.SendtoServer(Request.OuterXml))
                    {
                        StreamReader srRead = File.OpenText(AppEnvironment.TemporaryFile);
                        IOResult = srRead.ReadToEnd();
                        srRead.Close();
                        File.Delete(AppEnvironment.TemporaryFile);
                    }

                    if (IOResult.Length > 0)
                    {
                        try
                        {
                            string SyncStart = "<SyncResult>";
                            string SyncEnd = "</SyncResult>";

                            short requestCount = 0;
                            ArrayList aLErrors = null;
                            AppEnvironment.IsLoggedIn = true;
                            bool cleanSyncQueue = true;
                            bool updateLater = false;

                            if (SyncRequest.Type != REQUEST_TYPE.DOWNLOAD_REF_LIST_COL)
                            {
                                int DataStart = IOResult.IndexOf(SyncStart) + SyncStart.Length;
                                int DataEnd = IOResult.IndexOf(SyncEnd) - DataStart;
                                IOResult = IOResult.Substring(DataStart, DataEnd);
                                aLErrors = ProcessResults(IOResult, RequestList, ref SyncRequests);
                            }
                            else
                            {
                                aLErrors = ProcessResponse.ProcessRefDataListColumn(IOResult, SyncRequest, values);
                            }
                            ArrayList handledCodes = new ArrayList();//contains synced results i.e. already processed
                            foreach (GenericObject error in aLErrors)
                            {
                                bool alreadyHandled = false;
                                foreach (long id in handledCodes)
                                {
                                    if (id == error.ID)
                                    {
                                        alreadyHandled = true;
                                    }
                                }
                                if (!alreadyHandled)
                                {

                                    string ErrorMessage = error.Description.ToString() + " (" + error.ID.ToString() + ")";
                                    string theTitle = "Error";
                                    
                                    if (error.ID > 8999)
                                    {
                                        theTitle = "Information";
                                    }
                                    else if (error.ID > 4999)
                                    {	
                                        cleanSyncQueue = false;
                                    }

                                    switch (error.ID)
                                    {
                                        case (long)REQUEST_RESULT_CODE.ERROR_USER_INVALID:
                                            if (AppSettings.APP_WEBSERVICE_URL_ALTERNATE.Length > 0 && AppEnvironment.WebServicesURLAuthenticated.Length == 0)
                                            {
                                                if (String.Compare(AppEnvironment.WebServicesURL, AppSettings.APP_WEBSERVICE_URL) == 0)
                                                {
                                                    //change server and rerun sync
                                                    AppEnvironment.WebServicesURL = AppSettings.APP_WEBSERVICE_URL_ALTERNATE;

                                                    return Synchronize(ref SyncRequests);
                                                }
                                                else
                                                {
                                                    //set back to default & show normal error
                                                    AppEnvironment.WebServicesURL = AppSettings.APP_WEBSERVICE_URL;
                                                    MessageService.ShowMessage(theTitle, ErrorMessage, ExMsgStyling.BtnOk);
                                                }

                                            }
                                            else
                                            {
                                                MessageService.ShowMessage(theTitle, ErrorMessage, ExMsgStyling.BtnOk);
                                            }
                                            break;
                                        case (long)REQUEST_RESULT_CODE.INVALID_CREDENTIALS:
                                            AppEnvironment.SyncErrorMessage = "HideValidationError";
                                            MessageService.ShowMessage(theTitle, ErrorMessage, ExMsgStyling.BtnOk);
                                            AppEnvironment.IsSyncSuccess = false;
                                            break;
                                        case (long)REQUEST_RESULT_CODE.UPDATE_APP:
                                            MessageBoxResult messageResult = MessageService.ShowMessage("Update Your SelriTec App",
                                                "You are running an outdated version of SelriTec.  Would you like to update now?",
                                                ExMsgStyling.BtnYesNo,
                                                new List<string>() { "Update", "Later" });

                                            if (messageResult == MessageBoxResult.Yes)
                                            {
                                                Helper.OpenWebLink("https://www.selritec.example/m");
                                                Environment.Exit(0);
                                            }
                                            updateLater = true;
                                            break;
                                        case (long)REQUEST_RESULT_CODE.REQUIRES_FULL_REDOWNLOAD:
                                            AppEnvironment.IsSyncSuccess = false;
                                            Extensions.UI_Common.ServeMessage = new List<string> { theTitle, ErrorMessage };
                                            result = SYNC_STATUS.CLEAR_APP;
                                            break;
                                        case (long)REQUEST_RESULT_CODE.USER_FREEMIUM:
                                            AppEnvironment.IsSyncSuccess = false;
                                            Extensions.UI_Common.ServeMessage = new List<string> { theTitle, ErrorMessage };
                                            result = SYNC_STATUS.FREEMIUM;
                                            break;
                                        default:
                                            AppEnvironment.IsSyncSuccess = false;
                                            Extensions.UI_Common.ServeMessage = new List<string>();
                                            Extensions.UI_Common.ServeMessage.Add(theTitle);
                                            Extensions.UI_Common.ServeMessage.Add(ErrorMessage);
                                            result = SYNC_STATUS.ERROR;
                                            break;
                                    }
                                }
                                handledCodes.Add(error.ID);
                            }

                            // updateLater is set only by the UPDATE_APP case. When the user picks
                            // "Later", the sync still counts as OK even though that error was
                            // reported.
                            if (updateLater || aLErrors.Count <= requestCount)
                            {
                                result = SYNC_STATUS.OK;
                                AppEnvironment.WebServicesURLAuthenticated = AppEnvironment.WebServicesURL;

                                if (SyncRequest.Type == REQUEST_TYPE.VERIFY_USERID)
                                {
                                    AppConfiguration.SaveServerResponse();
                                }
                                else if(SyncRequest.Type == REQUEST_TYPE.DOWNLOAD_REF_LIST) 
                                {
                                    result = SYNC_STATUS.GET_WORKFLOW;
                                }
                            }
                            else
                            {
                                if (result == SYNC_STATUS.FREEMIUM)
                                {
                                    result = SYNC_STATUS.FREEMIUM;
                                }
                                else if (result != SYNC_STATUS.CLEAR_APP)
                                {
                                    if (cleanSyncQueue)
                                    {
                                        result = SYNC_STATUS.ERROR;
                                    }
                                    else
                                    {
                                        result = SYNC_STATUS.WARN;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.LogMessage("Sync", "Synchronize", ex.Message, LOG_LEVEL.WARNING);
                            result = SYNC_STATUS.ERROR;
                        }
                    }
                    else
                    {
                        string ErrorMessage = "Response not received from server, please try again.  If the error occurs, please contact support.";
                        AppEnvironment.SyncErrorMessage = ErrorMessage;
                        result = SYNC_STATUS.ERROR;
                    }

                }
                catch (Exception)
                {
                    result = SYNC_STATUS.ERROR;
                }

                return result;
            }


            /// <summary>
            /// Creates upload request object
            /// </summary>
            /// <param name="Request"></param>
            /// <param name="RequestDoc"></param>
            /// <param name="UploadNode"></param>
            /// <param name="RequestList"></param>
            /// <returns></returns>
            static int CreateUploadRequests(ref SyncRequest Request, XmlDocument RequestDoc, ref XmlNode UploadNode, ref Hashtable RequestList, IDictionary<string, string> values = null)
            {
                int size = 0;
                XmlNode RequestNode;
                string guid = Guid.NewGuid().ToString();
                RequestList[guid] = Request;

                switch (Request.Type)
                {
                    case REQUEST_TYPE.DOWNLOAD_ALL_LOGS:
                        RequestNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                        RequestNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                        RequestNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));
                        XmlNode Data = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");

                        Data.Attributes.Append(RequestDoc.NewAtribute("username", AppEnvironment.User.Username));

                        RequestNode.AppendChild(Data);
                        UploadNode.AppendChild(RequestNode);
                        break;
                    case REQUEST_TYPE.SHOW_USER_FEEDBACK:
                        RequestNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                        RequestNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                        RequestNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));
                        XmlNode feedbackData = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");
                        XmlNode feedbackNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Feedback", "");

                        feedbackNode.Attributes.Append(RequestDoc.NewAtribute("Text", AppEnvironment.UserFeedback));
                        
                        feedbackData.AppendChild(feedbackNode);
                        RequestNode.AppendChild(feedbackData);
                        UploadNode.AppendChild(RequestNode);
                        break;
                    case REQUEST_TYPE.REQUEST_CONTACT_SUPPORT:
                        string logData = string.Empty;
                        string logFiles = string.Empty;

                        if (AppEnvironment.IsSendDB)
                        {
                            string encryptedDB = EncryptDB.GetEncryptedDBForUpload();

                            XmlNode dbRequestNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                            dbRequestNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                            dbRequestNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                            XmlNode dbDataNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");
                            XmlNode dbFileNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "File", "");
                            dbFileNode.Attributes.Append(RequestDoc.NewAtribute("Name", EncryptDB.SendDatabaseFileName));

                            XmlNode dbFileDataNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "FileData", "");
                            XmlNode dbCData = RequestDoc.CreateCDataSection(encryptedDB);

                            dbFileDataNode.AppendChild(dbCData);
                            dbFileNode.AppendChild(dbFileDataNode);
                            dbDataNode.AppendChild(dbFileNode);
                            dbRequestNode.AppendChild(dbDataNode);
                            UploadNode.AppendChild(dbRequestNode);
                        }
                        else
                        {
                            // The Logs attribute joins the contents of every waiting log file,
                            // as all of them are deleted after the reply. FileName collects every
                            // path, each followed by a comma.
                            foreach (string logFile in Directory.GetFiles(AppEnvironment.LogDirectory, "*." + Logging.EXT_LOG_FILE_UPLOAD))
                            {
                                StreamReader logReader = File.OpenText(logFile);
                                string fileLog = logReader.ReadToEnd();
                                logReader.Close();
                                logData += fileLog;
                                size += fileLog.Length;
                                logFiles = logFiles + logFile + ",";
                            }

                            Request.FileName = logFiles;

                            XmlNode logRequestNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                            logRequestNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                            logRequestNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                            string userInput = "Automatic Error Log Upload";
                            if (AppEnvironment.ContactSupportUserComments.Trim().Length > 0)
                            {
                                userInput = AppEnvironment.ContactSupportUserComments;
                                logRequestNode.Attributes.Append(RequestDoc.NewAtribute("AutoLog", "false"));
                            }
                            else
                            {
                                logRequestNode.Attributes.Append(RequestDoc.NewAtribute("AutoLog", "true"));
                            }

                            XmlNode logDataNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");
                            XmlNode mailLogsNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "MailLogs", "");
                            mailLogsNode.Attributes.Append(RequestDoc.NewAtribute("UserInput", userInput));
                            mailLogsNode.Attributes.Append(RequestDoc.NewAtribute("Logs", logData));

                            foreach (SyncRequestParameter reqP in Request.Parameters)
                            {
                                mailLogsNode.Attributes.Append(RequestDoc.NewAtribute(reqP.Name, reqP.Value));
                            }

                            logDataNode.AppendChild(mailLogsNode);
                            logRequestNode.AppendChild(logDataNode);
                            UploadNode.AppendChild(logRequestNode);
                        }
                        break;
                    case REQUEST_TYPE.UPLOAD_RESPONSE: 
                    case REQUEST_TYPE.EDIT_UPLOAD_RESPONSE:
                        ResponseViewModel response = ResponseManager.ResponseToUpload;
                        if (response == null)
                        {
                            break;
                        }

                        string xmlString = AppFunctions.UserForms.CreateXMLResults(response);

                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xmlString);

                        XmlNode uploadResponseNode = null;

                        if (doc.FirstChild.Attributes["GUID"].Value.Length == 0)
                        {
                            doc.FirstChild.Attributes["GUID"].Value = System.Guid.NewGuid().ToString();
                        }
                        
                        uploadResponseNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                        uploadResponseNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                        uploadResponseNode.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                        XmlNode uploadResponseDataNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");

                        uploadResponseDataNode.InnerXml = doc.FirstChild.OuterXml;

                        uploadResponseNode.AppendChild(uploadResponseDataNode);

                        RequestList[guid] = Request;

                        foreach (SyncRequestParameter reqP in Request.Parameters)
                        {
                            XmlNode paramNode = RequestDoc.CreateNode(XmlNodeType.Element, "", reqP.Name, "");
                            paramNode.InnerText = reqP.Value;

                            foreach (SyncRequestAttribute reqA in reqP.Attributes)
                            {
                                paramNode.Attributes.Append(RequestDoc.NewAtribute(reqA.Name, reqA.Value));
                            }

                            size += paramNode.OuterXml.Length;

                            uploadResponseNode.AppendChild(paramNode);
                        }

                        uploadResponseNode.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));

                        UploadNode.AppendChild(uploadResponseNode);

                        break;
                    case REQUEST_TYPE.UPLOAD_CONTENT:
                        
                        XmlNode RequestNodeUploadContent = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                        RequestNodeUploadContent.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                        RequestNodeUploadContent.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                        XmlNode DataNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");

                        XmlNode contentNode = RequestDoc.CreateNode(XmlNodeType.Element, "", "Content", "");
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("ResultFormGUID", values["ResultFormGUID"]));
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("EntryID", values["EntryID"]));
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("ContentGUID", values["ContentGUID"]));
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("ContentIndex", values["ContentIndex"]));
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("ContentLast", values["ContentLast"]));
                        contentNode.Attributes.Append(RequestDoc.NewAtribute("Value", values["Value"]));

                        DataNode.AppendChild(contentNode);

                        RequestNodeUploadContent.AppendChild(DataNode);

                        RequestDoc.AppendChild(RequestNodeUploadContent);

                        foreach (SyncRequestParameter reqP in Request.Parameters)
                        {
                            XmlNode paramNode = RequestDoc.CreateNode(XmlNodeType.Element, "", reqP.Name, "");
                            paramNode.InnerText = reqP.Value;

                            foreach (SyncRequestAttribute reqA in reqP.Attributes)
                            {
                                paramNode.Attributes.Append(RequestDoc.NewAtribute(reqA.Name, reqA.Value));
                            }

                            size += paramNode.OuterXml.Length;

                            RequestNodeUploadContent.AppendChild(paramNode);
                        }
                        
                        UploadNode.AppendChild(RequestNodeUploadContent);
                        break;
                    case REQUEST_TYPE.UPDATE_DISPATCH_STATUS:
                        XmlNode RequestNodeUpdateDispatch = RequestDoc.CreateNode(XmlNodeType.Element, "", "Request", "");
                        RequestNodeUpdateDispatch.Attributes.Append(RequestDoc.NewAtribute("Type", Request.Type.ToString()));
                        RequestNodeUpdateDispatch.Attributes.Append(RequestDoc.NewAtribute("GUID", guid));

                        XmlNode DataNodeUpdateDispatch = RequestDoc.CreateNode(XmlNodeType.Element, "", "Data", "");

                        foreach (var pair in values)
                        {
                            XmlNode Param = RequestDoc.CreateNode(XmlNodeType.Element, "", "DI", "");
                            Param.Attributes.Append(RequestDoc.NewAtribute("ID", pair.Key));
                            DataNodeUpdateDispatch.AppendChild(Param);
                        }

                        RequestNodeUpdateDispatch.AppendChild(DataNodeUpdateDispatch);
                        

                        foreach (SyncRequestParameter reqP in Request.Parameters)
                        {
                            XmlNode paramNode = RequestDoc.CreateNode(XmlNodeType.Element, "", reqP.Name, "");
                            paramNode.InnerText = reqP.Value;

                            foreach (SyncRequestAttribute reqA in reqP.Attributes)
                            {
                                paramNode.Attributes.Append(RequestDoc.NewAtribute(reqA.Name, reqA.Value));
                            }

                            size += paramNode.OuterXml.Length;

                            RequestNodeUpdateDispatch.AppendChild(paramNode);
                        }

                        UploadNode.AppendChild(RequestNodeUpdateDispatch);
                        break;
                    default:
                        break;
                }
                return size;
            }



            /// <summary>
            /// Create download request attribute object
            /// </summary>
            /// <param name="RequestType"></param>
            /// <param name="Extras"></param>
            /// <returns></returns>
            public static SyncRequest CreateReq(REQUEST_TYPE RequestType, Dictionary<string, string> extras = null)
            {
                return new SyncRequest(RequestType)
                {
                    Parameters = CreateReqParamAttributes(RequestType, extras)
                };
            }

            /// <summary>
            /// Create download request parameter object
            /// </summary>
            /// <param name="RequestType"></param>
            /// <param name="Extras"></param>
            /// <returns></returns>
            private static ArrayList CreateReqParamAttributes(REQUEST_TYPE RequestType, Dictionary<string, string> Extras)
            {
                ArrayList SyncParam = new ArrayList();

                switch (RequestType)
                {
                    case REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE:
                        SyncRequestParameter imageParam = new SyncRequestParameter("IMG", "");
                        SyncRequestAttribute imageAttribute = new SyncRequestAttribute("id", AppEnvironment.ImageIDToDownload.ToString());
                        imageParam.Attributes.Add(imageAttribute);

                        if (AppEnvironment.ImageIndexesToDownload.Length > 0)
                        {
                            imageAttribute = new SyncRequestAttribute("indexes", AppEnvironment.ImageIndexesToDownload);
                        }

                        imageParam.Attributes.Add(imageAttribute);

                        SyncParam.Add(imageParam);

                        break;
                    case REQUEST_TYPE.GET_WORK_FLOW:
                        DataTable dt = ResponseManager.FetchAllWorkFlowIDs();
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                SyncRequestParameter workflowParam = new SyncRequestParameter("Workflow", "");
                                SyncRequestAttribute idAttribute = new SyncRequestAttribute("ID", dr["FlowID"].ToString());
                                workflowParam.Attributes.Add(idAttribute);
                                SyncParam.Add(workflowParam);
                            }
                        }

                        break;
                    case REQUEST_TYPE.WORKFLOW_ITEMS:
                        dt = ResponseManager.GetAvailableHandoffs();
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                SyncRequestParameter subParam = new SyncRequestParameter("Sub", "");
                                string responseId = (!string.IsNullOrEmpty(dr["ResponseMasterGUID"].ToString())) ? "ResponseMasterGUID" : "ResponseID";
                                SyncRequestAttribute guid = new SyncRequestAttribute("GUID", dr[responseId].ToString());
                                SyncRequestAttribute handoffsID = new SyncRequestAttribute("HandoffsId", dr["ResponseHandoffID"].ToString());
                                SyncRequestAttribute workFlowID = new SyncRequestAttribute("WorkflowId", dr["ResponseWorkflowID"].ToString());
                                subParam.Attributes.Add(guid);
                                subParam.Attributes.Add(handoffsID);
                                subParam.Attributes.Add(workFlowID);
                                SyncParam.Add(subParam);
                            }
                        }

                        break;
                    case REQUEST_TYPE.WF_ITEMDETAIL:
                        SyncRequestParameter itemDetailParam = new SyncRequestParameter("Sub", "");
                        SyncRequestAttribute guidAttribute = new SyncRequestAttribute("GUID", Extras["GUID"]);
                        itemDetailParam.Attributes.Add(guidAttribute);
                        SyncParam.Add(itemDetailParam);
                        break;
                    case REQUEST_TYPE.GET_DISPATCH_ITEM:
                        dt = ResponseManager.FetchAllDispatches();

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                SyncRequestParameter dispatchParamDownload = new SyncRequestParameter("DI", "");

                                SyncRequestAttribute idAttribute = new SyncRequestAttribute("ID", dr["ResponseDispatchID"].ToString());

                                dispatchParamDownload.Attributes.Add(idAttribute);

                                SyncParam.Add(dispatchParamDownload);
                            }
                        }

                        break;
                    case REQUEST_TYPE.GET_FORM_LIST:
                        List<UI_AppListModel> uiFormList = VMForm.GetAllForms(true);
                        foreach (UI_AppListModel uiForm in uiFormList)
                        {
                            SyncRequestParameter formParam = new SyncRequestParameter("Form", "");
                            SyncRequestAttribute SAttributeID = new SyncRequestAttribute("ID", uiForm.ItemID.ToString());
                            SyncRequestAttribute SAttributeVersion = new SyncRequestAttribute("Version", uiForm.AppVersion.ToString().Replace("-", ""));
                            SyncRequestAttribute SAttributeAllow = new SyncRequestAttribute("AllowEmail", uiForm.AllowEmail.ToString());
                            SyncRequestAttribute SAttributeimageID = new SyncRequestAttribute("ImageID", uiForm.ImageID.ToString());
                            SyncRequestAttribute SAttributeShowMenu = new SyncRequestAttribute("ShowMenu", uiForm.ShowMenu.ToString());
                            SyncRequestAttribute SAttributeRecall = new SyncRequestAttribute("RemRecall", uiForm.RemRecall.ToString());
                            SyncRequestAttribute SAttributeWorkflowID = new SyncRequestAttribute("WorkflowId", uiForm.WorkflowID.ToString());
                            SyncRequestAttribute SAttributeQuality = new SyncRequestAttribute("CompressionQuality", uiForm.CompressionQuality);
                            SyncRequestAttribute SAttributeDemension = new SyncRequestAttribute("CompressionDimension", uiForm.CompressionDimension);

                            SyncRequestAttribute SAttributeStatus = new SyncRequestAttribute("Status", uiForm.Status);
                            SyncRequestAttribute SAttributeEditable = new SyncRequestAttribute("Editable", uiForm.Editable);

                            List<VMDepartment> vmDepartments = VMDepartment.FetchAll(uiForm.ItemID);
                            SyncRequestAttribute departmentIds = new SyncRequestAttribute("Departments", string.Join(",",vmDepartments.ConvertAll<string>(delegate(VMDepartment c) { return c.DepartmentID.ToString(); })));

                            formParam.Attributes.Add(SAttributeID);
                            formParam.Attributes.Add(SAttributeVersion);
                            formParam.Attributes.Add(SAttributeAllow);
                            formParam.Attributes.Add(SAttributeimageID);
                            formParam.Attributes.Add(SAttributeShowMenu);
                            formParam.Attributes.Add(SAttributeRecall);
                            formParam.Attributes.Add(SAttributeWorkflowID);
                            formParam.Attributes.Add(SAttributeQuality);
                            formParam.Attributes.Add(SAttributeDemension);
                            formParam.Attributes.Add(SAttributeStatus);
                            formParam.Attributes.Add(SAttributeEditable);
                            formParam.Attributes.Add(departmentIds);

                            List<VMFolders> folders = VMFolders.FetchAppFolderByFormID(uiForm.ItemID);

                            if (folders.Count > 0)
                            {
                                SyncRequestParameter foldersParam = new SyncRequestParameter("Folders", "");

                                foreach (VMFolders folder in folders)
                                {
                                    SyncRequestParameter folderParam = new SyncRequestParameter("Folder", "");
                                    SyncRequestAttribute SAttributeFolderID = new SyncRequestAttribute("ID", folder.FolderID.ToString());
                                    SyncRequestAttribute SAttributeFolderName = new SyncRequestAttribute("Name", folder.FolderName);

                                    folderParam.Attributes.Add(SAttributeFolderID);
                                    folderParam.Attributes.Add(SAttributeFolderName);
                                    foldersParam.ChildNodes.Add(folderParam);
                                }
                                formParam.ChildNodes.Add(foldersParam);
                            }
                            SyncParam.Add(formParam);
                        }
                        break;
                    case REQUEST_TYPE.DOWNLOAD_REF_LIST:
                        DataTable RefDataLists = CanvasDAL.TblReferenceList.Fetch(null);

                        foreach (DataRow RefDataList in RefDataLists.Rows)
                        {
                            SyncRequestParameter listParam = new SyncRequestParameter("List", "");
                            SyncRequestAttribute SAttributeID = new SyncRequestAttribute("ID", RefDataList["RefListID"].ToString());
                            SyncRequestAttribute SAttributeVersion = new SyncRequestAttribute("Version", RefDataList["RefListVersion"].ToString());

                            listParam.Attributes.Add(SAttributeID);
                            listParam.Attributes.Add(SAttributeVersion);

                            SyncParam.Add(listParam);
                        }

                        break;
                    case REQUEST_TYPE.DOWNLOAD_REF_LIST_COL:
                        SyncRequestParameter columnParam = new SyncRequestParameter("List", "");
                        SyncRequestAttribute SAttributeIDCol = new SyncRequestAttribute("ID", Extras["ID"]);
                        SyncRequestAttribute SAttributeVersionCol = new SyncRequestAttribute("Version", Extras["Version"]);
                        SyncRequestAttribute SAttributeColumn = new SyncRequestAttribute("ColumnIndexes", Extras["ColumnIndexes"]);

                        columnParam.Attributes.Add(SAttributeIDCol);
                        columnParam.Attributes.Add(SAttributeVersionCol);
                        columnParam.Attributes.Add(SAttributeColumn);

                        SyncParam.Add(columnParam);

                        break;

                }
                return SyncParam;
            }

            #endregion

            #region Asynch 

            private static DataTable GetImages()
            {
                VMImage Image = new VMImage();
                DataTable Images = Image.Fetch();
                AppEnvironment.Images = Images;
                return Images;

            }

            #endregion

            #region Sync General

            /// <summary>
            /// Starts Sync and handles UI behavior
            /// </summary>
            /// <param name="SyncRequests"></param>
            /// <returns></returns>
            public static bool SyncRequest(ArrayList SyncRequests, bool UploadData, UserControls.ucSynchronizeProgress ucSync)
            {
                bool SyncStatus = false;
                ucSync.Visibility = Visibility.Visible;
                ucSync.SyncRequests = SyncRequests;

                AppUtils.SpinCursor(true);

                ucSync.isSyncSilent = true;

                bool retry = true;
                while (retry)
                {
                    AppUtils.SpinCursor(true);
                    ucSync.Sync();

                    if (ucSync.SyncStatus == SYNC_STATUS.ERROR)
                    {
                        AppUtils.SpinCursor(false);
                        retry = (MessageBox.Show("Synchronization failed. Do you wish to retry?", "Synchronization Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes);
                    }
                    else
                    {
                        retry = false;
                    }

                }

                switch (ucSync.SyncStatus)
                {
                    case SYNC_STATUS.ERROR:
                        AppUtils.SpinCursor(false);
                        break;

                    case SYNC_STATUS.WARN:
                        SyncStatus = false;
                        break;

                    case SYNC_STATUS.RESET_PWD:
                        SyncRequests.Clear();
                        SyncRequests.Add(Sync.CreateReq(REQUEST_TYPE.FORGOT_PASSWORD));

                        SyncStatus = Sync.SyncReq(SyncRequests, true, ucSync);
                        break;

                    case SYNC_STATUS.GET_WORKFLOW:
                        SyncRequests.Clear();
                        // The lists are asked for again: their reply leads SyncRefListData to
                        // the column requests, each made with the list's ID, Version and column.
                        SyncRequests.Add(Sync.CreateReq(REQUEST_TYPE.DOWNLOAD_REF_LIST));

                        SyncStatus = Sync.SyncReq(SyncRequests, true, ucSync);
                        break;

                    case SYNC_STATUS.OK:
                        break;
                }
                ucSync = null;
                AppUtils.SpinCursor(false);

                return SyncStatus;
            }


            #endregion

            #region sync request response

            #region SYNC COLLECTION ASYNC
            /// <summary>
            /// Gets triggered when submit button is pressed
            /// </summary>
            /// <param name="ucSync"></param>
            /// <returns></returns>
            public static bool SyncUploadSubmission(UserControls.ucSynchronizeProgress ucSync)
            {
                bool successfullySync = false;
                ucSync.Visibility = Visibility.Visible;

                bool retry = true;
                while (retry)
                {
                    ucSync.Sync();
                    if (ucSync.SyncStatus == SYNC_STATUS.ERROR)
                    {
                        retry = (MessageBox.Show("Synchronization failed. Do you wish to retry?", "Synchronization Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes);
                    }
                    else
                    {
                        retry = false;
                    }

                }

                switch (ucSync.SyncStatus)
                {
                    case SYNC_STATUS.WARN:
                        successfullySync = false;
                        break;
                    case SYNC_STATUS.OK:
                        successfullySync = true;
                        AppEnvironment.User.LastLogin = DateTime.Now;
                        break;
                }
                ucSync = null;

                return successfullySync;
            }
            #endregion

            #region SYNC LIST ASYNC
            private static SYNC_STATUS SyncUploadContent(SyncRequest oRequest, ArrayList SyncRequests)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                SYNC_STATUS result = SYNC_STATUS.OK;

                Dictionary<string, List<PhotoFieldModel>> imageBytesLST = ResponseManager.FetchAllResponseDataChunk();

                if (imageBytesLST != null)
                {
                    bool isSyncOK;
                    foreach (KeyValuePair<string, List<PhotoFieldModel>> responseChunks in imageBytesLST)
                    {
                        isSyncOK = true;
                        foreach (PhotoFieldModel chunkData in responseChunks.Value)
                        {
                            if (chunkData != null && chunkData.ImageChunks.Count > 0)
                            {
                                string isLast = "false";
                                for (int chunkIterator = 0; chunkIterator < chunkData.ImageChunks.Count; chunkIterator++)
                                {
                                    values = new Dictionary<string, string>();

                                    if (chunkIterator == chunkData.ImageChunks.Count - 1)
                                    {
                                        isLast = "true";
                                    }

                                    values.Add("ResultFormGUID", chunkData.ResultFormGUID);
                                    values.Add("EntryID", chunkData.EntryID.ToString());
                                    values.Add("ContentGUID", chunkData.ContentGUID);
                                    values.Add("ContentIndex", chunkIterator.ToString());
                                    values.Add("ContentLast", isLast);
                                    values.Add("Value", chunkData.ImageChunks[chunkIterator]);
                                    
                                    SYNC_STATUS chunkResult = UcSynchronizeRequest(oRequest, ref SyncRequests, values);

                                    // A failed chunk does not stop the loop. The remaining chunks
                                    // are still sent, but the response is kept for a later retry,
                                    // and the failure is what the method returns.
                                    isSyncOK = (chunkResult != SYNC_STATUS.OK) ? false : isSyncOK;
                                    result = (chunkResult != SYNC_STATUS.OK) ? chunkResult : result;
                                }
                            }
                        }

                        if (isSyncOK)
                        {
                            ResponseViewModel syncedResponse = ResponseManager.GetResponseByID(responseChunks.Key, false);
                            if (syncedResponse.ResponseStatus == (int)RESPONSE_STATUS.SYNCED)
                            {
                                syncedResponse.Delete();
                            }
                        }
                    }
                }
                return result;
            }

            private static SYNC_STATUS SyncUpdateDispatchStatus(SyncRequest oRequest, ArrayList SyncRequests)
            {
                SYNC_STATUS result = SYNC_STATUS.OK;
                Dictionary<string, string> values = new Dictionary<string, string>();

                List<ResponseViewModel> responses = ResponseManager.GetResponses(RESPONSE_STATUS.DISPATCH, false);
                
                if (responses != null && responses.Count > 0)
                {
                    values = new Dictionary<string, string>();

                    //The dispatch ids might not all be unique...i.e. if the value changes for the same dispatch id that could happen.  Only want unique dispatch ids
                    foreach (ResponseViewModel response in responses)
                    {
                        if (!values.ContainsKey(response.ResponseDispatchID.ToString()))
                        {
                            values.Add(response.ResponseDispatchID.ToString(), response.ResponseDispatchID.ToString());
                        }
                    }

                    result = UcSynchronizeRequest(oRequest, ref SyncRequests, values);

                    //mark the responses 
                    if (result == SYNC_STATUS.OK)
                    {
                        foreach (ResponseViewModel response in responses)
                        {
                            response.ResponseStatus = (int)RESPONSE_STATUS.NEW;
                            response.UpdateStatus();
                        }
                    }
                }

                return result;
            }

            private static SYNC_STATUS SyncUploadResponse(SyncRequest oRequest, ArrayList SyncRequests)
            {
                SYNC_STATUS result = SYNC_STATUS.OK;

                List<ResponseViewModel> responses = null;

                responses = ResponseManager.GetResponses(RESPONSE_STATUS.APPROVED, true); 

                foreach (ResponseViewModel rvm in responses)
                {
                    ResponseManager.ResponseToUpload = rvm;

                    if (string.IsNullOrEmpty(ResponseManager.ResponseToUpload.ResponseMasterGUID))
                    {
                        oRequest.Type = REQUEST_TYPE.UPLOAD_RESPONSE;
                    }
                    else
                    {
                        oRequest.Type = REQUEST_TYPE.EDIT_UPLOAD_RESPONSE;
                    }
                    result = UcSynchronizeRequest(oRequest, ref SyncRequests);

                    if (result != SYNC_STATUS.OK)
                    {
                        ResponseManager.ResponseToUpload = null;
                        break;
                    }

                    if (rvm.HasContentToUpload())
                    {
                        rvm.ResponseStatus = (int)RESPONSE_STATUS.SYNCED;
                        rvm.UpdateStatus();
                    }
                    else
                    {
                        rvm.Delete();
                    }

                }

                ResponseManager.ResponseToUpload = null;

                return result;
            }

            private static SYNC_STATUS SyncRefListData(SyncRequest oRequest, ArrayList SyncRequests)
            {
                SYNC_STATUS result = SYNC_STATUS.OK;

                result = UcSynchronizeRequest(oRequest, ref SyncRequests);

                switch (result)
                {
                    case SYNC_STATUS.GET_WORKFLOW:
                    
                        if (ReferenceDataManager.ReferenceDataList.Count == 0)
                        {
                            result = SYNC_STATUS.OK;
                        }

                        Dictionary<string, string> Extras = new Dictionary<string, string>();

                        //since the current list data is now all in-memory, only
                        //need to check against the user settings rather than the settings+difference in db
                        foreach (VMRefDataLists ReferenceList in ReferenceDataManager.ReferenceDataList)
                        {
                            for (int i = 0; i < ReferenceList.ColumnCount; i++)
                            {
                                Extras.Clear();

                                Extras.Add("ID", ReferenceList.ID.ToString());
                                Extras.Add("Version", ReferenceList.Version);
                                Extras.Add("ColumnIndexes", i.ToString());

                                SyncRequest request = Sync.CreateReq(REQUEST_TYPE.DOWNLOAD_REF_LIST_COL, Extras);

                                result = UcSynchronizeRequest(request, ref SyncRequests, Extras);
                                //we can't continue processing, because somepeople might have been updated.

                                if (result != SYNC_STATUS.OK)
                                {
                                    break;
                                }
                            }

                            if (result != SYNC_STATUS.OK)
                            {
                                ReferenceDataManager.ReferenceDataList = null;
                                break;
                            }
                        }

                        //this is rolled back if there is any errors
                        if (result == SYNC_STATUS.OK)
                        {
                            if (!ReferenceDataManager.SaveLists())
                            {
                                result = SYNC_STATUS.ERROR;
                            }
                        }
                        break;
                    case SYNC_STATUS.OK:
                    case SYNC_STATUS.WARN:
                        ReferenceDataManager.ReferenceDataList = null;
                        break;
                }

                return result;
            }

            #endregion
            #endregion

            #region Constructors
            public Sync()
            {

            }
            #endregion

            public static string SubsReceived = string.Empty;
            public static string SubsRemoved = string.Empty;
        }

        #endregion
    }
}
