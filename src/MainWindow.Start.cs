/*
 * Runs a PST conversion from the form. The constructor fills the target and account-type lists,
 * and browsing for a source PST builds a checkbox tree of its folders. Convert collects the ticked
 * folder paths and checks the required fields, then opens the source PST and prepares the chosen
 * target before handing the work to a background thread. That thread passes each top-level source
 * folder to ReadFolderStructure, stopping between folders once Stop is pressed, then releases the
 * IMAP clients and reports completion. Target state (output PST, write folder, Exchange and IMAP
 * clients, split counters) lives in fields that StartConversion sets and the worker reads, and the
 * label helpers marshal their updates back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        // The target list's types, in the order of its items.
        private static readonly int[] iTargetTypes = { 0, 1, 4, 12, 9, 23, 17, 18, 22, 21, 11, 15, 24 };

        /// <summary>
        /// Runs parallel to iTargetTypes: index i names type iTargetTypes[i], so both arrays must
        /// keep the same length and order; the constructor lists each as name plus type, e.g. "MBOX
        /// file per folder (4)".
        /// </summary>
        private static readonly string[] strTargetTypeNames = { "PST file", "Folders with EML files", "MBOX file per folder", "MBOX files with an Mbox folder for subfolders", "Folders, calendars apart", "Folders, calendars apart, no contact folders", "Calendars only", "Contacts only", "OPIM folders", "IMAP server", "Exchange, structure retained", "Exchange, under a folder path", "Office 365" };

        /// <summary>
        /// Set before every call to GetAccountTypeTexts, which takes no account-type argument.
        /// </summary>
        private int iAccountType;

        /// <summary>
        /// Always ends in a directory separator once the constructor has run, so a file name can be
        /// appended directly.
        /// </summary>
        private string strInstallationPath;

        private string strMessageBoxTitle;

        /// <summary>
        /// Each entry is "\" plus a ticked node's FullPath, e.g. \Top - 5 bytes\Inbox - 12 bytes;
        /// rebuilt on every StartConversion.
        /// </summary>
        private List<string> ListSelectedPath = new List<string>();

        /// <summary>
        /// For the PST target (type 0), the root folder of the PST being written, otherwise null;
        /// CheckPstSize moves it to the new file's root on each split.
        /// </summary>
        private FolderInfo pstStorage_Write;

        /// <summary>
        /// The open output PST for type 0; on a split it is disposed and replaced by the next
        /// numbered file.
        /// </summary>
        private PersonalStorage pstStorage_Output;

        /// <summary>
        /// The typed output path; GetSplitPstPath derives the split files' names from it.
        /// </summary>
        private string strOutputPstPath = string.Empty;

        /// <summary>
        /// Number of the PST being written: 0 is strOutputPstPath itself, N is the file ending in
        /// _N.
        /// </summary>
        private int iPstSplitCount;

        /// <summary>
        /// Split threshold in KB; zero or negative, including text that TryParse rejects, disables
        /// splitting.
        /// </summary>
        private int iPstSplitSize;

        /// <summary>
        /// Set only for the Exchange target types 11, 15 and 24.
        /// </summary>
        private IEWSClient Client;

        private string ExchangeContactsPathValue = string.Empty;

        /// <summary>
        /// Set only for the IMAP target when the first library is chosen and Chilkat is not ticked;
        /// cleared after each run.
        /// </summary>
        private ImapClient clientImapTarget_Global;

        private MailBee.ImapMail.Imap clientImapTargetX_Global;

        /// <summary>
        /// The IMAP settings below are copied from the form in StartConversion for the worker to
        /// use.
        /// </summary>
        private string strImapServer = string.Empty;

        private int iImapPort;

        private string strImapUserName = string.Empty;

        private string strImapPassword = string.Empty;

        private int iImapLibraryType;

        private int iImapServerType;

        private bool blnEnableImapLog;

        /// <summary>
        /// For the IMAP target, the saving path with \Failed Items appended.
        /// </summary>
        private string strFailedItemsPath = string.Empty;

        /// <summary>
        /// True only for target type 24.
        /// </summary>
        private bool blnGlobalOffice365Account;

        private bool blnMaintainAnExistingFolderHierarchy;

        /// <summary>
        /// Written by Stop on the UI thread and read by the worker; volatile so the worker sees the
        /// new value. RunConversion checks it before each top-level folder.
        /// </summary>
        private volatile bool blnStopPressed;

        /// <summary>
        /// This flag and blnInboxAsRoot are reset to false by each StartConversion.
        /// </summary>
        private bool blnFolderAccessError;

        private bool blnInboxAsRoot;

        private bool blnParentFolderOnly;

        /// <summary>
        /// The name Progress_Added shows when called with -2, so it must be set before that call.
        /// </summary>
        private string strCurrentFolderName_Global = string.Empty;

        private string Global_MBoxFilePath = string.Empty;

        private string strParentFolderName = string.Empty;

        public MainWindow()
        {
            // Must come first: the lists filled below are created there.
            InitializeComponent();

            strInstallationPath = AppDomain.CurrentDomain.BaseDirectory;

            // A base of C:\Tool becomes C:\Tool\, while one already ending in the separator is
            // left alone.
            if (!strInstallationPath.EndsWith(Path.DirectorySeparatorChar.ToString()))

                strInstallationPath += Path.DirectorySeparatorChar;

            // The form caption set by InitializeComponent becomes the title of this form's message
            // boxes.
            strMessageBoxTitle = Text;

            for (int i = 0; i < iTargetTypes.Length; i++)

                cmb_TargetType.Items.Add(strTargetTypeNames[i] + " (" + iTargetTypes[i] + ")");

            // Items exist only after the loop, so the selection must follow it.
            cmb_TargetType.SelectedIndex = 0;

            cmb_ImapLibrary.SelectedIndex = 0;

            // The account-type list shows each type's heading.
            for (int i = 0; i < 8; i++)
            {

                string heading = string.Empty, description = string.Empty, firstField = string.Empty, secondField = string.Empty, extraField = string.Empty, thirdField = string.Empty, footer = string.Empty;

                // The loop index is written to iAccountType so each heading is fetched for its own
                // type, leaving combo item i as account type i.
                iAccountType = i;

                GetAccountTypeTexts(ref heading, ref description, ref firstField, ref secondField, ref extraField, ref thirdField, ref footer);

                cmb_AccountType.Items.Add(heading);

            }

            // Changing from no selection to 0 raises SelectedIndexChanged, whose handler resets
            // iAccountType from the loop's last value 7 to 0 and fills the account labels.
            cmb_AccountType.SelectedIndex = 0;

        }

        private void cmb_AccountType_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The combo index serves directly as the account type because the items were added in
            // order 0 to 7.
            iAccountType = cmb_AccountType.SelectedIndex;

            string heading = string.Empty, description = string.Empty, firstField = string.Empty, secondField = string.Empty, extraField = string.Empty, thirdField = string.Empty, footer = string.Empty;

            GetAccountTypeTexts(ref heading, ref description, ref firstField, ref secondField, ref extraField, ref thirdField, ref footer);

            lbl_AccountHeading.Text = heading;

            lbl_AccountDescription.Text = description;

            lbl_FirstField.Text = firstField;

            lbl_SecondField.Text = secondField;

            lbl_ExtraField.Text = extraField;

            lbl_ThirdField.Text = thirdField;

            lbl_AccountFooter.Text = footer;

        }

        private void btn_BrowseSource_Click(object sender, EventArgs e)
        {

            using (OpenFileDialog dialog = new OpenFileDialog())
            {

                // Cancelling leaves the source path and the tree unchanged.
                if (dialog.ShowDialog(this) != DialogResult.OK)

                    return;

                txtbox_SourcePath.Text = dialog.FileName;

            }

            // A file PersonalStorage cannot open shows its exception message instead of ending the
            // program, and the tree is left empty because it is cleared before the file is opened.
            try
            {

                LoadSourceFolders();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, strMessageBoxTitle);

            }

        }

        /// <summary>
        /// Fills the folder tree from the source PST. Each node's text is the key that
        /// ReadFolderStructure builds for the folder: "Name - ContentCount bytes".
        /// </summary>
        internal void LoadSourceFolders()
        {

            tree_Folders.Nodes.Clear();

            // The PST is disposed once the tree is built; nodes keep only text, so StartConversion
            // opens the file again.
            using (PersonalStorage pst = PersonalStorage.FromFile(txtbox_SourcePath.Text))

                AddFolderNodes(tree_Folders.Nodes, pst.RootFolder);

            tree_Folders.ExpandAll();

        }

        private void AddFolderNodes(TreeNodeCollection nodes, FolderInfo folderInfo)
        {

            foreach (FolderInfo subFolderInfo in folderInfo.GetSubFolders())
            {

                string strDisplayName = subFolderInfo.DisplayName;

                // A fixed text replaces an empty display name so no node, and no FullPath segment,
                // is empty.
                if (strDisplayName.Length == 0)

                    strDisplayName = "Folder Name is Missing";

                // With the tree's PathSeparator of \, a child's FullPath joins these texts, e.g.
                // Inbox - 12 bytes\Work - 3 bytes.
                TreeNode node = nodes.Add(strDisplayName + " - " + subFolderInfo.ContentCount + " bytes");

                AddFolderNodes(node.Nodes, subFolderInfo);

            }

        }

        private void AddCheckedPaths(TreeNodeCollection nodes)
        {

            foreach (TreeNode node in nodes)
            {

                // Each node is tested on its own: a ticked folder does not add its subfolders, and
                // an unticked parent still has its ticked children collected below.
                if (node.Checked)

                    ListSelectedPath.Add("\\" + node.FullPath);

                AddCheckedPaths(node.Nodes);

            }

        }

        private void btn_Convert_Click(object sender, EventArgs e)
        {

            StartConversion();

        }

        internal void btn_Stop_Click(object sender, EventArgs e)
        {

            // Only sets the flag; the run ends when the worker next checks it.
            blnStopPressed = true;

        }

        /// <summary>
        /// Checks the fields, opens the source and connects the target, then converts on a worker
        /// thread, which it returns. A missing field or a failed connect shows a message and
        /// starts nothing (null).
        /// </summary>
        internal Thread StartConversion()
        {

            // The selected index maps through iTargetTypes, e.g. index 9 gives type 21, the IMAP
            // server.
            int iSavingType = iTargetTypes[cmb_TargetType.SelectedIndex];

            // The three Exchange entries need a server but no saving path.
            bool blnExchange = iSavingType == 11 || iSavingType == 15 || iSavingType == 24;

            // A new list each run, so paths from an earlier conversion are not carried over.
            ListSelectedPath = new List<string>();

            AddCheckedPaths(tree_Folders.Nodes);

            // Only the first missing requirement is reported, tested in this order.
            string strMissing = string.Empty;

            if (txtbox_SourcePath.Text.Length == 0)

                strMissing = "Choose the source PST file.";

            else if (ListSelectedPath.Count == 0)

                strMissing = "Tick the folders to convert.";

            else if (!blnExchange && txtbox_SavingPath.Text.Length == 0)

                strMissing = "Enter the saving path.";

            else if ((blnExchange || iSavingType == 21) && txtbox_Server.Text.Length == 0)

                strMissing = "Enter the server.";

            if (strMissing.Length > 0)
            {

                MessageBox.Show(strMissing, strMessageBoxTitle);

                return null;

            }

            // Run state from a previous conversion is reset before the new one starts.
            blnStopPressed = false;

            blnFolderAccessError = false;

            blnInboxAsRoot = false;

            blnMaintainAnExistingFolderHierarchy = chkbox_MaintainHierarchy.Checked;

            blnGlobalOffice365Account = iSavingType == 24;

            // On unparsable text TryParse leaves 0, which disables splitting.
            int.TryParse(txtbox_SplitSize.Text, out iPstSplitSize);

            // Cleared so only the PST target leaves an output open; CheckPstSize returns at once
            // while pstStorage_Output is null.
            pstStorage_Output = null;

            pstStorage_Write = null;

            Chilkat.Imap clientImapTargetChilkat = null;

            // The output directory for the file targets; the IMAP branch empties it.
            string strFolderPath = txtbox_SavingPath.Text;

            PersonalStorage pst;

            try
            {

                // Opened here and handed to the worker, which uses it for the whole run.
                pst = PersonalStorage.FromFile(txtbox_SourcePath.Text);

                if (iSavingType == 0)
                {

                    strOutputPstPath = txtbox_SavingPath.Text;

                    // Split numbering restarts at the typed path on every run.
                    iPstSplitCount = 0;

                    // An existing PST at the path is opened and written into; otherwise a new one
                    // is created.
                    pstStorage_Output = File.Exists(strOutputPstPath) ? PersonalStorage.FromFile(strOutputPstPath) : PersonalStorage.Create(strOutputPstPath);

                    pstStorage_Write = pstStorage_Output.RootFolder;

                }

                else if (blnExchange)
                {

                    // A failed connect throws into the catch below, and nothing is started.
                    Client = EWSClient.GetEWSClient(txtbox_Server.Text, txtbox_UserName.Text, txtbox_Password.Text, txtbox_Domain.Text);

                    ExchangeContactsPathValue = txtbox_ExchangePath.Text;

                }

                else if (iSavingType == 21)
                {

                    strImapServer = txtbox_Server.Text;

                    // int.Parse throws on a non-numeric port, which the catch reports.
                    iImapPort = int.Parse(txtbox_Port.Text);

                    strImapUserName = txtbox_UserName.Text;

                    strImapPassword = txtbox_Password.Text;

                    iImapLibraryType = cmb_ImapLibrary.SelectedIndex;

                    blnEnableImapLog = chkbox_EnableImapLog.Checked;

                    strFailedItemsPath = txtbox_SavingPath.Text + "\\" + "Failed Items";

                    strFolderPath = string.Empty;

                    // When ticked, Chilkat is used whatever the library list says; a refused
                    // connect is turned into an exception for the catch.
                    if (chkbox_UseChilkatImap.Checked)
                    {

                        clientImapTargetChilkat = new Chilkat.Imap();

                        clientImapTargetChilkat.Port = iImapPort;

                        if (!clientImapTargetChilkat.Connect(strImapServer))

                            throw new IOException("Could not connect to " + strImapServer + ".");

                        clientImapTargetChilkat.Login(strImapUserName, strImapPassword);

                    }

                    else if (iImapLibraryType == 0)
                    {

                        clientImapTarget_Global = new ImapClient(strImapServer, iImapPort, strImapUserName, strImapPassword);

                        clientImapTarget_Global.SecurityOptions = SecurityOptions.Auto;

                    }

                    else
                    {

                        // Cleared before LoginImapTargetX is handed a new MailBee client.
                        clientImapTargetX_Global = null;

                        LoginImapTargetX(new MailBee.ImapMail.Imap(), null);

                    }

                }

                else

                    Directory.CreateDirectory(strFolderPath);

            }
            catch (Exception ex)
            {

                // Any failure above, from opening the source to connecting the target, ends here
                // with no thread started and null returned.
                MessageBox.Show(ex.Message, strMessageBoxTitle);

                return null;

            }

            // ShowFinished enables it again on the UI thread, so a second run cannot be started
            // while this one is going.
            btn_Convert.Enabled = false;

            // The lambda captures these locals; the Chilkat client is passed in, while the other
            // clients and the write folder reach the worker through fields.
            Thread worker = new Thread(() => RunConversion(iSavingType, pst, strFolderPath, clientImapTargetChilkat));

            // A background thread does not keep the process alive once the window closes.
            worker.IsBackground = true;

            worker.Start();

            return worker;

        }

        private void RunConversion(int iSavingType, PersonalStorage pst, string strFolderPath, Chilkat.Imap clientImapTargetChilkat)
        {

            foreach (FolderInfo folderInfo in pst.RootFolder.GetSubFolders())
            {

                if (blnStopPressed)

                    break;

                // pstStorage_Write is read from the field for every folder, so a split made while
                // one folder was written carries over to the next.
                ReadFolderStructure(iSavingType, folderInfo, pst, pstStorage_Write, strFolderPath, "", "", null, clientImapTarget_Global, clientImapTargetChilkat, clientImapTargetX_Global);

            }

            // Errors while disconnecting are ignored so the completion report still runs.
            try
            {

                if (clientImapTarget_Global != null)

                    clientImapTarget_Global.Dispose();

                if (clientImapTargetX_Global != null && clientImapTargetX_Global.IsConnected)

                    clientImapTargetX_Global.Disconnect();

                if (clientImapTargetChilkat != null)

                    clientImapTargetChilkat.Disconnect();

            }
            catch
            {

            }

            // Cleared so a later run does not reuse these clients.
            clientImapTarget_Global = null;

            clientImapTargetX_Global = null;

            // The logged line is the local time, a tab and the target type, e.g. the time followed
            // by a tab and 21.
            WriteAdIntegrationLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + iSavingType);

            ShowFinished(blnStopPressed ? "Conversion stopped." : "Conversion finished.");

        }

        private void ShowFinished(string text)
        {

            // Called from the worker, it runs itself again on the UI thread through Invoke, which
            // blocks the worker until the labels are set.
            if (InvokeRequired)
            {

                Invoke(new Action<string>(ShowFinished), text);

                return;

            }

            lbl_FolderName.Text = text;

            btn_Convert.Enabled = true;

        }

        /// <summary>
        /// Progress from the conversion thread: -2 announces a new folder (strCurrentFolderName_Global),
        /// any other value is the number of items handled in it.
        /// </summary>
        private void Progress_Added(int iCount)
        {

            if (InvokeRequired)
            {

                Invoke(new Action<int>(Progress_Added), iCount);

                return;

            }

            // -2 marks a folder change; any other value replaces the item count.
            if (iCount == -2)

                lbl_FolderName.Text = strCurrentFolderName_Global;

            else

                lbl_ItemCount.Text = "Items: " + iCount;

        }

        private void SetTextFolderName(string text)
        {

            if (InvokeRequired)
            {

                Invoke(new Action<string>(SetTextFolderName), text);

                return;

            }

            // Writes the same status label as Parent_Folder_Name.
            lbl_Status.Text = text;

        }

        private void Parent_Folder_Name(string text)
        {

            if (InvokeRequired)
            {

                Invoke(new Action<string>(Parent_Folder_Name), text);

                return;

            }

            lbl_Status.Text = text;

        }

        /// <summary>
        /// Cleans encoded text in the name, then returns it with the characters invalid in file
        /// names replaced, or an empty string when there are none to replace.
        /// </summary>
        private string ProcessNamesWithBadChars(ref string strName)
        {

            // Because strName is passed by ref, the caller keeps the cleaned text even when an
            // empty string is returned.
            CleanEncodedText(ref strName);

            string strSafeName = ReplaceBadFileNameChars(strName);

            return strSafeName != strName ? strSafeName : string.Empty;

        }

        private void ProcessDefaultFolderNames(ref string strDeletedItems, ref string strInbox, ref string strOutbox, ref string strDrafts, ref string strSentItems, ref string strCalendar, ref string strContacts)
        {

            strDeletedItems = ProcessDefaultFolderName(strDeletedItems);

            strInbox = ProcessDefaultFolderName(strInbox);

            strOutbox = ProcessDefaultFolderName(strOutbox);

            strDrafts = ProcessDefaultFolderName(strDrafts);

            strSentItems = ProcessDefaultFolderName(strSentItems);

            strCalendar = ProcessDefaultFolderName(strCalendar);

            strContacts = ProcessDefaultFolderName(strContacts);

        }

        private string ProcessDefaultFolderName(string strName)
        {

            // An empty result means nothing needed replacing, so the cleaned local name is
            // returned instead.
            string strProcessed = ProcessNamesWithBadChars(ref strName);

            return strProcessed.Length > 0 ? strProcessed : strName;

        }

        /// <summary>
        /// The filter wizard's sender (contained, in any case) and date range, each only when given.
        /// </summary>
        private bool IsItemMatchingFilter(MapiMessage msg, string strFrom, DateTime date)
        {

            // An empty sender box matches every item; otherwise the sender must contain the text,
            // ignoring case.
            if (txtbox_FilterSender.Text.Length > 0 && strFrom.IndexOf(txtbox_FilterSender.Text, StringComparison.OrdinalIgnoreCase) == -1)

                return false;

            // An unticked picker is skipped; a ticked one compares against midnight of the chosen
            // day.
            if (dtp_FilterFrom.Checked && date < dtp_FilterFrom.Value.Date)

                return false;

            // The end date is inclusive: the bound is midnight of the following day, so an item at
            // 23:59 on the chosen day passes.
            if (dtp_FilterTo.Checked && date >= dtp_FilterTo.Value.Date.AddDays(1))

                return false;

            return true;

        }

        private string GetMessageFileName(MapiMessage msg, MailMessage eml, int iCount)
        {

            string strSubject = msg.Subject.Trim();

            // A blank subject falls back to the counter, so item 7 is named 7.
            if (strSubject.Length == 0)

                return iCount.ToString();

            return ReplaceBadFileNameChars(strSubject);

        }

        /// <summary>
        /// When the output PST has grown past the split size, goes on in the next numbered PST beside
        /// it. Once split, the current folder's path is rebuilt in the newest PST, so that folders
        /// still holding a folder of an earlier file write into the newest one.
        /// </summary>
        private void CheckPstSize(ref FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, FolderInfo folderInfo)
        {

            // Only the PST target with a positive split size is ever split.
            if (pstStorage_Output == null || iPstSplitSize <= 0)

                return;

            // The size is compared in bytes: a split size of 500 makes the switch once the current
            // file reaches 512000 bytes.
            if (new FileInfo(GetSplitPstPath(iPstSplitCount)).Length >= iPstSplitSize * 1024L)
            {

                iPstSplitCount++;

                pstStorage_Output.Dispose();

                pstStorage_Output = PersonalStorage.Create(GetSplitPstPath(iPstSplitCount));

                pstStorage_Write = pstStorage_Output.RootFolder;

            }

            // Before any split, the caller's write folder is kept unchanged.
            if (iPstSplitCount == 0)

                return;

            FolderInfo folderInfo_New = pstStorage_Write;

            // Each \-separated segment is found or created in turn, e.g. Inbox\Work creates Inbox
            // as a plain folder and Work with the source folder's ContainerClass.
            string[] strFolderNames = strCurrentFolder.Split('\\');

            for (int i = 0; i < strFolderNames.Length; i++)
            {

                FolderInfo folderInfo_Child = folderInfo_New.GetSubFolder(strFolderNames[i]);

                if (folderInfo_Child == null)

                    folderInfo_Child = i == strFolderNames.Length - 1 ? folderInfo_New.AddSubFolder(strFolderNames[i], folderInfo.ContainerClass) : folderInfo_New.AddSubFolder(strFolderNames[i]);

                folderInfo_New = folderInfo_Child;

            }

            folderInfo_Write = folderInfo_New;

        }

        /// <summary>The output PST's path, numbered "_N" before its extension from the first split on.</summary>
        private string GetSplitPstPath(int iNumber)
        {

            // Number 0 is the typed path itself; for later numbers D:\out\mail.pst with 2 gives
            // D:\out\mail_2.pst.
            if (iNumber == 0)

                return strOutputPstPath;

            return Path.Combine(Path.GetDirectoryName(strOutputPstPath), Path.GetFileNameWithoutExtension(strOutputPstPath) + "_" + iNumber + Path.GetExtension(strOutputPstPath));

        }
    }
}
