/*
 * Security action descriptor: an Id, a caption and a description.
 */
using System;

namespace Ragtime.Security
{
	public interface IAction
	{
		Guid Id { get; }
		string Caption { get; }
		string Description { get; }
	}
}
