/*
 * At startup, wires presentation handling for dashboards: a copied record starts with no
 * Presentation, every Complete regenerates it, the generic presentation provider is registered
 * under the type id, and Record.Update runs after each store and each delete.
 */
using Ragtime.RefObject;
using Ragtime;

namespace Ragtime.Dashboard
{
	public partial class Dashboard : IRefObject
	{
		[Ragtime.Runtime.Init]
		static void ΞPresentationInitΞ()
		{
			var typeId = System.Guid.Parse("43a3af7a-2e2d-4714-95d1-69900e1085c6");

			// ПриСозданииНаСервере
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new string[] { "Numerator" });

			// ПередЗаписью
			OnComplete.Add((e) => e.GeneratePresentation(), "Presentation", new string[] { "Numerator" });

			// ОбработкаПредставления
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider); 

			// ПриЗаписи
			AfterStore.Add(e => Record.Update(e), "Presentation", new string[] { "Numerator" });

			// ПриУдалении
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", new string[] { "Numerator" });
		}
	}
}
