/*
 * Delegates for user login, with a remember flag and an expiration, and for logout.
 */
using System;

namespace Ragtime.Security
{
	public delegate void UserLoginEvent(Principal principal, bool remember, TimeSpan expiration);
	public delegate void UserLogoutEvent(Principal principal);
}
