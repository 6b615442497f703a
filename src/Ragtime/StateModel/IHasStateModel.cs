/*
 * State model support: an int _State, the model's metadata, ExecuteTransition by name with an
 * optional comment, a permission flag and a transition filter, and handling of failed transitions.
 */
using System;

namespace Ragtime.StateModel
{
	public interface IHasStateModel
	{
		Guid Ref { get; }
		int _State { get; set; }
		Ragtime.Metadata.StateModel GetStateModel();

		void ExecuteTransition(string name, string comment = null, bool checkPermissions = false, Func<Ragtime.Metadata.Transition, bool> checkTransition = null);
		void ProcessFailedTransition(TransitionFailedException error);
  }

}
