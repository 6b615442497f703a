/*
 * Holds one global, assignable callback that takes an element and a route table; as a static field
 * it stays null until code assigns it.
 */
using Ragtime.BusinessAnalisys.Schema;
using System;

namespace Ragtime.BusinessAnalisys
{
    public static class Config
    {
        public static Action<IElement, RouteTable> Dispatch;
    }
}
