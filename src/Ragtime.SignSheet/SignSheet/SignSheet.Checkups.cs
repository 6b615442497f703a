/*
 * Hooks document numbering and audit stamps into the sheet's life-cycle events. When a sheet
 * without a registered number is completed, the DocNo numerator registers either the number the
 * user typed or the next free one, and the number's reference is kept in DocNo_NumberRef. Delete
 * and kill release the number, while revive and copying clear the reference so that the next
 * completion takes one again. The history handlers log kill and revive, stamp the creator and
 * modifier on completion, and blank those stamps on copies.
 */
using System;
using Ragtime.Data;
using Ragtime.RefObject;
using Ragtime.Security;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        #region Numerator

        public static global::Ragtime.Metadata.Numerator GetNumerator(string fieldName)
            => global::Ragtime.RefObject.Numerator.Extend(Metadata.Fields.Get(fieldName).Numerator);

        /// <summary>
        /// Releases the sheet's registered number and blanks both DocNo and its reference. A null
        /// sheet is skipped; that is what a delete hands over when TryGet found no stored row.
        /// </summary>
        private static void UnregisterNumbers(SignSheet entity)
        {
            if (entity != null)
            {
                new global::Ragtime.RefObject.Numerator(Metadata.Fields.Get("DocNo").Numerator).UnregisterNumber(entity.DocNo_NumberRef);
                entity.DocNo_NumberRef = Guid.Empty;
                entity.DocNo = null;
            }
        }

        [Runtime.Init]
        public static void ΞNumeratorInitΞ()
        {
            // getOld is evaluated here. For Delete(Guid) it returns the row read before the
            // transaction; for the instance Delete() it returns the in-memory sheet. The reference
            // released is therefore the one held by that object.
            BeforeDelete.Add((@ref, getOld) => UnregisterNumbers(getOld()), "Numerator", global::System.Array.Empty<string>());
            BeforeKill.Add(e => UnregisterNumbers(e), "Numerator", global::System.Array.Empty<string>());
            // After a kill, DocNo is stored blank. Once the reference is also cleared here, the
            // Write inside Revive reaches the completion handler with both values empty and takes
            // a new number.
            BeforeRevive.Add(e =>
            {
                e.DocNo_NumberRef = Guid.Empty;
            }, "Numerator", global::System.Array.Empty<string>());
            OnComplete.Add(e =>
            {
                if (e.Killed) return;
                // With DocNo "15" typed and an empty reference, RegisterUserNumber("15") is
                // called; with DocNo empty, GetAndRegisterNumber issues the next number. In both
                // cases DocNo is then overwritten with the numerator's FullNumber, which may
                // differ from the typed text.
                if (NullOrEmpty.IsNullOrEmpty(e.DocNo_NumberRef))
                {
                    var numerator = new Numerator(GetNumerator("DocNo")).WithContext(Metadata, e);
                    var number = NullOrEmpty.IsNotNullOrEmpty(e.DocNo) ? numerator.RegisterUserNumber(e.DocNo) : numerator.GetAndRegisterNumber();
                    e.DocNo_NumberRef = number.Ref;
                    e.DocNo = number.FullNumber;
                }
            }, "Numerator", global::System.Array.Empty<string>());
            OnMakeNew.Add((e, sourceRef) =>
            {
                e.DocNo_NumberRef = Guid.Empty;
                e.DocNo = null;
            }, "Numerator", global::System.Array.Empty<string>());
        }
        #endregion Numerator

        #region History

        [Runtime.Init]
        public static void ΞHistoryInitΞ()
        {
            BeforeKill += e => e.AddLog(global::Ragtime.RefObject.Log.Killed());
            BeforeRevive += e => e.AddLog(global::Ragtime.RefObject.Log.Revived());
            OnMakeNew += (e, sourceRef) =>
            {
                e.CreateUserRef = Guid.Empty;
                e.CreateDate = default(DateTimeOffset);
                e.ModifyUserRef = Guid.Empty;
                e.ModifyDate = default(DateTimeOffset);
            };
            // Ref is still empty here for a sheet that was never stored, because Complete raises
            // OnComplete before ApplyRules assigns Ref. The creator stamp is therefore set on a
            // sheet's first write, and on the first write of a copy, while the modifier stamp is
            // refreshed on every completion.
            OnComplete += e =>
            {
                if (NullOrEmpty.IsNullOrEmpty(e.Ref))
                {
                    e.CreateUserRef = User.Current.Ref;
                    e.CreateDate = DateUtils.ClientNow;
                }
                e.ModifyUserRef = User.Current.Ref;
                e.ModifyDate = DateUtils.ClientNow;
            };
        }

        #endregion History
    }
}
