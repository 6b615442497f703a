/*
 * Reads metadata XML and turns it into typed metadata objects, and also offers gzip plus Base64
 * packing of XML bytes and a light header-only parse. XML is read from a file by LoadFile, which a
 * converter registered by SetConverter can replace per path. It can also come from raw bytes. In
 * either case LoadFromXml finds a nested Parser type named after the root element, calls its Parse
 * method, then asks the IBuilder it returns to build the final object. ParseStub and GetStub skip
 * the parsers and read only header values into a MetadataObjectStub.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using System.Security;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.IO.Compression;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Создаёт объекты метаданных и работает с метаданными вообще.
	/// </summary>
	public static class Factory
	{
		/// <summary>
		/// Keys are file paths compared without regard to case, so "A.xml" and "a.xml" share one
		/// converter; the concurrent dictionary allows registration while other threads load.
		/// </summary>
		static ConcurrentDictionary<string, Func<string, XElement>> _Converters = 
			new ConcurrentDictionary<string, Func<string, XElement>>(StringComparer.InvariantCultureIgnoreCase);
		

		/// <summary>
		/// Assigning by indexer replaces any converter already set for the same path instead of
		/// throwing.
		/// </summary>
		public static void SetConverter(string filePath, Func<string, XElement> value) => _Converters[filePath] = value;
		
		
		/// <summary>
		/// A registered converter receives the path and must return the root element itself;
		/// otherwise the file is parsed as plain XML and its root is returned.
		/// </summary>
		public static XElement LoadFile(string filePath)
		{
			if(_Converters.TryGetValue(filePath, out var converter))
				return converter(filePath);
			else
				return XDocument.Load(filePath).Root;
		}
		

			
		public static T LoadFromFile<T> (string filePath, Assembly assembly = null, bool throwException = true) where T : class, IMetadataObjectBase
		{
			try 
			{
				var res = Factory.LoadFromXml<T>( LoadFile(filePath), assembly, throwException);
				// The path is recorded only on success, so objects built from bytes or from a bare
				// element keep whatever FileName their builder gave them.
				res.FileName = filePath;
				return res;
			}
			catch
			{
				// The catch covers failures that LoadFromXml raises regardless of the flag, such
				// as a null element or a parser result without IBuilder, so with throwException
				// false this method returns null instead.
				if(throwException)
					throw;
				
				return null;
			}
		}



		
		
		public static T LoadFromXmlBytes<T> (byte[] xmlBytes, Assembly assembly = null, bool throwException = true) where T : class, IMetadataObjectBase
		{
			try
			{
				using(var stream = new MemoryStream(xmlBytes))
				{
					return LoadFromXml<T>(XDocument.Load(stream).Root, assembly, throwException);
				}
			}
			catch
			{
				if(throwException)
					throw;
				
				return null;
			}
		}
		
		/// <summary>
		/// Создаёт объект метаданных,
		/// предварительно определив его тип на основе имени узла XML-дерева.
		/// Если тип не определён, бросает TypeLoadException.
		/// </summary>
		public static T LoadFromXml<T>(XElement element, Assembly assembly = null, bool throwException = true) 
			where T : class, IMetadataObjectBase
		{
			if(element == null)
				throw new ArgumentException("element");
			
			// By default the parser types are looked up in the assembly that holds the metadata model.
			if(assembly == null)
				assembly = typeof(Factory).Assembly;
			
			// An element named "Form" maps to type "Ragtime.Metadata.Form" and to its nested class
			// "Ragtime.Metadata.Form+Parser"; the "+" is the reflection syntax for a nested type.
			var qTypeName = "Ragtime.Metadata." + element.Name.LocalName;
			var qParserName = qTypeName + "+Parser";
			
			// The third argument makes the lookup ignore case; with throwException false an
			// unknown element name yields null here instead of an exception.
			var parserType = assembly.GetType(qParserName, throwException, true);
			
			if(parserType == null)
				return null;
			
			// Only a public Parse taking exactly one XElement qualifies; an overload with other
			// parameters is not found.
			var parseMethod = parserType.GetMethod("Parse", new[] { typeof(XElement) } );
			
			if(parseMethod == null)
			{
				if(throwException)
					throw new Exception("Type " + qParserName + " has no 'Parse' method");
				
				return null;
			}
			
			// The parser needs a public parameterless constructor, because a fresh instance is
			// created for every call.
			var parserInstance = System.Activator.CreateInstance(parserType);

			try
			{
				var result = parseMethod.Invoke(parserInstance, new object[]{element});

				if(result == null)
				{
					if(throwException)
						throw new Exception("Parse() returns null for metadata object '" + qTypeName + "'");
					
					return null;
				}
				
				// BUILD =============================================================
				OperationError.ThrowIf(result as IBuilder == null, "2BCC9BCF9F34", () => "Bad parser: Parse() does not supports IBuilder interface");

				// Build receives the same element that Parse saw, and only its result is cast to
				// T; a built object that does not implement T is rejected below.
				var builtResult = (result as IBuilder).Build(element);
				var typedResult = builtResult as T;

				if(typedResult == null)
				{
					if(throwException)
						throw new OperationError("B526A55A4632", "'" + qTypeName + "' does not supports " + typeof(T).FullName + " interface");
					
					return null;
				}
				
				return typedResult;
			}
			catch(TargetInvocationException ex)
			{
				// Reflection wraps exceptions thrown inside Parse, so the inner exception is
				// rethrown to give callers the parser's own error.
				if(throwException)
					throw ex.InnerException;
				
				return null;
			}
			catch(AggregateException ex)
			{
				if(throwException)
					throw ex.Flatten().InnerExceptions[0];
				
				return null;
			}
		}
		
		
		public static string Compress(byte[] xmlBytes)
		{
			using(var ms = new MemoryStream())
			{
				// The gzip stream is disposed before ms.ToArray so the compressed trailer is
				// written; reading the buffer inside this using would give incomplete data.
				using(var gzStream = new GZipStream(ms, CompressionMode.Compress))
				{
					gzStream.Write(xmlBytes, 0, xmlBytes.Length);
				}
				
				return Convert.ToBase64String(ms.ToArray());
			}
		}
		
		
		/// <summary>
		/// Reverses Compress: Base64 text is decoded, gunzipped, and the original bytes are
		/// returned, so Decompress(Compress(x)) equals x.
		/// </summary>
		public static byte[] Decompress(string value)
		{
			using(var srcStream = new MemoryStream(Convert.FromBase64String(value)))
			{
				using(var resStream = new MemoryStream())
				{
					using(var gzStream = new GZipStream(srcStream, CompressionMode.Decompress))
					{
						gzStream.CopyTo(resStream);
					}
					
					return resStream.ToArray();
				}
			}
		}


		


		public static IMetadataObjectBase GetStub(string filePath)
		{
			return ParseStub(LoadFile(filePath), filePath);
		}


		/// <summary>
		/// Парсит только заголовки метаданных
		/// </summary>
		public static IMetadataObjectBase ParseStub(XElement root, string filePath)
		{
			// Child elements are looked up in the root's own namespace, so headers written as
			// elements must share it.
			var ns = root.Name.Namespace;
			var docEl = root.Element(ns + "Doc");
			var uiEl = root.Element(ns + "Ui");
			
			// Doc and Ui use nested initializers without new, which set properties on instances
			// the stub already holds instead of replacing them.
			var stub = new MetadataObjectStub
			{
				Id = new Guid(GetValue(root, "Id", Guid.Empty.ToString(), ns)),
				Namespace = GetValue(root, "Namespace", "", ns),
				Class = GetValue(root, "Class", "", ns),
				Name = GetValue(root, "Name", "", ns),
				Group = GetValue(root, "Group", "", ns),
				FileName = filePath,
				MetadataTypeName = root.Name.LocalName,
				
				Doc =
				{
					Summary = GetValue(docEl, "Summary", null, ns) ?? (string)docEl ?? "",
					Remarks = GetValue(docEl, "Remarks", "", ns),
				},
				
				Ui =
				{
					Caption = GetValue(uiEl, "Caption", "", ns),
				},
			};
			
			// A stub without a caption shows its summary, so a root whose Ui has no Caption but
			// whose Doc reads "Orders" gets the caption "Orders".
			if(string.IsNullOrEmpty(stub.Ui.Caption))
				stub.Ui.Caption = stub.Doc.Summary;
			
			return stub;
		}


		static string GetValue (XElement e, string name, string defaultValue, XNamespace ns)
		{
			if(e == null)
				return defaultValue;
			
			// An attribute wins over a child element of the same name; the default is used only
			// when both are absent, so an empty attribute still yields "".
			return (string)e.Attribute(name) ?? (string)e.Element(ns + name) ?? defaultValue;
		}
	}
}
