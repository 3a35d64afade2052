// Stand-in for MailBee.NET's IMAP and MIME classes (no registry here serves it). Every call does the
// real operation on the server through MailKit; failures throw, as the library does by default,
// except a refused sign-in, which Login reports as false.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MailKit;
using MailKit.Security;
using MimeKit;
using StandIns;
using MailKitImapClient = MailKit.Net.Imap.ImapClient;

namespace MailBee
{
    /// <summary>The protocol log: written to Filename while Enabled, started anew past MaxSize bytes.</summary>
    public class Logger : IProtocolLogger
    {
        public bool Enabled { get; set; }

        public string Filename { get; set; }

        public long MaxSize { get; set; }

        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

        private void Write(string strPrefix, string text)
        {
            if (!Enabled || string.IsNullOrEmpty(Filename))
                return;
            if (MaxSize > 0 && File.Exists(Filename) && new FileInfo(Filename).Length >= MaxSize)
                File.Delete(Filename);
            File.AppendAllText(Filename, strPrefix + text);
        }

        public void LogConnect(Uri uri)
        {
            Write("Connected to ", uri + Environment.NewLine);
        }

        public void LogClient(byte[] buffer, int offset, int count)
        {
            Write("C: ", Encoding.UTF8.GetString(buffer, offset, count));
        }

        public void LogServer(byte[] buffer, int offset, int count)
        {
            Write("S: ", Encoding.UTF8.GetString(buffer, offset, count));
        }

        public void Dispose()
        {
        }
    }
}

namespace MailBee.Mime
{
    public class MailMessage
    {
        internal MimeMessage MimeMessage { get; private set; }

        public DateTime Date => MimeMessage.Date.LocalDateTime;

        public bool LoadMessage(string path)
        {
            MimeMessage = MimeMessage.Load(path);
            return true;
        }
    }
}

namespace MailBee.ImapMail
{
    [Flags]
    public enum SystemMessageFlags
    {
        Seen = 1
    }

    public static class MessageFlagSet
    {
        public static string SystemFlagsToString(SystemMessageFlags flags)
        {
            return (flags & SystemMessageFlags.Seen) != 0 ? "\\Seen" : string.Empty;
        }
    }

    public class FolderCollection : List<string>
    {
    }

    public class Imap
    {
        private readonly MailKitImapClient client;

        public Imap()
        {
            client = new MailKitImapClient(Log);
        }

        public Logger Log { get; } = new Logger();

        public bool IsConnected => client.IsConnected;

        public bool Connect(string server, int port)
        {
            client.Connect(server, port, SecureSocketOptions.Auto);
            return true;
        }

        public bool Login(string userName, string password)
        {
            try
            {
                client.Authenticate(userName, password);
                return true;
            }
            catch (AuthenticationException)
            {
                return false;
            }
        }

        public bool SelectFolder(string folderName)
        {
            client.GetFolder(folderName).Open(FolderAccess.ReadWrite);
            return true;
        }

        public bool Disconnect()
        {
            client.Disconnect(true);
            return true;
        }

        /// <summary>The server's folders whose names match reference followed by pattern (LIST wildcards).</summary>
        public FolderCollection DownloadFolders(bool subscribedOnly, string reference, string pattern)
        {
            var folders = new FolderCollection();
            folders.AddRange(ImapFolders.Match(client, (reference ?? string.Empty) + (pattern ?? string.Empty)));
            return folders;
        }

        public bool CreateFolder(string folderName)
        {
            ImapFolders.Create(client, folderName);
            return true;
        }

        public bool UploadMessage(MailBee.Mime.MailMessage message, string folderName, string flags, DateTime date)
        {
            // Only \Seen is taken from flags and any other flag in the string is dropped, whereas
            // MailBee hands the whole flag list to the server.
            MessageFlags messageFlags = flags.Contains("\\Seen") ? MessageFlags.Seen : MessageFlags.None;
            client.GetFolder(folderName).Append(message.MimeMessage, messageFlags, new DateTimeOffset(date));
            return true;
        }
    }
}
