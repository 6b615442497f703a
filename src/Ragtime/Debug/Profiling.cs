namespace Ragtime.Debug
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Ragtime.Metadata.Metadata("H4sIAAAAAAAACpWRz07DMAzGX6XyPfujtqKHhakkG9qFIdgN7RBat4qUtFWTovFsHHgkXoFEU6qxwoFLZPv7yZ/tfH18rtYnraI37I1sGwrL2QIibIq2lE1NYbAVyWB9u+LCCqaEMdGupMD5NotjnpJlmjKSLG5ykiU5J3l8F2+SPMljlkD0IDSaThRI4UnUVmqccXwd6rNC4bFvK6mcD1z2P2s7i9qVtxJVGUolRIf3zkX3g3Tx/Ke874I89vWlK+rgpgic80Sf76vKoJ2g/g2osb2f8xphrdaiGef6g9qcsBiclWN+Iefj6tMrMCWxsc9o/Of87xz+gCYQPnk5Tuwu4m9wA7feCgIAAA==", true)]
    [Ragtime.Metadata.MetadataLocation("Ragtime", "Ragtime.Debug.Profiling", "Ragtime.Debug.Profiling", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Debug\\Profiling.metadata")]
    [Ragtime.Metadata.MetadataItem(typeof(Ragtime.Debug.Profiling), "ddf833d5-155c-407a-84ad-a3b3e4a4a3c4", "")]
    [LinqToDB.Mapping.TableAttribute("Profiling", IsColumnAttributeRequired=true)]
    public class Profiling
    {
        public static Ragtime.Metadata.DataClass Metadata { get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.DataClass>(typeof(Ragtime.Debug.Profiling), true); }
        public Ragtime.Metadata.DataClass GetMetadata() => Metadata;

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        [Ragtime.Metadata.Metadata(typeof(Ragtime.Debug.Profiling), "Children[Item]", false)]
        [Ragtime.Metadata.MetadataLocation("Ragtime", "Ragtime.Debug.Profiling", "Ragtime.Debug.Profiling", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Debug\\Profiling.metadata")]
        [Ragtime.Metadata.MetadataItem(typeof(Ragtime.Debug.Profiling), "c4766a3a-ff35-4877-8dd6-04a7a63efa4f", "Children[Item]")]
        [LinqToDB.Mapping.TableAttribute("Item", IsColumnAttributeRequired=true)]
        public class Item
        {
            public static Ragtime.Metadata.DataClass Metadata { get => Profiling.Metadata.Children.Get("Item"); }
            public Ragtime.Metadata.DataClass GetMetadata() => Metadata;

            [LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            [Ragtime.Data.ColumnDeclaration(Name="Id", DataType=LinqToDB.DataType.Guid)]
            public System.Guid Id { get; set; }
            public static Ragtime.Metadata.Field IdMetadata { get => Metadata.Fields.Get("Id"); }

            [LinqToDB.Mapping.ColumnAttribute("Op", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
            [Ragtime.Data.ColumnDeclaration(Name="Op", DataType=LinqToDB.DataType.Int16)]
            public ProfilingOp Op { get; set; }
            public static Ragtime.Metadata.Field OpMetadata { get => Metadata.Fields.Get("Op"); }

            public string OpPresentation { get => Ragtime.Presentation.Service.Get(System.Guid.Parse("0cdd22b0-ae4f-44b5-bcee-db25aeb13270"), (object)Op, (System.Func<object, string>)null); }

            [LinqToDB.Mapping.ColumnAttribute("Time", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
            [Ragtime.Data.ColumnDeclaration(Name="Time", DataType=LinqToDB.DataType.DateTimeOffset)]
            public System.DateTimeOffset Time { get; set; }
            public static Ragtime.Metadata.Field TimeMetadata { get => Metadata.Fields.Get("Time"); }

            [LinqToDB.Mapping.ColumnAttribute("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            [Ragtime.Data.ColumnDeclaration(Name="Name", DataType=LinqToDB.DataType.NVarChar, Length=30, Null=true)]
            public string Name { get; set; }
            public static Ragtime.Metadata.Field NameMetadata { get => Metadata.Fields.Get("Name"); }

            [LinqToDB.Mapping.ColumnAttribute("Command", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            [Ragtime.Data.ColumnDeclaration(Name="Command", DataType=LinqToDB.DataType.NVarChar, Length=30, Null=true)]
            public string Command { get; set; }
            public static Ragtime.Metadata.Field CommandMetadata { get => Metadata.Fields.Get("Command"); }

            [LinqToDB.Mapping.ColumnAttribute("ExecuteType", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            [Ragtime.Data.ColumnDeclaration(Name="ExecuteType", DataType=LinqToDB.DataType.NVarChar, Length=30, Null=true)]
            public string ExecuteType { get; set; }
            public static Ragtime.Metadata.Field ExecuteTypeMetadata { get => Metadata.Fields.Get("ExecuteType"); }

            [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
            public class RuleSet : Ragtime.ViewModel.IRuleSet
            {
                public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState Op = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState Time = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState Command = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState ExecuteType = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public RuleSet() { }
                public void ForEach(System.Action<Ragtime.ViewModel.FieldState> action) { if (action == null) return; action(Id); action(Op); action(Time); action(Name); action(Command); action(ExecuteType); }
                public void ReadOnly() => ForEach(a => a.ReadOnly = true);
                public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        [Ragtime.Metadata.Metadata(typeof(Ragtime.Debug.Profiling), "Children[ClientSession]", false)]
        [Ragtime.Metadata.MetadataLocation("Ragtime", "Ragtime.Debug.Profiling", "Ragtime.Debug.Profiling", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Debug\\Profiling.metadata")]
        [Ragtime.Metadata.MetadataItem(typeof(Ragtime.Debug.Profiling), "c2e6afbf-6b72-5ccd-2da9-7111c4d7901d", "Children[ClientSession]")]
        [LinqToDB.Mapping.TableAttribute("ClientSession", IsColumnAttributeRequired=true)]
        public class ClientSession
        {
            public static Ragtime.Metadata.DataClass Metadata { get => Profiling.Metadata.Children.Get("ClientSession"); }
            public Ragtime.Metadata.DataClass GetMetadata() => Metadata;

            [LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            [Ragtime.Data.ColumnDeclaration(Name="Id", DataType=LinqToDB.DataType.Guid)]
            public System.Guid Id { get; set; }
            public static Ragtime.Metadata.Field IdMetadata { get => Metadata.Fields.Get("Id"); }

            [LinqToDB.Mapping.ColumnAttribute("Items", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            [Ragtime.Data.ColumnDeclaration(Name="Items", DataType=LinqToDB.DataType.NVarChar, Length=4000, Null=true)]
            public Ragtime.Debug.Profiling.Item[] Items { get; set; }
            public static Ragtime.Metadata.Field ItemsMetadata { get => Metadata.Fields.Get("Items"); }

            [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
            public class RuleSet : Ragtime.ViewModel.IRuleSet
            {
                public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public Ragtime.ViewModel.FieldState Items = new Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
                public RuleSet() { }
                public void ForEach(System.Action<Ragtime.ViewModel.FieldState> action) { if (action == null) return; action(Id); action(Items); }
                public void ReadOnly() => ForEach(a => a.ReadOnly = true);
                public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : Ragtime.ViewModel.IRuleSet
        {
            public Ragtime.ViewModel.TableFieldState<Ragtime.Debug.Profiling.Item.RuleSet> Item = new Ragtime.ViewModel.TableFieldState<Ragtime.Debug.Profiling.Item.RuleSet>(new Ragtime.Debug.Profiling.Item.RuleSet()) { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
            public Ragtime.ViewModel.TableFieldState<Ragtime.Debug.Profiling.ClientSession.RuleSet> ClientSession = new Ragtime.ViewModel.TableFieldState<Ragtime.Debug.Profiling.ClientSession.RuleSet>(new Ragtime.Debug.Profiling.ClientSession.RuleSet()) { ReadOnly = false, Hidden=false, Required=false, Recommended=false, Disabled=false };
            public RuleSet() { }
            public void ForEach(System.Action<Ragtime.ViewModel.FieldState> action) { if (action == null) return; action(Item); Item.Columns.ForEach(action); action(ClientSession); ClientSession.Columns.ForEach(action); }
            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    public static class ProfilingOpMetadata
    {
        public static Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(System.Guid.Parse("0cdd22b0-ae4f-44b5-bcee-db25aeb13270"), true);
        public static Ragtime.Metadata.EnumMember GetMember(int value) => Get().Members.Get(value);
        public static Ragtime.Metadata.EnumMember GetMember(Ragtime.Debug.ProfilingOp value) => Get().Members.Get((int)value);
    }
}
