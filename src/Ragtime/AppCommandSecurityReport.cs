// ███████████████████████████████████████████████████████████████████████████████████
//    Этот файл сгенерирован. Любые изменения будут потеряны при перезаписи файла       
// ███████████████████████████████████████████████████████████████████████████████████

using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Reflection.Emit;

namespace Ragtime
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataLocation("Ragtime", "Ragtime.AppCommandSecurityReport", "Ragtime.AppCommandSecurityReport", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Application\AppCommand\SecurityReport.metadata")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACrWUUU7bQBCGr7La55oEWpJUso0SJ6C8VFUKB1h5N9GiOLbWTgVvBdQ+lIqqJ0DtCUxIRATEucLsSXqFzhpSaHBT8dAnj2Z2/vnn89o/b+b21kHQJ++FimU4cOj6WpkSMfBDLgc9hw6TrlWjW67dZAl7G6qEtLlDPa9Rrbe8mlWpbtatV63Nl9brWqVqVVvNRtkrNxveRoWSNywQccR84dAO6yUyEHc5h9ajyAuDgA34O+EPlUwOOyJCcerae5J4LEpyL/ANJnAFGcwh1Ucwg0wf6WP9hcA1Jm8hxdSYwCXcYDgydYwzgpUJzPQZJW3fyHRZTLrMilS4L/zE4pL1FAsoKbl2R/ih4q69LUWf35u7d9bmlOweRpiIE4UsKNmTa7+ttfkfJvRpLlcgsysOklVC8APNXpu9/iW4QGW0Vip+R15ICsUuiP6A8ikCmiLIVH/C55TARRFXmD4ZaYY8cNgZSv6UAk7Rn/MdjiHN2ZsAxvkeM32qP+Y9TRH7Sj6r7wUSyaFgIcNFEI4+ITDHcAoj/dVshGfTv+yzdE8KiG6HfY73fiXMc+yeow5SG6NFg3NkRj62n8FoBdPl5eFcn9y5w64HzclzNJcW2Rky9ejCFr6o/IwFaeHbWBT/C/LS4isrLX4i7i/1pEbEeAQAAA==", true)]
    [MetadataItem(typeof(AppCommandSecurityReport), "ccb7aec8-675a-4e53-9867-7edb0c0dbc26", "")]
    public class AppCommandSecurityReport
    {
        public static Metadata.DataPort Metadata { get => Cataloque.GetItem<Metadata.DataPort>(typeof(AppCommandSecurityReport), true); }
        public Metadata.DataPort GetMetadata() => Metadata;


        public class Instance : DataPort.Instance<Record>
        {
            public new Parameters Parameters { get => base.Parameters as Parameters; }

            public Instance(Parameters parameters) : base(AppCommandSecurityReport.Metadata, parameters)
            {


            }

            protected override void Prepare()
            {
                DoPrepare();
            }

            private void DoPrepare()
            {
                var data = new List<Record>();

                foreach (var cmd in AppCommand.All)
                {

                    var rec = new Record
                    {
                        CommandId = cmd.Id,
                        CommandText = cmd.Text,
                        Folders = cmd.PermissionFolders?.Join("/"),
                        TypeId = cmd.TypeId ?? Guid.Empty,
                    };

                    var stype = (string)null;
                    if (cmd.PermissionFolders != null)
                        stype = "Явные разрешения";

                    if(stype == null && cmd.TypeId != null && cmd.TypeIdExplicit)
                    {
                        var link = Security.Guards.For((Guid)cmd.TypeId);
                        if(link != null)
                        {
                            stype = "Явно указанный объект метаданных";
                            rec.GuardId = link.Id;
                        }
                    }

                    if(stype == null && cmd.GuardId != null)
                    {
                        var guard = Security.Guards.ById((Guid)cmd.GuardId);
                        if (guard != null)
                        {
                            stype = "Явно указанный Guard";
                            rec.GuardId = guard.Id;
                        }
                    }

                    if(stype == null && cmd.TypeId != null)
                    {
                        var link = Security.Guards.For((Guid)cmd.TypeId);
                        if (link != null)
                        {
                            stype = "Вычисленный объект метаданных";
                            rec.GuardId = link.Id;
                        }
                    }

                    if (stype == null)
                        stype = "";

                    rec.SecurityType = stype;


                    data.Add(rec);
                }

                SetData(data);
            }


            public override void Close()
            {
                base.Close();

            }
        }
        

        [Ragtime.Metadata.MetadataAttribute(typeof(AppCommandSecurityReport), "Parameters", true)]
        public class Parameters : Data.Parameters
        {
            public static Parameter.Collection Metadata { get => AppCommandSecurityReport.Metadata.Parameters; }
    
            public override void Complete() 
            {
                
            }
            
            public override void Validate() 
            {
                ValidateRequired(Metadata);
            }
    
            
            public TableViewer.TableFilter GetFilter<T>()
            {
                return GetFilter<T>(Metadata);
            }
        }
        
        [GeneratedCode("Ragtime", "0")]
        [MetadataLocation("Ragtime", "Ragtime.AppCommandSecurityReport", "Ragtime.AppCommandSecurityReport", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Application\AppCommand\SecurityReport.metadata")]
        [MetadataItem(typeof(AppCommandSecurityReport), "dce49cc9-fcf8-18b0-1bf3-cd9667d0e3ce", "Record")]
        [Ragtime.Metadata.MetadataAttribute(typeof(AppCommandSecurityReport), "Record", false)]
        [Table("Record", IsColumnAttributeRequired=true)]
        public class Record
        {
            private string ΞCommandId;
            private string ΞCommandText;
            private string ΞSecurityType;
            private Guid ΞTypeId;
            private string ΞFolders;
            private Guid ΞGuardId;

            public static DataClass Metadata { get => AppCommandSecurityReport.Metadata.Record; }
            public DataClass GetMetadata() => Metadata;


            [Column("CommandId", CanBeNull=true, DataType=DataType.NVarChar)]
            [ColumnDeclaration(Name = "CommandId", DataType = DataType.NVarChar, Length = 30, Null = true)]
            public string CommandId
            {
                get { return ΞCommandId; }
                set { ΞCommandId = value; }
            }
            public static Field CommandIdMetadata { get => Metadata.Fields.Get("CommandId"); }
            
            [Column("CommandText", CanBeNull=true, DataType=DataType.NVarChar)]
            [ColumnDeclaration(Name = "CommandText", DataType = DataType.NVarChar, Length = 30, Null = true)]
            public string CommandText
            {
                get { return ΞCommandText; }
                set { ΞCommandText = value; }
            }
            public static Field CommandTextMetadata { get => Metadata.Fields.Get("CommandText"); }
            
            [Column("SecurityType", CanBeNull=true, DataType=DataType.NVarChar)]
            [ColumnDeclaration(Name = "SecurityType", DataType = DataType.NVarChar, Length = 30, Null = true)]
            public string SecurityType
            {
                get { return ΞSecurityType; }
                set { ΞSecurityType = value; }
            }
            public static Field SecurityTypeMetadata { get => Metadata.Fields.Get("SecurityType"); }
            
            [Column("TypeId", CanBeNull=false, DataType=DataType.Guid)]
            [ColumnDeclaration(Name = "TypeId", DataType = DataType.Guid)]
            public Guid TypeId
            {
                get { return ΞTypeId; }
                set { ΞTypeId = value; }
            }
            public static Field TypeIdMetadata { get => Metadata.Fields.Get("TypeId"); }
            
            [Column("Folders", CanBeNull=true, DataType=DataType.NVarChar)]
            [ColumnDeclaration(Name = "Folders", DataType = DataType.NVarChar, Length = 30, Null = true)]
            public string Folders
            {
                get { return ΞFolders; }
                set { ΞFolders = value; }
            }
            public static Field FoldersMetadata { get => Metadata.Fields.Get("Folders"); }
            
            [Column("GuardId", CanBeNull=false, DataType=DataType.Guid)]
            [ColumnDeclaration(Name = "GuardId", DataType = DataType.Guid)]
            public Guid GuardId
            {
                get { return ΞGuardId; }
                set { ΞGuardId = value; }
            }
            public static Field GuardIdMetadata { get => Metadata.Fields.Get("GuardId"); }
            
            public static ITable<AppCommandSecurityReport.Record> Table() => Database.GetTable<AppCommandSecurityReport.Record>();
            public static ITable<T> Table<T>() where T : AppCommandSecurityReport.Record => Database.GetTable<T>();
            public static ITable<AppCommandSecurityReport.Record> Table(bool withCalculatedFields) => Database.GetTable<AppCommandSecurityReport.Record>();
            
            [GeneratedCode("Ragtime", "0")]
            public class RuleSet : ViewModel.IRuleSet
            {
                public ViewModel.FieldState CommandId = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public ViewModel.FieldState CommandText = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public ViewModel.FieldState SecurityType = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public ViewModel.FieldState TypeId = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public ViewModel.FieldState Folders = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public ViewModel.FieldState GuardId = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                
                public void ForEach(Action<ViewModel.FieldState> action) 
                {
                    if(action == null) return;
                    action(CommandId);
                    action(CommandText);
                    action(SecurityType);
                    action(TypeId);
                    action(Folders);
                    action(GuardId);
                }
                
                public void ReadOnly() => ForEach(a => a.ReadOnly = true);
                public void TurnRecommendedIntoRequired() => ForEach(a => { if(a.Recommended == true) a.Required = true; } );
            }
        }

    }
}
