/*
 * Helpers shared by the target tests. They build source PSTs as XML files of nested folder and
 * message elements and open them in a MainWindow with a target type, saving path and ticked
 * folders. They also run the conversion on the window's worker thread and read output folders back
 * by path. Parallel runs are turned off for the assembly, so tests never overlap on the shared log
 * files, the server's folders or the open forms that ConvertAnswering scans.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using PSTConverterWizard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSTConverterWizard.Tests
{
    /// <summary>Hand-made source PSTs and a main window set up and run as a user would.</summary>
    internal static class TestSupport
    {
        public static string NewDirectory()
        {
            // A new folder under the temp path named with eight hex characters of a GUID; these
            // helpers don't remove it.
            string strPath = Path.Combine(Path.GetTempPath(), "pstconv-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(strPath);
            return strPath;
        }

        public static XElement Folder(string name, string containerClass, params object[] content)
        {
            // Content can mix message and folder elements, so one call builds a whole subtree.
            return new XElement("folder", new XAttribute("name", name), new XAttribute("class", containerClass), content);
        }

        public static XElement Message(string from, string subject, string date = "Mon, 03 Feb 2020 09:05:00 +0000", string body = "Hello.")
        {
            // The CDATA holds the raw message: headers with LF line ends, a blank line, then the
            // body.
            return new XElement("message", new XCData("From: " + from + "\nTo: bob@example.com\nSubject: " + subject + "\nDate: " + date + "\n\n" + body + "\n"));
        }

        public static string WritePst(string directory, params XElement[] folders)
        {
            // The file is always named source.pst, so each directory holds one source.
            string strPath = Path.Combine(directory, "source.pst");
            new XDocument(new XElement("pst", folders)).Save(strPath);
            return strPath;
        }

        /// <summary>A window with the source opened, the target type chosen and the folders ticked by their tree path.</summary>
        public static MainWindow Window(string source, int iTargetType, string savingPath, params string[] tickedPaths)
        {
            MainWindow window = new MainWindow();
            window.txtbox_SourcePath.Text = source;
            window.LoadSourceFolders();
            // Chooses the target by the combo item whose text ends in the number in parentheses,
            // not by its position. With no match, FindIndex gives -1, which leaves nothing
            // selected.
            window.cmb_TargetType.SelectedIndex = window.cmb_TargetType.Items.Cast<string>().ToList().FindIndex(s => s.EndsWith("(" + iTargetType + ")"));
            window.txtbox_SavingPath.Text = savingPath;
            foreach (string strPath in tickedPaths)
                Node(window.tree_Folders.Nodes, strPath).Checked = true;
            return window;
        }

        private static TreeNode Node(TreeNodeCollection nodes, string fullPath)
        {
            foreach (TreeNode node in nodes)
            {
                // FullPath joins node texts with the tree's separator, a backslash by default, so
                // the count shown in each node's text is part of the path.
                if (node.FullPath == fullPath)
                    return node;
                TreeNode found = Node(node.Nodes, fullPath);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void Convert(MainWindow window)
        {
            Thread worker = window.StartConversion();
            Assert.NotNull(worker);
            // Fails the test if the worker has not finished within two minutes.
            Assert.True(worker.Join(TimeSpan.FromMinutes(2)));
        }

        /// <summary>The output PST's folder at a '/'-separated path of display names.</summary>
        public static XElement PstFolder(string pstPath, string folderPath)
        {
            XElement folder = XDocument.Load(pstPath).Root;
            foreach (string strName in folderPath.Split('/'))
                folder = folder?.Elements("folder").FirstOrDefault(e => (string)e.Attribute("name") == strName);
            return folder;
        }
    }
}
