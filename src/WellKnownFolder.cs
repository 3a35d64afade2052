namespace PSTConverterWizard
{
    /// <summary>
    /// URIs of the mailbox's well-known folders, as the Exchange client resolves them: each is the
    /// folder's path below the mailbox root, and the root itself is the empty path.
    /// </summary>
    public static class WellKnownFolder
    {
        public static readonly string RootUri = string.Empty;

        public static readonly string InboxUri = "Inbox";

        public static readonly string DeletedItemsUri = "Deleted Items";

        public static readonly string DraftsUri = "Drafts";

        public static readonly string SentItemsUri = "Sent Items";

        public static readonly string OutboxUri = "Outbox";

        public static readonly string JournalUri = "Journal";

        public static readonly string CalendarUri = "Calendar";

        public static readonly string ContactsUri = "Contacts";

        public static readonly string NotesUri = "Notes";

        public static readonly string TasksUri = "Tasks";
    }
}
