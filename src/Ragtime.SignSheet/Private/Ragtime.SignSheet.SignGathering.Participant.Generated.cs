namespace Ragtime.Private {
    using System.Linq;
    using System.Linq.Expressions;
    using Ragtime.Data;
    using Ragtime.TableViewer;
    
    
    /// <summary>
    /// Сервисные методы для типа Ragtime.SignSheet.SignGathering.Participant
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    [Ragtime.DataService.ServiceAttribute("Ragtime.SignSheet.SignGathering")]
    internal class SignGatheringParticipantDataService : Ragtime.DataService.HandlerBase {
        
        /// <summary>
        /// Получение данных для таблицы в представлении таблицы
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetTableData_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void GetTableData(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignGathering.Participant> handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignGathering.Participant>();
            Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignGathering.Participant, object> args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignGathering.Participant, object>>("args");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }
        
        /// <summary>
        /// Получение возможных значений функционального фильтра для колонки
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetFilterValues_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void GetFilterValues(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignGathering.Participant> handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignGathering.Participant>();
            Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignGathering.Participant, object> args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignGathering.Participant, object>>("args");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            object[] vals = handler.Run(args, query);
            call.SetResult(vals, true);
        }
        
        /// <summary>
        /// Выделить все строки в таблице представления
        /// </summary>
        [Ragtime.DataService.MethodAttribute("SelectAll_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void SelectAll(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignGathering.Participant, object> args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignGathering.Participant, object>>("args");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            IQueryable<string> ids = query.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.SignSheet.SignGathering.Participant>());
            call.SetResult(ids.ToArray());
        }
        
        /// <summary>
        /// Получить данные по их идентификаторам
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetByNodeId_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void GetByNodeId(Ragtime.DataService.Call call) {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> tbl = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = tbl.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.SignSheet.SignGathering.Participant>(nodeIds));
            call.SetResult(query.ToArray());
        }
        
        /// <summary>
        /// Открыть документ
        /// </summary>
        [Ragtime.DataService.MethodAttribute("OpenInstance_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void OpenInstance(Ragtime.DataService.Call call) {
        }
        
        /// <summary>
        /// Закрыть документ
        /// </summary>
        [Ragtime.DataService.MethodAttribute("CloseInstance_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void CloseInstance(Ragtime.DataService.Call call) {
        }
        
        /// <summary>
        /// Экспорт в Excel
        /// </summary>
        [Ragtime.DataService.MethodAttribute("ExcelExport_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void ExcelExport(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignGathering.Participant> args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignGathering.Participant>>("args");
            call.SetResult(new Ragtime.TableViewer.ExcelExportHandler().Run(args));
        }
        
        /// <summary>
        /// Получить сводную информацию
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetTotals_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void GetTotals(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignGathering.Participant> handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignGathering.Participant>();
            Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignGathering.Participant, object> args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignGathering.Participant, object>>("args");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }
        
        /// <summary>
        /// Получить количество видимых строк таблицы для представления
        /// </summary>
        [Ragtime.DataService.MethodAttribute("GetRowCount_3098f7af5414c33bbf6bc3aed6bdb2a7")]
        public static void GetRowCount(Ragtime.DataService.Call call) {
            Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignGathering.Participant> handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignGathering.Participant>();
            Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignGathering.Participant, object> args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignGathering.Participant, object>>("args");
            IQueryable<Ragtime.SignSheet.SignGathering.Participant> query = Ragtime.SignSheet.SignGathering.Participant.PermittedRecords();
            handler.Run(args, query);
            call.SetResult(handler.Result);
        }
    }
}
