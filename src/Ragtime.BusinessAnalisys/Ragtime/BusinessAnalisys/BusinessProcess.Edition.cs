using LinqToDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Client;
using System;
using System.Collections.Concurrent;

using Ragtime.RefObject;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {
        /// <summary> Вывести печатную форму бизнес-процесса по ссылке на редакцию </summary>
        /// <returns> Возвращается ссылка на репорт </returns>
        [Ui]
        public static System.Guid PrintEdition ( System.Guid @ref, Int32 edition )
        {
            Guid reportRef = Guid.Empty;

            return reportRef;
        }

    }
}
