using System;

namespace Docs
{
    /// <summary>
    /// Marks a class written by the metadata code generator. With generated = true the generator
    /// rewrites the class on every run, so hand-written members belong in a partial part of it
    /// (as WayBill.NumberAndMotions.cs holds them); with false it leaves the class as it finds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class CodeGenAttribute : Attribute
    {
        public CodeGenAttribute(bool generated)
        {
            Generated = generated;
        }

        public bool Generated { get; }
    }
}
