/*
 * Describes the DocAction table as it stands at upgrade step 0184. Each public field carries a
 * ColumnDeclaration used by the upgrade framework and a LinqToDB Column used to map rows, so both
 * must name the same column. The nested DbTool binds RefObjectTool to this row shape, and the
 * step's Transition creates one to alter the Presentation column.
 */
using System;
using Ragtime;
using Ragtime.Data.DbUpgrade;
using Ragtime.BusinessAnalisys;
using Ragtime.Metadata;
using Ragtime.Data;

namespace Main_0184_BA.Ragtime.BusinessAnalisys
{
    /// <summary>
    /// The encoded metadata payload and the MetadataItem id tie this class to its metadata entry.
    /// The Table attribute names the database table, and IsColumnAttributeRequired limits mapping
    /// to members that carry a Column attribute.
    /// </summary>
    [Metadata(@"H4sIAAAAAAAACp1VXU8aQRT9K5N5apuyoqlKE8AgCylJq43osxl3BzrNMkt2dlvwCTV9qSYkTV9rP96bqMFI/cC/MPNL+hd6ZwSsK7hpEyCzO3PPOffcO5ffF9fZpVbDQ+9oIJjPc3jWSmNEueO7jNdzOAprqQxeymfXaG116y11QlRxc7hcKGUW7OezqVJmrph6ViotpgpF206VFzPFdHqhnJ4rLmO0QhpUNIlDc3iN1EPWoNZyJBinQhQ48Zhoi5tDOWz7TsEJQQHOZzcYKpKmfshh+Vmeyl9qR+3KE9mXp0jtINmTA3mu9uQl7F3BzkBe4lHIay8KiBcPVN2JgUew6mNUcTRVjaAaSTUpTxEvxGgmn62GfkDqdChxmMJmPIXNW+0miDpRwMI2spkgWx4Ft8IgomavzKjnDuFW33MagKsYQTzoPZTH6iPoOle7T5E8h48c6NxUR+en9pC8hmVfnqiuPAPlV3KgE7rjDkYAuO7n8JPhyqoIwzPSsMGsF8x1KZ8iasUcuXX/i+aWp6oD7JoPflQHBPS0jRitt5sQxDjYZdMaibxwCq4+GIP+AYKvYxmo7ghz7OlN5MPo1Td+ENpUOAEz6DGmQ5DdVzvGM91Cj0B8Rx4BJVj8eMQowgA6HqNh0a0q24a3s+l0EvtLn9f/hRw8lD1T1WNdxAQBDdJKLtsaFaBvuohvYPIZ9P2FOtBdr3an+j7VhfQ9UiiRjjEtPLmyscs27k6IjBo0uWsqXISEO1Q/xTh+Qu3OAPgS7LxQXdV5OIG5+fnEFg0IF0zD38/oq74C8P2gSzdOY9pMs0b5WdWQhPSV71LvFj2xmXXMfQnf4ebpag3g9plO+i8ZZpVou1inQYNxMqGTPql9mFP7IMRIKLWaAVCaPYNtDUO9xDQdEseGFKGmPd2f6gDmNZQYbs2osFu+D6CAUuEubQ1RlttmvGFkoMXfU3XyyZtxcue0flVxTcDM+F8u/wec7vIxGgcAAA==", false)]
    [MetadataLocation(@"Ragtime.BusinessAnalisys", @"Ragtime.BusinessAnalisys.DocAction", @"Ragtime.BusinessAnalisys.DocAction")]
    [MetadataItem(typeof(DocAction), @"fae86d91-e82c-4ee7-acdd-f78c006f02cb", @"")]
    [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_DocAction", IsColumnAttributeRequired=true)]
    public class DocAction
    {
        /// <summary>
        /// Ref is the table's only primary-key column, so each row is found by this one Guid.
        /// </summary>
        [ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("Ref", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ref;
        [ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid FamilyRef;
        /// <summary>
        /// The 255-character limit is set only in the ColumnDeclaration; the LinqToDB Column gives
        /// just the type and nullability.
        /// </summary>
        [ColumnDeclaration(Name="Presentation", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
		[LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string Presentation;
        [ColumnDeclaration(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool Hidden;
        [ColumnDeclaration(Name="Ver", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ver;
        [ColumnDeclaration(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool Killed;
        /// <summary>
        /// LookupText allows 1000 characters, four times the Presentation limit, and both may hold
        /// null.
        /// </summary>
        [ColumnDeclaration(Name="LookupText", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=1000)]
		[LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string LookupText;
        [ColumnDeclaration(Name="OwnerRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("OwnerRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid OwnerRef;
        [ColumnDeclaration(Name="OwnerTypeId", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("OwnerTypeId", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid OwnerTypeId;
        /// <summary>
        /// N here is a plain non-null Int32 with no key role, unlike the N columns of Document's
        /// table parts, where it is the second key column.
        /// </summary>
        [ColumnDeclaration(Name="N", DataType=LinqToDB.DataType.Int32)]
		[LinqToDB.Mapping.Column("N", CanBeNull=false, DataType=LinqToDB.DataType.Int32)]
		public int N;
        /// <summary>
        /// The DocActionType enum is stored as a 16-bit integer, so each of its values must fit the
        /// Int16 range of -32768 to 32767.
        /// </summary>
        [ColumnDeclaration(Name="Type", DataType=LinqToDB.DataType.Int16)]
		[LinqToDB.Mapping.Column("Type", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
		public DocActionType Type;
        [ColumnDeclaration(Name="ShortDescription", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=100)]
		[LinqToDB.Mapping.Column("ShortDescription", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string ShortDescription;
        /// <summary>
        /// Length 2147483647 is Int32.MaxValue, far above the 100 and 1000 limits of the
        /// neighbouring description columns.
        /// </summary>
        [ColumnDeclaration(Name="LongDescription", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=2147483647)]
		[LinqToDB.Mapping.Column("LongDescription", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string LongDescription;
        [ColumnDeclaration(Name="ResultDescription", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=1000)]
		[LinqToDB.Mapping.Column("ResultDescription", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string ResultDescription;
        [ColumnDeclaration(Name="DocTypeRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("DocTypeRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid DocTypeRef;
        [ColumnDeclaration(Name="InstanceName", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
		[LinqToDB.Mapping.Column("InstanceName", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string InstanceName;
        /// <summary>
        /// TransitionRef and StateRef are both non-null, so every action row stores a Guid for
        /// each.
        /// </summary>
        [ColumnDeclaration(Name="TransitionRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("TransitionRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid TransitionRef;
        [ColumnDeclaration(Name="StateRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("StateRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid StateRef;
        [ColumnDeclaration(Name="Scan", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("Scan", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool Scan;

		/// <summary>
		/// Empty subclass that fixes RefObjectTool to this row type; Main_0184_BA.Transition holds
		/// one and calls AlterField on it.
		/// </summary>
		public class DbTool : RefObjectTool<DocAction>
		{
		}
    }
}
