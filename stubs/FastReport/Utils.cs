// Stand-in for FastReport (see Report.cs): settings and registered functions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FastReport.Utils
{
	public static class RegisteredObjects
	{
		static readonly Dictionary<string, MethodInfo> _Functions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Makes a static method callable by name from report expressions.
		/// </summary>
		public static void AddFunction(MethodInfo method, string category)
		{
			if (method == null) throw new ArgumentNullException(nameof(method));
			lock (_Functions) _Functions[method.Name] = method;
		}

		internal static MethodInfo FindFunction(string name)
		{
			lock (_Functions) return _Functions.TryGetValue(name, out var method) ? method : null;
		}
	}

	public class ReportSettings
	{
		public bool ShowProgress { get; set; } = true;
	}

	public static class Config
	{
		public static bool WebMode { get; set; }
		public static ReportSettings ReportSettings { get; } = new ReportSettings();
	}
}
