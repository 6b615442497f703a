/*
 * GetDataHandler starts a port instance, serializes the requested fields of its queryable data,
 * with the caller's current hash counts, into a gzip-compressed non-durable Blob, and returns the
 * blob's Id. The instance is closed in a finally block whether serialization succeeds or fails.
 */
using System;
using System.Linq;
using Ragtime.Data;
using Ragtime.Metadata;

namespace Ragtime.DataPort.Excel
{
	public class GetDataArgs<P>
	{
		public P Parameters;
		public string[] Fields;
		public bool ServiceFields;

		/// <summary>
		/// Hash and count pairs the caller already holds; they become the serializer's Master.
		/// </summary>
		public DataItem[] Current;
		public class DataItem
		{
			public Guid Hash;
			public int Count;
		}
	}

	public class GetDataHandler<R, P, I> where R : class where P : Parameters where I : Instance<R>
	{
		public Guid Run(GetDataArgs<P> args, I instance)
		{
			var blob = new Blob{Durable = false};
			instance.Start();
			try
			{
				blob.Set(stream =>
				{
					var serializer = new Serializer<R>();
					var fields = Cataloque.GetTableLike(typeof(R), true).Fields;
					foreach(var i in args.Fields)
					{
						// Requested names the catalogue does not know are skipped.
						var field = fields.TryGet(i);
						if(field!=null)
							serializer.AddField(field, args.ServiceFields);
					}
					var agentRef = instance.DataPort.Ui.OwnerRef;
					if(agentRef!=null)
						serializer.AddOwnerField(fields.TryGet(agentRef));

					// ToDictionary throws if two items share a Hash.
					serializer.Master = args.Current.ToDictionary(a => a.Hash, a => a.Count);
					serializer.Data = instance.GetQueryableData();

					using(var deflate = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionLevel.Optimal))
					{
						serializer.Serialize(deflate);
						deflate.Flush();
					}
				});
			}
			finally
			{
				instance.Close();
			}
			return blob.Id;
		}
	}
}
