/*
 * Stores resource files in a LiteDB database, keeping a descriptor record per resource in one
 * collection and the file bytes in the database's file storage. A resource is addressed by unit,
 * class and member joined into one id. The same id, with a prefix, names the stored file. Upsert
 * uploads a file only when it is new or its file date changed. The GetBytes and GetStream methods
 * look the descriptor up first and return null when it is missing.
 */
using LiteDB;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using LinqToDB.Mapping;
using System.Linq.Expressions;

namespace Ragtime.Resource
{
	public class Container
	{
        public readonly LiteDatabase Database;
		

		public Container(LiteDatabase db)
		{
        	this.Database = db;
		}

		
		/// <summary>
		/// Возвращает false если файл соответствующего ресурса был таким же (по дате изменения).
		/// </summary>
		public bool Upsert(string unit, string className, string memberName, string filePath)
		{
			// The id is "unit/className/memberName", for example "Core/Orders/Icon"; the same id
			// keys both the descriptor and, through GetFileId, the stored file.
			var resId = GetResId(unit, className, memberName);
			var doUpload = false;
			var item = Items.FindById(resId);
			
			if(item == null)
				doUpload = true;
			else
			{
				// The date check runs only for known resources; an unknown id is always uploaded
				// without reading the file date.
				var fileDate = Utils.GetFileDate(filePath);
				
				if(fileDate != item.FileDate)
					doUpload = true;
			}
			
			if(doUpload)
			{
				var fi = new FileInfo(filePath);
				
				Items.Upsert(
					new Item
					{
						Id = resId,
						Unit = unit,
						ClassName = className,
						MemberName = memberName,
						FileDate = Utils.GetFileDate(fi),
						FilePath = filePath,
						Length = (int)fi.Length,
					});
        		
				// The descriptor is written before the bytes, so a failed upload leaves a record
				// whose FileDate already matches and a later Upsert will skip the file.
				this.Database.FileStorage.Upload(GetFileId(resId), filePath);
			}
			
			return doUpload;
		}
		
		
		/// <summary>
		/// Unlike the other overload, this one writes unconditionally and trusts the caller's item
		/// for the id, path and length.
		/// </summary>
		public void Upsert(Item item, Stream data)
		{
			Items.Upsert(item);
			this.Database.FileStorage.Upload(GetFileId(item.Id), item.FilePath, data);
		}
		
		
		public IEnumerable<Item> GetList(string unit)
		{
			// The index on Unit is ensured on every call so the lookup below can use it.
			Items.EnsureIndex(_ => _.Unit);
			return Items.Find(_ => _.Unit == unit, 0, int.MaxValue);
		}
		
		public IEnumerable<Item> GetAll()
		{
			return Items.FindAll();
		}


		public Item GetItem(string id)
		{
			return this.Items.FindById(id);
		}

		
		/// <summary>
		/// Возвращает массив с данными ресурса
		/// </summary>
		public byte[] GetBytes(string unit, string className, string memberName)
		{
			return GetBytes( GetResId(unit, className, memberName) );
		}


		public byte[] GetBytes(string resId)
		{
			var item = Items.FindById(resId);
			
			if(item == null)
				return null;
			
			// The stored Length only sets the starting capacity; the stream grows if the file is
			// larger.
			using(var ms = new MemoryStream(item.Length))
			{
				Database.FileStorage.Download(GetFileId(resId), ms);
				ms.Seek(0, SeekOrigin.Begin);
				return ms.ToArray();
			}
		}
		
		
		public Stream GetStream(string unit, string className, string memberName)
		{
			return GetStream( Items.FindById(GetResId(unit, className, memberName)) );
		}
		
		
		public Stream GetStream(string id)
		{
			return GetStream( Items.FindById(id) );
		}
		
		
		public Stream GetStream(Item item)
		{
			if(item == null)
				return null;
			
			// The stream is rewound before it is returned so callers read from the start;
			// disposing it is left to the caller.
			var ms = new MemoryStream(item.Length);
			Database.FileStorage.Download(GetFileId(item.Id), ms);
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}
		
		private string GetResId(string unit, string className, string memberName)
		{
			return unit + "/" + className + "/" + memberName;
		}

		private string GetFileId(string resourceId)
		{
			// "Core/Orders/Icon" becomes the file id "Ragtime_Resources--Core/Orders/Icon".
			return PREFIX + "--" + resourceId;
		}

		private ILiteCollection<Item> Items
		{
			get
			{
				// The collection, named "Ragtime_Resources__Items", is obtained through
				// Utils.Cached and held in ΞItems.
				return Utils.Cached(ref ΞItems, () => this.Database.GetCollection<Item>(PREFIX + "__" + "Items"));
			}
		}
		ILiteCollection<Item> ΞItems;
		
		const string PREFIX = "Ragtime_Resources";
	}
	
	
	/// <summary>
	/// Descriptor of one stored resource; Id is the combined unit/class/member key used as the
	/// LiteDB document id.
	/// </summary>
	public class Item
	{
		[BsonId]
		public string Id { get; set; }
		
		public string Unit { get; set; }

		public string ClassName { get; set; }

		public string MemberName { get; set; }

		public int Length { get; set; }
		
		public string FilePath { get; set; }
		
		/// <summary>
		/// Файл может быть использован только если FileDate такое же как у существующего файла
		/// </summary>
		public Int64 FileDate { get; set; }
	}
}
