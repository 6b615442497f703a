using Ragtime;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.ViewModel;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public partial class RuleSet : IRuleSet
        {
            public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnoreAttribute]
            public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState AttachmentsCount = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Parent = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState IsFolder = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState CanHaveChildren = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnoreAttribute]
            public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Edition = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateEditionDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateEditionUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState IsOldEdition = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState DraftRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState HasDraft = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState _State = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState ModifyUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState ModifyDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnoreAttribute]
            public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState OperationRef = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public Operation.RuleSet Operation = new Operation.RuleSet( );

            
        }
    }
}
