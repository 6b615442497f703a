using System.Xml;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using Icon = Ragtime.Metadata.Design.Icon;

	#region Serializer

	// Переход
	public partial class Transition
	{

		// Сериализатор в xml-описание
		public class Serializer : ISerializer<Transition>
		{
			// Сериализовать
			public void Serialize(string name, Transition value, XmlWriter w)
			{
				// Attributes have to be written before any child element, as XmlWriter expects.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(Transition value, XmlWriter w)
			{
				// "Устойчивый идентификатор"
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));

				// "Имя перехода"
				if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);

				// "Имя обратного перехода"
				if (value[_ => _.BackName].Explicit) w.WriteAttributeString("BackName", value.BackName);

				// "Из какого состояния (имя)"
				if (value[_ => _.From].Explicit) w.WriteAttributeString("From", value.From);

				// "В какое состояние (имя)"
				if (value[_ => _.To].Explicit) w.WriteAttributeString("To", value.To);

				// "Для внутренних целей прикладного программиста"
				if (value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));

				// "Это пользовательский переход?"
				if (value[_ => _.IsUser].Explicit) w.WriteAttributeString("IsUser", XmlConvert.ToString(value.IsUser));

				// "Имя перехода, для которого надо начать сбор подписей. Если указан, то этот переход инициирует сбор подписей."
				if (value[_ => _.SignGathering].Explicit) w.WriteAttributeString("SignGathering", value.SignGathering);
			}

			/// <summary>
			/// Child elements are written every time, even when they hold nothing explicit.
			/// </summary>
			protected void SerializeElements(Transition value, XmlWriter w)
			{
				// UI
				new TransitionUi.Serializer().Serialize("Ui", value.Ui, w);

				// UI
				new TransitionUi.Serializer().Serialize("BackUi", value.BackUi, w);

				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
			}

		}
		#endregion Serializer
	}
}
