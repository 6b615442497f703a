/*
 * Resolves the dashboard's catalogue entry by type on every access of Metadata; GetMetadata hands
 * the same object to instance callers such as IReferencable.TypeId.
 */
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Data;

/* Метаданные для класса Ragtime.Dashboard.Dashboard */
#pragma warning disable 618
namespace Ragtime.Dashboard
{
	public partial class Dashboard : Ragtime.RefObject.IRefObject
	{
		public static Ragtime.Metadata.RefObject Metadata {
		    get 
		    {
		    	return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Ragtime.Dashboard.Dashboard), true); 
		    }
		}

		public Ragtime.Metadata.RefObject GetMetadata()
		{
			return Metadata;
		}
	}

}
#pragma warning restore 618
