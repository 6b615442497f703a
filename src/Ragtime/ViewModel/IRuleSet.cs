/*
 * Field state rule set: ForEach visits FieldState items, and ReadOnly and
 * TurnRecommendedIntoRequired act on the set.
 */
using System;
using System.Diagnostics.Contracts;

namespace Ragtime.ViewModel
{
	public interface IRuleSet
	{
		void ForEach(Action<FieldState> action);
		void ReadOnly();
		void TurnRecommendedIntoRequired();
	}
}
