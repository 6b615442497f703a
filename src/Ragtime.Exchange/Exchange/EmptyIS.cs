using System;
using System.Collections.Generic;
using Ragtime;
using Ragtime.Dev;

namespace Ragtime.Exchange
{
  /// <summary>
  /// Внешняя система, обменивающаяся с нашей целевой системой.<br/>
  /// Реализует пустой обработчик сообщений для тестирования алгоритмов.
  /// </summary>
  // Named here too: linq2db would otherwise take the table of the IReferencable interface.
  [LinqToDB.Mapping.Table("Ragtime_Exchange_IS", IsColumnAttributeRequired = true)]
  public class EmptyIS : IS
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public EmptyIS()
    {
      Name = "Отладка";

      // Only declares the two parameters; this class never reads their values.
      Params = new List<Param>() {
        new Param() { Name = "WsAddress", Description = "Адрес веб-сервиса" },
        new Param() { Name = "WsPassword", Description = "Пароль веб-сервиса" }
      };
    }

    protected override string DoCheckParams()
    {
      // Reports success without reading the parameter values, whatever they hold.
      return "Готово";
    }

    public override void CompleteMessage(Message message)
    {
      // Stamps the message with REF, the same Guid this class is registered under in Init.
      message.ISRef = REF;

      message.Presentation = "Сообщение";
    }

    public override Command DoProcessIn(Message message)
    {
      message.ProcessLog.Add("Начинаем обработку...");

      message.ProcessLog.Add("Продолжаем обработку...");

      message.ProcessLog.Add("Готово");

      // Always Ok: only log lines are added.
      return Command.Ok;
    }

    public override Command DoSendOut(Message message)
    {
      message.ProcessLog.Add("Начинаем отсылку...");

      message.ProcessLog.Add("Продолжаем отсылку...");

      message.ProcessLog.Add("Готово");

      return Command.Ok;
    }

    /// <summary>
    /// Регистрация внешней системы
    /// </summary>
    [Runtime.Init]
    public static void Init()
    {
      // Uses the REF that CompleteMessage writes into ISRef, so both refer to one field.
      Register<EmptyIS>(REF);
    }

    /// <summary>
    /// Гуид
    /// </summary>
    public static Guid REF = System.Guid.Parse("152E5AC9-D1C9-4DF5-ACC5-719CC6F71902");
  }
}
