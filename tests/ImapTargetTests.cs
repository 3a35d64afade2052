/*
 * Runs conversions into an IMAP target on a local server and checks the outcome with a MailKit
 * client logged in with the same account. ImapWindow writes a two-level source tree and ticks it,
 * and Account fills the connection boxes. The tests then pick library and folder options before
 * converting. ConvertAnswering replaces Convert where the run shows message boxes that must be
 * answered. Folder names get a random suffix so repeated runs on the same server don't meet
 * folders left by earlier ones.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using Xunit;
using static PSTConverterWizard.Tests.TestSupport;

namespace PSTConverterWizard.Tests
{
    /// <summary>Against the private Dovecot on 127.0.0.1:1143 (scripts/imap-server.sh, started by .ci/run).</summary>
    public class ImapTargetTests
    {
        private static ImapClient Server()
        {
            ImapClient client = new ImapClient();
            // Plain connection without TLS, on the same port the window is given in Account.
            client.Connect("127.0.0.1", 1143, SecureSocketOptions.None);
            client.Authenticate("tester", "secret");
            return client;
        }

        private static int MessageCount(ImapClient client, string folderName)
        {
            // Looks the folder up by its full name, so nested folders are named with the server's
            // separator, as in strTop + "/Projects". The folder is opened read-only so that
            // counting does not change it.
            IMailFolder folder = client.GetFolder(folderName);
            folder.Open(FolderAccess.ReadOnly);
            int iCount = folder.Count;
            folder.Close();
            return iCount;
        }

        private static MainWindow ImapWindow(string top, params string[] tickedPaths)
        {
            string strDirectory = NewDirectory();
            string strSource = WritePst(strDirectory, Folder(top, "IPF.Note", Message("a@example.com", "One"), Message("b@example.com", "Two"),
                Folder("Projects", "IPF.Note", Message("c@example.com", "Three"))));
            // With no ticked paths given, both folders of the fixture are ticked. The numbers in
            // the node texts match the two messages in the top folder and the one in Projects.
            return Account(Window(strSource, 21, strDirectory, tickedPaths.Length > 0 ? tickedPaths : new[] { top + " - 2 bytes", top + " - 2 bytes\\Projects - 1 bytes" }));
        }

        private static MainWindow Account(MainWindow window)
        {
            window.txtbox_Server.Text = "127.0.0.1";
            window.txtbox_Port.Text = "1143";
            window.txtbox_UserName.Text = "tester";
            window.txtbox_Password.Text = "secret";
            return window;
        }

        /// <summary>Converts, answering each message box the run shows with the next answer (the last for any
        /// more); returns how many it showed.</summary>
        private static int ConvertAnswering(MainWindow window, params DialogResult[] answers)
        {
            Thread worker = window.StartConversion();
            Assert.NotNull(worker);
            List<Form> answered = new List<Form>();
            DateTime deadline = DateTime.Now.AddMinutes(2);
            while (worker.IsAlive)
            {
                Assert.True(DateTime.Now < deadline);
                Form[] forms;
                try
                {
                    // Application.OpenForms can change while the worker opens or closes a box,
                    // which makes the enumeration throw; the poll is then simply tried again.
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                // Message boxes are recognised by sharing the main window's title. A box is
                // answered only once it is visible and has a handle, and never twice, even if it
                // stays open across several polls.
                foreach (Form box in forms.Where(f => f != window && f.Text == window.Text && f.IsHandleCreated && f.Visible && !answered.Contains(f)))
                {
                    // Picks the answer by how many boxes were already answered, clamped to the
                    // last one. With Retry and Ignore, the first box gets Retry and the second and
                    // any later ones get Ignore.
                    DialogResult answer = answers[Math.Min(answered.Count, answers.Length - 1)];
                    answered.Add(box);
                    // Setting DialogResult on the box's own UI thread closes the modal box and
                    // hands that result back to the code that showed it.
                    box.BeginInvoke(new Action(() => box.DialogResult = answer));
                }
                Thread.Sleep(50);
            }
            return answered.Count;
        }

        private static string UniqueName(string prefix)
        {
            // Six hex characters of a new GUID follow the prefix.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void UploadsTheFolderTreeAndItsMessages(int iImapLibrary, bool blnChilkat)
        {
            string strTop = UniqueName("Work");
            using (MainWindow window = ImapWindow(strTop))
            {
                window.cmb_ImapLibrary.SelectedIndex = iImapLibrary;
                window.chkbox_UseChilkatImap.Checked = blnChilkat;
                window.chkbox_EnableImapLog.Checked = true;
                Convert(window);
            }

            using (ImapClient client = Server())
            {
                Assert.Equal(2, MessageCount(client, strTop));
                Assert.Equal(1, MessageCount(client, strTop + "/Projects"));
            }
        }

        [Fact]
        public void TheMailBeeLogRecordsTheSession()
        {
            // The log is deleted first so the APPEND found afterwards comes from this run;
            // File.Delete does nothing when the file is absent.
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "<imap log file>");
            File.Delete(strLog);
            using (MainWindow window = ImapWindow(UniqueName("Log")))
            {
                window.cmb_ImapLibrary.SelectedIndex = 1;
                window.chkbox_EnableImapLog.Checked = true;
                Convert(window);
            }

            Assert.Contains("APPEND", File.ReadAllText(strLog));
        }

        [Fact]
        public void RetainStructureWithBadCharactersSendsSentItemsToTheServerDefaultFolder()
        {
            using (ImapClient client = Server())
            {
                // Makes sure the server has a Sent folder and records its count first, since
                // earlier runs may already have put messages there.
                if (!client.GetFolders(client.PersonalNamespaces[0]).Any(f => f.FullName == "Sent"))
                    client.GetFolder(client.PersonalNamespaces[0]).Create("Sent", true);
                int iBefore = MessageCount(client, "Sent");

                // Only the top folder is ticked, so just its two messages are sent.
                using (MainWindow window = ImapWindow("Old Sent Items", "Old Sent Items - 2 bytes"))
                {
                    window.chkbox_RetainFolderStructure.Checked = true;
                    window.chkbox_RemoveBadChars.Checked = true;
                    Convert(window);
                }

                Assert.Equal(iBefore + 2, MessageCount(client, "Sent"));
                Assert.DoesNotContain(client.GetFolders(client.PersonalNamespaces[0]), f => f.FullName == "Old Sent Items");
            }
        }

        [Fact]
        public void ChilkatReusesAnExistingFolderInsteadOfMakingItTwice()
        {
            string strTop = UniqueName("Reuse");
            using (ImapClient client = Server())
            {
                // Pre-creates the top folder and its Projects child so the run finds both already
                // on the server. The check below for a name containing _Projects makes sure no
                // second, renamed copy was made.
                client.GetFolder(client.PersonalNamespaces[0]).Create(strTop, false).Create("Projects", true);

                using (MainWindow window = ImapWindow(strTop))
                {
                    window.chkbox_UseChilkatImap.Checked = true;
                    Convert(window);
                }

                Assert.Equal(1, MessageCount(client, strTop + "/Projects"));
                Assert.DoesNotContain(client.GetFolders(client.PersonalNamespaces[0]), f => f.FullName.Contains("_Projects"));
            }
        }

        [Fact]
        public void RetryAfterAFailedUploadKeepsTheNewConnectionForLaterFolders()
        {
            string strGood = UniqueName("Good");
            string strDirectory = NewDirectory();
            // The server refuses a '.' in a folder name, so the first folder's upload fails.
            string strSource = WritePst(strDirectory, Folder("Bad.Name", "IPF.Note", Message("a@example.com", "One")), Folder(strGood, "IPF.Note", Message("b@example.com", "Two")));
            int iAsked;
            // The later folder can only arrive if the run carries on past the failing first one.
            using (MainWindow window = Account(Window(strSource, 21, strDirectory, "Bad.Name - 1 bytes", strGood + " - 1 bytes")))
                iAsked = ConvertAnswering(window, DialogResult.Retry, DialogResult.Ignore);

            // Expects two boxes, answered Retry and then Ignore, and the later folder's one
            // message on the server.
            Assert.Equal(2, iAsked);
            using (ImapClient client = Server())
                Assert.Equal(1, MessageCount(client, strGood));
        }

        [Fact]
        public void ChoosingAnAccountTypeShowsItsTexts()
        {
            using (MainWindow window = new MainWindow())
            {
                // The label texts are checked as they stand, before and after choosing the second
                // account type; after the switch the extra-field label is empty.
                Assert.Equal("<28693>", window.lbl_ExtraField.Text);

                window.cmb_AccountType.SelectedIndex = 1;

                Assert.Equal("<28768>", window.cmb_AccountType.Text);
                Assert.Equal(new[] { "<28768>", "<28805>", "<28842>", "<28869>", "", "<28890>", "<14213>" },
                    new[] { window.lbl_AccountHeading, window.lbl_AccountDescription, window.lbl_FirstField, window.lbl_SecondField, window.lbl_ExtraField, window.lbl_ThirdField, window.lbl_AccountFooter }.Select(l => l.Text).ToArray());
            }
        }
    }
}
