namespace Ragtime.Private {
    using System.Linq;
    using System.Linq.Expressions;
    using Ragtime.Data;
    using Ragtime.TableViewer;
    
    
    /// <summary>
    /// Сервисные методы для типа Ragtime.SignSheet.SignParticipant
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    [Ragtime.DataService.ServiceAttribute("Ragtime.SignSheet.SignParticipant")]
    internal class _93b92288d54d455b825c5858abd7cb17_DataService : Ragtime.DataService.HandlerBase {
        
        /// <summary>
        /// Получение данных для таблицы в представлении таблицы
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetTableData_93b92288d54d455b825c5858abd7cb17")]
        public static void GetTableData(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignParticipant> handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignParticipant>();
            Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters> args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters>>("args");
            IQueryable<Ragtime.SignSheet.SignParticipant> query = Ragtime.SignSheet.SignParticipant.ApplyParameters(Ragtime.SignSheet.SignParticipant.PermittedRecords(), args.Parameters);
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }
        
        /// <summary>
        /// Получение возможных значений функционального фильтра для колонки
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetFilterValues_93b92288d54d455b825c5858abd7cb17")]
        public static void GetFilterValues(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignParticipant> handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignParticipant>();
            Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters> args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters>>("args");
            IQueryable<Ragtime.SignSheet.SignParticipant> query = Ragtime.SignSheet.SignParticipant.ApplyParameters(Ragtime.SignSheet.SignParticipant.PermittedRecords(), args.Parameters);
            object[] vals = handler.Run(args, query);
            call.SetResult(vals, true);
        }
        
        /// <summary>
        /// Выделить все строки в таблице представления
        /// </summary>
        [Ragtime.DataService.MethodAttribute("SelectAll_93b92288d54d455b825c5858abd7cb17")]
        public static void SelectAll(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters> args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters>>("args");
            IQueryable<Ragtime.SignSheet.SignParticipant> query = Ragtime.SignSheet.SignParticipant.ApplyParameters(Ragtime.SignSheet.SignParticipant.PermittedRecords(), args.Parameters);
            IQueryable<string> ids = query.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.SignSheet.SignParticipant>());
            call.SetResult(ids.ToArray());
        }
        
        /// <summary>
        /// Получить данные по их идентификаторам
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetByNodeId_93b92288d54d455b825c5858abd7cb17")]
        public static void GetByNodeId(Ragtime.DataService.Call call) {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            IQueryable<Ragtime.SignSheet.SignParticipant> tbl = Ragtime.SignSheet.SignParticipant.PermittedRecords();
            IQueryable<Ragtime.SignSheet.SignParticipant> query = tbl.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.SignSheet.SignParticipant>(nodeIds));
            call.SetResult(query.ToArray());
        }
        
        /// <summary>
        /// Открыть документ
        /// </summary>
        [Ragtime.DataService.MethodAttribute("OpenInstance_93b92288d54d455b825c5858abd7cb17")]
        public static void OpenInstance(Ragtime.DataService.Call call) {
        }
        
        /// <summary>
        /// Закрыть документ
        /// </summary>
        [Ragtime.DataService.MethodAttribute("CloseInstance_93b92288d54d455b825c5858abd7cb17")]
        public static void CloseInstance(Ragtime.DataService.Call call) {
        }
        
        /// <summary>
        /// Экспорт в Excel
        /// </summary>
        [Ragtime.DataService.MethodAttribute("ExcelExport_93b92288d54d455b825c5858abd7cb17")]
        public static void ExcelExport(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignParticipant> args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignParticipant>>("args");
            call.SetResult(new Ragtime.TableViewer.ExcelExportHandler().Run(args));
        }
        
        /// <summary>
        /// Получить сводную информацию
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetTotals_93b92288d54d455b825c5858abd7cb17")]
        public static void GetTotals(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignParticipant> handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignParticipant>();
            Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters> args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters>>("args");
            IQueryable<Ragtime.SignSheet.SignParticipant> query = Ragtime.SignSheet.SignParticipant.ApplyParameters(Ragtime.SignSheet.SignParticipant.PermittedRecords(), args.Parameters);
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }
        
        /// <summary>
        /// Получить количество видимых строк таблицы для представления
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetRowCount_93b92288d54d455b825c5858abd7cb17")]
        public static void GetRowCount(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignParticipant> handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignParticipant>();
            Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters> args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignParticipant, Ragtime.SignSheet.SignParticipant.Parameters>>("args");
            IQueryable<Ragtime.SignSheet.SignParticipant> query = Ragtime.SignSheet.SignParticipant.ApplyParameters(Ragtime.SignSheet.SignParticipant.PermittedRecords(), args.Parameters);
            handler.Run(args, query);
            call.SetResult(handler.Result);
        }
    }
}
