// Stand-in for the message classes of Aspose.Email (a paid library no registry here serves).
// A message is a MimeKit MimeMessage; loading and saving are MimeKit's.
using System;
using System.IO;
using System.Text;
using MimeKit;

namespace Aspose.Email
{
    public class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions();

        // The stand-in has no MSG writer: a message saved this way is written as MIME too.
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
    }

    public class MsgLoadOptions
    {
        public Encoding PrefferedTextEncoding { get; set; }

        public bool PreserveTnefAttachments { get; set; }
    }

    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }

    public class MailMessage
    {
        internal MailMessage(MimeMessage mimeMessage)
        {
            MimeMessage = mimeMessage;
        }

        public MimeMessage MimeMessage { get; }

        public string Subject => MimeMessage.Subject ?? string.Empty;

        public InternetAddressList From => MimeMessage.From;

        public DateTime Date => MimeMessage.Date.LocalDateTime;

        /// <summary>
        /// The options are ignored and the file is always parsed as MIME; Aspose's MailMessage.Load
        /// with MsgLoadOptions reads Outlook MSG files and applies those options.
        /// </summary>
        public static MailMessage Load(string path, MsgLoadOptions options)
        {
            return new MailMessage(MimeMessage.Load(path));
        }

        public void Save(string path, SaveOptions options)
        {
            MimeMessage.WriteTo(path);
        }
    }
}

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        private readonly MimeMessage mimeMessage;

        public MapiMessage(MimeMessage mimeMessage)
        {
            this.mimeMessage = mimeMessage;
        }

        public string Subject => mimeMessage.Subject ?? string.Empty;

        public DateTime DeliveryTime => mimeMessage.Date.LocalDateTime;

        /// <summary>
        /// ConvertAsTnef is ignored here, and the result wraps the same MimeMessage instead of a
        /// converted copy.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            return new MailMessage(mimeMessage);
        }

        public void Save(string path, SaveOptions options)
        {
            mimeMessage.WriteTo(path);
        }

        internal string ToMimeText()
        {
            using (var stream = new MemoryStream())
            {
                mimeMessage.WriteTo(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
