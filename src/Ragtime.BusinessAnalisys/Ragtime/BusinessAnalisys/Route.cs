using System;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Dev;
using Ragtime.Presentation;

namespace Ragtime.BusinessAnalisys
{


    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Route","Ragtime.BusinessAnalisys.Route", @"C:\Work\Ragtime\Ragtime.PG\Main\BusinessAnalisys\Ragtime.BusinessAnalisys\Src\Flow\Route.metadata")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAAClWPTQrCMBBGrxJmn1bbii6aSvoTcONCvEBoRwm0iXRSsWdz4ZG8grWK4Gbge98bmHneH+n21rXsij0ZZwUsgwUwtLVrjD0LGPyJb2CbpaX2umg1Eds1AioZVZEq11zKasUTVUiex7LkSsllEuVVvonXwPa6Q7roGgUc9NmbDoN8IGORSFrdGhrpI029GzxCliqDbfNlpauP4wUPeAI2jaOb0dCh9cDCf3dnyWtb4zsBe68JIN9PP8xq+Ds/ewFV9zcw8wAAAA==", true)]
    [Ragtime.Metadata.MetadataItemAttribute(typeof(Ragtime.BusinessAnalisys.Route), "ea2e2fd7-aae5-4fca-b3ad-ffa142beb837", "")]
    [LinqToDB.Mapping.TableAttribute("Route",IsColumnAttributeRequired=true)]
    public partial class Route : IDocInstance
    {
        internal DocInstanceKey Key => new DocInstanceKey(this);
        public static Ragtime.Metadata.DataClass Metadata
        {
            get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.DataClass>(typeof(Route), true); }
        }
        public Ragtime.Metadata.DataClass GetMetadata()
        {
            return Metadata;
        }
        

        private System.Guid ΞDocTypeRef;

        [LinqToDB.Mapping.ColumnAttribute("DocTypeRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclarationAttribute(Name="DocTypeRef", DataType=LinqToDB.DataType.Guid)]
        public System.Guid DocTypeRef
        {
            get { return this.ΞDocTypeRef; }
            set
            { this.ΞDocTypeRef = value; }
        }

        public static Ragtime.Metadata.Field DocTypeRefMetadata
        {
            get { return Metadata.Fields.Get("DocTypeRef"); }
        }

        
  


        private Ragtime.BusinessAnalisys.Document ΞDocType;

        [LinqToDB.Mapping.AssociationAttribute(ThisKey = "DocTypeRef", OtherKey = "Ref", CanBeNull = true)]
        public Ragtime.BusinessAnalisys.Document DocType
        {
            get { return CodeHelper.GetCached(DocTypeRef, ref this.ΞDocType);}
            set { CodeHelper.SetCached(ref this.ΞDocType, value, a => DocTypeRef = a); }
        }

        public string DocTypePresentation {
            get { return Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), DocTypeRef, null); }
        }


        

        private string ΞInstanceName;

        [LinqToDB.Mapping.ColumnAttribute("InstanceName", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
        [Ragtime.Data.ColumnDeclarationAttribute(Name="InstanceName", DataType=LinqToDB.DataType.NVarChar , Length=30, Null=true)]
        public string InstanceName
        {
            get { return this.ΞInstanceName; }
            set
            { this.ΞInstanceName = value; }
        }

        public static Ragtime.Metadata.Field InstanceNameMetadata
        {
            get { return Metadata.Fields.Get("InstanceName"); }
        }
    }
}
