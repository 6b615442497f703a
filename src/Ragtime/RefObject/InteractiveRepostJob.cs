/*
 * Reposts a set of documents of one type as a background job. For types without a state model it
 * only schedules the documents through RepostJob and logs that they will be reposted at the next
 * database maintenance. Otherwise it calls the type's static _Repost method by reflection for each
 * ref, updates progress and honours cancellation. Per-document errors are logged and the loop
 * continues. Body returns true in every branch.
 */
namespace Ragtime.RefObject
{
    using System;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    using Ragtime.Jobs;
    using Ragtime.Metadata;

    public class InteractiveRepostJob : Job<bool>
    {
        private readonly Guid TypeId;
        private readonly Guid[] Refs;

        public override string Title => "Перепроведение документов";

        public InteractiveRepostJob(Guid typeId, Guid[] refs)
        {
            this.TypeId = typeId;
            this.Refs = refs;
        }

        public override bool Body()
        {
            RefObject md = Cataloque.GetItem<RefObject>(this.TypeId);
            if(!typeof(Ragtime.StateModel.IHasStateModel).IsAssignableFrom(Cataloque.GetType(this.TypeId)))
            {
                RepostJob.Schedule(this.TypeId, this.Refs, true);
                this.AddLog("Указанные документы запланированы для перепроведения. Они будут перепроведены при следующем обслуживании базы данных.", ErrorSeverity.Info);
            }
            else
            {
                this.CanCancel(true);

                // Presentations for all refs are loaded in one call up front, then read one by one
                // inside the loop for the progress text.
                Ragtime.Presentation.Service.Load(this.TypeId, this.Refs);
                MethodInfo repost = Cataloque.GetType(this.TypeId).GetMethod("_Repost");

                foreach(Guid @ref in this.Refs)
                {
                    if(this.CancellationRequested) break;

                    string toProcess = Ragtime.Presentation.Service.Get(this.TypeId, @ref);
                    this.SetProgress(toProcess);

                    // _Repost is invoked as a static method with the ref and true. The reflection
                    // wrapper is unwrapped so the log records the document's own exception.
                    try { repost.Invoke(null, new object[] { @ref, true }); }
                    catch(TargetInvocationException exc) { this.AddLog(ExceptionDispatchInfo.Capture(exc.InnerException).SourceException); }
                    catch(Exception exc) { this.AddLog(exc); }
                }
            }

            return true;
        }
    }
}
