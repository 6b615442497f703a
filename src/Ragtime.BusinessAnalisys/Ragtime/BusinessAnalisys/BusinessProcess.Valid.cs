/*
 * IsGoodOperation holds when OperationRef is set, equals the loaded operation's Ref, and that
 * operation is typed BusinessProcess. Validation requires it for non-folders, and after a store
 * the operation is written only when it holds.
 */
using System;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {
        bool IsGoodOperation { get => NullOrEmpty.IsNotNullOrEmpty( OperationRef ) 
                                      && NullOrEmpty.IsNotNullOrEmpty( Operation.Ref ) 
                                      && OperationRef == Operation.Ref 
                                      && Operation.Type == ElementType.BusinessProcess; }
    }
}
