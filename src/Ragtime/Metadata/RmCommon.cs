namespace Ragtime.Metadata
{
  /// <summary>Способ ввода поля ссылки на иерархическом объекте</summary>
  public enum HierarchyType { None, Items, ItemsAndFolders, Hybrid }

  /// <summary>Действие в случае удаления (пометки удаления)</summary>
  public enum DeleteSemantics { Kill, Delete }

}
