using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace Ragtime.Exchange {

	/// <summary>
	/// Runs an action under another account (a FileGate's folders may need one). On Windows the
	/// account is logged on with its credentials and the action runs impersonated; other systems
	/// have no such logon, there the action runs as the current process user.
	/// </summary>
	public class Impersonation {

		public readonly string Domain;
		public readonly string UserName;
		public readonly string Password;

		public Impersonation(string domain, string userName, string password) {
			Domain = domain;
			UserName = userName;
			Password = password;
		}

		public void Run(Action action) {
			if (!OperatingSystem.IsWindows()) {
				action();
				return;
			}

			// NEW_CREDENTIALS: the credentials are used for remote access (network shares), local
			// work stays under the process account.
			if (!LogonUser(UserName, Domain.IsNullOrEmpty() ? "." : Domain, Password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out var token))
				throw new Win32Exception(Marshal.GetLastWin32Error(), $"Не удалось войти под учетной записью {(Domain.IsNullOrEmpty() ? "" : Domain + "\\")}{UserName}");
			using (token)
				WindowsIdentity.RunImpersonated(token, action);
		}

		const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
		const int LOGON32_PROVIDER_WINNT50 = 3;

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out SafeAccessTokenHandle phToken);
	}
}
