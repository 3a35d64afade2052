/*
 * Converts hand-made source PSTs into the PST target, chosen by the combo item ending in (0), and
 * reads the output back as XML through PstFolder. Each test writes its source in a fresh
 * directory, ticks folders by their tree path and runs the conversion to completion. The stop test
 * is the exception: it starts the worker itself and stops it at once. The checks cover which items
 * and folder classes arrive, reuse of existing output folders, splitting into a numbered file,
 * reading whole folders at once, same-named siblings, unnamed folders and stopping early.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static PSTConverterWizard.Tests.TestSupport;

namespace PSTConverterWizard.Tests
{
    public class PstTargetTests
    {
        [Fact]
        public void ConvertsTickedFoldersIntoAPstWithTheirItemsAndClasses()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory,
                Folder("Inbox", "IPF.Note", Message("alice@example.com", "One"), Message("alice@example.com", "Two"),
                    Folder("Sub", "IPF.Note", Message("carol@example.com", "Three"))),
                Folder("People", "IPF.Contact", Message("dave@example.com", "Dave")),
                Folder("Meetings", "IPF.Appointment", Message("erin@example.com", "Standup")));
            string strOutput = Path.Combine(strDirectory, "out.pst");
            // This file in the base directory is shared and keeps lines from earlier runs, so its
            // line count is taken before converting and compared after.
            string strLog = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PSTConv_AdInt.dat");
            int iLogLines = File.Exists(strLog) ? File.ReadAllLines(strLog).Length : 0;

            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 2 bytes", "Inbox - 2 bytes\\Sub - 1 bytes", "People - 1 bytes", "Meetings - 1 bytes"))
            {
                Convert(window);

                Assert.Equal("Conversion finished.", window.lbl_FolderName.Text);
                Assert.Contains("Total Items: 1/1", window.lbl_Status.Text);
            }

            // Maps each message back to its subject to check that both arrive, in source order.
            Assert.Equal(new[] { "One", "Two" }, PstFolder(strOutput, "Inbox").Elements("message").Select(m => m.Value.Contains("Subject: One") ? "One" : "Two").ToArray());
            Assert.Contains("Subject: Three", PstFolder(strOutput, "Inbox/Sub").Element("message").Value);
            Assert.Equal("IPF.Contact", (string)PstFolder(strOutput, "People").Attribute("class"));
            Assert.Equal("IPF.Appointment", (string)PstFolder(strOutput, "Meetings").Attribute("class"));
            Assert.Single(PstFolder(strOutput, "Meetings").Elements("message"));
            // One conversion adds exactly one line, whose last tab-separated field is 0.
            Assert.Equal(iLogLines + 1, File.ReadAllLines(strLog).Length);
            Assert.EndsWith("\t0", File.ReadAllLines(strLog).Last());
        }

        [Fact]
        public void KeepHierarchyRebuildsThePathInAnExistingPst()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note", Folder("Sub", "IPF.Note", Message("a@example.com", "Nested"))));
            string strOutput = Path.Combine(strDirectory, "out.pst");
            // The existing output already has an Inbox holding one message, so the run must reuse
            // that folder and add Sub below it.
            new XDocument(new XElement("pst", Folder("Inbox", "IPF.Note", Message("old@example.com", "Old")))).Save(strOutput);

            // Only Sub is ticked; Inbox's node text shows 0 because it has no messages of its own.
            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 0 bytes\\Sub - 1 bytes"))
            {
                window.chkbox_MaintainHierarchy.Checked = true;
                Convert(window);
            }

            // A single top-level folder means Inbox was not made a second time, and its single
            // message is the one that was already there.
            Assert.Single(XDocument.Load(strOutput).Root.Elements("folder"));
            Assert.Single(PstFolder(strOutput, "Inbox").Elements("message"));
            Assert.Contains("Subject: Nested", PstFolder(strOutput, "Inbox/Sub").Element("message").Value);
        }

        [Fact]
        public void SplitsTheOutputIntoANumberedPstPastTheSize()
        {
            string strDirectory = NewDirectory();
            // Two messages of the same padded size, in separate folders.
            string strBody = new string('x', 1500);
            string strSource = WritePst(strDirectory,
                Folder("First", "IPF.Note", Message("a@example.com", "A", body: strBody)),
                Folder("Second", "IPF.Note", Message("b@example.com", "B", body: strBody)));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            using (MainWindow window = Window(strSource, 0, strOutput, "First - 1 bytes", "Second - 1 bytes"))
            {
                window.chkBoxSplitPstBySize.Checked = true;
                window.txtbox_SplitSize.Text = "1";
                Convert(window);
            }

            // The first folder's item stays in out.pst. The second folder is still created there
            // but left empty, and its item goes to out_1.pst beside it.
            Assert.Single(PstFolder(strOutput, "First").Elements("message"));
            Assert.Empty(PstFolder(strOutput, "Second").Elements("message"));
            string strSplit = Path.Combine(strDirectory, "out_1.pst");
            Assert.Contains("Subject: B", PstFolder(strSplit, "Second").Element("message").Value);
        }

        [Fact]
        public void ReadingEachFoldersItemsAtOnceCopiesEachItemOnce()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note", Enumerable.Range(0, 150).Select(i => Message("a@example.com", "M" + i)).ToArray()));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 150 bytes"))
            {
                // Reads each folder's items all at once; exactly 150 copies show that no item was
                // skipped or copied twice.
                window.chkbox_SelecteBundles.Checked = true;
                Convert(window);
            }

            Assert.Equal(150, PstFolder(strOutput, "Inbox").Elements("message").Count());
        }

        [Fact]
        public void SiblingFoldersWithTheSameNameAreEachConverted()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note",
                Folder("Sub", "IPF.Note", Message("a@example.com", "First")),
                Folder("Sub", "IPF.Note", Message("b@example.com", "Second"), Message("b@example.com", "Third"))));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            // The two Sub nodes share a name and differ only in the count in their text, which is
            // what lets Node find each one.
            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 0 bytes\\Sub - 1 bytes", "Inbox - 0 bytes\\Sub - 2 bytes"))
                Convert(window);

            // Each Sub keeps its own items, in source order: one, then two.
            Assert.Equal(new[] { 1, 2 }, PstFolder(strOutput, "Inbox").Elements("folder").Select(f => f.Elements("message").Count()).ToArray());
        }

        [Fact]
        public void CopiesItemsOnlyForTickedFoldersNotTheirAncestors()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note", Message("a@example.com", "Top"), Folder("Sub", "IPF.Note", Message("b@example.com", "Nested"))));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            // Only Sub is ticked, so Inbox is still made in the output as its parent but without
            // Inbox's own message.
            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 1 bytes\\Sub - 1 bytes"))
                Convert(window);

            Assert.Empty(PstFolder(strOutput, "Inbox").Elements("message"));
            Assert.Single(PstFolder(strOutput, "Inbox/Sub").Elements("message"));
        }

        [Fact]
        public void AFolderWithoutANameIsShownAndConvertedUnderThePlaceholderName()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("", "IPF.Note", Message("a@example.com", "Nameless")));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            // The empty name is shown in the tree, and written to the output, as Folder Name is
            // Missing.
            using (MainWindow window = Window(strSource, 0, strOutput, "Folder Name is Missing - 1 bytes"))
                Convert(window);

            Assert.Single(PstFolder(strOutput, "Folder Name is Missing").Elements("message"));
        }

        [Fact]
        public void StopEndsTheConversionEarly()
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder("Inbox", "IPF.Note", Enumerable.Range(0, 300).Select(i => Message("a@example.com", "M" + i)).ToArray()));
            string strOutput = Path.Combine(strDirectory, "out.pst");

            using (MainWindow window = Window(strSource, 0, strOutput, "Inbox - 300 bytes"))
            {
                System.Threading.Thread worker = window.StartConversion();
                // Stop is clicked from the test thread right after the worker starts, with 300
                // messages so that it comes before they are all copied. Join then waits with no
                // time limit.
                window.btn_Stop_Click(null, null);
                worker.Join();

                Assert.Equal("Conversion stopped.", window.lbl_FolderName.Text);
            }

            // Inbox may be missing from the output if the stop came first; PstFolder then yields
            // null and the count is taken as 0.
            Assert.True((PstFolder(strOutput, "Inbox")?.Elements("message").Count() ?? 0) < 300);
        }
    }
}
