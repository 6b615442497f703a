/*
 * Data migration step that resets two reference columns of the DocAction table to Guid.Empty in
 * every row, alongside a snapshot of the DocAction record the step queries through. Transition
 * builds a DocAction.DbTool at construction. UpdateData then runs two LinqToDB bulk updates
 * through the tool's Table(), first on StateRef and then on TransitionRef. Inside namespace
 * Main_0187_BA, Ragtime resolves first to the nested Main_0187_BA.Ragtime namespace, so the tool
 * and the lambdas bind to this snapshot. UpdateSchema isn't overridden here.
 */
using System;
using LinqToDB;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Data.DbUpgrade;

namespace Main_0187_BA {
    //
    /// <summary>
    /// Проинициализировать поле DocAction.StateRef.
    /// </summary>
    //
    [Use("Ragtime.BusinessAnalisys.DocAction")]
    public class Transition : global::Ragtime.Data.DbUpgrade.Transition {

        /// <summary>
        /// Created at construction, so it is ready before UpdateData runs, and typed on the
        /// snapshot DocAction below.
        /// </summary>
        Ragtime.BusinessAnalisys.DocAction.DbTool DocAction = new Main_0187_BA.Ragtime.BusinessAnalisys.DocAction.DbTool();

        /// <summary>
        /// The StateRef and TransitionRef columns must already exist, since the Set lambdas map to
        /// those column names. On an empty table both updates change nothing.
        /// </summary>
        public override void UpdateData() {

            // No Where precedes Set, so LinqToDB issues one UPDATE over the whole table and sets
            // StateRef to Guid.Empty in every row, whatever value it held before. The column is
            // declared CanBeNull = false, so it takes a non-null Guid value.
            DocAction.Table().Set(_ => _.StateRef, _ => Guid.Empty).Update();
            // A second, separate full-table UPDATE does the same for TransitionRef. The two
            // statements touch different columns, so swapping them gives the same end state.
            DocAction.Table().Set(_ => _.TransitionRef, _ => Guid.Empty).Update();

        }

    }

    
}

namespace Main_0187_BA.Ragtime.BusinessAnalisys {

    //
    /// <summary>
    /// Действие с очередью документа.
    /// </summary>
    //
    [Metadata("H4sIAAAAAAAACp1VXU8aQRT9K5N5apuyoqlKE8AgCylJq43osxl3BzrNMkt2dlvwCTV9qSYkTV9rP96bqMFI/cC/MPNL+hd6ZwSsK7hpEyCzO3PPOffcO5ffF9fZpVbDQ+9oIJjPc3jWSmNEueO7jNdzOAprqQxeymfXaG116y11QlRxc7hcKGUW7OezqVJmrph6ViotpgpF206VFzPFdHqhnJ4rLmO0QhpUNIlDc3iN1EPWoNZyJBinQhQ48Zhoi5tDOWz7TsEJQQHOZzcYKpKmfshh+Vmeyl9qR+3KE9mXp0jtINmTA3mu9uQl7F3BzkBe4lHIay8KiBcPVN2JgUew6mNUcTRVjaAaSTUpTxEvxGgmn62GfkDqdChxmMJmPIXNW+0miDpRwMI2spkgWx4Ft8IgomavzKjnDuFW33MagKsYQTzoPZTH6iPoOle7T5E8h48c6NxUR+en9pC8hmVfnqiuPAPlV3KgE7rjDkYAuO7n8JPhyqoIwzPSsMGsF8x1KZ8iasUcuXX/i+aWp6oD7JoPflQHBPS0jRitt5sQxDjYZdMaibxwCq4+GIP+AYKvYxmo7ghz7OlN5MPo1Td+ENpUOAEz6DGmQ5DdVzvGM91Cj0B8Rx4BJVj8eMQowgA6HqNh0a0q24a3s+l0EvtLn9f/hRw8lD1T1WNdxAQBDdJKLtsaFaBvuohvYPIZ9P2FOtBdr3an+j7VhfQ9UiiRjjEtPLmyscs27k6IjBo0uWsqXISEO1Q/xTh+Qu3OAPgS7LxQXdV5OIG5+fnEFg0IF0zD38/oq74C8P2gSzdOY9pMs0b5WdWQhPSV71LvFj2xmXXMfQnf4ebpag3g9plO+i8ZZpVou1inQYNxMqGTPql9mFP7IMRIKLWaAVCaPYNtDUO9xDQdEseGFKGmPd2f6gDmNZQYbs2osFu+D6CAUuEubQ1RlttmvGFkoMXfU3XyyZtxcue0flVxTcDM+F8u/wec7vIxGgcAAA==", false)]
    [MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.DocAction", "Ragtime.BusinessAnalisys.DocAction", null)]
    [MetadataItem(typeof (Ragtime.BusinessAnalisys.DocAction), "fae86d91-e82c-4ee7-acdd-f78c006f02cb", "Действия с очередью")]
    [LinqToDB.Mapping.Table(IsColumnAttributeRequired = true, Name = "Ragtime_BusinessAnalisys_DocAction")]
    public class DocAction {

        /// <summary>
        /// Single-column primary key. As in the Operation snapshot, each field pairs a LinqToDB
        /// Column attribute with a ColumnDeclaration that adds Null and Length. The Column
        /// attribute is what maps the field, because IsColumnAttributeRequired is set.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false, Name = "Ref")]
        [ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ref;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "FamilyRef")]
        [ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid FamilyRef;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Presentation")]
        [ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
        public System.String Presentation;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Boolean, CanBeNull = false, Name = "Hidden")]
        [ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
        public System.Boolean Hidden;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "Ver")]
        [ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ver;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Boolean, CanBeNull = false, Name = "Killed")]
        [ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
        public System.Boolean Killed;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "LookupText")]
        [ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
        public System.String LookupText;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "OwnerRef")]
        [ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid OwnerRef;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "OwnerTypeId")]
        [ColumnDeclaration(Name = "OwnerTypeId", DataType = LinqToDB.DataType.Guid)]
        public System.Guid OwnerTypeId;
        
        /// <summary>
        /// Maps to a non-null Int32 column, and its C# default is 0.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Int32, CanBeNull = false, Name = "N")]
        [ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
        public System.Int32 N;
        
        /// <summary>
        /// DocActionType is stored as a non-null Int16, so its values must lie within
        /// -32768..32767.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Int16, CanBeNull = false, Name = "Type")]
        [ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Int16)]
        public DocActionType Type;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "ShortDescription")]
        [ColumnDeclaration(Name = "ShortDescription", DataType = LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
        public System.String ShortDescription;
        
        /// <summary>
        /// Length 2147483647 equals Int32.MaxValue, far above ShortDescription's 100 and
        /// ResultDescription's 1000.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "LongDescription")]
        [ColumnDeclaration(Name = "LongDescription", DataType = LinqToDB.DataType.NVarChar, Length = 2147483647, Null = true)]
        public System.String LongDescription;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "ResultDescription")]
        [ColumnDeclaration(Name = "ResultDescription", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
        public System.String ResultDescription;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "DocTypeRef")]
        [ColumnDeclaration(Name = "DocTypeRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid DocTypeRef;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "InstanceName")]
        [ColumnDeclaration(Name = "InstanceName", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
        public System.String InstanceName;

        /// <summary>
        /// TransitionRef and StateRef below are the two columns UpdateData overwrites with
        /// Guid.Empty, and both are non-null Guid columns.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "TransitionRef")]
        [ColumnDeclaration(Name = "TransitionRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid TransitionRef;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "StateRef")]
        [ColumnDeclaration(Name = "StateRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid StateRef;
        
        /// <summary>
        /// A non-null Boolean like Hidden and Killed, which the migration step leaves untouched.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Boolean, CanBeNull = false, Name = "Scan")]
        [ColumnDeclaration(Name = "Scan", DataType = LinqToDB.DataType.Boolean)]
        public System.Boolean Scan;


        /// <summary>
        /// Empty subclass that binds RefObjectTool to this snapshot. The step's DocAction field has
        /// this type, and its Table() is what both Set/Update chains run against.
        /// </summary>
        public class DbTool : RefObjectTool<DocAction> {

        }

    }

}
