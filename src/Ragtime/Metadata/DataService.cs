using System;
using System.Linq;
using Ragtime.DataService;

namespace Ragtime.Metadata
{
        /// <summary>
        /// Сервис данных для получения данных о метаданных
        /// </summary>
        [Service("Ragtime.Metadata.Cataloque")]
        static class DataService
        {
                /// <summary>
                /// Метод получения элемент метаданных по идентификатору
                /// </summary>
                [Method(UseDb = false)]
                public static void GetItem(Call call)
                {
                        var id = call.GetParam<Guid>("id");
                        // When the caller omits the flag, it defaults to true.
                        var throwException = call.TryGetParam<bool>("throwException", () => true);
                        var result = Cataloque.GetItem(id, throwException);
                        call.SetResult(result);
                }

                /// <summary>
                /// Метод получения множества элементов метаданных указанного класса
                /// </summary>
                [Method(UseDb = false)]
                public static void GetItems(Call call)
                {
                        var fullName = call.GetParam<string>("fullName");
                        // Only types in the assembly that defines Cataloque resolve; fullName must
                        // be the namespace-qualified name, and any other name gives null.
                        var type = typeof(Cataloque).Assembly.GetType(fullName);
                        // Items are boxed into an object array so the result holds elements of any
                        // metadata class.
                        var result = Cataloque.GetItems(type).ToArray<object>();
                        call.SetResult(result);
                }
        }
}
