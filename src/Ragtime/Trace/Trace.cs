/*
 * Records trace events into rolling LiteDB files in a "Trace" folder under the application's
 * private directory, and can also collect them per logical call flow. Add hands each record to a
 * background writer through a blocking queue and also to the flow-local bag, if one is set.
 * Checkpoint closes the current queue, waits for the writer, closes the database and, when asked
 * to continue, opens a new timestamped file with a fresh queue and writer. Start must run first,
 * and trace files older than fourteen days are deleted in the background. Record carries the BSON
 * and linq2db mappings plus a compact binary format for shipping batches of records.
 */
using LinqToDB;
using LinqToDB.Mapping;
using LiteDB;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace Ragtime.Trace
{
	public class Config
	{
		public const string Section = "ragtime:trace";
		
		public bool Enabled { get; set; }
	}
	
	/// <summary>
	/// With IsColumnAttributeRequired only members marked [Column] go to the linq2db table, so Id,
	/// Source and the Type wrapper stay out of it.
	/// </summary>
	[Table("Ragtime_Trace", IsColumnAttributeRequired = true)]
	public class Record
	{
		/// <summary>
		/// The source attribute is not stored and is null for records read back from storage or
		/// built with the public constructor.
		/// </summary>
		[BsonIgnore]
		public readonly TraceAttribute Source;

		[BsonId]
		public ObjectId Id { get; set; }

		[Column]
		public long N { get; set; }

		[Column(DataType = LinqToDB.DataType.DateTime2)]
		public DateTime Time { get; set; }
		
		/// <summary>
		/// Type is stored as text in _Type; text that no longer matches a RecordType value,
		/// ignoring case, reads back as None instead of failing.
		/// </summary>
		[BsonIgnore]
		public RecordType Type { get { return System.Enum.TryParse(_Type, true, out RecordType val) ? val : RecordType.None; } set { _Type = value.ToString(); }  }
		
		[BsonField("Type"), Column("Type")]
		public string _Type { get; set; }

		[Column]
		public int ProcessId { get; set; }

		[Column]
		public long CallId { get; set; }

		[Column(Length = 100)]
		public string ClassName { get; set; }

		[Column(Length = 100)]
		public string MethodName { get; set; }

		[Column(Length = 200)]
		public string Text { get; set; }

		[Column(DataType = LinqToDB.DataType.NVarChar, Length = int.MaxValue)]
		public string LongText { get; set; }

		/// <summary>
		/// null для обычных исключений и переносится в базу только 
		/// для целей локальной ассоциации с конкретными записями журнала (через LINQ)
		/// </summary>
		[Column(Length = 50)]
		public string Code { get; set; }
		
		public Record() { }
		
		internal Record(RecordType recordType, TraceAttribute source)
		{
			this.Source = source;
			this.Id = ObjectId.NewObjectId();
			this.Time = DateTime.UtcNow;
			this.Type = recordType;
			// The constructor needs a Source with a Method, and for exception records an Exception
			// as well, or it throws.
			this.ClassName = this.Source.Method.DeclaringType.FullName;
			this.MethodName = this.Source.Method.Name;

			if(recordType == RecordType.Exception)
			{
				this.Text = this.Source.Exception.Message;
				this.LongText = this.Source.Exception.ToString();

				// For OperationError the error id goes into Code and its own Text replaces the
				// message, while LongText keeps the full exception text.
				if(this.Source.Exception is OperationError operationError)
				{
					this.Code = operationError.ErrorId;
					this.Text = operationError.Text;
				}
			}
		}

		
		public static byte[] Serialize(IReadOnlyCollection<Record> records)
		{
			if(records == null)
				return null;
			
			using(var ms = new MemoryStream())
			{
				using(var writer = new BinaryWriter(ms))
				{
					// Layout is an Int32 count followed by, per record, an Int32 byte length and
					// that many BSON bytes; Deserialize reads the same layout.
					writer.Write(records.Count);
					
					foreach(var item in records)
					{
						var bson = LiteDB.BsonSerializer.Serialize( LiteDB.BsonMapper.Global.ToDocument(item) );
						
						writer.Write(bson.Length);
						writer.Write(bson);
					}
				}
				
				return ms.ToArray();
			}
		}

		public static List<Record> Deserialize(byte[] data)
		{
			if(data == null)
				return null;
			
			using(var ms = new MemoryStream(data))
			{
				using(var reader = new BinaryReader(ms))
				{
					int itemCount = reader.ReadInt32();
					var res = new List<Record>(itemCount);

					for(int i=0; i < itemCount; i++)
					{
						var bLen = reader.ReadInt32();
						// ReadBytes returns fewer bytes if the data ends early, so truncated input
						// fails during BSON parsing rather than here.
						var bson = LiteDB.BsonSerializer.Deserialize(reader.ReadBytes(bLen), false);
						
						res.Add(
							LiteDB.BsonMapper.Global.ToObject<Record>(bson));
					}
					
					return res;
				}
			}
		}
	}
	
	
	public static class Service
	{
		static DirectoryInfo _Directory;
		static LiteDatabase _Database;
		static string _DatabaseFilePath;
		static bool _Enabled;
		static BlockingCollection<Record> _Queue;
		/// <summary>
		/// AsyncLocal makes the bag follow the current async flow: code started after StartLocal
		/// from this flow sees it, while other flows do not.
		/// </summary>
		static AsyncLocal<ConcurrentBag<Record>> _Local = new AsyncLocal<ConcurrentBag<Record>>();
		static Task _Writer;
		

		/// <summary>
		/// true если допустимо вызвать Add()
		/// </summary>
		public static bool CanAdd => _Queue != null || _Local.Value != null;
		
		
		public static void Start(string appPrivateDirectory, Config config)
		{
			// A missing config means tracing to files is off; the directory is still created and
			// purged, and local tracing still works.
			_Enabled = config?.Enabled ?? false;
			_Directory = new DirectoryInfo(Path.Combine(appPrivateDirectory, "Trace"));
			_Directory.Create();
			Purge();
			
			if(_Enabled)
				Checkpoint(true);
			
			if(_Enabled)
			{
				// An unhandled exception is recorded and then flushed with Checkpoint(false),
				// which waits for the writer so the record reaches disk before the process ends.
				AppDomain.CurrentDomain.UnhandledException += delegate(object s, UnhandledExceptionEventArgs e)
				{
					var record = new Record
					{
						Id = ObjectId.NewObjectId(),
						Time = DateTime.UtcNow,
						Type = RecordType.Exception,
						ClassName = "*",
						MethodName = "(UnhandledException)",
						Text = e?.ExceptionObject?.GetType().FullName,
						LongText = e?.ExceptionObject?.ToString(),
						ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id,
					};
					
					Add(record);
					Checkpoint(false);
				};
			}
		}
		
		
		/// <summary>
		/// Начинает локальное трассирование вызовов (см. TraceAttribute)
		/// для текущего логического потока выполнения.
		/// </summary>
		public static ConcurrentBag<Record> StartLocal()
		{
			// Each call replaces the bag for the current flow, so records gathered in an earlier
			// bag are no longer added to.
			_Local.Value = new ConcurrentBag<Record>();
			return _Local.Value;
		}
		
		
		public static void StopLocal()
		{
			_Local.Value = null;
		}
		
		
		public static void Stop()
		{
			Checkpoint(false);
		}
		
		
		public static void Add(Record record)
		{
			if(record == null)
				return;
			
			try
			{
				// A Checkpoint on another thread may complete the queue between reading _Queue and
				// adding; the resulting InvalidOperationException is ignored and that record
				// misses the file trace.
				_Queue?.Add(record);
			}
			catch(InvalidOperationException)
			{}
			_Local.Value?.Add(record);
		}
		
		
		public static IEnumerable<string> GetFileNames()
		{
			if(_Directory == null)
				return Enumerable.Empty<string>();
			
			// Rotating first closes the file in use so every listed file is complete; with tracing
			// enabled a new, empty file is opened and excluded below.
			Checkpoint(_Enabled);
			
			return _Directory.GetFiles()
				.Where(file => !Utils.Eq(file.FullName, _DatabaseFilePath))
				.Select(file => file.Name);
		}
		
		public static async Task GetFile(string name, Stream target)
		{
			if(_Directory != null)
			{
				// Both paths are made absolute, and the base ends with a separator, so a name like
				// "..\x" resolves outside and fails the prefix test; such names copy nothing.
				var basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(_Directory.FullName)) + Path.DirectorySeparatorChar;
				var filePath = Path.GetFullPath(Path.Combine(basePath, name));
				
				if( filePath.StartsWith(basePath, StringComparison.Ordinal) && File.Exists(filePath) )
				{
					using(var source = File.OpenRead(filePath))
					{
						await source.CopyToAsync(target);
					}
				}
			}
		}
		
		public static ILiteCollection<Record> GetCollection(LiteDatabase db)
		{
			return db.GetCollection<Record>("Ragtime_Trace__Records");
		}
		
		static void Purge()
		{
			if(_Directory == null)
				return;
			
			Task.Run(() =>
			{
				var now = DateTime.UtcNow;
				
				foreach(var file in _Directory.GetFiles())
				{
					// Age is measured from the last write, so a file is removed once it has gone
					// fourteen days without changes; failed deletions, such as for a file in use,
					// are skipped.
					if(now - file.LastWriteTimeUtc > TimeSpan.FromDays(14D))
					{
						try
						{
							file.Delete();
						}
						catch
						{}
					}
				}
			});
		}
		
		
		static void Checkpoint(bool @continue)
		{
			var newQueue = @continue ? new BlockingCollection<Record>() : null;
			// Swapping atomically means new Add calls go to the new queue, or nowhere when
			// stopping, before the old queue is closed.
			var oldQueue = Interlocked.Exchange(ref _Queue, newQueue);

			// Completing the old queue ends the writer's consuming loop once the queue is drained,
			// which lets the Wait below return.
			oldQueue?.CompleteAdding();
			
			if(_Writer != null)
			{
				_Writer.Wait();
				_Writer = null;
			}
			
			if(_Database != null)
			{
				// The database is disposed only after the writer finished, so no insert targets a
				// closed file.
				_Database.Dispose();
				_Database = null;
			}
			
			if(@continue)
			{
				_DatabaseFilePath = GetDbFilePath();
				_Database = new LiteDatabase(_DatabaseFilePath);
				var collection = GetCollection(_Database);

				// The writer captures newQueue and collection, not the static fields, so a later
				// Checkpoint cannot redirect it mid-run.
				_Writer = Task.Run( () =>
				{
					// The writer drains the queue created by this checkpoint, whatever _Queue
					// holds by the time it starts.
					foreach(var record in newQueue.GetConsumingEnumerable())
					{
						collection.Insert(record);
					}
				});
			}
			
			Purge();
		}
		
		/// <summary>
		/// The name uses the UTC tick count, so files sort by creation time and two checkpoints in
		/// the same tick would share a name.
		/// </summary>
		static string GetDbFilePath() => Path.Combine(_Directory.FullName, string.Format("Trace.{0}.db", DateTime.UtcNow.Ticks));
	}
}
