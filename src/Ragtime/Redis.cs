/*
 * Lazily opens shared connections to a Redis server on localhost and exposes its database and
 * pub/sub subscriber; AppKey scopes keys per host.
 */
using System.Linq;
using StackExchange.Redis;

namespace Ragtime
{
    public static class Redis
    {
        private static object _Lock = new();

        /// <summary>
        /// E.g. host Id "h1" and value "jobs" give "[h1]jobs".
        /// </summary>
        public static string AppKey(string value) =>
            "[" + HostConfig.Get().Id + "]" + value;

        public static IDatabase Db => Connection.GetDatabase();

        public static ISubscriber Subscriber
        {
            get
            {
                // Checked through the admin connection on the first endpoint: keyspace
                // notifications must be set exactly to "AKE", otherwise it throws. The flag is set
                // only after a passing check, so a failure is checked again on the next access.
                if (!_SubscriptionConfigChecked)
                {
                    var server = AdminConnection
                        .GetServer(AdminConnection.GetEndPoints(true)[0]);
                    if (server.ConfigGet("notify-keyspace-events").First().Value != "AKE")
                        throw new OperationError("8C9FCB16DE5B",
                            "Redis config: notify-keyspace-events MUST be AKE");
                    _SubscriptionConfigChecked = true;
                }

                return Connection.GetSubscriber();
            }
        }

        private static bool _SubscriptionConfigChecked;

        // ----------

        private static ConnectionMultiplexer? _Connection;
        public static ConnectionMultiplexer Connection => Utils.Cached(ref _Connection,
            _Lock, () => ConnectionMultiplexer.Connect("localhost"));

        private static ConnectionMultiplexer? _AdminConnection;
        /// <summary>
        /// Needs allowAdmin for the CONFIG GET call in Subscriber; both connections are created
        /// under the shared _Lock.
        /// </summary>
        public static ConnectionMultiplexer AdminConnection => Utils.Cached(ref _AdminConnection,
            _Lock, () => ConnectionMultiplexer.Connect("localhost,allowAdmin=true"));
    }
}
