/*
 * Creation and modification user and time stamps, plus GetLog, which takes an optional op string
 * (null by default) and returns Log records.
 */
using System;

namespace Ragtime.RefObject
{
	public interface IHasHistory
	{
		Guid CreateUserRef { get; set; }
		DateTimeOffset CreateDate { get; set; }
		Guid ModifyUserRef { get; set; }
		DateTimeOffset ModifyDate { get; set; }
		Ragtime.Log[] GetLog(string op = null);
	}
}
