/*
 * Runs whole conversions from a small PST source into the disk output formats chosen by a numeric
 * target type, then checks what is on disk: eml files named by subject, mbox files with quoted
 * "From " lines, opim.index records, calendar and contact folders placed apart or skipped, and the
 * effects of the filter wizard, bad-character removal and folder merging. Most tests go through
 * ConvertAll, which builds the shared source in a fresh directory, selects every folder, runs
 * Convert while the window is open and returns the output path. The other tests build their own
 * source and window the same way.
 */
using System.IO;
using System.Linq;
using Xunit;
using static PSTConverterWizard.Tests.TestSupport;

namespace PSTConverterWizard.Tests
{
    public class DiskTargetTests
    {
        /// <summary>
        /// Appended to each expected subject to form the eml file name the conversion should write.
        /// </summary>
        private const string EmlExtension = "<eml file extension>";

        /// <summary>
        /// Each folder serves a case below: a subject with a colon, a body line starting with "From
        /// ", an empty subject, a nested folder, and an appointment folder and a contact folder.
        /// </summary>
        private static string Source(string directory)
        {
            return WritePst(directory,
                Folder("Inbox", "IPF.Note", Message("alice@example.com", "Hello: world", body: "From here on.\nBye."), Message("bob@example.com", ""),
                    Folder("Sub", "IPF.Note", Message("carol@example.com", "Nested"))),
                Folder("Meetings", "IPF.Appointment", Message("erin@example.com", "Standup")),
                Folder("People", "IPF.Contact", Message("dave@example.com", "Dave")));
        }

        /// <summary>
        /// The folder labels to select: a folder path joined with '\\', then " - " and a number
        /// that equals that folder's message count in every test here (Inbox holds two messages).
        /// </summary>
        private static readonly string[] strAllFolders = { "Inbox - 2 bytes", "Inbox - 2 bytes\\Sub - 1 bytes", "Meetings - 1 bytes", "People - 1 bytes" };

        /// <summary>
        /// Each call gets a new directory, so tests never share output; setUp changes options after
        /// the window is built and before Convert runs, and the path is returned only after the
        /// window is disposed.
        /// </summary>
        private static string ConvertAll(int iTargetType, System.Action<MainWindow> setUp = null)
        {
            string strDirectory = NewDirectory();
            string strOutput = Path.Combine(strDirectory, "out");
            using (MainWindow window = Window(Source(strDirectory), iTargetType, strOutput, strAllFolders))
            {
                setUp?.Invoke(window);
                Convert(window);
            }
            return strOutput;
        }

        [Fact]
        public void WritesFoldersWithEmlFilesNamedBySubject()
        {
            // The colon in "Hello: world" becomes '_' ("Hello_ world"), and bob's empty subject,
            // the second message in Inbox, gives the file name "2".
            string strOutput = ConvertAll(1);

            Assert.Contains("Subject: Hello: world", File.ReadAllText(Path.Combine(strOutput, "Inbox", "Hello_ world" + EmlExtension)));
            Assert.True(File.Exists(Path.Combine(strOutput, "Inbox", "2" + EmlExtension)));
            Assert.True(File.Exists(Path.Combine(strOutput, "Inbox", "Sub", "Nested" + EmlExtension)));
            Assert.True(File.Exists(Path.Combine(strOutput, "People", "Dave" + EmlExtension)));
        }

        [Fact]
        public void WritesOneMboxFilePerFolder()
        {
            // Two "From " lines means Inbox.mbox holds only Inbox's own two messages, and Sub's
            // message goes to Sub.mbox; ">From here on." shows the body line that began with "From
            // " quoted in mboxrd style.
            string strOutput = ConvertAll(4);

            string[] strLines = File.ReadAllLines(Path.Combine(strOutput, "Inbox", "Inbox.mbox"));
            Assert.Equal(2, strLines.Count(l => l.StartsWith("From ")));
            Assert.Contains(">From here on.", strLines);
            Assert.Contains("Subject: Nested", File.ReadAllText(Path.Combine(strOutput, "Inbox", "Sub", "Sub.mbox")));
        }

        [Fact]
        public void WritesAnMboxFilePerFolderWithAnMboxDirectoryForItsChildren()
        {
            // With type 12 the mbox for Inbox is a file named just "Inbox" at the output root, and
            // its child folders go into a sibling directory "Inbox_Mbox".
            string strOutput = ConvertAll(12);

            Assert.Equal(2, File.ReadAllLines(Path.Combine(strOutput, "Inbox")).Count(l => l.StartsWith("From ")));
            Assert.Contains("Subject: Nested", File.ReadAllText(Path.Combine(strOutput, "Inbox_Mbox", "Sub")));
        }

        [Fact]
        public void WritesOpimRecordsForDirectoriesAndMboxes()
        {
            // Type 22 writes an opim.index in each directory, with tab-separated "Directory" and
            // "MBox" records, and writes no directory for the contact folder.
            string strOutput = ConvertAll(22);

            Assert.Contains("Directory\tInbox", File.ReadAllLines(Path.Combine(strOutput, "opim.index")));
            Assert.Contains("MBox\tInbox.mbox", File.ReadAllLines(Path.Combine(strOutput, "Inbox", "opim.index")));
            Assert.Contains("Directory\tSub", File.ReadAllLines(Path.Combine(strOutput, "Inbox", "opim.index")));
            Assert.False(Directory.Exists(Path.Combine(strOutput, "People")));
        }

        [Fact]
        public void FilterWizardKeepsOnlyMailFromTheSenderWithinTheDates()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note",
                Message("Alice <alice@example.com>", "Kept", "Mon, 03 Feb 2020 09:05:00 +0000"),
                Message("bob@example.com", "Other sender", "Mon, 03 Feb 2020 09:05:00 +0000"),
                Message("alice@example.com", "Too late", "Mon, 02 Mar 2020 09:05:00 +0000")),
                Folder("Meetings", "IPF.Appointment", Message("erin@example.com", "Standup")));
            string strOutput = Path.Combine(strDirectory, "out");

            using (MainWindow window = Window(strSource, 1, strOutput, "Inbox - 3 bytes", "Meetings - 1 bytes"))
            {
                window.parentFolderSet_MainWizard.Checked = true;
                window.chkbox_Emails.Checked = true;
                window.txtbox_FilterSender.Text = "ALICE";
                window.dtp_FilterFrom.Value = new System.DateTime(2020, 2, 1);
                window.dtp_FilterFrom.Checked = true;
                // The To date is midnight on 3 Feb, yet "Kept" (3 Feb 09:05 UTC) must pass, so the
                // end date covers that whole day here; "Too late" on 2 Mar falls outside.
                window.dtp_FilterTo.Value = new System.DateTime(2020, 2, 3);
                window.dtp_FilterTo.Checked = true;
                Convert(window);
            }

            Assert.Equal(new[] { "Kept" + EmlExtension }, Directory.GetFiles(Path.Combine(strOutput, "Inbox")).Select(Path.GetFileName).ToArray());
            // GetFiles would throw on a missing directory, so this also checks that Meetings is
            // still created, just left empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(strOutput, "Meetings")));
        }

        [Fact]
        public void FilterWizardStillConvertsASelectedTypeBelowAFolderOfAnotherType()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note", Message("a@example.com", "Mail"),
                Folder("Meetings", "IPF.Appointment", Message("erin@example.com", "Standup"))));
            string strOutput = Path.Combine(strDirectory, "out");

            using (MainWindow window = Window(strSource, 1, strOutput, "Inbox - 1 bytes", "Inbox - 1 bytes\\Meetings - 1 bytes"))
            {
                window.parentFolderSet_MainWizard.Checked = true;
                // Only calendars are chosen: Inbox gets no mail of its own but is still created,
                // because the appointment folder below it must be written inside it.
                window.chkbox_Calendars.Checked = true;
                Convert(window);
            }

            Assert.Empty(Directory.GetFiles(Path.Combine(strOutput, "Inbox")));
            Assert.True(File.Exists(Path.Combine(strOutput, "Inbox", "Meetings", "Standup" + EmlExtension)));
        }

        [Fact]
        public void RemoveBadCharactersCleansFolderNames()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("a/b:c", "IPF.Note", Message("a@example.com", "One")));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            // Target type 0 writes a PST, so the cleaned folder is read back from the output file
            // rather than from disk directories.
            using (MainWindow window = Window(strSource, 0, strOutput, "a/b:c - 1 bytes"))
            {
                window.chkbox_RemoveBadChars.Checked = true;
                Convert(window);
            }

            // Both '/' and ':' become '_' ("a/b:c" gives "a_b_c"), and the folder keeps its one
            // message.
            Assert.Single(PstFolder(strOutput, "a_b_c").Elements("message"));
        }

        [Fact]
        public void Type9PutsCalendarsInADirectoryApart()
        {
            string strOutput = ConvertAll(9);

            Assert.False(Directory.Exists(Path.Combine(strOutput, "Meetings")));
            // Calendar items are written to a directory named by the output path plus the suffix,
            // not under the output, while contacts stay inside it.
            Assert.True(File.Exists(Path.Combine(strOutput + "<calendars folder suffix>", "Standup" + EmlExtension)));
            Assert.True(File.Exists(Path.Combine(strOutput, "People", "Dave" + EmlExtension)));
        }

        [Fact]
        public void Type23PutsCalendarsApartAndSkipsContactFolders()
        {
            string strOutput = ConvertAll(23);

            // Unlike type 9, this calendar directory joins the output path and its name with '_';
            // contact folders are dropped, and mail folders, nested ones included, are kept.
            Assert.True(File.Exists(Path.Combine(strOutput + "_<calendars folder name>", "Standup" + EmlExtension)));
            Assert.False(Directory.Exists(Path.Combine(strOutput, "People")));
            Assert.True(File.Exists(Path.Combine(strOutput, "Inbox", "Sub", "Nested" + EmlExtension)));
        }

        [Theory]
        [InlineData(17, "Meetings", "Standup")]
        [InlineData(18, "People", "Dave")]
        public void CalendarsOnlyAndContactsOnlyCopyJustThatFolderClass(int iTargetType, string strKeptFolder, string strKeptItem)
        {
            // Each type writes items only for its own folder class; Inbox must still exist, since
            // GetFiles needs it, but it stays empty.
            string strOutput = ConvertAll(iTargetType);

            Assert.True(File.Exists(Path.Combine(strOutput, strKeptFolder, strKeptItem + EmlExtension)));
            Assert.Empty(Directory.GetFiles(Path.Combine(strOutput, "Inbox")));
        }

        [Fact]
        public void MergeAddsNoDirectoryForSentItems()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Sent Items", "IPF.Note", Message("a@example.com", "Sent one")), Folder("Work", "IPF.Note", Message("a@example.com", "Job")));
            string strOutput = Path.Combine(strDirectory, "out");

            using (MainWindow window = Window(strSource, 1, strOutput, "Sent Items - 1 bytes", "Work - 1 bytes"))
            {
                // With merging, "Sent Items" gets no directory and its messages go straight into
                // the output root, while other folders such as Work keep theirs.
                window.chkbox_MergeFolders.Checked = true;
                Convert(window);
            }

            Assert.True(File.Exists(Path.Combine(strOutput, "Sent one" + EmlExtension)));
            Assert.True(File.Exists(Path.Combine(strOutput, "Work", "Job" + EmlExtension)));
        }
    }
}
