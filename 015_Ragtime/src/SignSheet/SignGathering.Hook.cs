using System.Linq;
using System.Reflection;
using Ragtime.RefObject;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// What the generated ExecuteTransition of a state model with UseSignGathering does, for every other document:
	/// a transition that names a gathering (Transition.SignGathering, e.g. one added by a state model extension)
	/// starts that gathering's sheet for the document, through the document type's OnTransition event.
	/// </summary>
	static class SignGatheringHook
	{
		[Runtime.Init]
		static void Initialize()
		{
			foreach (var type in Metadata.Cataloque.GetItems<Metadata.RefObject>().Where(_ => _.HasStateModel && !_.StateModel.UseSignGathering).Select(_ => _.EntityType).Where(_ => _ != null))
				typeof(SignGatheringHook).GetMethod(nameof(Hook), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type).Invoke(null, null);
		}

		static void Hook<T>() where T : class
		{
			if (typeof(T).GetField("OnTransition")?.GetValue(null) is Event<TransitionEventHandler<T>> onTransition)
				onTransition.Add((entity, transition) =>
				{
					if (!string.IsNullOrEmpty(transition.SignGathering))
						SignGathering.Start(transition.SignGathering, (IRefObject)entity);
				}, "SignGathering");
		}
	}
}
