/*
 * Applies list parameters to a sheet query. The parameters are completed and validated, then the
 * generic filter is applied and killed sheets are dropped unless WithKilled is set. Finally,
 * Subset can narrow the result to sheets waiting for the current user or to sheets the user takes
 * part in.
 */
using System.Linq;
using Ragtime.Data;
using Ragtime.TableViewer;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        #region ApplyParameters
        public static IQueryable<SignSheet> ApplyParameters(IQueryable<SignSheet> data, Parameters parameters)
        {
            // Complete has to run first: it sets WithKilled to false when the caller supplied
            // none, before Validate checks the required parameters.
            parameters.Complete();
            parameters.Validate();
            data = data.Where(parameters.GetFilter<SignSheet>());
            if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
            DoApplyParameters(ref data, parameters);
            return data;
        }
        private static void DoApplyParameters(ref IQueryable<SignSheet> data, Parameters parameters)
        {
            switch (parameters.Subset)
            {
                case Subset.My:
                    data = GetMy(data);
                    break;
                case Subset.Partisipant:
                    data = GetIParticipant(data);
                    break;
                default:
                    break;
            }
        }
        #endregion ApplyParameters
    }
}
