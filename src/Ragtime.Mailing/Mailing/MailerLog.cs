using System;
using System.CodeDom.Compiler;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.ViewModel;

namespace Ragtime.Mailing
{
    /// <summary>
    /// Журнал почтовой рассылки: one record per mail the mailers tried to send, sent or failed. A
    /// sent record also tells which entries the user has had: ItemsDate is the date of the newest
    /// entry in that mail.
    /// </summary>
    /// <remarks>
    /// The metadata attribute holds this declaration, gzip-compressed and Base64-encoded:
    /// <code>
    /// <InfoReg Id="7a5d307b-b0b0-4a78-97bb-f06cd272ba93" Namespace="Ragtime.Mailing" Name="MailerLog" NamePlural="MailerLogs" Ui.Caption="Журнал почтовой рассылки" Storage.Name="Ragtime_Mailing_MailerLog" Security.Disabled="true" Key="Id">
    ///   <Field Name="Id" Type="Guid" Ui.Caption="Идентификатор" Ui.Hidden="true" />
    ///   <Field Name="Date" Type="DateTime" Ui.Caption="Дата" />
    ///   <Field Name="List" Type="string" Storage.Param="255" Storage.CanBeNull="true" Ui.Caption="Рассылка" />
    ///   <Field Name="UserRef" Type="Guid" Ui.Caption="Ссылка на пользователя" Ui.Hidden="true" />
    ///   <Field Name="UserName" Type="string" Storage.Param="255" Storage.CanBeNull="true" Ui.Caption="Пользователь" />
    ///   <Field Name="Email" Type="string" Storage.Param="255" Storage.CanBeNull="true" Ui.Caption="Адрес" />
    ///   <Field Name="Sent" Type="bool" Ui.Caption="Послано" />
    ///   <Field Name="ItemsDate" Type="DateTime" Ui.Caption="Дата последней новости в письме" />
    ///   <Field Name="Error" Type="string" Storage.Param="4000" Storage.CanBeNull="true" Ui.Caption="Ошибка" />
    /// </InfoReg>
    /// </code>
    /// </remarks>
    [GeneratedCode("Ragtime", "0")]
    [Metadata.Metadata("H4sIAAAAAAACA61UzW7TQBC+8xSrvSe10gZTKe6Blp+IUlVJe67W8SZayT/Ren3IrQEkkIhUDghxauENTFWLlJDwCrNvxKxj99eCHCrL1u7sznzffDPjVjvsRx0+IG3PoTZreuuW7dZcy7VqG8x+Utu0XbfWtx73vIbdcNnmOiV7LODxkPW4QztsoETA66+Z8EU4WJ451Gy53I0Kw76fSObfMMeUHIr6NhsqEYUOhS/6rT6GOaQwI/AHFvq9fgMLOMf3kuBJqsf4fIQZ/IIpJV0VSTbg9SVYweGo4HB0A7zLe4kUalTfETFzfY4pKplwSl7xkUPbHt16REjrueC+VzBHGzkYDXH1IhHeHZpf4QIymCO3qX4HUySTGp76OL/3UngeD0uEtXuhd5jiZXCzPkDSdwA+5wHTKu9dEavSO1YyF7vUYZ9JFji00Wxe27ZZ+JTvJb5fEroF9O2WpJWAhzGXHd7/hxzfrwMQU7y8dDDTE/iZF8/kkuH+ZCV5DJ5ZPVySZ5VsJlXgzwJsmodD/gQX2LWZHldhdXl4VUk3ivz7rPUYVU1R0kWVf1vxIF69mZYDZSJm2L5z/F6aauXThQXEXiZwbi5NcTeB35BVCiRlJP8j0IZlWasqdKo/4AD9uGq+1lrxH9r6C7Pr4HiRBAAA", true)]
    [Metadata.MetadataLocation("Ragtime.Mailing", "Ragtime.Mailing.MailerLog", "Ragtime.Mailing.MailerLog")]
    [Metadata.MetadataItem(typeof(MailerLog), "7a5d307b-b0b0-4a78-97bb-f06cd272ba93", "")]
    [Table(Name = "Ragtime_Mailing_MailerLog", IsColumnAttributeRequired = true)]
    public class MailerLog : Ragtime.InfoReg.IItem, IAny
    {
        //- IItem ----------------------------

        public static Metadata.InfoReg Metadata => Cataloque.GetItem<Metadata.InfoReg>(typeof(MailerLog), true);
        public Metadata.InfoReg GetMetadata() => Metadata;


        //- Properties -----------------------

        [Column(Name = "Id", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0), ColumnDeclaration(Name = "Id", DataType = DataType.Guid)]
        public Guid Id { get; set; }

        [Column(Name = "Date", CanBeNull = false, DataType = DataType.DateTime), ColumnDeclaration(Name = "Date", DataType = DataType.DateTime)]
        public DateTime Date { get; set; }

        [Column(Name = "List", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "List", DataType = DataType.NVarChar, Length = 255, Null = true)]
        public string List { get; set; }

        [Column(Name = "UserRef", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "UserRef", DataType = DataType.Guid)]
        public Guid UserRef { get; set; }

        [Column(Name = "UserName", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "UserName", DataType = DataType.NVarChar, Length = 255, Null = true)]
        public string UserName { get; set; }

        [Column(Name = "Email", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Email", DataType = DataType.NVarChar, Length = 255, Null = true)]
        public string Email { get; set; }

        [Column(Name = "Sent", CanBeNull = false, DataType = DataType.Boolean), ColumnDeclaration(Name = "Sent", DataType = DataType.Boolean)]
        public bool Sent { get; set; }

        [Column(Name = "ItemsDate", CanBeNull = false, DataType = DataType.DateTime), ColumnDeclaration(Name = "ItemsDate", DataType = DataType.DateTime)]
        public DateTime ItemsDate { get; set; }

        [Column(Name = "Error", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Error", DataType = DataType.NVarChar, Length = 4000, Null = true)]
        public string Error { get; set; }


        //- TABLE ---------------------------------

        public static ITable<MailerLog> Table() => Database.GetTable<MailerLog>();


        //- INSTANCE ------------------------------

        public MailerLog() { }

        /// <summary>
        /// A new record for a mail of the given list to the user, dated now.
        /// </summary>
        public MailerLog(string list, User user)
        {
            Id = Guid.NewGuid();
            Date = DateTime.Now;
            List = list;
            UserRef = user.Ref;
            UserName = user.Presentation;
            Email = user.Email;
        }


        //- RECORDS -------------------------------

        public static IQueryable<MailerLog> Records() => Table();

        public static IQueryable<MailerLog> PermittedRecords() => Records();

        /// <summary>
        /// The date of the newest entry already mailed to the user in the list, or null when the
        /// user has had no mail of the list yet. Failed sends do not count.
        /// </summary>
        public static DateTime? GetLastItemsDate(string list, Guid userRef) =>
            Records()
                .Where(_ => _.List == list && _.UserRef == userRef && _.Sent)
                .Select(_ => (DateTime?)_.ItemsDate)
                .Max();


        //- WRITE ---------------------------------

        /// <summary>
        /// Texts longer than their columns are cut to fit: a long error message must not stop
        /// the record from being written.
        /// </summary>
        public void Write()
        {
            if (Id == Guid.Empty) Id = Guid.NewGuid();
            List = Cut(List, 255);
            UserName = Cut(UserName, 255);
            Email = Cut(Email, 255);
            Error = Cut(Error, 4000);
            Database.InsertOrReplace(this);
        }

        static string Cut(string value, int length) => value != null && value.Length > length ? value.Substring(0, length) : value;
    }
}
