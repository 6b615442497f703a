using System.Threading.Tasks;

namespace Ragtime
{
    /// <summary>
    /// What Ragtime.Application does to start and stop: Application.DefaultHandler, or the one the
    /// host sets (Ragtime.ApplicationHandler).
    /// </summary>
    public interface IApplicationHandler
    {
        void Start();
        Task Stop();
        /// <summary>Stage 1 registers the unit (metadata, services...), stage 2 runs its [Init] methods.</summary>
        void InitializeUnit(Runtime.Unit unit, int stage);
        /// <summary>Runs the unit's [Start] methods.</summary>
        void StartUnit(Runtime.Unit unit);
    }
}
