/*
 * Before DeleteEdition restores the previous edition snapshot, this step deletes the operation
 * tree referenced by the current record.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json.Linq;
using Ragtime.RefObject;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        private void DoBeforeDeleteEdition(JObject snapshot)
        {
            Operation.Delete( OperationRef );
        }
    }
}
