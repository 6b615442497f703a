/*
 * Base for numbering contexts bound to one sign sheet. A subclass implements Format and Dimensions
 * and reads the sheet's values through the protected properties, each of which forwards to the
 * sheet given at construction.
 */
using System;
using System.Collections.Generic;
using Ragtime.RefObject;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        public abstract class NumeratorContext : INumeratorContext
        {
            /// <summary>
            /// The sheet is held by reference, not copied. Every property therefore reflects the
            /// sheet's values at the moment it is read, not at the moment the context was created.
            /// </summary>
            private global::Ragtime.SignSheet.SignSheet _Data;
            public abstract string Format(int number);
            public abstract string Dimensions();

            /// <summary>
            /// The constructor does not check data; with a null sheet, every property throws
            /// NullReferenceException when read.
            /// </summary>
            public NumeratorContext(global::Ragtime.SignSheet.SignSheet data) => _Data = data;
            protected Guid Ref => _Data.Ref;
            protected Guid FamilyRef => _Data.FamilyRef;
            protected string Presentation => _Data.Presentation;
            protected bool Hidden => _Data.Hidden;
            /// <summary>
            /// Log and Slaves hand out the sheet's own lists, so a subclass that modifies them
            /// changes the sheet. The first read of Slaves also loads the slave records from the
            /// database.
            /// </summary>
            protected List<Log> Log => _Data.Log;
            protected List<IRefObject> Slaves => _Data.Slaves;
            protected Guid Ver => _Data.Ver;
            protected bool Killed => _Data.Killed;
            /// <summary>
            /// Returns the full stored state, not the masked value that State() returns.
            /// </summary>
            protected SignSheetState _State => _Data._State;
            protected Guid CreateUserRef => _Data.CreateUserRef;
            protected global::Ragtime.Security.User CreateUser => _Data.CreateUser;
            protected DateTimeOffset CreateDate => _Data.CreateDate;
            protected Guid ModifyUserRef => _Data.ModifyUserRef;
            protected global::Ragtime.Security.User ModifyUser => _Data.ModifyUser;
            protected DateTimeOffset ModifyDate => _Data.ModifyDate;
            protected string DocNo => _Data.DocNo;
            protected Guid DocNo_NumberRef => _Data.DocNo_NumberRef;
            protected DateTime DocDate => _Data.DocDate;
            protected Guid DocumentTypeId => _Data.DocumentTypeId;
            protected string DocumentTypeCaption => _Data.DocumentTypeCaption;
            protected string TransitionName => _Data.TransitionName;
            protected string TransitionCaption => _Data.TransitionCaption;
            protected Guid DocumentRef => _Data.DocumentRef;
            protected string DocumentPresentation => _Data.DocumentPresentation;
            protected SignAction Phase => _Data.Phase;
            protected string Notes => _Data.Notes;
            protected DateTime? DatePreControlPlan => _Data.DatePreControlPlan;
            protected DateTime? DatePreControlActual => _Data.DatePreControlActual;
            protected DateTime? DateEndorsementPlan => _Data.DateEndorsementPlan;
            protected DateTime? DateEndorsementActual => _Data.DateEndorsementActual;
            protected DateTime? DateApprovalPlan => _Data.DateApprovalPlan;
            protected DateTime? DateApprovalActual => _Data.DateApprovalActual;
            protected string RejectReason => _Data.RejectReason;
        }
    }
}
