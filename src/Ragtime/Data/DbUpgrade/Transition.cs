/*
 * Base for database transitions, with three phase hooks that do nothing by default. DD builds a
 * new data definition helper from the current provider on each access.
 */
using Ragtime.Runtime;

namespace Ragtime.Data.DbUpgrade
{
    public abstract class Transition
    {
        #region Private

        protected DataDefinition DD => new DataDefinition(Database.Current.Provider);

        #endregion

        #region Protected

        public virtual void UpdateSchema()
        {
        }

        public virtual void UpdateData()
        {
        }

        public virtual void DoCleanup()
        {
        }

        #endregion
    }
}
