// Stand-in for the Exchange Web Services client of Aspose.Email (a paid library no registry here
// serves). No Exchange server can be had here, so the mailbox is a local directory named by the
// mailbox URI (a file URI or path is used as it is; for any other URI, a directory under the temp
// folder named after its host and path). A mailbox folder is a directory, its URI the path below the
// mailbox, '/'-separated; an item is an .eml file. Sign-in is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aspose.Email.Clients.Exchange
{
    public enum ExchangeFolderType
    {
        Appointment,
        Contact
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        bool UseSlashAsFolderSeparator { get; set; }

        ExchangeFolderInfo GetFolderInfo(string folderUri);

        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folder);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType);

        string AppendMessage(string folderUri, MailMessage message);
    }

    public class EWSClient : IEWSClient
    {
        private readonly string strMailboxPath;

        private EWSClient(string mailboxPath)
        {
            strMailboxPath = mailboxPath;
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            Uri uri;
            string strPath = mailboxUri;
            if (System.Uri.TryCreate(mailboxUri, UriKind.Absolute, out uri))
                strPath = uri.IsFile ? uri.LocalPath : Path.Combine(Path.GetTempPath(), (uri.Host + uri.AbsolutePath).Replace('/', '_'));
            Directory.CreateDirectory(strPath);
            return new EWSClient(strPath);
        }

        public bool UseSlashAsFolderSeparator { get; set; } = true;

        private string FolderUri(string parentFolderUri, string folderName)
        {
            var segments = new List<string>(parentFolderUri.Split('/'));
            if (UseSlashAsFolderSeparator)
                segments.AddRange(folderName.Split('/'));
            else
                segments.Add(folderName.Replace("/", "%2F"));
            return string.Join("/", segments.Where(s => s.Length > 0));
        }

        private string FolderDirectory(string folderUri)
        {
            return Path.Combine(strMailboxPath, folderUri.Replace('/', Path.DirectorySeparatorChar));
        }

        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            Directory.CreateDirectory(FolderDirectory(folderUri));
            return new ExchangeFolderInfo { Uri = folderUri };
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folder)
        {
            string strUri = FolderUri(parentFolderUri, folderName);
            folder = Directory.Exists(FolderDirectory(strUri)) ? new ExchangeFolderInfo { Uri = strUri } : null;
            return folder != null;
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            return GetFolderInfo(FolderUri(parentFolderUri, folderName));
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType)
        {
            return CreateFolder(parentFolderUri, folderName);
        }

        public string AppendMessage(string folderUri, MailMessage message)
        {
            string strDirectory = FolderDirectory(folderUri);
            string strFile = Path.Combine(strDirectory, (Directory.GetFiles(strDirectory, "*.eml").Length + 1) + ".eml");
            message.Save(strFile, SaveOptions.DefaultEml);
            return folderUri + "/" + Path.GetFileName(strFile);
        }
    }
}
