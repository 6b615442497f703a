using Ragtime;
using Ragtime.Runtime;
using Ragtime.Data;
using Ragtime.RefObject;
using Ragtime.Security;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;

namespace Ragtime.RefObject
{
	public partial class NumeratorData
	{
	}
}
