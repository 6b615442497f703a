using System;

using Ragtime.Signal;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Сигнал изменения справочника
    /// </summary>
    public static class Signal
    {
        /// <summary>
        /// Вид действия над справочником
        /// </summary>
        public enum Action : int
        {
            /// <summary>
            /// Изменение записи
            /// </summary>
            Modified = 1
        }

        /// <summary>
        /// Уведомить об изменении справочника
        /// </summary>
        /// <param name="typeId">Вид справочника</param>
        /// <param name="familyRef">Ссылка на семейство</param>
        /// <param name="ver">Версия новой записи</param>
        public static void Notify(Guid typeId, Guid familyRef, Guid ver)
        {
            // Key combines type, family and Modified; the payload carries family and version as
            // strings.
            Service.Enqueue(GetKey(typeId, familyRef, Action.Modified),
                new { f = familyRef.ToString(), v = ver.ToString() });
        }

        /// <summary>
        /// Сформировать ключ сигнала
        /// </summary>
        /// <param name="typeId">Вид справочника</param>
        /// <param name="familyRef">Ссылка на семейство</param>
        /// <param name="action">Вид действия над справочником</param>
        public static string GetKey(Guid typeId, Guid familyRef, Action action)
        {
            // Capacity estimate: two 36-character GUID strings plus one, doubled, gives (36 + 36 +
            // 1) * 2 = 146.
            string type = typeId.ToString(), family = familyRef.ToString();
            return new KeyBuilder((type.Length + family.Length + 1) * 2)
                .AddGuid(type)
                .AddGuid(family)
                .AddInt16((ushort)action)
                .Build();
        }
    }
}
