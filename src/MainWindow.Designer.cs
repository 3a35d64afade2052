using System.Drawing;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        internal TextBox txtbox_SourcePath;
        internal Button btn_BrowseSource;
        internal TreeView tree_Folders;
        internal ComboBox cmb_TargetType;
        internal TextBox txtbox_SavingPath;
        internal CheckBox chkbox_MaintainHierarchy;
        internal CheckBox chkBoxSplitPstBySize;
        internal TextBox txtbox_SplitSize;
        internal CheckBox chkbox_RetainFolderStructure;
        internal CheckBox chkbox_MergeFolders;
        internal CheckBox chkbox_RemoveBadChars;
        internal CheckBox chkbox_SelecteBundles;
        internal CheckBox parentFolderSet_MainWizard;
        internal CheckBox chkbox_Emails;
        internal CheckBox chkbox_Calendars;
        internal CheckBox chkbox_Contacts;
        internal CheckBox checkBoxMainParentFolder;
        internal TextBox txtbox_FilterSender;
        internal DateTimePicker dtp_FilterFrom;
        internal DateTimePicker dtp_FilterTo;
        internal ComboBox cmb_AccountType;
        internal Label lbl_AccountHeading;
        internal Label lbl_AccountDescription;
        internal Label lbl_FirstField;
        internal Label lbl_SecondField;
        internal Label lbl_ExtraField;
        internal Label lbl_ThirdField;
        internal Label lbl_AccountFooter;
        internal TextBox txtbox_Server;
        internal TextBox txtbox_Port;
        internal TextBox txtbox_UserName;
        internal TextBox txtbox_Domain;
        internal TextBox txtbox_Password;
        internal ComboBox cmb_ImapLibrary;
        internal CheckBox chkbox_UseChilkatImap;
        internal CheckBox chkbox_EnableImapLog;
        internal TextBox txtbox_ExchangePath;
        internal Button btn_Convert;
        internal Button btn_Stop;
        internal Label lbl_FolderName;
        internal Label lbl_ItemCount;
        internal Label lbl_Status;

        private T Place<T>(T control, string name, string text, int x, int y, int width, int height) where T : Control
        {
            control.Name = name;
            control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Source
            Place(new Label(), "lbl_Source", "Source PST file", 10, 10, 380, 20);
            this.txtbox_SourcePath = Place(new TextBox(), "txtbox_SourcePath", "", 10, 30, 290, 22);
            this.btn_BrowseSource = Place(new Button(), "btn_BrowseSource", "Browse...", 305, 29, 85, 24);
            this.btn_BrowseSource.Click += new System.EventHandler(this.btn_BrowseSource_Click);
            this.tree_Folders = Place(new TreeView(), "tree_Folders", "", 10, 60, 380, 425);
            this.tree_Folders.CheckBoxes = true;
            this.tree_Folders.PathSeparator = "\\";

            // Target
            Place(new Label(), "lbl_Target", "Convert to", 400, 10, 290, 20);
            this.cmb_TargetType = Place(new ComboBox(), "cmb_TargetType", "", 400, 30, 290, 22);
            this.cmb_TargetType.DropDownStyle = ComboBoxStyle.DropDownList;
            Place(new Label(), "lbl_SavingPath", "Saving path (output PST file or folder)", 400, 60, 290, 20);
            this.txtbox_SavingPath = Place(new TextBox(), "txtbox_SavingPath", "", 400, 80, 290, 22);
            this.chkbox_MaintainHierarchy = Place(new CheckBox(), "chkbox_MaintainHierarchy", "Keep the folder hierarchy (PST)", 400, 110, 290, 22);
            this.chkBoxSplitPstBySize = Place(new CheckBox(), "chkBoxSplitPstBySize", "Split the PST past (KB)", 400, 135, 190, 22);
            this.txtbox_SplitSize = Place(new TextBox(), "txtbox_SplitSize", "", 595, 135, 95, 22);
            this.chkbox_RetainFolderStructure = Place(new CheckBox(), "chkbox_RetainFolderStructure", "Retain the folder structure", 400, 160, 290, 22);
            this.chkbox_MergeFolders = Place(new CheckBox(), "chkbox_MergeFolders", "Merge folders", 400, 185, 290, 22);
            this.chkbox_RemoveBadChars = Place(new CheckBox(), "chkbox_RemoveBadChars", "Remove bad characters from names", 400, 210, 290, 22);
            this.chkbox_SelecteBundles = Place(new CheckBox(), "chkbox_SelecteBundles", "Read each folder's items at once", 400, 235, 290, 22);

            // Filter wizard
            this.parentFolderSet_MainWizard = Place(new CheckBox(), "parentFolderSet_MainWizard", "Filter wizard", 400, 270, 290, 22);
            this.chkbox_Emails = Place(new CheckBox(), "chkbox_Emails", "E-mails", 400, 295, 90, 22);
            this.chkbox_Calendars = Place(new CheckBox(), "chkbox_Calendars", "Calendars", 490, 295, 95, 22);
            this.chkbox_Contacts = Place(new CheckBox(), "chkbox_Contacts", "Contacts", 590, 295, 100, 22);
            this.checkBoxMainParentFolder = Place(new CheckBox(), "checkBoxMainParentFolder", "Show the names of failed items", 400, 320, 290, 22);
            Place(new Label(), "lbl_FilterSender", "Sender contains", 400, 350, 290, 20);
            this.txtbox_FilterSender = Place(new TextBox(), "txtbox_FilterSender", "", 400, 370, 290, 22);
            Place(new Label(), "lbl_FilterDates", "Dated from / to", 400, 400, 290, 20);
            this.dtp_FilterFrom = Place(new DateTimePicker(), "dtp_FilterFrom", "", 400, 420, 140, 22);
            this.dtp_FilterFrom.ShowCheckBox = true;
            this.dtp_FilterFrom.Checked = false;
            this.dtp_FilterFrom.Format = DateTimePickerFormat.Short;
            this.dtp_FilterTo = Place(new DateTimePicker(), "dtp_FilterTo", "", 550, 420, 140, 22);
            this.dtp_FilterTo.ShowCheckBox = true;
            this.dtp_FilterTo.Checked = false;
            this.dtp_FilterTo.Format = DateTimePickerFormat.Short;

            // Account
            Place(new Label(), "lbl_AccountType", "Account type", 710, 10, 290, 20);
            this.cmb_AccountType = Place(new ComboBox(), "cmb_AccountType", "", 710, 30, 290, 22);
            this.cmb_AccountType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmb_AccountType.SelectedIndexChanged += new System.EventHandler(this.cmb_AccountType_SelectedIndexChanged);
            this.lbl_AccountHeading = Place(new Label(), "lbl_AccountHeading", "", 710, 60, 290, 20);
            this.lbl_AccountHeading.Font = new Font(this.Font, FontStyle.Bold);
            this.lbl_AccountDescription = Place(new Label(), "lbl_AccountDescription", "", 710, 80, 290, 40);
            this.lbl_FirstField = Place(new Label(), "lbl_FirstField", "", 710, 125, 200, 20);
            this.txtbox_Server = Place(new TextBox(), "txtbox_Server", "", 710, 145, 200, 22);
            Place(new Label(), "lbl_Port", "Port", 915, 125, 85, 20);
            this.txtbox_Port = Place(new TextBox(), "txtbox_Port", "143", 915, 145, 85, 22);
            this.lbl_SecondField = Place(new Label(), "lbl_SecondField", "", 710, 175, 290, 20);
            this.txtbox_UserName = Place(new TextBox(), "txtbox_UserName", "", 710, 195, 290, 22);
            this.lbl_ExtraField = Place(new Label(), "lbl_ExtraField", "", 710, 225, 290, 20);
            this.txtbox_Domain = Place(new TextBox(), "txtbox_Domain", "", 710, 245, 290, 22);
            this.lbl_ThirdField = Place(new Label(), "lbl_ThirdField", "", 710, 275, 290, 20);
            this.txtbox_Password = Place(new TextBox(), "txtbox_Password", "", 710, 295, 290, 22);
            this.txtbox_Password.PasswordChar = '*';
            this.lbl_AccountFooter = Place(new Label(), "lbl_AccountFooter", "", 710, 325, 290, 35);
            Place(new Label(), "lbl_ImapLibrary", "IMAP library", 710, 365, 290, 20);
            this.cmb_ImapLibrary = Place(new ComboBox(), "cmb_ImapLibrary", "", 710, 385, 140, 22);
            this.cmb_ImapLibrary.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmb_ImapLibrary.Items.AddRange(new object[] { "Aspose.Email", "MailBee.NET" });
            this.chkbox_UseChilkatImap = Place(new CheckBox(), "chkbox_UseChilkatImap", "Use Chilkat", 860, 385, 140, 22);
            this.chkbox_EnableImapLog = Place(new CheckBox(), "chkbox_EnableImapLog", "Write an IMAP log", 710, 415, 290, 22);
            Place(new Label(), "lbl_ExchangePath", "Exchange folder path", 710, 445, 290, 20);
            this.txtbox_ExchangePath = Place(new TextBox(), "txtbox_ExchangePath", "", 710, 465, 290, 22);

            // Run
            this.btn_Convert = Place(new Button(), "btn_Convert", "Convert", 10, 500, 120, 30);
            this.btn_Convert.Click += new System.EventHandler(this.btn_Convert_Click);
            this.btn_Stop = Place(new Button(), "btn_Stop", "Stop", 140, 500, 120, 30);
            this.btn_Stop.Click += new System.EventHandler(this.btn_Stop_Click);
            this.lbl_FolderName = Place(new Label(), "lbl_FolderName", "", 280, 500, 720, 20);
            this.lbl_ItemCount = Place(new Label(), "lbl_ItemCount", "", 280, 520, 720, 20);
            this.lbl_Status = Place(new Label(), "lbl_Status", "", 10, 545, 990, 60);

            this.ClientSize = new Size(1010, 615);
            this.Name = "MainWindow";
            this.Text = "PST Converter Wizard";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
