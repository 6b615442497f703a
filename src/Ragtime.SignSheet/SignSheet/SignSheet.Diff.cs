/*
 * Computes which fields differ between two sign sheets, node rows included, and returns the result
 * as an EntityDiff. Get walks the sheet's fields in a fixed order and passes each field's metadata
 * getter and a changed flag to an EntityDiff.Builder. The node list is compared row by row through
 * the list overload of CompareNode. The builder is a field of the Diff instance, so a second Get
 * on the same instance adds to what the first one recorded; Validate creates a new Diff when it
 * needs one.
 */
using System;
using System.Linq;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        public class Diff
        {
            /// <summary>
            /// Both sheets are dereferenced field by field, so neither argument may be null. When
            /// called from Validate, a is the stored state and b the sheet being written.
            /// </summary>
            public EntityDiff Get(global::Ragtime.SignSheet.SignSheet a, global::Ragtime.SignSheet.SignSheet b)
            {
                CompareSignSheet(a, b);
                return _Result.Build();
            }
            /// <summary>
            /// The flags are combined with |= rather than ||. Every field is therefore compared and
            /// passed to the builder even after a difference is found, and the method returns true
            /// when any Set call returned true.
            /// </summary>
            private bool CompareSignSheet(global::Ragtime.SignSheet.SignSheet a, global::Ragtime.SignSheet.SignSheet b)
            {
                bool ΞR = false;
                // Each comparison uses the type's != operator. Guids and enums compare by value
                // and strings by content, so null and "" count as different, while equal text held
                // in two separate string objects does not.
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
                // _State is compared as the full stored value, not the low byte that State()
                // returns, so a change only in the upper bits is still reported.
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("_State"), a._State != b._State);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("CreateUserRef"), a.CreateUserRef != b.CreateUserRef);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("CreateDate"), a.CreateDate != b.CreateDate);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("ModifyUserRef"), a.ModifyUserRef != b.ModifyUserRef);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("ModifyDate"), a.ModifyDate != b.ModifyDate);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocNo"), a.DocNo != b.DocNo);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocNo_NumberRef"), a.DocNo_NumberRef != b.DocNo_NumberRef);
                // Dates are compared exactly. Complete cuts them to midnight, so two completed
                // sheets differ here only when the calendar day differs.
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocDate"), a.DocDate != b.DocDate);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocumentTypeId"), a.DocumentTypeId != b.DocumentTypeId);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocumentTypeCaption"), a.DocumentTypeCaption != b.DocumentTypeCaption);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("TransitionName"), a.TransitionName != b.TransitionName);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("TransitionCaption"), a.TransitionCaption != b.TransitionCaption);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocumentRef"), a.DocumentRef != b.DocumentRef);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DocumentPresentation"), a.DocumentPresentation != b.DocumentPresentation);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Phase"), a.Phase != b.Phase);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("Notes"), a.Notes != b.Notes);
                // For nullable dates, null against null counts as equal and null against a value
                // counts as changed, following the lifted != of Nullable<DateTime>.
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DatePreControlPlan"), a.DatePreControlPlan != b.DatePreControlPlan);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DatePreControlActual"), a.DatePreControlActual != b.DatePreControlActual);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DateEndorsementPlan"), a.DateEndorsementPlan != b.DateEndorsementPlan);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DateEndorsementActual"), a.DateEndorsementActual != b.DateEndorsementActual);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DateApprovalPlan"), a.DateApprovalPlan != b.DateApprovalPlan);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("DateApprovalActual"), a.DateApprovalActual != b.DateApprovalActual);
                ΞR |= _Result.Set(SignSheet.Metadata.Fields.GetGetter("RejectReason"), a.RejectReason != b.RejectReason);
                // Reading Nodes loads node rows on demand. Comparing against a sheet read by
                // TryGet without table parts therefore queries the database for that sheet's nodes
                // at this point.
                ΞR |= CompareNode(a.Nodes, b.Nodes);
                return ΞR;
            }

            private bool CompareSignSheet(System.Collections.Generic.IReadOnlyList<global::Ragtime.SignSheet.SignSheet> a, System.Collections.Generic.IReadOnlyList<global::Ragtime.SignSheet.SignSheet> b)
            {
                bool ΞR = false;
                if (a == b) ΞR = false;
                else if (a == null || b == null) ΞR = true;
                else if (a.Count != b.Count) ΞR = true;
                else
                {
                    for (var i = 0; i < a.Count; i++)
                    {
                        ΞR = CompareSignSheet(a[i], b[i]);
                        if (ΞR == true)
                        {
                            break;
                        }
                    }
                }
                return _Result.Set(SignSheet.Metadata, ΞR);
            }

            /// <summary>
            /// Compares one pair of node rows with the same |= pattern; neither node may be null.
            /// Only the reference columns are compared, not the Owner, Role, Participant or
            /// Delegate lookups.
            /// </summary>
            private bool CompareNode(global::Ragtime.SignSheet.SignSheet.Node a, global::Ragtime.SignSheet.SignSheet.Node b)
            {
                bool ΞR = false;
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("N"), a.N != b.N);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("Action"), a.Action != b.Action);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("RoleRef"), a.RoleRef != b.RoleRef);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("ParticipantRef"), a.ParticipantRef != b.ParticipantRef);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("Position"), a.Position != b.Position);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("Status"), a.Status != b.Status);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("Notes"), a.Notes != b.Notes);
                ΞR |= _Result.Set(SignSheet.Node.Metadata.Fields.GetGetter("DelegateRef"), a.DelegateRef != b.DelegateRef);
                return ΞR;
            }

            /// <summary>
            /// The same list object, or both null, counts as unchanged; exactly one null, or
            /// different counts, counts as changed; otherwise rows are paired by index. Example:
            /// two lists of three rows whose second rows differ compare row 1 and row 2, then the
            /// loop breaks, row 3 is not compared, and the table part is flagged as changed.
            /// </summary>
            private bool CompareNode(System.Collections.Generic.IReadOnlyList<global::Ragtime.SignSheet.SignSheet.Node> a, System.Collections.Generic.IReadOnlyList<global::Ragtime.SignSheet.SignSheet.Node> b)
            {
                bool ΞR = false;
                // a == b is reference equality because the parameters are typed as an interface.
                // Two distinct lists with equal rows still go on to the row-by-row comparison.
                if (a == b)
                    ΞR = false;
                else if (a == null || b == null)
                    ΞR = true;
                else if (a.Count != b.Count)
                    ΞR = true;
                else
                {
                    for (var i = 0; i < a.Count; i++)
                    {
                        ΞR = CompareNode(a[i], b[i]);
                        {
                            if (ΞR == true)
                            {
                                break;
                            }
                        }
                    }
                }
                // The table part's overall flag is recorded against Node.Metadata, and the result
                // of Set becomes the return value that CompareSignSheet ORs into the sheet's
                // result.
                return _Result.Set(SignSheet.Node.Metadata, ΞR);
            }
            private EntityDiff.Builder _Result = new EntityDiff.Builder();
        }
    }
}
