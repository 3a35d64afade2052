// Stand-in for Aspose.Email.Storage.Pst (a paid library no registry here serves). No served package
// reads or writes real PST files, so this one keeps its own plain single-file format, an XML document:
//   <pst>
//     <folder name="Inbox" class="IPF.Note">
//       <message><![CDATA[From: a@example.com ... (the message's MIME text)]]></message>
//       <folder name="Sub"/>
//     </folder>
//   </pst>
// A folder without a class is a mail folder (IPF.Note). Every change is written back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email.Storage.Pst
{
    public class PersonalStorage : IDisposable
    {
        private readonly string strPath;

        private readonly XDocument document;

        private PersonalStorage(string path, XDocument document)
        {
            strPath = path;
            this.document = document;
        }

        public static PersonalStorage FromFile(string path)
        {
            return new PersonalStorage(path, XDocument.Load(path));
        }

        public static PersonalStorage Create(string path)
        {
            var storage = new PersonalStorage(path, new XDocument(new XElement("pst")));
            storage.Save();
            return storage;
        }

        public FolderInfo RootFolder => new FolderInfo(this, document.Root);

        public MapiMessage ExtractMessage(MessageInfo info)
        {
            byte[] data = Encoding.UTF8.GetBytes(info.Element.Value.TrimStart());
            return new MapiMessage(MimeMessage.Load(new MemoryStream(data)));
        }

        internal void Save()
        {
            document.Save(strPath);
        }

        // Every change is already written to the file.
        public void Dispose()
        {
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage storage;

        private readonly XElement element;

        internal FolderInfo(PersonalStorage storage, XElement element)
        {
            this.storage = storage;
            this.element = element;
        }

        public string DisplayName => (string)element.Attribute("name") ?? string.Empty;

        public string ContainerClass => (string)element.Attribute("class") ?? "IPF.Note";

        public int ContentCount => element.Elements("message").Count();

        public bool HasSubFolders => element.Elements("folder").Any();

        public List<FolderInfo> GetSubFolders()
        {
            return element.Elements("folder").Select(e => new FolderInfo(storage, e)).ToList();
        }

        public FolderInfo GetSubFolder(string name)
        {
            return GetSubFolders().FirstOrDefault(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, "IPF.Note");
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            var child = new XElement("folder", new XAttribute("name", name), new XAttribute("class", containerClass));
            element.Add(child);
            storage.Save();
            return new FolderInfo(storage, child);
        }

        public MessageInfoCollection GetContents(int start, int count)
        {
            var contents = new MessageInfoCollection();
            contents.AddRange(element.Elements("message").Skip(start).Take(count).Select(e => new MessageInfo(e)));
            return contents;
        }

        public MessageInfoCollection GetContents(bool blnAll)
        {
            return GetContents(0, int.MaxValue);
        }

        public void AddMessage(MapiMessage message)
        {
            element.Add(new XElement("message", new XCData(message.ToMimeText())));
            storage.Save();
        }
    }

    public class MessageInfo
    {
        internal MessageInfo(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }
    }

    public class MessageInfoCollection : List<MessageInfo>
    {
    }
}
