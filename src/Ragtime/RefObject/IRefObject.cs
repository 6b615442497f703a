/*
 * Reference object contract extending IReferencable with a version, a guard, hidden and folder
 * flags, and lifecycle calls to validate, write, store, kill, revive and delete, plus table parts,
 * log records and a list of slave objects.
 */
using System;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.ViewModel;
using LinqToDB.Mapping;

namespace Ragtime.RefObject
{
	// Common interface for all refObjects
	public interface IRefObject : IReferencable
	{
		Guid Ver { get; }
		IGuard Guard { get; }

		bool Hidden { get; set; }
		bool IsFolder { get; set; }
		Ragtime.Metadata.RefObject GetMetadata();
		void Validate();

		void Write();
		void Store();
		void Kill(); // soft delete
		bool Killed { get; set; }
		void Revive();
		void Delete();

		void _Delete();
		void LoadTableParts();
		System.Collections.Generic.IEnumerable<object> GetTablePart(String name);
		void Present();
		void MakeNew();
		System.Collections.Generic.List<Ragtime.Log> Log { get; set; }
		void AddLog(Ragtime.Log logRecord);
		void RemoveEmptyLinesFromTableParts();
		/// <summary>
		/// Traits is returned by ref, so a caller can change the stored Traits value in place
		/// instead of working on a copy.
		/// </summary>
		ref Traits Traits { get; }

		System.Collections.Generic.List<IRefObject> Slaves { get; set; }
	}
}
