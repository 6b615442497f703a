/*
 * Gives a record an identity, cuts Presentation and LookupText to their column lengths, sets a
 * fresh security label, then runs the OnApplyRules subscribers.
 */
using System;
using Ragtime;
using Ragtime.RefObject;

namespace RefBooks
{
	public partial class ref_cmn_OKEI
	{
		public void ApplyRules()
		{
			if (NullOrEmpty.IsNullOrEmpty(Ref))
				Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 50)
				Presentation = Presentation.Substring(0, 50);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			LabelThumbprint = Guard.CreateLabel(this);
			OnApplyRules.Delegate?.Invoke(this);
		}
	}
}
