using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Handles one source folder and then calls itself for each subfolder. The caller passes
        /// the parent's target state: folderInfo_Write is the write-side PST folder for type 0,
        /// folderPath the disk or IMAP path built so far, strTreePath the selection-tree path and
        /// strCurrentFolder the backslash-joined display-name path. Each is extended here and
        /// handed down, so a child nests under what its parent created; when the parent was not
        /// selected, the child inherits the grandparent's target unchanged. Every exception
        /// reaching the outer try is swallowed, so a failing folder ends quietly and its siblings
        /// still run. parentOffice365Folder is only passed through.
        /// </summary>
        public void ReadFolderStructure(int iSavingType, FolderInfo folderInfo, PersonalStorage pst, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, ExchangeFolderInfo parentOffice365Folder, ImapClient clientImapTarget, Chilkat.Imap clientImapTargetChilkat, MailBee.ImapMail.Imap clientImapTargetX)
        {

            try
            {

                // Set when a page of items could not be read for lack of permission (see the
                // paging catch near the end). While it stays set, every later call, for the
                // remaining subfolders and siblings too, returns here without doing anything.
                if (blnFolderAccessError)

                    return;

                // Kept so the paging catch can put folderInfo back to the value it had on entry
                // before it leaves the item loop.
                FolderInfo folderInfo_Parent = folderInfo;

                // The stream and writer are locals, so each call opens and closes its own MBOX
                // output, and nothing a subfolder writes goes through its parent's writer.
                FileStream fileStream = null;

                // The Exchange target for types 11, 15 and 24. It is resolved or created further
                // down, and its Uri is where each item is appended. Each call starts from a fresh
                // instance, not from the parent's folder.
                ExchangeFolderInfo parentFolder = new ExchangeFolderInfo();

                // Set for calendar folders of types 9 and 23, whose items then go to
                // customFolderPath instead of folderPath.
                bool blnIsCustomFolder = false;

                string customFolderPath = string.Empty;

                MboxStorageWriter mboxWriter = null;

                string strFolderDisplayName = folderInfo.DisplayName;

                // An empty display name is given a fixed text, so the path building and the
                // selection match below never work with an empty segment.
                if (strFolderDisplayName.Length == 0)
                {

                    strFolderDisplayName = "Folder Name is Missing";

                }

                // Builds the backslash-joined display path. For a parent path 'Top\\Inbox' and the
                // folder 'Work' the result is 'Top\\Inbox\\Work'; at the root, where the incoming
                // path is empty, no leading backslash is added.
                if (strCurrentFolder.Length > 0)

                    strCurrentFolder = strCurrentFolder + '\\';

                strCurrentFolder = strCurrentFolder + strFolderDisplayName;

                string strCurrentFolderF = strCurrentFolder;

                // Shortens the path for display to its last 40 characters behind a leading
                // '...\\'. A 50-character path loses its first 10 characters and ends up 44
                // characters long. strCurrentFolder itself keeps the full path for the target
                // logic.
                if (strCurrentFolderF.Length > 40)
                {

                    strCurrentFolderF = strCurrentFolderF.Remove(0, strCurrentFolderF.Length - 40);

                    strCurrentFolderF = "...\\" + strCurrentFolderF;

                }

                // Shared with the rest of the window; only the shortened form is stored there.
                strCurrentFolderName_Global = strCurrentFolderF;

                // Progress_Added is called with -2 once per folder before any item work; further
                // down it receives 0 in parent-only or bundle mode and the running item count for
                // each item.
                Progress_Added(-2);

                // The tree segment is the display name, ' - ', ContentCount and ' bytes'. Both
                // selection checks compare against the strings in ListSelectedPath, so this form
                // has to match how those entries were written.
                string folderName = strFolderDisplayName + " - " + folderInfo.ContentCount + " bytes";

                strTreePath = strTreePath + '\\' + folderName;

                bool blnSelected = false;

                // A folder counts as selected here when any entry of ListSelectedPath contains its
                // tree path, compared without case. Being a substring test, it also matches every
                // ancestor of a checked folder, so the folders above a checked one get their
                // target folders. The first matching entry decides and ends the loop; with no
                // match blnSelected stays false. Whether items are copied is decided later by an
                // exact match.
                for (int i = 0; i < ListSelectedPath.Count; i++)
                {

                    blnSelected = ListSelectedPath[i].ToLower().Contains(strTreePath.ToLower());

                    if (blnSelected)
                    {

                        // In these saving types, and whenever folders are merged, some default
                        // folders are treated specially once a match is found.
                        if (iSavingType == 0 || iSavingType == 10 || iSavingType == 11 || iSavingType == 21 || iSavingType == 24 || chkbox_MergeFolders.Checked)
                        {

                            // A folder named exactly Calendar, Contacts or Recipient Cache, in any
                            // case, is deselected, so no target folder is made for it. For type 10
                            // its name is also taken out of strCurrentFolder, the path its
                            // subfolders receive.
                            if (strFolderDisplayName.ToLower() == "calendar" || strFolderDisplayName.ToLower() == "contacts" || strFolderDisplayName.ToLower() == "recipient cache")
                            {
                                blnSelected = false;

                                if (iSavingType == 10)
                                {

                                    strCurrentFolder = strCurrentFolder.Replace(strFolderDisplayName, "");

                                }

                            }

                            // Applies to type 10 always, and to types 11, 21 and 24 only when the
                            // folder structure is retained.
                            if (iSavingType == 10 || (chkbox_RetainFolderStructure.Checked && (iSavingType == 11 || iSavingType == 24 || iSavingType == 21)))
                            {

                                // A folder named "Deleted Items", "Sent Items" or "CP Sent Emails",
                                // in any case, takes the else branch, where the name is dropped
                                // from the path and the folder is deselected.
                                if (string.Compare(strFolderDisplayName, "Deleted Items", true) != 0 && string.Compare(strFolderDisplayName, "Sent Items", true) != 0 && string.Compare(strFolderDisplayName, "CP Sent Emails", true) != 0)
                                {



                                }
                                else
                                {
                                    strCurrentFolder = strCurrentFolder.Replace(strFolderDisplayName, "");
                                    blnSelected = false;
                                }

                            }

                        }

                        break;

                    }
                }

                // Type 0: the target is a folder tree in the write-side PST, reached through
                // folderInfo_Write.
                if (iSavingType == 0)
                {
                    if (blnSelected)
                    {

                        // With an existing hierarchy kept, the target is found again from the
                        // write root on each call instead of nesting under the parent's write
                        // folder, so folders whose names already exist there are reused rather
                        // than added a second time.
                        if (blnMaintainAnExistingFolderHierarchy)
                        {
                            // A failure anywhere in this walk is swallowed and leaves
                            // folderInfo_Write at the last folder reached, which the items and the
                            // subfolders then use.
                            try
                            {

                                // Starts at pstStorage_Write and ignores the folderInfo_Write
                                // passed in by the caller.
                                folderInfo_Write = pstStorage_Write;

                                string strFolderPathShort = string.Empty;

                                // When the display path contains '...\\', only the part that
                                // begins 12 characters after its last occurrence is used;
                                // otherwise the whole path is.
                                int iPos = strCurrentFolder.LastIndexOf("...\\");

                                if (iPos != -1)
                                {

                                    strFolderPathShort = strCurrentFolder.Substring(iPos + 12);

                                }

                                else
                                {

                                    strFolderPathShort = strCurrentFolder;

                                }

                                string strPath = strFolderPathShort;

                                // Walks the path one segment at a time. For 'Top\\Inbox\\Work' the
                                // loop gets or creates 'Top' under the root, then 'Inbox' below
                                // it, and leaves with 'Work' as the last segment, which is created
                                // with a container class taken from the source folder.
                                while (true)
                                {

                                    iPos = strPath.IndexOf('\\');

                                    if (iPos != -1)
                                    {

                                        string strPathChild = strPath.Substring(0, iPos);

                                        // GetSubFolder finds an existing child by name; only when
                                        // it returns null is a new one added, and either way the
                                        // walk moves down into it.
                                        FolderInfo folderInfoChild = folderInfo_Write.GetSubFolder(strPathChild);

                                        if (folderInfoChild == null)

                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strPathChild);

                                        else

                                            folderInfo_Write = folderInfoChild;

                                        // Drops the handled segment and its backslash, so
                                        // 'Top\\Inbox\\Work' becomes 'Inbox\\Work'.
                                        strPath = strPath.Remove(0, iPos + 1);

                                    }

                                    else
                                    {

                                        // An existing last folder is reused as it is. A new one
                                        // gets IPF.Contact when the source class starts with
                                        // IPF.Contact, IPF.Appointment when it equals that
                                        // exactly, and the default class otherwise.
                                        FolderInfo folderInfo_WriteChild = folderInfo_Write.GetSubFolder(strPath);

                                        if (folderInfo_WriteChild == null)
                                        {

                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                            {

                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Contact");
                                            }

                                            else
                                            {

                                                if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {

                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Appointment");
                                                }

                                                else
                                                {

                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath);

                                                }

                                            }

                                        }

                                        else

                                            folderInfo_Write = folderInfo_WriteChild;



                                        break;

                                    }

                                }

                            }
                            catch
                            {

                            }

                        }

                        else
                        {


                            // Without a kept hierarchy, AddSubFolder is called under the parent's
                            // write folder without first looking for a folder of the same name.
                            string tempFolderPath = string.Empty;


                            // ProcessNamesWithBadChars may change the name through its ref
                            // parameter, and a non-empty return value then replaces it; an empty
                            // return keeps the name as it stands.
                            if (chkbox_RemoveBadChars.Checked)
                            {
                                tempFolderPath = ProcessNamesWithBadChars(ref strFolderDisplayName);

                            }

                            if (tempFolderPath.Length > 0)

                                strFolderDisplayName = tempFolderPath;



                            // The container class follows the rule of the hierarchy walk: a prefix
                            // test for IPF.Contact, so any class beginning with it becomes a
                            // contact folder, and an exact test for IPF.Appointment.
                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                            {

                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderDisplayName, "IPF.Contact");
                            }

                            else
                            {

                                if (folderInfo.ContainerClass == "IPF.Appointment")
                                {

                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderDisplayName, "IPF.Appointment");
                                }

                                else
                                {

                                    // The new folder becomes folderInfo_Write, so this folder's
                                    // items and all its subfolders go inside it.
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderDisplayName);

                                }

                            }

                        }
                    }
                }

                else
                {

                    // Types 11, 15 and 24 write to Exchange through Client. Only a selected folder
                    // resolves parentFolder, the folder its items are later appended to.
                    if (iSavingType == 11 || iSavingType == 15 || iSavingType == 24)
                    {

                        if (blnSelected)
                        {

                            try
                            {


                                string folderPathByName = string.Empty;

                                // The same '...\\' rule as for type 0 gives folderPathByName, the
                                // display path from which the Exchange path is built.
                                int iPos = strCurrentFolder.LastIndexOf("...\\");

                                if (iPos != -1)
                                {

                                    folderPathByName = strCurrentFolder.Substring(iPos + 12);

                                }

                                else
                                {

                                    folderPathByName = strCurrentFolder;

                                }

                                string tempFolderPath = string.Empty;

                                // With the structure retained for types 11 and 24, a folder is
                                // mapped onto the mailbox's well-known folders, first by its own
                                // name and then by markers in its path; anything unmatched is
                                // created under the root by its path. Type 15, or a run without
                                // the retained structure, takes the else branch and builds
                                // everything below ExchangeContactsPathValue.
                                if (chkbox_RetainFolderStructure.Checked && (iSavingType == 11 || iSavingType == 24))
                                {

                                    // Lowercase default names used to recognise path segments
                                    // below. When bad characters are removed, they first pass
                                    // through ProcessDefaultFolderNames, so they compare against
                                    // paths that went through the same cleaning.
                                    string strDeletedItems = "deleted items";

                                    string strInbox = "inbox";

                                    string strOutbox = "outbox";

                                    string strDrafts = "drafts";

                                    string strSentItems = "sent items";

                                    string strCalendar = "calendar";

                                    string strContacts = "contacts";

                                    if (chkbox_RemoveBadChars.Checked)
                                    {

                                        ProcessDefaultFolderNames(ref strDeletedItems, ref strInbox, ref strOutbox, ref strDrafts, ref strSentItems, ref strCalendar, ref strContacts);

                                    }

                                    // A failure while resolving the folder is swallowed and leaves
                                    // parentFolder as it was when the failure happened.
                                    try
                                    {

                                        tempFolderPath = string.Empty;

                                        if (chkbox_RemoveBadChars.Checked)
                                        {

                                            tempFolderPath = ProcessNamesWithBadChars(ref strFolderDisplayName);

                                        }

                                        // strTempName keeps the name as it was after the ref call
                                        // but before a non-empty return value replaced it; the
                                        // suffix tests below use this form, while
                                        // strFolderDisplayName carries the cleaned name.
                                        var strTempName = strFolderDisplayName;

                                        if (tempFolderPath.Length > 0)

                                            strFolderDisplayName = tempFolderPath;



                                        // The name tests run in this order, compared in lower
                                        // case, and the first matching ending wins. A folder named
                                        // 'Team Notes' ends with 'notes' and maps to Notes; 'CP
                                        // Sent Emails' maps to Sent Items. Calendar and Contacts
                                        // map to their folders unless the name ends with the
                                        // matching exception text. These branches only look the
                                        // well-known folder up and create nothing.
                                        if (strTempName.ToLower().EndsWith("notes"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.NotesUri);



                                        else if (strTempName.ToLower().EndsWith("tasks"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.TasksUri);



                                        else if (strTempName.ToLower().EndsWith("inbox"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.InboxUri);



                                        else if (strTempName.ToLower().EndsWith("deleted items"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.DeletedItemsUri);



                                        else if (strTempName.ToLower().EndsWith("drafts"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.DraftsUri);



                                        else if (strTempName.ToLower().EndsWith("sent items") || strTempName.ToLower().EndsWith("cp sent emails"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.SentItemsUri);



                                        else if (strTempName.ToLower().EndsWith("outbox"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.OutboxUri);



                                        else if (strTempName.ToLower().EndsWith("journal"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.JournalUri);



                                        else if (strTempName.ToLower().EndsWith("calendar") && !strTempName.ToLower().EndsWith("<calendar name exception>"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.CalendarUri);



                                        else if (strTempName.ToLower().EndsWith("contacts") && !strTempName.ToLower().EndsWith("<contacts name exception>"))

                                            parentFolder = Client.GetFolderInfo(WellKnownFolder.ContactsUri);

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/i/p/m", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // Each path-marker branch follows one pattern: remove
                                            // the marker and, where listed, a leading default-name
                                            // segment; turn backslashes into slashes; look the
                                            // rest up with FolderExists under the well-known
                                            // folder that branch passes; create it there when the
                                            // lookup leaves parentFolder null. For
                                            // 'root/msgfolderroot/i/p/m\\Projects' the rest is
                                            // '\\Projects', which becomes '/Projects'.
                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/i/p/m", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            // The out parameter of FolderExists is what the next
                                            // line tests: a null result leads to creating the
                                            // folder under the same well-known folder.
                                            Client.FolderExists(WellKnownFolder.NotesUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.NotesUri, correctFolderPath);



                                        }

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/outbox", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/outbox", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.TasksUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.TasksUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/deleteditems", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strInbox + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // A path that holds the inbox name followed by a
                                            // backslash loses that segment at its first
                                            // occurrence, so 'inbox\\Sub' becomes 'Sub'. The
                                            // length removed is the name plus one for the
                                            // backslash.
                                            if (folderPathByName.IndexOf(strInbox + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                                folderPathByName = folderPathByName.Remove(folderPathByName.IndexOf(strInbox + "\\", StringComparison.OrdinalIgnoreCase), strInbox.Length + 1);



                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/deleteditems", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.InboxUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.InboxUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/outbox", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strDeletedItems + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // The same single removal for the deleted-items name;
                                            // for the unchanged name 'deleted items' that is 14
                                            // characters, 13 for the name and one for the
                                            // backslash.
                                            if (folderPathByName.IndexOf(strDeletedItems + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                                folderPathByName = folderPathByName.Remove(folderPathByName.IndexOf(strDeletedItems + "\\", StringComparison.OrdinalIgnoreCase), strDeletedItems.Length + 1);



                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/outbox", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.DeletedItemsUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.DeletedItemsUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/sentitems", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strDrafts + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // Same removal for the drafts name; 'drafts\\' is 7
                                            // characters.
                                            if (folderPathByName.IndexOf(strDrafts + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                                folderPathByName = folderPathByName.Remove(folderPathByName.IndexOf(strDrafts + "\\", StringComparison.OrdinalIgnoreCase), strDrafts.Length + 1);



                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/sentitems", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.DraftsUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.DraftsUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("root/msgfolderroot/drafts", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf("<sent items path>", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strSentItems + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // Same removal for the sent-items name; 'sent items\\'
                                            // is 11 characters.
                                            if (folderPathByName.IndexOf(strSentItems + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                                folderPathByName = folderPathByName.Remove(folderPathByName.IndexOf(strSentItems + "\\", StringComparison.OrdinalIgnoreCase), strSentItems.Length + 1);



                                            folderPathByName = folderPathByName.Replace("root/msgfolderroot/drafts", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.SentItemsUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.SentItemsUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("<outbox path>", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // Removes the outbox path marker wherever it occurs,
                                            // then resolves the rest under the Outbox folder.
                                            folderPathByName = folderPathByName.Replace("<outbox path>", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.OutboxUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.OutboxUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("journal", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // String.Replace matches case, so the lowercase text
                                            // 'journal' is removed wherever it occurs before the
                                            // rest is resolved under the Journal folder.
                                            folderPathByName = folderPathByName.Replace("journal", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.JournalUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)

                                                parentFolder = Client.CreateFolder(WellKnownFolder.JournalUri, correctFolderPath);

                                        }

                                        else if (folderPathByName.IndexOf("calendar", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strCalendar + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // The calendar name with its backslash is removed
                                            // once, then the first 'calendar' found without regard
                                            // to case, then any lowercase 'calendar' still left;
                                            // the remainder is resolved under the Calendar folder.
                                            int iPosPath = folderPathByName.IndexOf(strCalendar + "\\", StringComparison.OrdinalIgnoreCase);

                                            if (iPosPath != -1)

                                                folderPathByName = folderPathByName.Remove(iPosPath, strCalendar.Length + 1);

                                            iPosPath = folderPathByName.IndexOf("calendar", StringComparison.OrdinalIgnoreCase);

                                            if (iPosPath != -1)

                                                folderPathByName = folderPathByName.Remove(iPosPath, 9);

                                            folderPathByName = folderPathByName.Replace("calendar", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.CalendarUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)
                                            {

                                                // UseSlashAsFolderSeparator is turned off only
                                                // around CreateFolder calls that pass an
                                                // ExchangeFolderType, and set back to true straight
                                                // after.
                                                Client.UseSlashAsFolderSeparator = false;

                                                parentFolder = Client.CreateFolder(WellKnownFolder.CalendarUri, correctFolderPath, ExchangeFolderType.Appointment);

                                                Client.UseSlashAsFolderSeparator = true;

                                            }

                                        }

                                        else if (folderPathByName.IndexOf("contacts", StringComparison.OrdinalIgnoreCase) != -1 || folderPathByName.IndexOf(strContacts + "\\", StringComparison.OrdinalIgnoreCase) != -1)

                                        {

                                            // Same three removals as for calendar, with the
                                            // contacts name, before the rest is resolved under the
                                            // Contacts folder.
                                            int iPosPath = folderPathByName.IndexOf(strContacts + "\\", StringComparison.OrdinalIgnoreCase);

                                            if (iPosPath != -1)

                                                folderPathByName = folderPathByName.Remove(iPosPath, strContacts.Length + 1);

                                            iPosPath = folderPathByName.IndexOf("contacts", StringComparison.OrdinalIgnoreCase);

                                            if (iPosPath != -1)

                                                folderPathByName = folderPathByName.Remove(iPosPath, 9);

                                            folderPathByName = folderPathByName.Replace("contacts", "");

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            Client.FolderExists(WellKnownFolder.ContactsUri, correctFolderPath, out parentFolder);

                                            if (parentFolder == null)
                                            {

                                                Client.UseSlashAsFolderSeparator = false;

                                                parentFolder = Client.CreateFolder(WellKnownFolder.ContactsUri, correctFolderPath, ExchangeFolderType.Contact);

                                                Client.UseSlashAsFolderSeparator = true;

                                            }

                                        }

                                        else

                                        {

                                            // No marker matched, so the folder is looked up or
                                            // created under the mailbox root by its display path.
                                            // Contact and calendar folders get the matching
                                            // ExchangeFolderType; a failure for those is swallowed
                                            // here and leaves parentFolder as it was.
                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                            {



                                                try
                                                {

                                                    string correctFolderPath = folderPathByName.Replace("\\", "/");

                                                    Client.FolderExists(WellKnownFolder.RootUri, correctFolderPath, out parentFolder);

                                                    if (parentFolder == null)
                                                    {

                                                        Client.UseSlashAsFolderSeparator = false;

                                                        parentFolder = Client.CreateFolder(WellKnownFolder.RootUri, correctFolderPath, ExchangeFolderType.Contact);

                                                        Client.UseSlashAsFolderSeparator = true;

                                                    }

                                                }

                                                catch
                                                {

                                                }

                                            }

                                            else

                                            {

                                                if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {


                                                    try
                                                    {

                                                        string correctFolderPath = folderPathByName.Replace("\\", "/");

                                                        Client.FolderExists(WellKnownFolder.RootUri, correctFolderPath, out parentFolder);

                                                        if (parentFolder == null)
                                                        {

                                                            Client.UseSlashAsFolderSeparator = false;

                                                            parentFolder = Client.CreateFolder(WellKnownFolder.RootUri, correctFolderPath, ExchangeFolderType.Appointment);

                                                            Client.UseSlashAsFolderSeparator = true;

                                                        }

                                                    }

                                                    catch
                                                    {

                                                    }

                                                }

                                                else
                                                {

                                                    string correctFolderPath = folderPathByName.Replace("\\", "/");

                                                    try
                                                    {

                                                        Client.FolderExists(WellKnownFolder.RootUri, correctFolderPath, out parentFolder);

                                                        if (parentFolder == null)

                                                            parentFolder = Client.CreateFolder(WellKnownFolder.RootUri, correctFolderPath);

                                                    }

                                                    catch
                                                    {

                                                        // If the full path fails for an ordinary folder, the
                                                        // folder is looked up or created under the root by
                                                        // its display name alone, which flattens it to one
                                                        // level.
                                                        Client.FolderExists(WellKnownFolder.RootUri, strFolderDisplayName, out parentFolder);

                                                        if (parentFolder == null)

                                                            parentFolder = Client.CreateFolder(WellKnownFolder.RootUri, strFolderDisplayName);

                                                    }

                                                }

                                            }

                                        }

                                    }

                                    catch
                                    {

                                    }



                                }

                                else
                                {

                                    // Rebuilds the path one segment at a time so each can be
                                    // cleaned on its own; the loop runs only when bad characters
                                    // are removed. For type 15 with the structure retained the
                                    // first segment is dropped: 'Top\\Inbox\\Work' becomes
                                    // 'Inbox\\Work', since an empty merged path takes the next
                                    // segment without a backslash.
                                    if (chkbox_RemoveBadChars.Checked)
                                    {

                                        int iNumOfSlash = 0;

                                        string strPath = folderPathByName;

                                        string strMergedPath = string.Empty;

                                        while (true)
                                        {

                                            int iSlashPos = strPath.IndexOf('\\');

                                            if (iSlashPos != -1)
                                            {

                                                string strPathChild = strPath.Substring(0, iSlashPos);

                                                // A segment longer than five characters that ends in
                                                // 'nxm_4' has that text removed before it is
                                                // cleaned.
                                                if (strPathChild.Length > 5)
                                                {

                                                    string strEndStr = strPathChild.Substring(strPathChild.Length - 5, 5);

                                                    if (strEndStr == "nxm_4")

                                                        strPathChild = strPathChild.Replace("nxm_4", "");

                                                }

                                                tempFolderPath = string.Empty;

                                                if (chkbox_RemoveBadChars.Checked)
                                                {

                                                    tempFolderPath = ProcessNamesWithBadChars(ref strPathChild);

                                                }

                                                if (tempFolderPath.Length > 0)

                                                    strPathChild = tempFolderPath;

                                                // iNumOfSlash is 0 only for the first segment, so
                                                // only that one can be emptied here.
                                                if (iNumOfSlash == 0 && chkbox_RetainFolderStructure.Checked)

                                                    strPathChild = string.Empty;

                                                if (strMergedPath.Length == 0)

                                                    strMergedPath += strPathChild;

                                                else

                                                    strMergedPath = strMergedPath + '\\' + strPathChild;

                                                strPath = strPath.Remove(0, iSlashPos + 1);

                                            }

                                            else
                                            {

                                                // The text after the last backslash is the final
                                                // segment; it goes through the same cleaning and
                                                // ends the loop.
                                                tempFolderPath = string.Empty;

                                                if (chkbox_RemoveBadChars.Checked)
                                                {

                                                    tempFolderPath = ProcessNamesWithBadChars(ref strPath);

                                                }

                                                if (tempFolderPath.Length > 0)

                                                    strPath = tempFolderPath;

                                                if (strMergedPath.Length == 0)

                                                    strMergedPath += strPath;

                                                else

                                                    strMergedPath = strMergedPath + '\\' + strPath;

                                                break;

                                            }

                                            iNumOfSlash++;

                                        }

                                        folderPathByName = strMergedPath;

                                    }

                                    // Every folder in this branch lands below
                                    // ExchangeContactsPathValue: contact folders under the
                                    // Contacts folder, calendar folders under Calendar and all
                                    // others under the root, each looked up first and created only
                                    // when missing.
                                    if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)
                                    {

                                        string correctFolderPath = folderPathByName.Replace("\\", "/");

                                        // For a value 'Import' and a path 'Inbox\\Work' the full
                                        // path is 'Import/Inbox/Work'.
                                        string strContactsPath = ExchangeContactsPathValue + "/" + correctFolderPath;

                                        Client.FolderExists(WellKnownFolder.ContactsUri, strContactsPath, out parentFolder);

                                        if (parentFolder == null)
                                        {

                                            Client.UseSlashAsFolderSeparator = false;

                                            parentFolder = Client.CreateFolder(WellKnownFolder.ContactsUri, strContactsPath, ExchangeFolderType.Contact);

                                            Client.UseSlashAsFolderSeparator = true;

                                        }

                                    }

                                    else
                                    {

                                        if (folderInfo.ContainerClass == "IPF.Appointment")
                                        {

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            string strCalendarPath = ExchangeContactsPathValue + "/" + correctFolderPath;

                                            Client.FolderExists(WellKnownFolder.CalendarUri, strCalendarPath, out parentFolder);

                                            if (parentFolder == null)
                                            {

                                                Client.UseSlashAsFolderSeparator = false;

                                                parentFolder = Client.CreateFolder(WellKnownFolder.CalendarUri, strCalendarPath, ExchangeFolderType.Appointment);

                                                Client.UseSlashAsFolderSeparator = true;

                                            }

                                        }

                                        else
                                        {

                                            string correctFolderPath = folderPathByName.Replace("\\", "/");

                                            string strFolderPath = ExchangeContactsPathValue + "/" + correctFolderPath;

                                            // Ordinary folders are created without a folder type,
                                            // so the separator flag is left as it is for this
                                            // call.
                                            Client.FolderExists(WellKnownFolder.RootUri, strFolderPath, out parentFolder);

                                            if (parentFolder == null)
                                            {
                                                parentFolder = Client.CreateFolder(WellKnownFolder.RootUri, strFolderPath);

                                            }

                                        }

                                    }

                                }

                            }

                            catch (Exception)

                            {

                            }

                        }

                    }

                    else if (iSavingType == 21)
                    {

                        if (blnSelected)
                        {

                            // The name is trimmed before anything else, so names with surrounding
                            // spaces lead to the same mailbox as without them.
                            strFolderDisplayName = strFolderDisplayName.Trim();

                            string strDeletedItems = "deleted items";

                            string strInbox = "inbox";

                            string strOutbox = "outbox";

                            string strDrafts = "drafts";

                            string strSentItems = "sent items";

                            string strCalendar = "calendar";

                            string strContacts = "contacts";

                            if (chkbox_RemoveBadChars.Checked)
                            {

                                ProcessDefaultFolderNames(ref strDeletedItems, ref strInbox, ref strOutbox, ref strDrafts, ref strSentItems, ref strCalendar, ref strContacts);

                            }

                            // strOriginalFolderName holds the name after ProcessNamesWithBadChars
                            // may have changed it through ref, but before a non-empty return
                            // replaced it; GetImapDefaultFolderName is given this form. It stays
                            // empty if the cleaning throws.
                            string strOriginalFolderName = string.Empty;

                            try
                            {

                                string tempFolderPath = string.Empty;

                                if (chkbox_RemoveBadChars.Checked)
                                {

                                    tempFolderPath = ProcessNamesWithBadChars(ref strFolderDisplayName);

                                }

                                strOriginalFolderName = strFolderDisplayName;

                                if (tempFolderPath.Length > 0)

                                    strFolderDisplayName = tempFolderPath;

                            }
                            catch
                            {

                            }

                            // With Chilkat the mailbox name is appended to folderPath, and
                            // folderPath is what the subfolders receive, so mailboxes nest as the
                            // source folders do. An empty folderPath means a top-level mailbox and
                            // takes the bare name; otherwise the name gets the fixed separator
                            // used when blnInboxAsRoot is set, or a slash.
                            if (chkbox_UseChilkatImap.Checked)
                            {

                                string strFolderNameTrimmed = strFolderDisplayName.Trim();

                                string strMailboxName = string.Empty;

                                if (folderPath.Length == 0)

                                    strMailboxName = strFolderNameTrimmed;

                                else if (blnInboxAsRoot)

                                    strMailboxName = "<inbox separator>" + strFolderNameTrimmed;

                                else

                                    strMailboxName = "/" + strFolderNameTrimmed;

                                try
                                {

                                    // With the structure retained and names cleaned, a folder
                                    // whose name maps to a server default folder uses that folder,
                                    // when the server lists it, in place of a new mailbox.
                                    if (chkbox_RetainFolderStructure.Checked && chkbox_RemoveBadChars.Checked)
                                    {

                                        string strDefaultFolder = GetImapDefaultFolderName(strOriginalFolderName);

                                        if (strDefaultFolder.Length > 0)
                                        {

                                            Chilkat.Mailboxes defaultMailboxes = clientImapTargetChilkat.ListMailboxes(strDefaultFolder, "<mailbox pattern>");

                                            if (defaultMailboxes.Count > 0)

                                                strMailboxName = strDefaultFolder;

                                        }

                                    }

                                }
                                catch
                                {

                                }

                                try
                                {

                                    // IsChilkatMailboxListed decides whether the exact path,
                                    // compared without case, is among the names returned; only
                                    // then is creation skipped.
                                    Chilkat.Mailboxes mailboxes = clientImapTargetChilkat.ListMailboxes(folderPath + strMailboxName, "<mailbox pattern>");

                                    bool blnMailboxExists = false;

                                    if (mailboxes.Count > 0)
                                    {

                                        try
                                        {

                                            blnMailboxExists = IsChilkatMailboxListed(clientImapTargetChilkat, mailboxes, folderPath + strMailboxName);

                                        }
                                        catch
                                        {

                                        }

                                    }

                                    if (!blnMailboxExists)
                                    {

                                        // strParentPath keeps folderPath as it was, so a failed
                                        // create can try another name from the same parent.
                                        string strParentPath = folderPath;

                                        folderPath += strMailboxName;

                                        try
                                        {

                                            folderPath = folderPath.Trim();

                                            // CreateMailbox reports failure through its return
                                            // value, which is what starts the second attempt.
                                            bool blnCreated = clientImapTargetChilkat.CreateMailbox(folderPath);

                                            if (!blnCreated)
                                            {

                                                // After a failed create the name is joined to the
                                                // parent with an underscore, or with a fixed prefix
                                                // when blnInboxAsRoot is set, and that mailbox is
                                                // checked and created. For parent 'Archive' and
                                                // folder 'Work' the second name is 'Archive_Work',
                                                // which is also the path the items and subfolders
                                                // then use.
                                                try
                                                {

                                                    folderPath = strParentPath;

                                                    if (blnInboxAsRoot)

                                                        folderPath = folderPath + "<inbox prefix>" + strFolderNameTrimmed;

                                                    else

                                                        folderPath = folderPath + '_' + strFolderNameTrimmed;

                                                    folderPath = folderPath.Trim();

                                                    mailboxes = clientImapTargetChilkat.ListMailboxes(folderPath, "<mailbox pattern>");

                                                    blnMailboxExists = false;

                                                    if (mailboxes.Count > 0)
                                                    {

                                                        try
                                                        {

                                                            blnMailboxExists = IsChilkatMailboxListed(clientImapTargetChilkat, mailboxes, folderPath);

                                                        }
                                                        catch
                                                        {

                                                        }

                                                    }

                                                    if (!blnMailboxExists)

                                                        clientImapTargetChilkat.CreateMailbox(folderPath);

                                                }
                                                catch (Exception)
                                                {

                                                }

                                            }

                                        }
                                        catch
                                        {

                                        }

                                    }

                                    else

                                        folderPath += strMailboxName;

                                }
                                catch
                                {

                                    // If the first listing throws, the name is still appended, so
                                    // items and subfolders go to the path the mailbox would have
                                    // had.
                                    folderPath += strMailboxName;

                                }

                            }

                            else
                            {

                                // Other libraries: the name is joined to folderPath with the fixed
                                // separator when blnInboxAsRoot is set, with a backslash when
                                // iImapServerType is 35, and with a slash otherwise, so 'Archive'
                                // and 'Work' give 'Archive/Work' in the last case. An empty
                                // folderPath takes the bare name.
                                if (folderPath.Length > 0)
                                {

                                    if (blnInboxAsRoot)

                                        folderPath = folderPath + "<inbox separator>" + strFolderDisplayName;

                                    else if (iImapServerType == 35)

                                        folderPath = folderPath + "\\" + strFolderDisplayName;

                                    else

                                        folderPath = folderPath + "/" + strFolderDisplayName;

                                }

                                else
                                {

                                    folderPath = strFolderDisplayName;

                                }

                                // Each call starts from the shared clients, so a client rebuilt
                                // while handling an earlier folder is picked up here rather than
                                // the one the caller passed.
                                clientImapTarget = clientImapTarget_Global;

                                // A disconnected MailBee client is replaced by a new instance and
                                // logged in again; LoginImapTargetX stores it as the shared client
                                // only when both connect and login succeed.
                                if (iImapLibraryType == 1)
                                {

                                    clientImapTargetX = clientImapTargetX_Global;

                                    try
                                    {

                                        if (!clientImapTargetX.IsConnected)
                                        {

                                            clientImapTargetX = new MailBee.ImapMail.Imap();

                                            LoginImapTargetX(clientImapTargetX, null);

                                        }

                                    }
                                    catch
                                    {

                                    }

                                }

                                // Folder creation is repeated until it succeeds or the user gives
                                // up. A stop already requested ends the loop at once. Any
                                // exception shows an Abort/Retry/Ignore box: Abort sets
                                // blnStopPressed, which also ends the item loops; Ignore moves on
                                // without the folder; Retry rebuilds the client before the next
                                // attempt.
                                while (true)
                                {

                                    if (blnStopPressed)

                                        break;

                                    try
                                    {

                                        if (iImapLibraryType == 0)
                                        {

                                            try
                                            {

                                                // As with Chilkat, a name that maps to an existing
                                                // default folder makes that folder the target.
                                                if (chkbox_RetainFolderStructure.Checked && chkbox_RemoveBadChars.Checked)
                                                {

                                                    string strDefaultFolder = GetImapDefaultFolderName(strOriginalFolderName);

                                                    if (strDefaultFolder.Length > 0 && clientImapTarget.ExistFolder(strDefaultFolder))

                                                        folderPath = strDefaultFolder;

                                                }

                                            }
                                            catch
                                            {

                                            }

                                            // A missing folder is created. If creation fails with
                                            // a specific error text while the structure is
                                            // retained, blnInboxAsRoot is turned on for the rest
                                            // of the run and the path is tried again behind a
                                            // fixed prefix. This changes how every later folder is
                                            // joined and which table GetImapDefaultFolderName
                                            // uses.
                                            if (!clientImapTarget.ExistFolder(folderPath))
                                            {

                                                try
                                                {

                                                    clientImapTarget.CreateFolder(folderPath);

                                                }
                                                catch (Exception ex)
                                                {

                                                    if (chkbox_RetainFolderStructure.Checked && ex.Message.IndexOf("<folder create error>", 0) != -1)
                                                    {

                                                        blnInboxAsRoot = true;

                                                        folderPath = "<inbox prefix>" + folderPath;

                                                        if (!clientImapTarget.ExistFolder(folderPath))

                                                            clientImapTarget.CreateFolder(folderPath);

                                                    }

                                                }

                                            }

                                        }

                                        else
                                        {

                                            // MailBee: DownloadFolders serves as the existence
                                            // check, first for a default folder name and otherwise
                                            // for folderPath; folders stays null when the
                                            // default-folder step settled nothing.
                                            MailBee.ImapMail.FolderCollection folders = null;

                                            try
                                            {

                                                if (chkbox_RetainFolderStructure.Checked && chkbox_RemoveBadChars.Checked)
                                                {

                                                    string strDefaultFolder = GetImapDefaultFolderName(strOriginalFolderName);

                                                    if (strDefaultFolder.Length > 0)
                                                    {

                                                        folders = clientImapTargetX.DownloadFolders(false, strDefaultFolder, null);

                                                        if (folders.Count == 0)

                                                            folders = null;

                                                        else

                                                            folderPath = strDefaultFolder;

                                                    }

                                                }

                                            }
                                            catch
                                            {

                                                folders = null;

                                            }

                                            if (folders == null)

                                                folders = clientImapTargetX.DownloadFolders(false, null, folderPath);

                                            // No folder found means it is created, with the same
                                            // prefix fallback as above. A second error text makes
                                            // every '@' in the path an '_' before one more try, so
                                            // 'a@b' becomes 'a_b'.
                                            if (folders.Count == 0)
                                            {

                                                try
                                                {

                                                    clientImapTargetX.CreateFolder(folderPath);

                                                }
                                                catch (Exception ex)
                                                {

                                                    if (chkbox_RetainFolderStructure.Checked && ex.Message.IndexOf("<folder create error>", 0) != -1)
                                                    {

                                                        blnInboxAsRoot = true;

                                                        folderPath = "<inbox prefix>" + folderPath;

                                                        folders = clientImapTargetX.DownloadFolders(false, null, folderPath);

                                                        if (folders.Count == 0)

                                                            clientImapTargetX.CreateFolder(folderPath);

                                                    }

                                                    if (ex.Message.IndexOf("<invalid folder name error>") != -1)
                                                    {

                                                        folderPath = folderPath.Replace('@', '_');

                                                        clientImapTargetX.CreateFolder(folderPath);

                                                    }

                                                }

                                            }

                                        }

                                        // Reached only when no exception escaped the attempt.
                                        // Errors thrown from the fallback steps inside the inner
                                        // catch blocks reach the outer catch and so the dialog.
                                        break;

                                    }
                                    catch
                                    {

                                        DialogResult result = TopMostMessageBox.Show("<connection error message>", strMessageBoxTitle, MessageBoxButtons.AbortRetryIgnore);

                                        if (result == DialogResult.Abort)
                                        {

                                            blnStopPressed = true;

                                            break;

                                        }

                                        // Ignore, or any answer other than Abort and Retry, leaves
                                        // the loop; the items of this folder are still sent to
                                        // folderPath.
                                        if (result != DialogResult.Retry)

                                            break;

                                        // Retry disposes the failed ImapClient and builds a new
                                        // one with the stored server, port and credentials, also
                                        // storing it as the shared client; errors in either step
                                        // are ignored and the loop tries again.
                                        if (iImapLibraryType == 0)
                                        {

                                            try
                                            {

                                                clientImapTarget.Dispose();

                                            }
                                            catch
                                            {

                                            }

                                            try
                                            {

                                                clientImapTarget = new ImapClient(strImapServer, iImapPort, strImapUserName, strImapPassword);

                                                clientImapTarget.SecurityOptions = SecurityOptions.Auto;

                                                clientImapTarget_Global = clientImapTarget;

                                            }
                                            catch
                                            {

                                            }

                                        }

                                        else
                                        {

                                            // For MailBee the old connection is closed and a fresh
                                            // client is logged in through LoginImapTargetX.
                                            try
                                            {

                                                clientImapTargetX.Disconnect();

                                            }
                                            catch
                                            {

                                            }

                                            try
                                            {

                                                clientImapTargetX = new MailBee.ImapMail.Imap();

                                                LoginImapTargetX(clientImapTargetX, null);

                                            }
                                            catch
                                            {

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                    else
                    {

                        if (blnSelected)
                        {

                            // Disk targets: a path segment is added with characters that are
                            // invalid in Windows file names replaced by '_'. When folders are
                            // merged, "Deleted Items", "Sent Items" and "CP Sent Emails" add no
                            // segment, as at the selection step.
                            if (!chkbox_MergeFolders.Checked)
                            {

                                // ReplaceBadFileNameChars runs only on a non-empty name; for 'Re:
                                // a/b' it gives 'Re_ a_b'.
                                string strSafeFolderName = strFolderDisplayName;

                                try
                                {

                                    if (strSafeFolderName.Length > 0)

                                        strSafeFolderName = ReplaceBadFileNameChars(strSafeFolderName);

                                }
                                catch
                                {

                                }

                                // folderPath grows by one segment per selected folder and is what
                                // the subfolders receive; an unselected folder adds nothing, so
                                // its subfolders land one level higher.
                                folderPath = folderPath + '\\' + strSafeFolderName;

                            }

                            else
                            {

                                if (string.Compare(strFolderDisplayName, "Deleted Items", true) != 0 && string.Compare(strFolderDisplayName, "Sent Items", true) != 0 && string.Compare(strFolderDisplayName, "CP Sent Emails", true) != 0)
                                {

                                    string strSafeFolderName = strFolderDisplayName;

                                    try
                                    {

                                        if (strSafeFolderName.Length > 0)

                                            strSafeFolderName = ReplaceBadFileNameChars(strSafeFolderName);

                                    }
                                    catch
                                    {

                                    }

                                    folderPath = folderPath + '\\' + strSafeFolderName;

                                }

                            }

                            try
                            {

                                // Calendar folders of types 9 and 23 get a separate directory, and
                                // their items are written there instead of into folderPath.
                                if ((iSavingType == 23 || iSavingType == 9) && folderInfo.ContainerClass == "IPF.Appointment")
                                {

                                    blnIsCustomFolder = true;

                                    if (iSavingType == 23)
                                    {

                                        // Type 23 uses one directory beside the chosen saving
                                        // path, named from it with an underscore and a fixed name,
                                        // shared by every calendar folder of the run.
                                        customFolderPath = txtbox_SavingPath.Text + '_' + "<calendars folder name>";

                                        if (!Directory.Exists(customFolderPath))

                                            Directory.CreateDirectory(customFolderPath);

                                    }

                                    else
                                    {

                                        // Type 9 takes folderPath, removes the display path
                                        // strCurrentFolder from it, drops the last character and
                                        // adds a fixed suffix. For 'C:\\Out\\Top\\Calendar' with
                                        // strCurrentFolder 'Top\\Calendar' the steps give
                                        // 'C:\\Out\\' and then 'C:\\Out' before the suffix.
                                        customFolderPath = folderPath;

                                        customFolderPath = customFolderPath.Replace(strCurrentFolder, "");

                                        customFolderPath = customFolderPath.Remove(customFolderPath.Length - 1, 1);

                                        customFolderPath += "<calendars folder suffix>";

                                        // If that directory exists, the numbers 1 to 199 are tried
                                        // in turn and the first unused one is taken: with the base
                                        // and base1 present, base2 is used, so each calendar
                                        // folder of a run gets its own directory. When all of them
                                        // exist the loop ends on base199, which is then used as it
                                        // is.
                                        if (Directory.Exists(customFolderPath))
                                        {

                                            string strCustomFolderBase = customFolderPath;

                                            for (int iSuffix = 1; iSuffix < 200; iSuffix++)
                                            {

                                                customFolderPath = strCustomFolderBase + iSuffix.ToString();

                                                if (!Directory.Exists(customFolderPath))

                                                    break;

                                            }

                                        }

                                        if (!Directory.Exists(customFolderPath))

                                            Directory.CreateDirectory(customFolderPath);

                                    }

                                }

                            }
                            catch
                            {

                            }

                            if (!blnIsCustomFolder)
                            {

                                // Type 10 creates no directory; type 12 creates the MBOX file and
                                // a side directory in the branch below.
                                if (!(iSavingType == 10 || iSavingType == 12))
                                {

                                    // Type 22 creates the directory for non-contact folders and
                                    // calls RGE.WriteOPIM with OPIMType.Directory only when the
                                    // directory is new, so an existing one gets no second entry.
                                    if (iSavingType == 22)
                                    {

                                        if (folderInfo.ContainerClass != "IPF.Contact")
                                        {

                                            if (!Directory.Exists(folderPath))
                                            {

                                                Directory.CreateDirectory(folderPath);

                                                RGE.WriteOPIM(folderPath, OPIMType.Directory);

                                            }

                                        }

                                    }

                                    else
                                    {

                                        // Type 23 skips the directory for contact folders; every
                                        // other type not handled above creates it when missing.
                                        if (iSavingType == 23)
                                        {

                                            if (folderInfo.ContainerClass != "IPF.Contact")
                                            {

                                                if (!Directory.Exists(folderPath))
                                                {

                                                    Directory.CreateDirectory(folderPath);

                                                }

                                            }

                                        }

                                        else
                                        {

                                            if (!Directory.Exists(folderPath))
                                            {

                                                Directory.CreateDirectory(folderPath);

                                            }

                                        }

                                    }

                                }

                                else if (iSavingType == 12)
                                {

                                    try
                                    {


                                        if (fileStream != null)
                                        {

                                            fileStream.Close();

                                            fileStream = null;

                                        }

                                        if (mboxWriter != null)
                                        {

                                            mboxWriter.Dispose();

                                            mboxWriter = null;

                                        }

                                    }

                                    catch
                                    {

                                    }

                                    // Splits folderPath at its last backslash: 'C:\\Out\\Inbox'
                                    // gives the name 'Inbox' and the parent 'C:\\Out'.
                                    int pos = folderPath.LastIndexOf('\\');

                                    string parentPath = string.Empty;

                                    string strMboxFolderName = string.Empty;

                                    if (pos != -1)
                                    {

                                        strMboxFolderName = folderPath.Substring(pos + 1);

                                        parentPath = folderPath.Substring(0, pos);

                                    }

                                    // The MBOX file sits at the folder path itself. The "_Mbox"
                                    // directory is created next to it, and its path is what
                                    // folderPath becomes for this folder's children. An existing
                                    // file is appended to and not overwritten.
                                    Global_MBoxFilePath = parentPath + '\\' + strMboxFolderName;

                                    folderPath = folderPath + '_' + "Mbox";

                                    if (!Directory.Exists(folderPath))
                                    {

                                        Directory.CreateDirectory(folderPath);

                                    }



                                    if (!File.Exists(Global_MBoxFilePath))
                                    {

                                        fileStream = new FileStream(Global_MBoxFilePath, FileMode.Create, FileAccess.Write);

                                        mboxWriter = new MboxrdStorageWriter(fileStream, false);

                                    }

                                    else
                                    {

                                        fileStream = new FileStream(Global_MBoxFilePath, FileMode.Append, FileAccess.Write);

                                        mboxWriter = new MboxrdStorageWriter(fileStream, false);

                                    }

                                }

                            }

                        }

                    }

                }

                // Items are copied only when ListSelectedPath holds this folder's tree path
                // exactly, compared without case; folders that matched only as ancestors get a
                // target folder but no items. A folder whose display name contains 'recipient
                // cache' is left out here as well.
                bool blnIsCheckedSelectedFolder = false;

                for (int i = 0; i < ListSelectedPath.Count; i++)
                {

                    if (ListSelectedPath[i].ToLower() == strTreePath.ToLower())
                    {

                        if (!folderInfo.DisplayName.ToLower().Contains("recipient cache"))

                            blnIsCheckedSelectedFolder = true;



                        break;

                    }

                }



                // Type 17 copies items only from folders whose class is exactly IPF.Appointment,
                // type 18 only from exactly IPF.Contact; other folders are still walked for their
                // subfolders.
                if (iSavingType == 17 && (folderInfo.ContainerClass != "IPF.Appointment"))
                {

                    blnIsCheckedSelectedFolder = false;

                }

                else if (iSavingType == 18 && (folderInfo.ContainerClass != "IPF.Contact"))

                {

                    blnIsCheckedSelectedFolder = false;

                }



                // Nothing in this block runs for an empty folder or one not checked itself,
                // including the per-folder MBOX handling and the summary text.
                if (folderInfo.ContentCount > 0 && blnIsCheckedSelectedFolder)
                {

                    try
                    {

                        // Shows the current folder path behind a fixed prefix; a display failure
                        // is ignored.
                        SetTextFolderName("...\\Morning/Scheduled Importing.pst>" + strCurrentFolder);

                    }
                    catch
                    {

                    }



                    // Types 22 and 4 name an MBOX file after the last folderPath segment and place
                    // it inside that directory, so 'C:\\Out\\Inbox' gives
                    // 'C:\\Out\\Inbox\\Inbox.mbox'. With no backslash in folderPath the name part
                    // stays empty.
                    if (iSavingType == 22 || (iSavingType == 4 && folderInfo.ContentCount > 0))

                    {

                        string strFolderName = string.Empty;

                        int pos = folderPath.LastIndexOf('\\');

                        if (pos != -1)
                        {

                            strFolderName = folderPath.Substring(pos + 1);

                        }

                        if (iSavingType == 22)
                        {

                            // Type 22 only records an OPIM entry for that file, for non-contact
                            // folders, and opens no writer, so its items reach the .eml branch
                            // further down.
                            if (folderInfo.ContainerClass != "IPF.Contact")
                            {

                                RGE.WriteOPIM(folderPath + "\\" + strFolderName + ".mbox", OPIMType.MBox);

                            }

                        }

                        else
                        {

                            // Type 4 opens a writer on that file; it is disposed after the item
                            // loop.
                            string Mbox_FilePath = folderPath + "\\" + strFolderName + ".mbox";

                            mboxWriter = new MboxrdStorageWriter(Mbox_FilePath, false);

                        }

                    }

                    if (parentFolderSet_MainWizard.Checked)
                    {

                        try
                        {

                            // With the filter wizard on, the item-type checkboxes decide whether
                            // this folder's items are copied at all. Its subfolders are walked
                            // either way.
                            if (chkbox_Emails.Checked || chkbox_Calendars.Checked || chkbox_Contacts.Checked)
                            {

                                // A folder counts as calendar only when its class equals
                                // IPF.Appointment and as contact when it starts with IPF.Contact;
                                // the email box covers every other class. If no checked box fits
                                // the folder, its items are skipped.
                                bool blnFolderTypeSelected = false;

                                bool blnFolder_Calendar = false;

                                bool blnFolder_Contact = false;

                                if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0)

                                    blnFolder_Contact = true;

                                if (folderInfo.ContainerClass == "IPF.Appointment")

                                    blnFolder_Calendar = true;

                                if (chkbox_Emails.Checked)
                                {

                                    if (!blnFolder_Calendar && !blnFolder_Contact)

                                        blnFolderTypeSelected = true;

                                }

                                if (chkbox_Calendars.Checked)
                                {

                                    if (blnFolder_Calendar)

                                        blnFolderTypeSelected = true;

                                }

                                if (chkbox_Contacts.Checked)
                                {

                                    if (blnFolder_Contact)

                                        blnFolderTypeSelected = true;

                                }

                                if (!blnFolderTypeSelected)

                                    blnIsCheckedSelectedFolder = false;

                            }

                        }

                        catch

                        {

                        }

                    }



                    // exportedMessageCount counts items written; handledMessageCount counts items
                    // taken from the folder, skipped and failed ones included, and also numbers
                    // the temp files and feeds the progress display.
                    int exportedMessageCount = 0;

                    int handledMessageCount = 0;

                    int messagesCount = folderInfo.ContentCount;

                    int messageCountStepped = 0;

                    // Reads the folder in pages of 100, so 250 items give pages starting at 0, 100
                    // and 200. The loop does not run at all when the folder is not checked.
                    for (; blnIsCheckedSelectedFolder && messageCountStepped < messagesCount; messageCountStepped += 100)
                    {

                        // Ends when a stop was requested, or when blnGlobalOffice365Account is set
                        // and 25 items of this folder have been handled; the count starts again at
                        // each folder.
                        if (blnStopPressed || handledMessageCount >= 25 && blnGlobalOffice365Account)

                            break;



                        // When PSTs are split by size, CheckPstSize runs before each page and may
                        // hand back a different write folder through ref, which the AddMessage
                        // calls that follow then use.
                        if (chkBoxSplitPstBySize.Checked)
                        {

                            CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo);

                        }

                        MessageInfoCollection infoCollection = null;

                        try
                        {

                            // In parent-only or bundle mode all contents are read at once, so
                            // the outer loop ends after this one pass.
                            if (blnParentFolderOnly || chkbox_SelecteBundles.Checked)
                            {

                                Progress_Added(0);

                                Parent_Folder_Name(folderInfo.DisplayName);

                                infoCollection = folderInfo.GetContents(true);

                                // Setting the step to the full count makes the loop test fail
                                // after this pass.
                                messageCountStepped = messagesCount;

                            }

                            else

                                infoCollection = folderInfo.GetContents(messageCountStepped, 100);



                            foreach (MessageInfo info in infoCollection)
                            {

                                try
                                {

                                    bool blnTempMsgSaved = false;

                                    string strTempMsgPath = string.Empty;

                                    string strSubject = string.Empty;

                                    if (blnStopPressed || handledMessageCount >= 25 && blnGlobalOffice365Account)

                                        break;

                                    // Counted before the item is read, so an item that fails later
                                    // still advances the count and the temp file numbers.
                                    handledMessageCount++;

                                    Progress_Added(handledMessageCount);

                                    MailMessage eml = null;

                                    // The item is extracted as a MapiMessage and converted to a
                                    // MailMessage without TNEF. When the conversion throws, it is
                                    // saved as a Unicode MSG in the temp folder and loaded back
                                    // with UTF-8 as the preferred text encoding; that temp file is
                                    // deleted after the item is dispatched.
                                    MapiMessage msg = pst.ExtractMessage(info);

                                    try
                                    {

                                        MailConversionOptions conversionOptions = new MailConversionOptions();

                                        conversionOptions.ConvertAsTnef = false;

                                        eml = msg.ToMailMessage(conversionOptions);

                                    }
                                    catch (Exception)
                                    {

                                        blnTempMsgSaved = true;

                                        strTempMsgPath = Path.GetTempPath();

                                        strTempMsgPath = strTempMsgPath + "<temp file prefix>" + "_" + handledMessageCount.ToString() + "<msg file extension>";

                                        msg.Save(strTempMsgPath, SaveOptions.DefaultMsgUnicode);

                                        MsgLoadOptions loadOptions = new MsgLoadOptions();

                                        loadOptions.PrefferedTextEncoding = Encoding.UTF8;

                                        loadOptions.PreserveTnefAttachments = false;

                                        eml = MailMessage.Load(strTempMsgPath, loadOptions);

                                    }

                                    try
                                    {

                                        // A name for status messages is built only when both
                                        // wizard boxes are checked: contact, appointment and task
                                        // items use their subject; any other item uses its time,
                                        // sender and subject.
                                        if (parentFolderSet_MainWizard.Checked && checkBoxMainParentFolder.Checked)
                                        {

                                            if (folderInfo.ContainerClass == "IPF.Contact")
                                            {
                                                strSubject = msg.Subject;

                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                            {
                                                strSubject = msg.Subject;

                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Task")
                                            {
                                                strSubject = msg.Subject;
                                            }

                                            else
                                            {

                                                string newMessageFileName = string.Empty;

                                                string subject = string.Empty;

                                                string emailDisplay = string.Empty;

                                                string day = string.Empty, month = string.Empty, year = string.Empty, hour = string.Empty, minute = string.Empty, second = string.Empty;

                                                try
                                                {

                                                    // Characters not allowed in Windows file names, plus
                                                    // tab and newline, become '_'; a subject that is
                                                    // empty or cannot be read leaves the text empty.
                                                    if (eml.Subject.Length > 0)
                                                    {
                                                        subject = eml.Subject;
                                                        subject = subject.Replace(":", "_");
                                                        subject = subject.Replace("*", "_");
                                                        subject = subject.Replace("?", "_");
                                                        subject = subject.Replace(">", "_");
                                                        subject = subject.Replace("<", "_");
                                                        subject = subject.Replace("|", "_");
                                                        subject = subject.Replace("\"", "_");
                                                        subject = subject.Replace("\\", "_");
                                                        subject = subject.Replace("/", "_");
                                                        subject = subject.Replace("\t", "_");
                                                        subject = subject.Replace("\n", "_");
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    // The sender's text gets the same replacements; a
                                                    // missing sender leaves it empty through the catch.
                                                    if (eml.From.ToString().Length > 0)
                                                    {
                                                        emailDisplay = eml.From.ToString();
                                                        emailDisplay = emailDisplay.Replace(":", "_");
                                                        emailDisplay = emailDisplay.Replace("*", "_");
                                                        emailDisplay = emailDisplay.Replace("?", "_");
                                                        emailDisplay = emailDisplay.Replace(">", "_");
                                                        emailDisplay = emailDisplay.Replace("<", "_");
                                                        emailDisplay = emailDisplay.Replace("|", "_");
                                                        emailDisplay = emailDisplay.Replace("\"", "_");
                                                        emailDisplay = emailDisplay.Replace("\\", "_");
                                                        emailDisplay = emailDisplay.Replace("/", "_");
                                                        emailDisplay = emailDisplay.Replace("\t", "_");
                                                        emailDisplay = emailDisplay.Replace("\n", "_");
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    // DeliveryTime is used when it can be read; if that
                                                    // throws, the MailMessage date is used. The parts
                                                    // are not zero-padded, so day 5 appears as '5'.
                                                    day = msg.DeliveryTime.Day.ToString();
                                                    month = msg.DeliveryTime.Month.ToString();
                                                    year = msg.DeliveryTime.Year.ToString();
                                                    hour = msg.DeliveryTime.Hour.ToString();
                                                    minute = msg.DeliveryTime.Minute.ToString();
                                                    second = msg.DeliveryTime.Second.ToString();
                                                }
                                                catch
                                                {
                                                    day = eml.Date.Day.ToString();
                                                    month = eml.Date.Month.ToString();
                                                    year = eml.Date.Year.ToString();
                                                    hour = eml.Date.Hour.ToString();
                                                    minute = eml.Date.Minute.ToString();
                                                    second = eml.Date.Second.ToString();
                                                }
                                                // The result reads day-month-year, a space,
                                                // hour_minute, then the sender and the subject, each
                                                // joined by '_'.
                                                newMessageFileName = day + "-" + month + "-" + year + " " + hour + "_" + minute + "_" + emailDisplay + "_" + subject;
                                                strSubject = newMessageFileName;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    // An item matches unless the filter wizard is on and
                                    // IsItemMatchingFilter rejects it; contact and calendar
                                    // folders, and any error while filtering, count as matching.
                                    bool blnItemMatchesFilter = true;

                                    if (parentFolderSet_MainWizard.Checked)
                                    {

                                        try
                                        {

                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0) == 0 || folderInfo.ContainerClass == "IPF.Appointment")

                                                blnItemMatchesFilter = true;

                                            else

                                                blnItemMatchesFilter = IsItemMatchingFilter(msg, eml.From.ToString(), eml.Date);

                                        }
                                        catch
                                        {

                                            blnItemMatchesFilter = true;

                                        }

                                    }

                                    if (blnItemMatchesFilter)
                                    {

                                        // Type 21 uploads to IMAP through the library in use:
                                        // Chilkat when its box is checked, otherwise ImapClient
                                        // for iImapLibraryType 0 and MailBee for any other value.
                                        if (iSavingType == 21)
                                        {

                                            // The item is written as a temp .eml so its size can
                                            // be checked and Chilkat can load it. Only files under
                                            // 26214400 bytes, which is 25 MiB, are loaded and
                                            // appended to folderPath.
                                            if (chkbox_UseChilkatImap.Checked)
                                            {

                                                bool blnWithinSizeLimit = false;

                                                string strTempEmlPath = string.Empty;

                                                try
                                                {

                                                    strTempEmlPath = Path.GetTempPath();

                                                    strTempEmlPath = strTempEmlPath + "<temp file prefix>" + handledMessageCount.ToString() + "<eml file extension>";

                                                    eml.Save(strTempEmlPath, SaveOptions.DefaultEml);

                                                    FileInfo tempFileInfo = new FileInfo(strTempEmlPath);

                                                    if (tempFileInfo.Length < 26214400L)

                                                        blnWithinSizeLimit = true;

                                                }
                                                catch
                                                {

                                                }

                                                // The upload loop ends after a success, after Abort,
                                                // which sets blnStopPressed, or after Ignore, which
                                                // deletes the temp file; Retry reconnects the
                                                // Chilkat client with the stored server and
                                                // credentials and tries the same item again.
                                                while (true)
                                                {

                                                    bool blnUploaded = true;

                                                    try
                                                    {

                                                        if (blnWithinSizeLimit)
                                                        {

                                                            Chilkat.Email chilkatEmail = new Chilkat.Email();

                                                            if (chilkatEmail.LoadEml(strTempEmlPath))

                                                                blnUploaded = clientImapTargetChilkat.AppendMail(folderPath, chilkatEmail);

                                                        }

                                                        // A successful append deletes the temp file and
                                                        // counts the item.
                                                        if (blnUploaded)
                                                        {

                                                            exportedMessageCount++;

                                                            File.Delete(strTempEmlPath);

                                                            break;

                                                        }

                                                    }
                                                    catch
                                                    {

                                                        blnUploaded = false;

                                                    }

                                                    if (!blnUploaded)
                                                    {

                                                        try
                                                        {

                                                            // With wizard naming on, the status line shows the
                                                            // name built above so the failed item can be
                                                            // identified.
                                                            if (parentFolderSet_MainWizard.Checked && checkBoxMainParentFolder.Checked)

                                                                SetTextFolderName("<failed item message>" + strSubject);

                                                        }
                                                        catch
                                                        {

                                                        }

                                                        DialogResult result = TopMostMessageBox.Show("<connection error message>", strMessageBoxTitle, MessageBoxButtons.AbortRetryIgnore);

                                                        if (result == DialogResult.Abort)
                                                        {

                                                            blnStopPressed = true;

                                                            break;

                                                        }

                                                        if (result == DialogResult.Retry)
                                                        {

                                                            try
                                                            {

                                                                clientImapTargetChilkat.Disconnect();

                                                            }
                                                            catch
                                                            {

                                                            }

                                                            try
                                                            {

                                                                if (clientImapTargetChilkat.Connect(strImapServer))

                                                                    clientImapTargetChilkat.Login(strImapUserName, strImapPassword);

                                                            }
                                                            catch
                                                            {

                                                            }

                                                        }

                                                        else
                                                        {

                                                            File.Delete(strTempEmlPath);

                                                            break;

                                                        }

                                                    }

                                                }

                                            }

                                            else if (iImapLibraryType == 0)
                                            {

                                                // For ImapClient the temp .eml only measures the
                                                // size and is deleted at once; AppendMessage then
                                                // sends the MailMessage itself.
                                                bool blnWithinSizeLimit = false;

                                                try
                                                {

                                                    string strTempEmlPath = Path.GetTempPath();

                                                    strTempEmlPath = strTempEmlPath + "<temp file prefix>" + handledMessageCount.ToString() + "<eml file extension>";

                                                    eml.Save(strTempEmlPath, SaveOptions.DefaultEml);

                                                    FileInfo tempFileInfo = new FileInfo(strTempEmlPath);

                                                    if (tempFileInfo.Length < 26214400L)

                                                        blnWithinSizeLimit = true;

                                                    File.Delete(strTempEmlPath);

                                                }
                                                catch
                                                {

                                                }

                                                // Same Abort/Retry/Ignore rule as for Chilkat. Retry
                                                // also rebuilds the ImapClient and selects
                                                // folderPath again before the next attempt.
                                                while (true)
                                                {

                                                    try
                                                    {

                                                        if (blnWithinSizeLimit)

                                                            clientImapTarget.AppendMessage(folderPath, eml);

                                                        exportedMessageCount++;

                                                        break;

                                                    }
                                                    catch (Exception)
                                                    {

                                                        try
                                                        {

                                                            if (parentFolderSet_MainWizard.Checked && checkBoxMainParentFolder.Checked)

                                                                SetTextFolderName("<failed item message>" + strSubject);

                                                        }
                                                        catch
                                                        {

                                                        }

                                                        DialogResult result = TopMostMessageBox.Show("<connection error message>", strMessageBoxTitle, MessageBoxButtons.AbortRetryIgnore);

                                                        if (result == DialogResult.Abort)
                                                        {

                                                            blnStopPressed = true;

                                                            break;

                                                        }

                                                        if (result != DialogResult.Retry)

                                                            break;

                                                        try
                                                        {

                                                            clientImapTarget.Dispose();

                                                        }
                                                        catch
                                                        {

                                                        }

                                                        try
                                                        {

                                                            clientImapTarget = new ImapClient(strImapServer, iImapPort, strImapUserName, strImapPassword);

                                                            clientImapTarget.SecurityOptions = SecurityOptions.Auto;

                                                            // As at the folder step, later folders take the
                                                            // reconnected client and not the disposed one.
                                                            clientImapTarget_Global = clientImapTarget;

                                                        }
                                                        catch
                                                        {

                                                        }

                                                        try
                                                        {

                                                            clientImapTarget.SelectFolder(folderPath);

                                                        }
                                                        catch
                                                        {

                                                        }

                                                    }

                                                }

                                            }

                                            else
                                            {

                                                // MailBee: the temp .eml is loaded into a MailBee
                                                // message and uploaded with the Seen flag and the
                                                // message's own date. The temp file is deleted only
                                                // after the loop, because a refused item is copied
                                                // from it.
                                                bool blnWithinSizeLimit = false;

                                                string strTempEmlPath = Path.GetTempPath();

                                                try
                                                {

                                                    strTempEmlPath = strTempEmlPath + "<temp file prefix>" + handledMessageCount.ToString() + "<eml file extension>";

                                                    eml.Save(strTempEmlPath, SaveOptions.DefaultEml);

                                                    FileInfo tempFileInfo = new FileInfo(strTempEmlPath);

                                                    if (tempFileInfo.Length < 26214400L)

                                                        blnWithinSizeLimit = true;

                                                }
                                                catch
                                                {

                                                }

                                                while (true)
                                                {

                                                    bool blnUploaded = true;

                                                    try
                                                    {

                                                        if (blnWithinSizeLimit)
                                                        {

                                                            MailBee.Mime.MailMessage mailBeeMessage = new MailBee.Mime.MailMessage();

                                                            if (mailBeeMessage.LoadMessage(strTempEmlPath))

                                                                blnUploaded = clientImapTargetX.UploadMessage(mailBeeMessage, folderPath, MailBee.ImapMail.MessageFlagSet.SystemFlagsToString(MailBee.ImapMail.SystemMessageFlags.Seen), mailBeeMessage.Date);

                                                        }

                                                        if (blnUploaded)
                                                        {

                                                            exportedMessageCount++;

                                                            break;

                                                        }

                                                    }
                                                    catch (Exception ex)
                                                    {

                                                        try
                                                        {

                                                            if (parentFolderSet_MainWizard.Checked && checkBoxMainParentFolder.Checked)

                                                                SetTextFolderName("<failed item message>" + strSubject);

                                                        }
                                                        catch
                                                        {

                                                        }

                                                        blnUploaded = false;

                                                        // An exception whose message holds either of two
                                                        // error texts is not retried: the temp file is
                                                        // copied below strFailedItemsPath in a tree that
                                                        // mirrors the mailbox path, slashes turned into
                                                        // backslashes, the client is reconnected if it
                                                        // dropped, and the loop ends without counting the
                                                        // item.
                                                        if (ex.Message.IndexOf("<upload size error>", 0, StringComparison.OrdinalIgnoreCase) != -1 || ex.Message.IndexOf("<upload rejected error>", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                        {

                                                            try
                                                            {

                                                                string strFailedFolderPath = strFailedItemsPath + "\\" + folderPath;

                                                                strFailedFolderPath = strFailedFolderPath.Replace('/', '\\');

                                                                try
                                                                {

                                                                    if (!Directory.Exists(strFailedFolderPath))

                                                                        Directory.CreateDirectory(strFailedFolderPath);

                                                                }
                                                                catch
                                                                {

                                                                }

                                                                // The copy is named by GetMessageFileName; if that
                                                                // copy fails, for example because the name is taken,
                                                                // a fixed prefix with handledMessageCount names it
                                                                // instead.
                                                                string strMessageFileName = GetMessageFileName(msg, eml, handledMessageCount);

                                                                string strFailedFilePath = strFailedFolderPath + "\\" + strMessageFileName + "<eml file extension>";

                                                                try
                                                                {

                                                                    File.Copy(strTempEmlPath, strFailedFilePath);

                                                                }
                                                                catch
                                                                {

                                                                    strFailedFilePath = strFailedFolderPath + "\\" + "<temp file prefix>" + handledMessageCount.ToString() + "<eml file extension>";

                                                                    File.Copy(strTempEmlPath, strFailedFilePath);

                                                                }

                                                            }
                                                            catch
                                                            {

                                                            }

                                                            try
                                                            {

                                                                if (!clientImapTargetX.IsConnected)
                                                                {

                                                                    clientImapTargetX = new MailBee.ImapMail.Imap();

                                                                    LoginImapTargetX(clientImapTargetX, folderPath);

                                                                }

                                                            }
                                                            catch
                                                            {

                                                            }

                                                            break;

                                                        }

                                                    }

                                                    // Other exceptions, and an upload that returns false
                                                    // without throwing, ask the user; Ignore reconnects
                                                    // a dropped client and ends the loop.
                                                    if (!blnUploaded)
                                                    {

                                                        DialogResult result = TopMostMessageBox.Show("<connection error message>", strMessageBoxTitle, MessageBoxButtons.AbortRetryIgnore);

                                                        if (result == DialogResult.Abort)
                                                        {

                                                            blnStopPressed = true;

                                                            break;

                                                        }

                                                        if (result == DialogResult.Retry)
                                                        {

                                                            try
                                                            {

                                                                clientImapTargetX.Disconnect();

                                                            }
                                                            catch
                                                            {

                                                            }

                                                            try
                                                            {

                                                                clientImapTargetX = new MailBee.ImapMail.Imap();

                                                                LoginImapTargetX(clientImapTargetX, folderPath);

                                                            }
                                                            catch
                                                            {

                                                            }

                                                        }

                                                        else
                                                        {

                                                            try
                                                            {

                                                                if (!clientImapTargetX.IsConnected)
                                                                {

                                                                    clientImapTargetX = new MailBee.ImapMail.Imap();

                                                                    LoginImapTargetX(clientImapTargetX, folderPath);

                                                                }

                                                            }
                                                            catch
                                                            {

                                                            }

                                                            break;

                                                        }

                                                    }

                                                }

                                                try
                                                {

                                                    File.Delete(strTempEmlPath);

                                                }
                                                catch
                                                {

                                                }

                                            }

                                        }

                                        else if (iSavingType == 0)
                                        {

                                            // Type 0 adds the extracted MapiMessage, not the
                                            // converted MailMessage, to the current write folder.
                                            folderInfo_Write.AddMessage(msg);

                                            exportedMessageCount++;

                                        }

                                        else if (iSavingType == 11 || iSavingType == 15 || iSavingType == 24)
                                        {

                                            // Exchange types append the converted MailMessage to
                                            // the folder resolved for this folder above.
                                            Client.AppendMessage(parentFolder.Uri, eml);

                                            exportedMessageCount++;

                                        }

                                        else if (mboxWriter != null)
                                        {

                                            // Once a writer has been opened above, as for types 4
                                            // and 12, every item goes to that MBOX file.
                                            mboxWriter.WriteMessage(eml);

                                            exportedMessageCount++;

                                        }

                                        else
                                        {

                                            // Calendar folders of 9 and 23 keep their items in the separate directory. A name
                                            // already taken falls back to a numbered one, as the failed-items copy does.
                                            string strEmlFolderPath = blnIsCustomFolder ? customFolderPath : folderPath;

                                            string strEmlFilePath = strEmlFolderPath + "\\" + GetMessageFileName(msg, eml, handledMessageCount) + "<eml file extension>";

                                            if (File.Exists(strEmlFilePath))

                                                strEmlFilePath = strEmlFolderPath + "\\" + "<temp file prefix>" + handledMessageCount.ToString() + "<eml file extension>";

                                            eml.Save(strEmlFilePath, SaveOptions.DefaultEml);

                                            exportedMessageCount++;

                                        }

                                        // The temp MSG from a failed conversion is removed after
                                        // the item has been dispatched.
                                        if (blnTempMsgSaved)
                                        {

                                            try
                                            {

                                                File.Delete(strTempMsgPath);

                                            }
                                            catch
                                            {

                                            }

                                        }

                                    }

                                }
                                catch (Exception)
                                {
                                }

                            }

                        }

                        catch (Exception ex)
                        {

                            // A permission error while reading a page in page-by-page mode sets
                            // blnFolderAccessError, which makes later calls return at once. Any
                            // error on a page ends this folder's item loop; its subfolders are
                            // still walked.
                            if (ex.Message.ToLower().Contains("required permission") && !blnParentFolderOnly && !chkbox_SelecteBundles.Checked)
                            {
                                blnFolderAccessError = true;

                            }

                            folderInfo = folderInfo_Parent;

                            break;

                        }

                    }

                    // Type 4 disposes its writer; type 12 closes its stream and disposes its
                    // writer.
                    if (iSavingType == 4)
                    {

                        if (mboxWriter != null)

                            mboxWriter.Dispose();

                    }

                    else if (iSavingType == 12)
                    {

                        if (fileStream != null)

                        {

                            fileStream.Close();

                            fileStream = null;

                        }

                        if (mboxWriter != null)

                        {

                            mboxWriter.Dispose();

                            mboxWriter = null;

                        }

                    }

                    try
                    {

                        // Shows the written count against the folder's item count, such as 'Total
                        // Items: 48/50' when two items were skipped or failed.
                        SetTextFolderName("Total Items Exported" + "\nTotal Items: " + exportedMessageCount.ToString() + "/" + messagesCount.ToString());

                    }
                    catch
                    {

                    }

                }

                // Type 12 opens its MBOX file for every selected folder, so one whose items were
                // not copied above closes it here.
                if (fileStream != null)

                    fileStream.Close();

                // strParentFolderName is shared with the rest of the window and is set before the
                // subfolders run, which overwrite it in turn: empty for a folder without
                // subfolders or named exactly 'Deleted Items', otherwise this folder's display
                // name.
                if (!folderInfo.HasSubFolders)
                {

                    strParentFolderName = string.Empty;

                }

                else
                {

                    strParentFolderName = strFolderDisplayName;

                    if (strParentFolderName == "Deleted Items")

                        strParentFolderName = string.Empty;

                    // Each subfolder gets the state built above: folderInfo_Write, folderPath and
                    // strTreePath as extended for this folder, and strCurrentFolder as adjusted by
                    // the selection rules.
                    foreach (FolderInfo subFolderInfo in folderInfo.GetSubFolders())
                    {

                        ReadFolderStructure(iSavingType, subFolderInfo, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder, clientImapTarget, clientImapTargetChilkat, clientImapTargetX);

                    }

                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Maps a folder name to a server default folder by its lowercase ending, or returns an
        /// empty string when none fits. There are two tables, one for while blnInboxAsRoot is set
        /// and a plain one. The endings are tried in order, so 'Team Notes' yields 'Notes' from the
        /// plain table and 'CP Sent Emails' yields 'Sent'. Callers use the result only after
        /// checking that the server has that folder.
        /// </summary>
        private string GetImapDefaultFolderName(string strFolderName)
        {

            string strName = strFolderName.ToLower();

            if (blnInboxAsRoot)
            {

                if (strName.EndsWith("notes"))

                    return "<inbox notes folder>";

                if (strName.EndsWith("tasks"))

                    return "<inbox tasks folder>";

                if (strName.EndsWith("inbox"))

                    return "Inbox";

                if (strName.EndsWith("deleted items"))

                    return "<inbox deleted items folder>";

                if (strName.EndsWith("drafts"))

                    return "<inbox drafts folder>";

                if (strName.EndsWith("sent items") || strName.EndsWith("cp sent emails"))

                    return "<inbox sent folder>";

            }

            else
            {

                if (strName.EndsWith("notes"))

                    return "Notes";

                if (strName.EndsWith("tasks"))

                    return "Tasks";

                if (strName.EndsWith("inbox"))

                    return "Inbox";

                if (strName.EndsWith("deleted items"))

                    return "Deleted Items";

                if (strName.EndsWith("drafts"))

                    return "Drafts";

                if (strName.EndsWith("sent items") || strName.EndsWith("cp sent emails"))

                    return "Sent";

            }

            return string.Empty;

        }

        /// <summary>
        /// Tells whether strMailboxPath is among the listed mailboxes. Each listed name is split on
        /// the server's separator characters and joined again with the separator this code uses,
        /// then compared without case: with '.' as separator, 'Archive.Work' becomes 'Archive/Work'
        /// while blnInboxAsRoot is off. An entry that throws is skipped; no match returns false.
        /// </summary>
        private bool IsChilkatMailboxListed(Chilkat.Imap clientImapTargetChilkat, Chilkat.Mailboxes mailboxes, string strMailboxPath)
        {

            char[] separators = clientImapTargetChilkat.SeparatorChar.ToCharArray();

            for (int i = 0; i < mailboxes.Count; i++)
            {

                try
                {

                    string[] nameParts = mailboxes.GetName(i).Split(separators);

                    string strName = nameParts[0];

                    for (int j = 1; j < nameParts.Length; j++)
                    {

                        if (blnInboxAsRoot)

                            strName = strName + "<inbox separator>" + nameParts[j];

                        else

                            strName = strName + "/" + nameParts[j];

                    }

                    if (string.Compare(strName, strMailboxPath, true) == 0)

                        return true;

                }
                catch
                {

                }

            }

            return false;

        }

        /// <summary>
        /// Connects and logs the MailBee client in with the stored server, port and credentials. If
        /// either step returns false it gives up quietly and the shared client stays as it was;
        /// otherwise the client becomes the shared one, strSelectFolder is selected when given, and
        /// logging is turned on when enabled.
        /// </summary>
        private void LoginImapTargetX(MailBee.ImapMail.Imap imapTarget, string strSelectFolder)
        {

            if (!imapTarget.Connect(strImapServer, iImapPort))

                return;

            if (!imapTarget.Login(strImapUserName, strImapPassword))

                return;

            clientImapTargetX_Global = imapTarget;

            if (strSelectFolder != null)

                imapTarget.SelectFolder(strSelectFolder);

            try
            {

                if (blnEnableImapLog)
                {

                    imapTarget.Log.Enabled = true;

                    imapTarget.Log.Filename = strInstallationPath + "<imap log file>";

                    // 5242880 bytes is 5 MiB.
                    imapTarget.Log.MaxSize = 5242880;

                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Replaces each of the characters : * ? &gt; &lt; | " \ / and the tab and newline with
        /// '_'; the length is unchanged, so 'a:b' becomes 'a_b'.
        /// </summary>
        private static string ReplaceBadFileNameChars(string strName)
        {

            strName = strName.Replace(':', '_');

            strName = strName.Replace('*', '_');

            strName = strName.Replace('?', '_');

            strName = strName.Replace('>', '_');

            strName = strName.Replace('<', '_');

            strName = strName.Replace('|', '_');

            strName = strName.Replace('"', '_');

            strName = strName.Replace('\\', '_');

            strName = strName.Replace('/', '_');

            strName = strName.Replace('\t', '_');

            strName = strName.Replace('\n', '_');

            return strName;

        }

    }
}
