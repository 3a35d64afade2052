/*
 * Converts hand-made source PSTs into the Exchange target and counts the .eml files left in each
 * folder's subdirectory. Here the mailbox is a directory under a fresh temp folder.
 * ConvertToMailbox builds the window through TestSupport and fills the server box with the mailbox
 * path and a user name. It then lets each test set its own options and runs the conversion to
 * completion; ItemCount reads the result afterwards.
 */
using System.IO;
using System.Linq;
using Xunit;
using static PSTConverterWizard.Tests.TestSupport;

namespace PSTConverterWizard.Tests
{
    /// <summary>The Exchange stand-in's mailbox is the local directory the server box names.</summary>
    public class ExchangeTargetTests
    {
        /// <summary>
        /// The setUp callback runs after the account boxes are filled and before the run starts, so
        /// it can override them. The window is disposed only after Convert has joined the worker.
        /// </summary>
        private static string ConvertToMailbox(int iTargetType, System.Action<MainWindow> setUp, string[] tickedPaths, params System.Xml.Linq.XElement[] folders)
        {
            string strDirectory = NewDirectory();
            string strMailbox = Path.Combine(strDirectory, "mailbox");
            using (MainWindow window = Window(WritePst(strDirectory, folders), iTargetType, "", tickedPaths))
            {
                window.txtbox_Server.Text = strMailbox;
                window.txtbox_UserName.Text = "tester";
                setUp(window);
                Convert(window);
            }
            return strMailbox;
        }

        private static int ItemCount(string strMailbox, params string[] folderPath)
        {
            // Counts only .eml files directly in the joined subdirectory, not in nested ones, so
            // Inbox's count of 2 excludes the message in Inbox/Projects. A missing subdirectory
            // makes Directory.GetFiles throw rather than return zero.
            return Directory.GetFiles(Path.Combine(new[] { strMailbox }.Concat(folderPath).ToArray()), "*.eml").Length;
        }

        [Fact]
        public void RetainStructureMapsWellKnownFoldersAndMakesCustomOnesUnderTheRoot()
        {
            string strMailbox = ConvertToMailbox(11, w => w.chkbox_RetainFolderStructure.Checked = true,
                new[] { "Inbox - 2 bytes", "Inbox - 2 bytes\\Projects - 1 bytes", "Drafts - 1 bytes", "Archive - 1 bytes" },
                Folder("Inbox", "IPF.Note", Message("a@example.com", "One"), Message("a@example.com", "Two"), Folder("Projects", "IPF.Note", Message("a@example.com", "Plan"))),
                Folder("Drafts", "IPF.Note", Message("a@example.com", "Draft")),
                Folder("Archive", "IPF.Note", Message("a@example.com", "Old")));

            Assert.Equal(2, ItemCount(strMailbox, "Inbox"));
            Assert.Equal(1, ItemCount(strMailbox, "Inbox", "Projects"));
            Assert.Equal(1, ItemCount(strMailbox, "Drafts"));
            Assert.Equal(1, ItemCount(strMailbox, "Archive"));
        }

        [Fact]
        public void ExchangePathTypePutsEveryFolderUnderThePath()
        {
            string strMailbox = ConvertToMailbox(15, w => w.txtbox_ExchangePath.Text = "Imported",
                new[] { "Inbox - 1 bytes", "Inbox - 1 bytes\\Sub - 1 bytes", "People - 1 bytes" },
                Folder("Inbox", "IPF.Note", Message("a@example.com", "One"), Folder("Sub", "IPF.Note", Message("a@example.com", "Two"))),
                Folder("People", "IPF.Contact", Message("d@example.com", "Dave")));

            Assert.Equal(1, ItemCount(strMailbox, "Imported", "Inbox"));
            Assert.Equal(1, ItemCount(strMailbox, "Imported", "Inbox", "Sub"));
            // The contact folder is expected under Contacts rather than under Imported, with its
            // path Imported/People kept in one folder name with the slash escaped.
            Assert.Equal(1, ItemCount(strMailbox, "Contacts", "Imported%2FPeople"));
        }

        [Fact]
        public void Office365CopiesNoMoreThan25ItemsAFolder()
        {
            string strMailbox = ConvertToMailbox(24, w => { }, new[] { "Bulk - 30 bytes" },
                Folder("Bulk", "IPF.Note", Enumerable.Range(0, 30).Select(i => Message("a@example.com", "M" + i)).ToArray()));

            // Thirty messages go in, but only 25 are expected in the folder.
            Assert.Equal(25, ItemCount(strMailbox, "Bulk"));
        }
    }
}
