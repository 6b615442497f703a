using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ragtime.Dev.Templating
{
  /// <summary>
  /// None is first, so it is the default value.
  /// </summary>
  public enum Language
  {
    None,
    CS,
    TS
  }

  /// <summary>Делегат обработчика документа для обработки используемых в нем символов. 
  /// Задача функции - проверка и конструирование множества ключей Symbols</summary>
  /// <param name="keys">Массив ключей для проверки</param>
  public delegate void SymbolProcessor(HashSet<string> keys);
}
