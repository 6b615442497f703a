using Newtonsoft.Json;
using Ragtime.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Signal
{
    /// <summary>
    /// Сигнализация (нужных объектов)
    /// Упрощённая реализация
    /// Каждый клиент имеет свой circular-буфер в котором может накапливаться множество сигналов для конкретного клиента
    /// Клиенту выдаются сигналы если он подписался на них
    /// Через сигналы можно только оповещать, но не передавать какие-то серьезные данные
    /// </summary>
    [Ragtime.DataService.Service("Ragtime.Signal")]
    public static class Service
    {
        /// <summary>
        /// Stored only for clients that have already called Sync and are subscribed to key; other
        /// clients never receive this signal.
        /// </summary>
        public static void Enqueue(string key, object signalData = null)
        {
            // Iterates a snapshot of ids. A client may be removed meanwhile, hence TryGetValue.
            foreach (var clientId in _Data.Keys.ToArray())
                if (_Data.TryGetValue(clientId, out var clientData))
                    clientData.AddSignal(key, signalData);
        }

        /// <summary>
        /// Метод сервера, позволяет подписываться на уведомления, с тем, чтобы обновлять данные
        /// - Клиент подписывается (одним список на все объекты) на ключи, по которым он может обновлять свои данные
        /// - Клиенту выдаются накопленные для него сигналы
        /// </summary>
        [Ragtime.DataService.Method(UseDb = false)]
        static void Sync(DataService.Call call)
        {
            var clientId = call.Context.AppInstanceId;
            // The key list replaces the whole subscription on each call. A call without keys
            // unsubscribes from everything.
            var subscriptions = call.TryGetParam<string[]>("keys", () => new string[0]).ToHashSet();
            if (!_Data.TryGetValue(clientId, out var clientData))
            {
                clientData = new ClientData();
                _Data[clientId] = clientData;
            }
            clientData.SetSubscription(subscriptions);
            // Returns the signals collected since the previous call and clears them.
            call.SetResult(clientData.UnloadSignals());
        }

        /// <summary>
        /// Удаляет данные о приложениях при остановке их экземпляра
        /// </summary>
        [Runtime.Init]
        static void Initialize()
        {
            // Without this, entries for stopped instances would stay in _Data.
            Application.OnInstanceStop += (instanceId) => _Data.TryRemove(instanceId, out var _);
        }

        private static ConcurrentDictionary<string, ClientData> _Data = new ConcurrentDictionary<string, ClientData>();

        private class ClientData
        {
            private HashSet<string> _Subscriptions = new HashSet<string>();
            /// <summary>
            /// Holds at most 100 signals per client between two Sync calls.
            /// </summary>
            private CircularBuffer<SignalDto> _Signals = new CircularBuffer<SignalDto>(100);

            public void AddSignal(string key, object data)
            {
                if (_Subscriptions.Contains(key))
                {
                    // Enqueue and Sync may run on different threads, so both lock the buffer.
                    lock (_Signals)
                        _Signals.Enqueue(new SignalDto { Key = key, Data = data });
                }
            }

            public void SetSubscription(HashSet<string> newKeys)
            {
                _Subscriptions = newKeys;
            }

            public SignalDto[] UnloadSignals()
            {
                if (_Signals.Count == 0) return new SignalDto[0];
                lock (_Signals)
                    return _Signals.DequeueAll();
            }
        }

        private class SignalDto
        {
            [JsonProperty("key")]
            public string Key;

            [JsonProperty("data")]
            public object Data;
        }
    }
}
