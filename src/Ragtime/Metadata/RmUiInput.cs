namespace Ragtime.Metadata
{
  /// <summary>Строка полнотекстового поиска</summary>
  public enum FieldFulltextLookup
  {
    /// <summary>Нет строки полнотекстового поиска</summary>
    @false,
    /// <summary>Строка полнотекстового поиска. Точный поиск заданной последовательности символов, найденной в любом месте индексируемого массива</summary>
    Exact,
    /// <summary>Строка полнотекстового поиска. Строка ввода интерпретируется в соответстии с операторами точного совпадения slike</summary>
    @true,
  }

  /// <summary>Варианты действий при пустом значении до записи ссылки</summary>
  public enum FieldNoValueAction
  {
    /// <summary>Ничего не делать (значение null/default)</summary>
    None,
    /// <summary>Выдавать ошибку</summary>
    Error,
    /// <summary>Выдавать ошибку, если документ не черновик</summary>
    ErrorIfNotDraft,
    /// <summary>Записать автоматом когда будет записываться запись таблицы, равно рекомендации редактору</summary>
    Auto,
  }

  /// <summary>
  /// What to do when a value is longer than the field allows; Error is the default.
  /// </summary>
  public enum FieldTooLongAction
  {
    /// <summary>Выдавать ошибку</summary>
    Error,
    /// <summary>Обрезать до установленной длины</summary>
    Truncate
  }

}
