// Stand-in for the IMAP client of Aspose.Email (a paid library no registry here serves). Every call
// does the real operation on the server through MailKit. The client connects and signs in at its
// first call, so a wrong password surfaces there.
using System;
using MailKit;
using MailKit.Security;
using StandIns;
using MailKitImapClient = MailKit.Net.Imap.ImapClient;

namespace Aspose.Email.Clients
{
    public enum SecurityOptions
    {
        Auto
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient : IDisposable
    {
        private readonly MailKitImapClient client = new MailKitImapClient();

        private readonly string strHost;

        private readonly int iPort;

        private readonly string strUserName;

        private readonly string strPassword;

        public ImapClient(string host, int port, string username, string password)
        {
            strHost = host;
            iPort = port;
            strUserName = username;
            strPassword = password;
        }

        public SecurityOptions SecurityOptions { get; set; }

        private MailKitImapClient Session
        {
            get
            {
                if (!client.IsConnected)
                    client.Connect(strHost, iPort, SecureSocketOptions.Auto);
                if (!client.IsAuthenticated)
                    client.Authenticate(strUserName, strPassword);
                return client;
            }
        }

        public bool ExistFolder(string folderName)
        {
            return ImapFolders.Exists(Session, folderName);
        }

        public void CreateFolder(string folderName)
        {
            ImapFolders.Create(Session, folderName);
        }

        public void SelectFolder(string folderName)
        {
            Session.GetFolder(folderName).Open(FolderAccess.ReadWrite);
        }

        public void AppendMessage(string folderName, MailMessage message)
        {
            Session.GetFolder(folderName).Append(message.MimeMessage);
        }

        public void Dispose()
        {
            if (client.IsConnected)
                client.Disconnect(true);
            client.Dispose();
        }
    }
}
