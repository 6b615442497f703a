/*
 * Carries only a book name, letting the guard check books by name.
 */
using Ragtime;
using Ragtime.Security;

namespace Ragtime.Doc.Security
{
    class GuardedBook : IGuardedBook
    {
        public string Name { get; set; }
    }
}
