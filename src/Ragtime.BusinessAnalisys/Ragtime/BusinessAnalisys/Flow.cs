using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Client;
using Newtonsoft.Json;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata.Metadata("H4sIAAAAAAAACn2Tz27TQBDGX2W159pxkzgNkp2KJkT4QlCSnhCKtvYmWuTYkXdNG04QqeXYJwAET1BVRARKk1cYPwmvwPhfCQnisuud/ebb38zIv+421vHF1CeveSRFGNj0UDco4YEbeiKY2DRWY61Jj1tWn497Z6+4q4jj2bTaqNYazXpD6x7Vmlq986SrPTpsVrV6rd1pm0dG26ydUPKMTbmcMZfbtM8mSky5fhJLEXApHwfMF3Iuc5FNu354TlvWqSBtNlMZCXyCdbKANfygZfC5H0fM376CFSWVltUJ3RZ8ThbJW1jCHV6+x6sbAve4JO+SS4z+hKVVSXXWgLtxJNScdIRkZz7HelQU88xooMKITXhBVVCPdqlHGW6q7wrue4W6N+MRSzGxV5TgUwj6ETawRKqb5ApWyfUBgVuSHhEHAZNLgltWCgbX8D0jRtw1fEX5AtGvU/6yLkyhBN2H4dZrRUR3ZO884NFWMdtwjkfJcD7DL6kiHC0lRan6QLzBqGnspaQrJadC/zOSD0j+DW5xvYcVLP9vWTXNPc8h6nc8v6DTpnRKG5trdhL7YazyzKfC8zgm5mU+PIl7Oskx8yWGc7cs6cXLPbNR4eYEikc409Isz/p3NXXDyFvkBB6/KLuKocxY/j3+g7TdqK08/Dat3/NVr6hrAwAA", true)]
	[Metadata.MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Flow", "Ragtime.BusinessAnalisys.Flow", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Flow\\Flow.metadata")]
	[Metadata.MetadataItem(typeof(Flow), "26236846-f738-4def-9182-43cdc570c53b", "")]
	[Table("Ragtime_BusinessAnalisys_Flow", IsColumnAttributeRequired = true)]
	public partial class Flow : IElement, _IElement, ISupportsDataFlow
	{
		#region IElement implementation

		ElementType IElement.Type { get { return ElementType.Flow; } }

		private IElement _Container;

		IElement _IElement.Container { get { return _Container; } set { _Container = value; } }
		IElement IElement.Container { get { return _Container; } }

		public IElement From;

		public IElement To;

		public string _Type { get; set; }

		public string Key { get; set; }

		public List<Flow> InFlows { get; set; }

		public List<Flow> OutFlows { get; set; }

		private IReadOnlyList<IDocAction> _DocActions;

		IReadOnlyList<IDocAction> ISupportsDataFlow.DocActions
		{
			get { return Utils.Cached(ref _DocActions, () => DocAction.GetList(Ref)); }
		}

		public Role Role { get; set; }

		internal DataFlow DataFlow { get; set; }

		DataFlow _IElement.DataFlow
		{
			set { DataFlow = value; }
		}

		public IReadOnlyList<IDocState> InData => DataFlow?.GetInData(this) ?? new IDocState[0];

		public IReadOnlyList<IDocState> ResultData => DataFlow?.GetResultData(this) ?? new IDocState[0];

		public IReadOnlyList<IDocState> OutData => DataFlow?.GetOutData(this) ?? new IDocState[0];

		#endregion

		[Ragtime.Client.Ui]
		public static Flow TryGet(Guid operationRef, string id, string name)
		{
			var result = Records().Where(_ => _.OperationRef == operationRef && _.Id == id).FirstOrDefault();

			if (result == null)
			{
				result = new Flow { Ref = DbId.New(), OperationRef = operationRef, Id = id, Name = name };
				result.Write();
			}

			result.Name = name;
			return result;
		}

		[Ragtime.Client.Ui]
		private static Route[] GetRouteCandidates(Guid ownerRef, string elementId)
		{
			var contour = BusinessProcess.GetTerminals(ownerRef);

			var el = contour.FirstOrDefault(e => e.Id == elementId) as Flow;
			if (el == null)
				return new Route[0];

			var from = el.From as ISupportsDataFlow;
			if (from != null)
				return from.OutData.Select(a => new Route { 
					DocTypeRef = a.DocType.Ref, 
					InstanceName = a.InstanceName 
				}).ToArray();
			else
				return new Route[0];
		}
	}
}
