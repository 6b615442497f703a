#pragma warning disable 1587
/*** MetaSharp block: Usings ***/
using System;
using System.Data;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Reports;
using FastReport;
using FastReport.Data;
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Data;
using LinqToDB.Expressions;
using A = Ragtime.Reports.FastReport;
/*** End of MetaSharp block ***/

#pragma warning restore 109

namespace Ragtime.Security.Reports
{
  [GeneratedCode("Ragtime", "0"), MetadataAttribute(@"H4sIAAAAAAAACq2UzW4TMRDHX8XymU0L3SiJlE2VL0oOQEnJAzi7k2DYrFe2t9AbbS8UEBUSB268QoqIElpIXsF+El6B2WRJaYlavi6r0Xhm/j/PjPfb2ay8+WwQkl2QiovIozdz65RA5IuAR32PJrrnFOlmpdyGWEhNWoFH641CrVh1bzmu2yw4bt4tOaX1UsmpbhQ3aoVa3s03i5TcYwNQMfPBo23W13wAuR3wE8n1Xm5RTC2CPNrs9cDXfBe2QQ64SkEUrZQ7nNRZrOdY5p0Zmc923x6Yj/bQvrFHZmJGxD43QzPG78i+wICvZmKPKdmSIokx5y26xmZqZmZo9/Fwmubb15TcTULNY9ZHbS0ToGStUt5mEmE0yAzqfvcxQqU2JQ/3YvQoLbEnlHR47pzrA9Y/S2sjDSJ9sccE7RP7ErVPkXZIzMkqDDOZF7rDgwCiazEyvStJ3v9/8SpORUSt4IfuVsKDi6qtgJhP56NZ9P/3S//Bvf5KZeeReNqMWDeE5R26QoQrZng6X6RXWHyY7sgNgp4pKh9mO7bcsCklDxLuP6n6Pih1jXaDq38TN2M8ms0X/Ohq+QbTrB4ypTL5NvhCBviMbnMIg8zZUh0F8iIN5v4csrJdl2JWvYpLIW0RAj7wX2LWlpxoL/4Dle/3+S56hgQAAA==", true), MetadataLocationAttribute("Ragtime", "Ragtime.Security.Reports.EffectivePermissions", "Ragtime.Security.Reports.EffectivePermissions", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\Reports\EffectivePermissions.metadata")]
#region MetaSharp 
    [MetadataItemAttribute(typeof(EffectivePermissions), "cd7b8a42-44e7-4549-9099-a383b7b545e8", @"")]
  public class EffectivePermissions: A.Report  , A.IRuntime 
#endregion
{

  public static Ragtime.Metadata.Report Metadata
  {
    get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Report>(typeof(EffectivePermissions), true);
  }

  public Ragtime.Metadata.Report GetMetadata() => Metadata;


  private void SetData_Record(IEnumerable<Record> data, System.Action close) => (this as A.IRuntime).RegisterData(data, "Record", close);

  [MetadataAttribute(typeof(EffectivePermissions), "Parameters", true)]
  public class Parameters: Ragtime.Data.Parameters
  {
    private string ΞObjectName;
    private string ΞObjectCaption;
    private System.Guid ΞActionId;
    private string ΞActionCaption;
    private bool ΞShowEnabled;
    private bool ΞShowDisabled;

    public static Ragtime.Metadata.Parameter.Collection Metadata
    {
      get => (Ragtime.Metadata.Parameter.Collection)EffectivePermissions.Metadata.AllParameters;
    }
    public string ObjectName
    {
      get
      {
        Requested.Add(ObjectNameMetadata);
        return ΞObjectName;
      }
        
      set
      {
        ΞObjectName = value;
      }
    }

    public static Ragtime.Metadata.Parameter ObjectNameMetadata
    {
      get => Metadata.Get("ObjectName");
    }


    public string ObjectCaption
    {
      get
      {
        Requested.Add(ObjectCaptionMetadata);
        return ΞObjectCaption;
      }
        
      set
      {
        ΞObjectCaption = value;
      }
    }

    public static Ragtime.Metadata.Parameter ObjectCaptionMetadata
    {
      get => Metadata.Get("ObjectCaption");
    }


    public System.Guid ActionId
    {
      get
      {
        Requested.Add(ActionIdMetadata);
        return ΞActionId;
      }
        
      set
      {
        ΞActionId = value;
      }
    }

    public static Ragtime.Metadata.Parameter ActionIdMetadata
    {
      get => Metadata.Get("ActionId");
    }


    public string ActionCaption
    {
      get
      {
        Requested.Add(ActionCaptionMetadata);
        return ΞActionCaption;
      }
        
      set
      {
        ΞActionCaption = value;
      }
    }

    public static Ragtime.Metadata.Parameter ActionCaptionMetadata
    {
      get => Metadata.Get("ActionCaption");
    }


    public bool ShowEnabled
    {
      get
      {
        Requested.Add(ShowEnabledMetadata);
        return ΞShowEnabled;
      }
        
      set
      {
        ΞShowEnabled = value;
      }
    }

    public static Ragtime.Metadata.Parameter ShowEnabledMetadata
    {
      get => Metadata.Get("ShowEnabled");
    }


    public bool ShowDisabled
    {
      get
      {
        Requested.Add(ShowDisabledMetadata);
        return ΞShowDisabled;
      }
        
      set
      {
        ΞShowDisabled = value;
      }
    }

    public static Ragtime.Metadata.Parameter ShowDisabledMetadata
    {
      get => Metadata.Get("ShowDisabled");
    }



    public override void Complete()
    {
    }

    public override void Validate()
    {
       ValidateRequired(Metadata);
    }

    public Ragtime.TableViewer.TableFilter GetFilter<T>()
    {
       return this.GetFilter<T>(Metadata);
    }
  }

  [MetadataAttribute(typeof(EffectivePermissions), "DataSources", true)]
  private class DataSources
  {
  }

  public EffectivePermissions(Parameters parameters) : base(Metadata, Template, parameters ?? new Parameters())
  {
  }

  public Parameters GetParameters()
  {
    return  GetParameters(true) as Parameters;
  }

  public static Ragtime.Runtime.Resource Template = new Ragtime.Runtime.Resource(@"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\Reports\EffectivePermissions.frx");

  bool A.IRuntime.Prepare(FastReport.Report report)
  {
    A.IRuntime self = this;

    self.BeginPrepare(report);
    
    try
    {
      var parameters = self.PrepareParameters(report);
      DoPrepare(report);
      self.PrepareParameters(report);
      self.RegisterData(report);
      self.PrepareReport(report);

      return true;
    }
    finally
    {
      self.EndPrepare(report);
    }
  }


  private void DoPrepare(FastReport.Report report)
  {
     var action = new Action(GetParameters().ActionId, GetParameters().ActionCaption, null);

     var records = new List<Record>();
     var guards = Guards.All.Where(guard => guard.GetObjects().Count(a => a.FullName == GetParameters().ObjectName) > 0).ToArray();

     foreach (var user in User.Records().ToArray())
          records.AddRange(GetRecords(Principal.FromUser(user)));

     foreach (var role in Role.Records().ToArray())
          records.AddRange(GetRecords(Principal.FromRole(role)));

     GetParameters().ActionCaption = action.Caption;

     IEnumerable<Record> GetRecords(Principal principal)
     {
          var recordBuf = new Dictionary<bool, Record>();

        foreach (var guard in guards)
        {
               var record = new Record
               {
                    Enabled = guard.GetPermission(principal, action),
                    Name = principal.Presentation
               };
          
               if (principal.User.Ref != Guid.Empty)
               {
                    record.IsUser = true;
                    record.Roles = Utils.Join(principal.Roles.OrderBy(a => a.Presentation).Select(a => a.Presentation), ", ");
               }
               
               recordBuf[record.Enabled] = record;
        }

          return recordBuf.Values;
     }

     SetData_Record(records.OrderBy(a => a.Name), null);
  }

  [MetadataAttribute(typeof(EffectivePermissions), "Records[Record]", false)]
  [GeneratedCode("Ragtime", "0"), MetadataLocationAttribute("Ragtime", "Ragtime.Security.Reports.EffectivePermissions", "Ragtime.Security.Reports.EffectivePermissions", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\Reports\EffectivePermissions.metadata")]
#region MetaSharp 
  [MetadataItemAttribute(typeof(EffectivePermissions), "17c62c65-6129-8225-151b-90704e2a540e", @"Records[Record]")]
  [Table(Name = "Record", IsColumnAttributeRequired = true)]
#endregion
  public class Record
  {

  public static Ragtime.Metadata.DataClass Metadata
  {
    get => (Ragtime.Metadata.DataClass)EffectivePermissions.Metadata.Records.Get("Record");
  }
    public Ragtime.Metadata.DataClass GetMetadata() => Metadata;
 #if NET45
    [Column]
#else
    [Column(Name = "IsUser", CanBeNull = false, DataType = DataType.Boolean)]
#endif
    [ColumnDeclaration(Name = "IsUser", DataType = LinqToDB.DataType.Boolean)]
    public bool IsUser
    {
        get 
        {
            return ΞIsUser; 
        }

        set
        {
            ΞIsUser = value;
        }
    }

    public static Ragtime.Metadata.Field IsUserMetadata
    {
        get => Metadata.Fields.Get("IsUser");
    }


#if NET45
    [Column]
#else
    [Column(Name = "Enabled", CanBeNull = false, DataType = DataType.Boolean)]
#endif
    [ColumnDeclaration(Name = "Enabled", DataType = LinqToDB.DataType.Boolean)]
    public bool Enabled
    {
        get 
        {
            return ΞEnabled; 
        }

        set
        {
            ΞEnabled = value;
        }
    }

    public static Ragtime.Metadata.Field EnabledMetadata
    {
        get => Metadata.Fields.Get("Enabled");
    }


#if NET45
    [Column]
#else
    [Column(Name = "Name", CanBeNull = true, DataType = DataType.NVarChar)]
#endif
    [ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 30)]
    public string Name
    {
        get 
        {
            return ΞName; 
        }

        set
        {
            ΞName = value;
        }
    }

    public static Ragtime.Metadata.Field NameMetadata
    {
        get => Metadata.Fields.Get("Name");
    }


#if NET45
    [Column]
#else
    [Column(Name = "Roles", CanBeNull = true, DataType = DataType.NVarChar)]
#endif
    [ColumnDeclaration(Name = "Roles", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 30)]
    public string Roles
    {
        get 
        {
            return ΞRoles; 
        }

        set
        {
            ΞRoles = value;
        }
    }

    public static Ragtime.Metadata.Field RolesMetadata
    {
        get => Metadata.Fields.Get("Roles");
    }


    public static ITable<EffectivePermissions.Record> Table() => Database.GetTable<EffectivePermissions.Record>();

    public static ITable<T> Table<T>() where T : EffectivePermissions.Record => Database.GetTable<T>();

    public static ITable<EffectivePermissions.Record> Table(bool withCalculatedFields) => Database.GetTable<EffectivePermissions.Record>();

  private bool ΞIsUser;
  private bool ΞEnabled;
  private string ΞName;
  private string ΞRoles;

#pragma warning restore 627, 1591
/*** End of MetaSharp block ***/
  }
}
}
