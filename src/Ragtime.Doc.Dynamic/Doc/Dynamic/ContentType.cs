using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System;
using LinqToDB;
using LinqToDB.Data;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Search;
#pragma warning disable 1591
// ReSharper disable once CheckNamespace
namespace Ragtime.Doc.Dynamic
{
	[GeneratedCode("Ragtime", "0")]
	[global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACn3P3UrDMBQH8FcJuW+brXU6aDv2YcGLDhHR69hmpbCko2tlu/MD38AX0CcYaFVm173C6ZP4CqZliMPiRQI5+ed3cr4+t2ZvwafomsXzMBIWbqkEIya8yA9FYOE0mShHuGebxyLl6MSXAXLYOeg7RCF621EMZ9BR+sagpRAy7PZ1Qgak62A0ppzNZ9RjFj6jQRJypo4iTx0tBeWhh22zCtjDSCRMJOfLGTO1umLKlA3P8AFbVN5CAa+QlTfwJgu5PL1AYWpVpP6Py/gVi+teFh5HgmE0pLOkngOe/jzOEGzkVt7DGlbwLtcGCowu6DSV7+XYWgMrmy1+s48SWksihww25R26jGL/x2g3G6f+5D+ivt4JerPghsJ3qaABi/dmLB+kkcMK7QV2llFbWoXZ3+TMW5fpAQAA", true)]
	[MetadataLocation("Ragtime.Doc.Dynamic", "Ragtime.Doc.Dynamic.ContentType", "Ragtime.Doc.Dynamic.ContentType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Doc\\Ragtime.Doc.Dynamic\\Src\\ContentType.metadata")]
	[MetadataItem(typeof(ContentType), "10765af0-032f-4fb6-a4b1-00c9a300b09f", "")]
	public enum ContentType {
		/// <summary>
		/// None
		/// </summary>
		None = 0,
		/// <summary>
		/// Docx
		/// </summary>
		Docx = 2,
		/// <summary>
		/// Pdf
		/// </summary>
		Pdf = 3,
		/// <summary>
		/// MindManager
		/// </summary>
		MindManager = 4,
	}
	
	[GeneratedCode("Ragtime", "0")]
	public static class ContentTypeMetadata
	{
		public static Ragtime.Metadata.Enum Get()
			=> Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(Guid.Parse("10765af0-032f-4fb6-a4b1-00c9a300b09f"), true);
		
		public static Ragtime.Metadata.EnumMember GetMember(Int32 value)
			=> Get().Members.Get(value);
		
		public static Ragtime.Metadata.EnumMember GetMember(Ragtime.Doc.Dynamic.ContentType value)
			=> Get().Members.Get((Int32)value);
	}
	
}
