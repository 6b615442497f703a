/*
 * Delegate that gets an entity and source names, and reports result names through setResult.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Calculation
{
	public delegate void CalculationEventHandler<EntityType>(EntityType entity, IEnumerable<string> sources, Action<IEnumerable<string>> setResult) where EntityType : class;
}
