using System.Collections.Generic;

namespace Ragtime.Metadata
{
  /// <summary>Варианты скрытия поля</summary>
  public enum FieldHide
  {
    /// <summary>Показывать везде</summary>
    @false,
    /// <summary>Скрывать в карточке</summary>
    Form,
    /// <summary>Скрывать в списке</summary>
    List,
    /// <summary>Скрывать везде</summary>
    @true,
    /// <summary>Скрывать, когда открыта группа документов</summary>
    WhenGroupOpen,
    /// <summary>Скрывать, когда закрыта группа документов</summary>
    WhenGroupClosed
  }

}
