#pragma warning disable 1587
/*** MetaSharp block: Usings ***/
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Data;
using LinqToDB.Expressions;

using Ragtime;
using Ragtime.Metadata;
using Ragtime.Serialization;
using Ragtime.Data;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using Ragtime.DataService;
using Ragtime.InfoReg;
using Ragtime.TableViewer;
using A = Ragtime.Security;
/*** End of MetaSharp block ***/

#pragma warning restore 109

namespace Ragtime.Security
{
[GeneratedCode("Ragtime", "0"), MetadataAttribute(@"H4sIAAAAAAAACpWSy07CQBSGX2UyaysggpK0GAlgiMYYIW7NUEaYpBdSpkZ23uIlJrJx4cr4CNVIQAnwCmeexFfwtBYX1o2bSc45ne//5z/9nMz1jRPbIsfc6wnXMWhmOU0Jd0y3JZy2QX15pK3TjaJec47cfd4mtZZB8+VCIbtSymm58lpFW81nclopW0hrlVI+XSlU13Ir1Qwlu8zmvS4zuUH3WVsKmy/Xuel7Qva/hwY9YJbPKambHW6zgx8LtKiXXbMIDzCEd3WmzuFVXah7dYv1kMAIphCoayymMMaGOoUARngO1c13Uw30VEjQ69L1WJvHcrGNw4WNw1g/hR/GLVIWPda0OL5SevGsKrjVihF7nnBM0WVWo+PbzS5WkpJGv4ujLV+0KEFZg8ITep6jn2s0eg4z+CAwR4NjmKorPOdoeAJBgr7DmvzfZDVA8kTdwQcEBF4wgRH2UUKdYRazKL9xQmrTlBh2DblJjUd4C3MM76lLtIvgUEudkmgQrySMOZkP92whJf/hNl3XWnCff+1pRhA+gXG40iAKaBjtGCcReJv3SQTv/Rn80uINS4nc8HIq/mOLXwIBXi/kAgAA", true), MetadataLocationAttribute("Ragtime", "Ragtime.Security.Value", "Ragtime.Security.Value", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\Value\Value.metadata")]
#region MetaSharp 
[MetadataItemAttribute(typeof(Value), "6d9932b5-5d7e-4615-b390-eb60e9f752f1", @"")]
  [Table(Name = "Ragtime_Security_Value", IsColumnAttributeRequired = true)]
#endregion
  public class Value: Ragtime.InfoReg.IItem, IAny  
{

/*** MetaSharp block: Value ***/
#pragma warning disable 627, 1591

private System.Guid ΞPrincipalThumbprint;
private System.Guid ΞLabelThumbprint;
private System.Guid ΞActionId;
private bool ΞPermitted;

public static Ragtime.Metadata.InfoReg Metadata
{
  get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Value), true);
}

public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

#if NET45
    [Column, PrimaryKey(0)]
#else
    [Column(Name = "PrincipalThumbprint", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
#endif
    [ColumnDeclaration(Name = "PrincipalThumbprint", DataType = LinqToDB.DataType.Guid)]
    public System.Guid PrincipalThumbprint
    {
        get 
        {
            return ΞPrincipalThumbprint; 
        }

        set
        {
            ΞPrincipalThumbprint = value;
        }
    }

    public static Ragtime.Metadata.Field PrincipalThumbprintMetadata
    {
        get => Metadata.Fields.Get("PrincipalThumbprint");
    }


#if NET45
    [Column, PrimaryKey(2)]
#else
    [Column(Name = "LabelThumbprint", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 2)]
#endif
    [ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
    public System.Guid LabelThumbprint
    {
        get 
        {
            return ΞLabelThumbprint; 
        }

        set
        {
            ΞLabelThumbprint = value;
        }
    }

    public static Ragtime.Metadata.Field LabelThumbprintMetadata
    {
        get => Metadata.Fields.Get("LabelThumbprint");
    }


#if NET45
    [Column, PrimaryKey(1)]
#else
    [Column(Name = "ActionId", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
#endif
    [ColumnDeclaration(Name = "ActionId", DataType = LinqToDB.DataType.Guid)]
    public System.Guid ActionId
    {
        get 
        {
            return ΞActionId; 
        }

        set
        {
            ΞActionId = value;
        }
    }

    public static Ragtime.Metadata.Field ActionIdMetadata
    {
        get => Metadata.Fields.Get("ActionId");
    }


#if NET45
    [Column]
#else
    [Column(Name = "Permitted", CanBeNull = false, DataType = DataType.Boolean)]
#endif
    [ColumnDeclaration(Name = "Permitted", DataType = LinqToDB.DataType.Boolean)]
    public bool Permitted
    {
        get 
        {
            return ΞPermitted; 
        }

        set
        {
            ΞPermitted = value;
        }
    }

    public static Ragtime.Metadata.Field PermittedMetadata
    {
        get => Metadata.Fields.Get("Permitted");
    }


    public static ITable<A.Value> Table() => Database.GetTable<A.Value>();

    public static ITable<T> Table<T>() where T : Value => Database.GetTable<T>();

    public static ITable<A.Value> Table(bool withCalculatedFields) => Database.GetTable<A.Value>();

    public static A.Value.RuleSet GetRuleSet(object _entity)
    {
        return new Value.RuleSet();
    }

    public static UnsecuredGuard Guard 
    {
        get => new UnsecuredGuard();
    }

#pragma warning restore 627, 1591
/*** End of MetaSharp block ***/

    public Value()
    {
    }





    public static IQueryable<A.Value> Records() => Table(true);
    public static IQueryable<A.Value> PermittedRecords() => Records();

    public static A.Value Get(Guid principalThumbprint, Guid actionId, Guid labelThumbprint)
    {
        var record = TryGet(principalThumbprint, actionId, labelThumbprint);

        OperationError.ThrowIf(record == null, "BD5C7A262C66.Value", "Value: record not found");

        return record;

    }

    public static A.Value TryGet(Guid principalThumbprint, Guid actionId, Guid labelThumbprint) => Records().Where(_ => _.PrincipalThumbprint == principalThumbprint && _.ActionId == actionId && _.LabelThumbprint == labelThumbprint).FirstOrDefault();

public static Event<WriteEventHandler<A.Value>> BeforeWrite = new Event<WriteEventHandler<A.Value>>();
public static Event<WriteEventHandler<A.Value>> AfterWrite = new Event<WriteEventHandler<A.Value>>();



    public void Write() => A.Value.Write(new List<A.Value> { this }, rr =>
    {
        foreach (var item in rr) Database.InsertOrReplace(item);
    });

    public static void Write(IEnumerable<A.Value> records) => Write(records, rr => Database.Merge(rr, 500));

    private static void Write(IEnumerable<A.Value> records, Action<IEnumerable<A.Value>> doWrite)
    {
        Complete(records);
        Validate(records);

        using (var tr = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
        {
            BeforeWrite.Delegate?.Invoke(records);

            doWrite(records);

            AfterWrite.Delegate?.Invoke(records);

            tr.Commit();
        }
    }

    public static void Complete(IEnumerable<A.Value> records)
    {
       if (records != null)
       {
          ApplyRules(records);
       }
    }

    public static void ApplyRules(IEnumerable<A.Value> records)
    {
       if (records != null)
       {
          foreach (var r in records)
          {
          }
       }
    }

    public static void Validate(IEnumerable<A.Value> records)
    {
       if (records != null)
       {
          foreach (var r in records)
          {
          }
       }
    }


    public void Delete()
    {
       var filter = new A.Value.Filter { PrincipalThumbprint = PrincipalThumbprint, ActionId = ActionId, LabelThumbprint = LabelThumbprint };
       Delete(filter);
    }

    public static void Delete(Guid? principalThumbprint = null, Guid? actionId = null, Guid? labelThumbprint = null)
    {
      Delete(new A.Value.Filter { PrincipalThumbprint = principalThumbprint, ActionId = actionId, LabelThumbprint = labelThumbprint });
    }

    public static Event<DeleteEventHandler<A.Value.Filter>> BeforeDelete = new Event<DeleteEventHandler<A.Value.Filter>>();
    public static Event<DeleteEventHandler<A.Value.Filter>> AfterDelete = new Event<DeleteEventHandler<A.Value.Filter>>();

    public static void Delete(Filter filter)
    {
        using (var tr = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
        {
            BeforeDelete.Delegate?.Invoke(filter);

            var q = Records();

            if (filter.PrincipalThumbprint.HasValue) q = q.Where(_ => _.PrincipalThumbprint == filter.PrincipalThumbprint);
            if (filter.ActionId.HasValue) q = q.Where(_ => _.ActionId == filter.ActionId);
            if (filter.LabelThumbprint.HasValue) q = q.Where(_ => _.LabelThumbprint == filter.LabelThumbprint);

            if (filter.PrincipalThumbprintSet != null) q = q.Where(_ => filter.PrincipalThumbprintSet.Contains(_.PrincipalThumbprint));
            if (filter.ActionIdSet != null) q = q.Where(_ => filter.ActionIdSet.Contains(_.ActionId));
            if (filter.LabelThumbprintSet != null) q = q.Where(_ => filter.LabelThumbprintSet.Contains(_.LabelThumbprint));

            q.Delete();

            AfterDelete.Delegate?.Invoke(filter);

            tr.Commit();
        }
    }

    [Init]
    private static void Initialize()
    {
    }

    [GeneratedCode("Ragtime", "0")]
    public class RuleSet: IRuleSet
    {
        public FieldState PrincipalThumbprint = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
        public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
        public FieldState ActionId = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
        public FieldState Permitted = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };


        public void ForEach(Action<FieldState> action)
        {
           if (action == null) return;
           action(PrincipalThumbprint);
           action(LabelThumbprint);
           action(ActionId);
           action(Permitted);
        }

        public void ReadOnly() => ForEach(a => a.ReadOnly = true);

        public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
    }

    public class Filter
    {
          public Guid? PrincipalThumbprint;
          public Guid[] PrincipalThumbprintSet;


          public Guid? ActionId;
          public Guid[] ActionIdSet;


          public Guid? LabelThumbprint;
          public Guid[] LabelThumbprintSet;
    }

    [Ragtime.DataService.ServiceAttribute("Ragtime.Security.Value")]
    internal class ΞDataServiceΞ
    {
        [Ragtime.DataService.MethodAttribute]
        public static void Query(Ragtime.DataService.Call call)
        {
            var records = PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<A.Value>>("filter")).ToArray();

            call.SetResult(records, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
        }

    }

}
}
