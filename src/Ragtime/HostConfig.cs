/*
 * Host settings bound once from their section and cached; Get throws when Id is missing or empty,
 * so callers such as Application.Id and Redis.AppKey always get a non-empty Id.
 */
namespace Ragtime
{
    public class HostConfig
    {
        public const string Section = "ragtime:host";
        private static HostConfig? _HostConfig;

        public static HostConfig Get() => Utils.Cached(ref _HostConfig, () =>
        {
            var config = Configuration.Current.Get<HostConfig>(Section);
            OperationError.ThrowIf(string.IsNullOrEmpty(config.Id),
                "F2199365F08B", () => $"Конфигурация не задана: {Section}.Id");
            return config;
        });

        public string? Id { get; set; }
    }
}
