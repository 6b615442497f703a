/*
 * Declares an abstract TsBuilder for DevObject types that adds nothing and only passes both
 * constructors to its base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Dev
{
	public abstract class WebBuilder<T> : TsBuilder<T>
		where T : DevObject
	{
		public WebBuilder(T devObject) : base(devObject) { }

		public WebBuilder(TsBuilder<T> owner) : base(owner) { }
	}
}
