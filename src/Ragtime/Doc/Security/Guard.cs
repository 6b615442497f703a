/*
 * Guards documentation books. Besides the base objects, it lists one permission object per book
 * name reported by the registered providers, sorted by name. Each object sits in the documentation
 * folder with view and update actions. A book's permission is the principal's explicit setting for
 * that book and action, defaulting to allowed. Any permission object under this guard's object
 * name triggers recalculation.
 */
using System;
using System.Collections.Generic;
using Ragtime;
using Ragtime.Security;

namespace Ragtime.Doc.Security
{
    // permit

    public class Guard : Guard<IGuardedBook>
    {
        public static readonly Guard Insance = new Ragtime.Doc.Security.Guard();

        const string OBJECT_NAME = "Ragtime.Doc.Security";
        public const string ID = "47BE3369-0301-4F5E-9E6B-30B9AFB044EB";

        public override Guid Id => new Guid(ID);

        public override IEnumerable<PermissionObject2> GetObjects()
        {
            foreach (var obj in base.GetObjects())
            {
                yield return obj;
            }

            var names = new List<string>();
            foreach (var provider in Services.GetList<IProvider>())
            {
                names.AddRange(provider.GetBooks());
            }
            // Sorting the merged list orders books alphabetically across providers. A name
            // reported by two providers is not deduplicated and yields two objects.
            names.Sort();

            foreach (var name in names)
            {
                yield return new PermissionObject2(OBJECT_NAME, name)
                {
                    Caption     = name
                    ,
                    Description = "Книга: " + name
                    ,
                    Folders     = new[] { "Документация" }
                    ,
                    Actions     = new IAction[] { new ViewAction(), new UpdateAction() }
                };
            }
        }

        protected override bool CalculatePermission(Principal principal, IGuardedBook entity, IAction action)
        {
            var po = new PermissionObject(OBJECT_NAME, entity.Name);
            // With no explicit setting for the principal, the book is permitted, for both view and
            // update.
            return principal.GetExplicitPermission(po, action) ?? true;
        }

        public override bool UsesPermissionObject(PermissionObject po, Guid actionId) => po.Name == OBJECT_NAME;

        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IGuardedBook entity) => UsesPermissionObject(po, actionId);

    }
}
