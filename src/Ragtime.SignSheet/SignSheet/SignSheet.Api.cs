/*
 * Registers the sheet's reference and array types at start-up and makes each deserialized sheet
 * relink its node rows. The serializer's OnDeserialized callback raises the static OnDeserialized
 * handler. The handler added here calls LinkTableParts(true), which gives a sheet without nodes an
 * empty list and points every node's Owner back at the sheet.
 */
using System;
using System.Runtime.Serialization;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.RefObject;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        #region Init
        [global::Ragtime.Runtime.InitAttribute]
        private static void ΞApiInitΞ()
        {
            Ref<SignSheet>.Initialize();
            Array<Ref<SignSheet>>.Initialize();
            OnDeserialized += e => e.LinkTableParts(true);
        }
        #endregion Init

        #region OnDeserialized
        [OnDeserialized]
        private void ΞOnDeserializedΞ(StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }
        #endregion
    }
}
