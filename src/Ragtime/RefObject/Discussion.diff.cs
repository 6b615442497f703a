/*
 * Compares two Discussion records field by field and marks each differing field, plus the record
 * as a whole, in an EntityDiff builder. Get runs the single-record comparison and builds the
 * result. Validate in the main class calls it lazily with the stored record, which is null for a
 * new one, and the record being written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.RefObject
{
	public partial class Discussion
	{
		public class Diff
		{
			//=========================================================
			EntityDiff.Builder _Result = new EntityDiff.Builder();
			//---------------------------------------------------------
			public EntityDiff Get( Discussion a , Discussion b )
			{
				CompareDiscussion( a , b );
				return _Result.Build();
			}
			//---------------------------------------------------------
			Boolean CompareDiscussion( Discussion a , Discussion b )
			{
				var result = false;
				// With either side null only the whole-record flag is set, true unless both are
				// null; no field flags are written.
				if( a==null || b==null ) return _Result.Set( Discussion.Metadata , a!=b );
				// Each field flag is set on its own and result ORs them, so it is true if any one
				// field differs.
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Ref" ) , a.Ref!=b.Ref );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "FamilyRef" ) , a.FamilyRef!=b.FamilyRef );
				// String fields use value equality, so null and an empty string count as
				// different.
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Presentation" ) , a.Presentation!=b.Presentation );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Hidden" ) , a.Hidden!=b.Hidden );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Ver" ) , a.Ver!=b.Ver );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Killed" ) , a.Killed!=b.Killed );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "LabelThumbprint" ) , a.LabelThumbprint!=b.LabelThumbprint );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "LookupText" ) , a.LookupText!=b.LookupText );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Date" ) , a.Date!=b.Date );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Topic" ) , a.Topic!=b.Topic );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Text" ) , a.Text!=b.Text );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "Edition" ) , a.Edition!=b.Edition );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "ObjectRef" ) , a.ObjectRef!=b.ObjectRef );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "UserRef" ) , a.UserRef!=b.UserRef );
				result |= _Result.Set( Discussion.Metadata.Fields.GetGetter( "LastModificationDate" ) , a.LastModificationDate!=b.LastModificationDate );
				return result;
			}
			Boolean CompareDiscussion( IReadOnlyList<Ragtime.RefObject.Discussion> a , IReadOnlyList<Ragtime.RefObject.Discussion> b )
			{
				var result=false;
				if( ReferenceEquals( a , b ) ) result=false;
				else if( a==null || b==null ) result=true;
				else if( a.Count!=b.Count ) result=true; else for( var i=0 ; i<a.Count ; i++ )
				{
					// Stops at the first differing pair, so field flags of later elements are
					// never set; with three items each and item 1 differing, item 2 is skipped.
					if( CompareDiscussion( a[i] , b[i] ) ) { result=true; break; }
				}
				return _Result.Set( Ragtime.RefObject.Discussion.Metadata , result );
			}
		}
	}
}
