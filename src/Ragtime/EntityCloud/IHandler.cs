/*
 * Entity cloud handler: Initialize takes a seed reference, and the other members return the
 * metadata, the seed object, and counts and data arrays for a named part.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.EntityCloud
{
	public interface IHandler
	{
		Ragtime.Metadata.EntityCloud GetMetadata();
		void Initialize(Guid seedRef);
		object GetSeed();
		int GetCount(string partName);
		object[] GetData(string partName);
	}
}
