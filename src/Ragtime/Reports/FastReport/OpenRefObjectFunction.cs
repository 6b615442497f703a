/*
 * Lets a report hyperlink open an object by reference. OpenRefObject encodes an object name and
 * Guid into the hyperlink, and DoClick turns them into an OpenRefObject click response carrying a
 * type id and the reference.
 */
namespace Ragtime.Reports.FastReport {
	using System;
	using System.Runtime.Serialization;
	using Ragtime.Runtime;

	/// <summary>
	/// Открыть объект по ссылке
	/// типично - любой формат карточки
	/// #open=objectName(guid)
	/// #open=Rm.Contact/C98762D3-D968-4D71-AF2C-E4E942330FB6
	/// </summary>
	public class OpenRefObjectFunction : Function
	{
        [Init]
        static new void Init() => Register<OpenRefObjectFunction>();

        public static string OpenRefObject(string objectName, Guid _ref)
		{
			return HEncode(new HValue { FunctionName = GetName<OpenRefObjectFunction>(), ObjectName = objectName, Ref = _ref });
		}

		public static Ragtime.Reports.FastReport.DataService.ClickResponse DoClick (Ragtime.Reports.FastReport.DataService.Instance instance, global::FastReport.ReportComponentBase component, Ragtime.Reports.FastReport.DataService.RenderOptions renderOptions) {
			var hValue = HDecode<HValue>(component.Hyperlink.Value);
			if (hValue == null) return null;
			// The object name is resolved through the metadata catalogue to a type and then to
			// that type's Guid id, which the client receives instead of the name.
			var t = Ragtime.Metadata.Cataloque.GetType(hValue.ObjectName, true);
			var id = Ragtime.Metadata.Cataloque.GetId(t, true);
            // Ref is passed through unchanged from the decoded hyperlink value.
            return new ClickResponse { Action = DataService.ClickAction.OpenRefObject.ToString(), TypeId = id, Ref = hValue.Ref };
		}


		internal class HValue : FastReport.HValue
		{
			public string ObjectName;
			public Guid Ref;
		}

		[DataContract]
		internal class ClickResponse: DataService.ClickResponse
		{
			[DataMember(Name = "typeId")]
			public Guid TypeId;
			[DataMember(Name = "ref")]
			public Guid Ref;
		}

	}
}
