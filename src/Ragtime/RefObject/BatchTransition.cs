/*
 * Serves two remote methods for moving a group of objects of one type through their state model.
 * GetStates reports which states the selected objects are in now. Start queues a background job
 * that applies one named transition to each object and returns only the job id to the caller. For
 * each object, the job loads it, takes an edit lock, skips it if it has a draft, runs the
 * transition and always releases the lock. Failures go into a shared log, and the job returns that
 * log as text with a success count and a failure count.
 */
namespace Ragtime.RefObject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using LinqToDB;
    using LinqToDB.Linq;

    using Ragtime.DataService;
    using Ragtime.Jobs;
    using Ragtime.Metadata;
    using Ragtime.StateModel;

    /// <summary>Обслуживание группового перехода по состояниям</summary>
    [Service("Ragtime.RefObject.BatchTransition")]
    internal class BatchTransition
    {
        [Method]
        private static void GetStates(Call call)
        {
            var typeId = call.GetParam<Guid>("typeId");
            var refs   = call.GetParam<Guid[]>("refs");

            var states =
                Data.Table<IHasStateModel>(typeId)
                    .Where(_ => refs.Contains(_.Ref))
                    .Select(_ => _._State)
                    .AsEnumerable().Distinct() // the state is read through an interface member, which the query cannot make distinct
                    .ToArray();

            // The result holds each distinct state once, and it is empty when no row matches refs.
            call.SetResult(states);
        }

        [Method]
        private static void Start(Call call)
        {
            // The caller gets the Id string back and uses it to refer to the running job, because
            // Start does not wait for the outcome.
            var job = new Job
                      {
                          Id             = Guid.NewGuid().ToString(),
                          TypeId         = call.GetParam<Guid>("typeId"),
                          Refs           = call.GetParam<Guid[]>("refs"),
                          Transition     = call.GetParam<string>("transition")
                      };

            job.Start(false, false);
            call.SetResult(job.Id);
        }

        /// <summary>
        /// Body's string result is the full text log: one message per logged failure, then a
        /// summary.
        /// </summary>
        private class Job : Job<string>
        {
            /// <summary>
            /// GetDocument and Run both append to this list, and Body joins it at the end. Each
            /// failure message is followed by an empty entry, which becomes a blank line in the
            /// output.
            /// </summary>
            private readonly List<string> _Log = new List<string>();

            public Guid TypeId;
            public Guid[] Refs;
            public string Transition;

            public override string Title => "Групповой переход";

            public override string Body()
            {
                var success = 0;
                var unsuccess = 0;

                // Cancellation is checked before each ref. Objects already processed stay changed,
                // and refs left over are counted neither as successes nor as failures.
                foreach(var @ref in Refs)
                {
                    if (CancellationRequested) break;

                    var doc = GetDocument(@ref);
                    // When the object could not be loaded, its ref is shown as progress text
                    // instead of a presentation.
                    SetProcess(doc?.Presentation ?? @ref.ToString());

                    // Every false result is counted as a failure, including silent ones with no
                    // log entry, such as objects without a state model or with a draft.
                    if (Run(doc)) success++; else unsuccess++;
                }

                this._Log.Add("");
                this._Log.Add("Обработка " + (CancellationRequested ? "прервана" : "завершена"));
                this._Log.Add($"Успешно обработано: {success}");
                this._Log.Add($"Не обработано: {unsuccess}");

                return this._Log.Join("\n");
            }

            private IRefObject GetDocument(Guid @ref)
            {
                    // An object that loads but is not an IRefObject becomes null here without a
                    // log entry, so Run counts it as a failure silently.
                    try { return Data.Get(TypeId, @ref) as IRefObject; }
                    catch(Exception exc)
                    {
                        this._Log.Add($"Документ Ref={@ref}: {exc.Message}");
                        this._Log.Add("");
                        return null;
                    }
            }

            private bool Run(IRefObject doc)
            {
                if (doc == null) return false;
                if (!(doc is IHasStateModel hasStateModel)) return false;

                try
                {
                    // The lock is keyed by the object's Ref string. Any status other than Ok
                    // counts as a failure.
                    var @lock = EditLock.Lock.Obtain(doc.Ref.ToString(), doc.Presentation);
                    if (@lock.Status != EditLock.Status.Ok)
                    {
                        this._Log.Add($"{doc.Presentation}: не удалось заблокировать");
                        this._Log.Add("");
                        return false;
                    }

                    // The lock is released before returning, so skipped objects with drafts are
                    // not left locked. They are counted as failures without a message.
                    if (doc is IHasEditions edition && edition.HasDraft)
                    {
                        EditLock.Lock.Release(@lock.Id);
                        return false;
                    }

                    bool transitionIsHidden = false;
                    try
                    {
                        // The predicate stores the Hidden flag of the transition it is given and
                        // accepts the transition only if it is not hidden. If the transition is
                        // hidden, the flag stays true and Run returns false.
                        hasStateModel.ExecuteTransition(Transition, default, true, t => !(transitionIsHidden = t.Ui.Hidden));
                    }
                    catch (Exception exc)
                    {
                        this._Log.Add($"{doc.Presentation}: не удалось выполнить переход. Причина: {exc.Message}");
                        this._Log.Add("");
                        return false;
                    }
                    finally { EditLock.Lock.Release(@lock.Id); }

                    return !transitionIsHidden;
                }
                catch (Exception exc)
                {
                    this._Log.Add($"{doc.Presentation}: Неожиданная ошибка: {exc.Message}");
                    this._Log.Add("");
                    return false;
                }
            }
        }
    }
}
