/*
 * Supplies the document-number postfix and the MatBalanceReg register records that the Execute and
 * Unexecute transitions post for a WayBill. ExecuteTransition and the Reposter call these partial
 * methods with a Motions object and write that object afterwards.
 */
using System;
using System.Collections.Generic;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Data;
using LinqToDB;
using LinqToDB.Mapping;
using System.Linq.Expressions;
using Ragtime.StateModel;
using Newtonsoft.Json;

namespace Docs
{
    public partial class WayBill
    {
        [NumeratorAttribute]
        public string NumberPostfix()
        {
            return DocDate.Year.ToString();
        }

        /// <summary>
        /// Adds one register record per goods line. Buy posts a Receipt and every other type an
        /// Expence, dated DocDate.
        /// </summary>
        partial void DoMotionForExecuteTransition(IMotions motions, string comment = null)
        {
            // Assigning a fresh list replaces anything loaded earlier, so the motion holds exactly
            // one record per current goods line.
            var records = motions.MatBalanceReg.Records = new List<Regs.MatBalanceReg>();
            foreach (var line in this.MatLines)
            {
                records.Add(new Regs.MatBalanceReg { Period = DocDate, ItemType = Type == WayBillType.Buy ? Ragtime.AccReg.ItemType.Receipt : Ragtime.AccReg.ItemType.Expence, Mat = line.Mat, Quantity = line.Quantity, Summa = line.Summa });
            }
        }

        partial void DoMotionForUnexecuteTransition(IMotions motions, string comment = null)
        {
            // Unexecute posts no new records and only asks the motion to delete the document's
            // existing ones.
            motions.MatBalanceReg.Delete();
        }
    }
}
