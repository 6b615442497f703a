/*
 * Adds to the RoleConfig partial class an empty nested type marked with a service attribute naming
 * RoleConfig.
 */
using System.Linq.Expressions;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using LinqToDB.Mapping;
using Ragtime.Presentation;
using L4p = LinqToDB.LinqExtensions;
using L4d = LinqToDB.DataExtensions;
using Dev = Ragtime.Dev;

namespace Ragtime.Mailing
{
	public partial class RoleConfig
	{
		/// <summary>
		/// The type has no members, so the attribute and its name string are its only content.
		/// </summary>
		[Ragtime.DataService.ServiceAttribute("Ragtime.Mailing.RoleConfig")]
		internal class ΞDataServiceΞ { }
	}
}
