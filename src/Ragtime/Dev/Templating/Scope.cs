using System;

namespace Ragtime.Dev.Templating
{
    /// <summary>
    /// A written block: disposing it runs the end action (closing brace, pop indent) once. A scope
    /// made with null does nothing.
    /// </summary>
    public sealed class Scope : IDisposable
    {
        private Action _End;

        public Scope(Action end)
        { _End = end; }

        public void Dispose()
        {
            var end = _End;
            _End = null;
            end?.Invoke();
        }
    }
}
