// Shared by the IMAP stand-ins (Aspose.Email ImapClient, MailBee Imap, Chilkat Imap): the folder
// work they all do on the real server through MailKit.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Imap;

namespace StandIns
{
    internal static class ImapFolders
    {
        public static char Separator(ImapClient client)
        {
            return client.PersonalNamespaces.Count > 0 ? client.PersonalNamespaces[0].DirectorySeparator : '/';
        }

        public static List<string> ListNames(ImapClient client)
        {
            var names = new List<string>();
            foreach (FolderNamespace folderNamespace in client.PersonalNamespaces)
                names.AddRange(client.GetFolders(folderNamespace).Select(f => f.FullName));
            return names;
        }

        /// <summary>
        /// LIST matching: '*' stands for any text, '%' for any text without the separator, all
        /// else is literal; INBOX matches in any case.
        /// </summary>
        public static List<string> Match(ImapClient client, string pattern)
        {
            string strSeparator = Regex.Escape(Separator(client).ToString());
            string strRegex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("%", "[^" + strSeparator + "]*") + "$";
            return ListNames(client).Where(n => Regex.IsMatch(n, strRegex) || (n.ToUpperInvariant() == "INBOX" && pattern.ToUpperInvariant() == "INBOX")).ToList();
        }

        public static bool Exists(ImapClient client, string path)
        {
            try
            {
                client.GetFolder(path);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        /// <summary>Creates each missing level of path; the server's error when it refuses one.</summary>
        public static IMailFolder Create(ImapClient client, string path)
        {
            char separator = Separator(client);
            IMailFolder folder = client.GetFolder(client.PersonalNamespaces[0]);
            string strFullName = string.Empty;
            foreach (string strName in path.Split(separator))
            {
                strFullName = strFullName.Length == 0 ? strName : strFullName + separator + strName;
                try
                {
                    folder = client.GetFolder(strFullName);
                }
                catch (FolderNotFoundException)
                {
                    folder = folder.Create(strName, true);
                }
            }
            return folder;
        }
    }
}
