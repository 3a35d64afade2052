// Stand-in for Chilkat's IMAP and e-mail classes (no registry here serves them). Every call does the
// real operation on the server through MailKit and, as the library does, reports failure by its
// result (false or null) instead of throwing.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Security;
using MimeKit;
using StandIns;
using MailKitImapClient = MailKit.Net.Imap.ImapClient;

namespace Chilkat
{
    public class Email
    {
        internal MimeMessage MimeMessage { get; private set; }

        public bool LoadEml(string path)
        {
            try
            {
                MimeMessage = MimeMessage.Load(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Mailboxes
    {
        private readonly List<string> names;

        internal Mailboxes(List<string> names)
        {
            this.names = names;
        }

        public int Count => names.Count;

        public string GetName(int index)
        {
            return names[index];
        }
    }

    public class Imap
    {
        private readonly MailKitImapClient client = new MailKitImapClient();

        public int Port { get; set; } = 143;

        public string SeparatorChar => ImapFolders.Separator(client).ToString();

        private bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Connect(string hostname)
        {
            return Try(() => client.Connect(hostname, Port, SecureSocketOptions.Auto));
        }

        public bool Login(string login, string password)
        {
            return Try(() => client.Authenticate(login, password));
        }

        /// <summary>
        /// The server's folders whose names begin with reference, in any case. The stand-in does not
        /// apply the wildcard pattern: its callers compare each listed name themselves.
        /// </summary>
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            List<string> names = null;
            if (!Try(() => names = ImapFolders.ListNames(client).Where(n => n.StartsWith(reference, StringComparison.OrdinalIgnoreCase)).ToList()))
                return null;
            return new Mailboxes(names);
        }

        public bool CreateMailbox(string mailbox)
        {
            return Try(() =>
            {
                if (ImapFolders.Exists(client, mailbox))
                    throw new InvalidOperationException("Mailbox already exists");
                ImapFolders.Create(client, mailbox);
            });
        }

        public bool AppendMail(string mailbox, Email email)
        {
            return Try(() => client.GetFolder(mailbox).Append(email.MimeMessage));
        }

        public bool Disconnect()
        {
            return Try(() => client.Disconnect(true));
        }
    }
}
