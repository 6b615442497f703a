/*
 * Exposes a project's unit name, directory, Roslyn compilation and project, reflection assembly,
 * and lookups for assembly paths and file dates, plus a generic Cached accessor that takes a
 * factory.
 */
using Microsoft.CodeAnalysis;
using System;

namespace Ragtime.Dev
{
    public interface IProject
    {
        string UnitName { get; }

        string Directory { get; }

        Compilation Compilation { get; }

        Project Project { get; }

        T Cached<T>(string region, object key, Func<T> create);

        System.Reflection.Assembly Assembly { get; }

        string GetAssemblyPath(string name);

        long GetFileDate(string filePath);
    }
}
