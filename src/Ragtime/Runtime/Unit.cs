/*
 * Wraps one referenced assembly, loading the assembly, its manifest and its list of named types on
 * first use. The assembly is loaded by the reference's name. The manifest and the documentation
 * path are both found next to the loaded assembly's file. Invoke runs every static method marked
 * with a given attribute across the named types.
 */
using System.Reflection;
using Ragtime.Unit;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Ragtime.Runtime
{
	public class Unit
	{
		Reference _Reference;
		Manifest _Manifest;
		System.Reflection.Assembly _Assembly;
		/// <summary>
		/// Filled on first access to NamedTypes and reused afterwards.
		/// </summary>
		Type[] _NamedTypes;
		
		
		public Unit(Reference reference)
		{
			_Reference = reference;
		}
		
		
		public string Name
		{
			get
			{
				return _Reference.Name;
			}
		}

		public string Version
		{
			get
			{
				return _Reference.Version;
			}
		}

		public Manifest Manifest
		{
			get
			{
				return Ragtime.Utils.Cached( ref _Manifest, () =>
				{
					// The manifest is looked for beside the loaded assembly, named after the
					// reference, so unit "Shop" loaded from "C:\app\Shop.dll" reads
					// "C:\app\Shop.manifest".
					var folderPath = Path.GetDirectoryName(this.Assembly.Location);
					var manifestFilePath = Path.Combine(folderPath, _Reference.Name + ".manifest");
					return Manifest.FromFile(manifestFilePath, true);
				});
			}
		}

		/// <summary>
		/// Путь XML-файла документации ресурсов начального состояния базы для
		/// данного юнита.
		/// Файл может как отсутствовать, так и обладать нулевой длиной.
		/// </summary>
		public string DocumentationFilePath
		{
			get
			{
				// Only the extension changes: "C:\app\Shop.dll" gives "C:\app\Shop.documentation".
				return Path.ChangeExtension(this.Assembly.Location, ".documentation");
			}
		}

		public System.Reflection.Assembly Assembly
		{
			get 
			{ 
				// Loading goes by the reference name alone; the reference's Version is not passed
				// to the load.
				return Ragtime.Utils.Cached( ref _Assembly, () => System.Reflection.Assembly.Load(_Reference.Name) ); 
			}
		}
		
		
		public IEnumerable<Type> NamedTypes
		{
			get
			{
				// Anonymous types, as judged by Utils.IsAnonymous, are excluded before the array
				// is stored.
				return Ragtime.Utils.Cached(ref _NamedTypes, () => this.Assembly.GetTypes().Where(a => !Ragtime.Utils.IsAnonymous(a)).ToArray());
			}
		}
		
		
		/// <summary>
		/// Вызывает все статические методы, помеченные данным атрибутом.
		/// </summary>
		public void Invoke<A>() where A : Attribute
		{
			foreach(var type in this.NamedTypes) 
				Invoke<A>(type);
		}


		public void Invoke<A>(Type type, Func<A, bool> condition = null) where A : Attribute
		{
			var lcondition = condition ?? (a => true);
			
			// Each matching method is called with an empty argument list and no instance, so it
			// must be static and take no parameters or the call throws.
			foreach(var method in GetStaticMethods<A>(type, lcondition))
				method.Invoke(null, new object[] {});
		}


		private IEnumerable<MethodInfo> GetStaticMethods<A>(Type type, Func<A, bool> predicate) where A : Attribute
		{
			// Public and non-public static methods are both searched, including static members
			// declared on base types only if public, per reflection rules without
			// FlattenHierarchy.
			var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
			
			foreach(var method in methods)
			{
				// Inherited attributes count as well, and a method matches if any one of its
				// attributes of type A satisfies the predicate.
				var containsAttribute = method.GetCustomAttributes(true).OfType<A>().Where(predicate).Any();
				
				if(containsAttribute)
					yield return method;
			}
		}
	}
}
