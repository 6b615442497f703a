using LinqToDB;

namespace Ragtime.Data.DbUpgrade
{
    /// <summary>
    /// The framework's own tables, for upgrade steps that bring their rows along with a schema
    /// change (numbers, states, attachments, discussions, labels, enum records, stored settings).
    /// Meant for `using static`; each call reads through the current database scope.
    /// </summary>
    public static class StdTables
    {
        public static ITable<Ragtime.RefObject.NumeratorData> NumeratorDataTable => Database.GetTable<Ragtime.RefObject.NumeratorData>();

        public static ITable<Ragtime.StateModel.Extension> StateModelExtensionTable => Database.GetTable<Ragtime.StateModel.Extension>();

        public static ITable<Ragtime.RefObject.Attachment> AttachmentTable => Database.GetTable<Ragtime.RefObject.Attachment>();

        public static ITable<Ragtime.RefObject.Discussion> DiscussionTable => Database.GetTable<Ragtime.RefObject.Discussion>();

        public static ITable<Ragtime.Security.Label> SecurityLabelTable => Database.GetTable<Ragtime.Security.Label>();

        public static ITable<Ragtime.Enum.Record> EnumRecordTable => Database.GetTable<Ragtime.Enum.Record>();

        public static ITable<Ragtime.Config.Storage> ConfigStorageTable => Database.GetTable<Ragtime.Config.Storage>();

        public static ITable<Ragtime.Settings.StoredSettings> StoredSettingsTable => Database.GetTable<Ragtime.Settings.StoredSettings>();
    }
}
