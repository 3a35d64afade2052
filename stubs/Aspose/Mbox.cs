// Stand-in for Aspose.Email.Storage.Mbox (a paid library no registry here serves). Messages are
// written in mboxrd form: a "From " separator line, then the message as MimeKit writes it, with
// MimeKit's MboxFromFilter quoting body lines that begin with "From ".
using System;
using System.IO;
using System.Text;
using MimeKit;
using MimeKit.IO;
using MimeKit.IO.Filters;

namespace Aspose.Email.Storage.Mbox
{
    public abstract class MboxStorageWriter : IDisposable
    {
        private readonly Stream stream;

        private readonly bool blnLeaveOpen;

        protected MboxStorageWriter(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            blnLeaveOpen = leaveOpen;
        }

        public void WriteMessage(MailMessage message)
        {
            string strSeparator = "From MAILER-DAEMON " + DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\n";
            byte[] separator = Encoding.ASCII.GetBytes(strSeparator);
            stream.Write(separator, 0, separator.Length);

            // Not disposed: that would close the mbox stream too.
            var filtered = new FilteredStream(stream);
            filtered.Add(new MboxFromFilter());
            message.MimeMessage.WriteTo(FormatOptions.Default, filtered);
            filtered.Flush();

            stream.WriteByte((byte)'\n');
            stream.Flush();
        }

        public void Dispose()
        {
            if (!blnLeaveOpen)
                stream.Dispose();
        }
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        public MboxrdStorageWriter(string path, bool leaveOpen) : base(new FileStream(path, FileMode.Create, FileAccess.Write), false)
        {
        }

        public MboxrdStorageWriter(Stream stream, bool leaveOpen) : base(stream, leaveOpen)
        {
        }
    }
}
