/*
 * Runs the periodic exchange queue for one information system (IS). Schedule registers or removes
 * a recurring job keyed by the IS reference, depending on its Period. Each run reloads the IS,
 * runs its optional before-hooks, and processes pending incoming and then outgoing messages in
 * MessageDate order. Each message is marked Processing and written, handed to the IS handler, and
 * the resulting Command sets its new status, retry count and log entry before it is written again.
 * Log entries tagged with the Service operation names record scheduling, per-run totals, errors
 * and per-message outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime;
using Newtonsoft.Json;

namespace Ragtime.Exchange
{
	/// <summary>
	/// Operation names used as the Op of log entries written by the queue processor.
	/// </summary>
	public static class Service
	{
		public const string SCHEDULED = "Обмен: запуск очереди";
		public const string PROCESS_MESSAGES = "Обмен: обработка сообщений";
		public const string PROCESS_MESSAGE = "Обмен: обработка сообщения";
		public const string CLEAR = "Обмен: очистка";
	}

  public class ServiceCommand
  {
    public string Id;
    public string Caption;
    public string Description;
    /// <summary>
    /// Execute is excluded from JSON, so only Id, Caption and Description serialize.
    /// </summary>
    [JsonIgnore]
    public Action<IS> Execute;
  }

  public class MessageInfo
  {
    public string Presentation;
    public Type DtoType;
    /// <summary>
    /// Starts as an empty set, so Schemas is non-null right after construction.
    /// </summary>
    public System.Xml.Schema.XmlSchemaSet Schemas = new System.Xml.Schema.XmlSchemaSet();
  }

  /// <summary>
  /// Job bound to one IS by its Guid. Its Id comes from GetJobId, the same id Schedule uses, so
  /// scheduled runs and direct runs carry the same job id.
  /// </summary>
  internal class QueueProcessor : Jobs.Job<bool>
  {
    /// <summary>
    /// Only the reference is kept, and Body reloads the IS each run, so later changes to Period,
    /// ProcessIn, SendOut or RetryCount apply on the next pass.
    /// </summary>
    private Guid _ISRef;

    /// <summary>
    /// Добавляет задание в очередь для сообщений, которые относятся к входящим и исходящим
    /// </summary>
    /// <param name="is"></param>
    public static void Schedule(IS @is)
    {
      string title;
      string description;
      // Both branches address the scheduler by this id, so rescheduling an IS targets the same
      // entry.
      string jobId = GetJobId(@is.Ref);
      // A zero or negative Period disables processing: the job is removed and the log records why.
      if (@is.Period <= 0)
      {
        Jobs.Scheduler.Remove(jobId);
        title = "Обработка сообщений не производится";
        description = "Информационная система не будет обрабатывать сообщения, потому что частота обработки равна 0";
      }
      else
      {
        // Period is in minutes, so a Period of 15 gives a 15-minute interval.
        Jobs.Scheduler.AddOrUpdate(jobId, () => new QueueProcessor(@is.Ref), TimeSpan.FromMinutes(@is.Period));
        title = "Запущена обработка сообщений";
        description = "Сообщения будут обрабатываться каждые(ую) " + @is.Period + " мин.";
      }
      var entry = new Log
      {
        Op = Service.SCHEDULED,
        TimeToLive = Log.Lifetime.Hours,
        TypeRef = IS.Metadata.Id,
        ObjectRef = @is.Ref,
        Description = title,
        LongDescription = description
      };
      // Both outcomes, enabled and disabled, are logged with the IS as the object.
      entry.TryWrite();
    }

    /// <summary>
    /// Starts one pass immediately with a new processor for the given IS, outside the schedule.
    /// </summary>
    public static void Run(Guid isRef)
    {
      (new QueueProcessor(isRef)).Start(false, false);
    }

    public QueueProcessor(Guid isRef)
    {
      _ISRef = isRef;
      // This must equal the id Schedule uses for the same IS.
      Id = GetJobId(isRef);
    }

    public override string Title
    {
      get { return "Обработка очереди сообщений информационной системы: " + _ISRef; }
    }

    public override bool Body()
    {
      // The database scope covers the whole pass, including the error logging in the catch block.
      using (Data.Database.Use())
      {
        try
        {
          // Получим информационную систему
          var @is = GetIS(_ISRef);
          // The Period is checked again because the IS may have been disabled after scheduling. In
          // that case the run ends without touching messages.
          if (@is.Period <= 0)
            return true;
          // Обработка входящих и исходящих сообщений
          int ok_in = 0, ok_out = 0;
          // Each direction is gated by its own flag, and its hook runs before its messages are
          // processed.
          if (@is.ProcessIn)
          {
            BeforeProcessIn(@is);
            ok_in = ProcessMessages(@is, MessageDirection.In);
          }
          if (@is.SendOut)
          {
            BeforeSendOut(@is);
            ok_out = ProcessMessages(@is, MessageDirection.Out);
          }
          // A summary is written only when at least one message ended Ok. Runs with only retries,
          // failures or Keep write no summary.
          if (ok_in != 0 || ok_out != 0)
          {
            var entry = new Log
            {
              Op = Service.PROCESS_MESSAGES,
              TimeToLive = Log.Lifetime.Hours,
              TypeRef = IS.Metadata.Id,
              ObjectRef = _ISRef,
              Description = "Обработано: " + ok_in + " входящих; " + ok_out + " исходящих",
              LongDescription = string.Format("На очередном шаге обработке успешно обработано {0} входящих и {1} исходящих сообщений", ok_in, ok_out)
            };
            entry.TryWrite();
          }
        }
        catch (Exception exception)
        {
          // Any exception is logged here and not rethrown, including the OperationError from GetIS
          // for an unknown IS. Body still returns true.
          var entry = new Log
          {
            Op = Service.PROCESS_MESSAGES,
            TimeToLive = Log.Lifetime.Hours,
            TypeRef = IS.Metadata.Id,
            ObjectRef = _ISRef,
            Description = "Ошибка: " + exception.Message,
            LongDescription = "При обработке сообщений возникла ошибка\n" + exception.ToString()
          };
          entry.TryWrite();
        }
      }
      return true;
    }

    private void BeforeProcessIn(IS @is)
    {
      var log = new List<string>();
      @is.DoBeforeProcessIn(log);
      // An entry is written only when the hook added at least one line to the list.
      if (log.Count > 0)
      {
        var entry = new Log
        {
          Op = Service.PROCESS_MESSAGES,
          TimeToLive = Log.Lifetime.Hours,
          TypeRef = IS.Metadata.Id,
          ObjectRef = _ISRef,
          Description = "Дополнительные действия перед обработкой входящих сообщений",
          LongDescription = "Дополнительные действия перед обработкой входящих сообщений"
        };
        entry.TryWrite();
      }
    }

    private void BeforeSendOut(IS @is)
    {
      var log = new List<string>();
      @is.DoBeforeSendOut(log);
      // As for incoming messages, an entry is written only when the hook filled the list.
      if (log.Count > 0)
      {
        var entry = new Log
        {
          Op = Service.PROCESS_MESSAGES,
          TimeToLive = Log.Lifetime.Hours,
          TypeRef = IS.Metadata.Id,
          ObjectRef = _ISRef,
          Description = "Дополнительные действия перед обработкой исходящих сообщений",
          LongDescription = "Дополнительные действия перед обработкой исходящих сообщений"
        };
        entry.TryWrite();
      }
    }

    private int ProcessMessages(IS @is, MessageDirection direction)
    {
      int ok = 0;
      // GetMessages returns a snapshot of references, and each message is loaded fresh just before
      // it is processed. The return value counts only messages that ended Ok.
      foreach (var messageRef in GetMessages(direction))
      {
        if (ProcessMessage(@is, Message.Get(messageRef, true)))
          ok++;
      }
      return ok;
    }
    /// <summary>
    ///  Метод для обработки одного сообщения
    /// </summary>
    /// <param name="message"></param>
    /// <returns>true - сообщение удачно обработано, false - еще нет</returns>
    private bool ProcessMessage(IS @is, Message message)
    {
      // Отмечаем как обрабатываемое
      message.Status = MessageStatus.Processing;
      // The Processing status is persisted before the handler runs, so the message is recorded as
      // in progress during the call.
      message.Write();

      // Собираем журнал обработки
      message.ProcessLog = new List<string>();

      // Далее происходит выполнение основной логики по работе с сообщениями

      Command command;
      // Empty messages skip the handler and always count as Ok. A handler exception becomes Retry
      // through Execute's default value.
      if (message.IsEmpty)
        command = ProcessEmpty(message);
      else if (message.Direction == MessageDirection.In)
        command = Execute(message, () => @is.DoProcessIn(message), Command.Retry);
      else
        command = Execute(message, () => @is.DoSendOut(message), Command.Retry);

      // Доп. обработка
      if ((command == Command.Retry) && (message.RetryCount >= @is.RetryCount))
        command = Command.Fail;

      // Пишем запись в журнал
      var entry = new Log
      {
        Op = Service.PROCESS_MESSAGE
      };
      // Retry limit, applied just above: with an IS RetryCount of 3, the first three failures
      // yield Retry and raise the count from 0 to 3. The fourth failure sees 3 >= 3 and becomes
      // Fail.
      switch (command)
      {
        case Command.Keep:
          message.Status = MessageStatus.Pending;
          // ProcessLog was set to a new list before the handler ran. A null here means the handler
          // cleared it, which makes Keep write no entry.
          if (message.ProcessLog != null)
          {
            entry.Description = "Требуется повторная обработка";
            entry.LongDescription = "Сообщение оставлено в очереди, так как требуется повторная обработка";
          }
          else
            entry = null;
          break;
        case Command.Ok:
          message.Status = MessageStatus.Processed;
          entry.Description = "Обработано успешно";
          entry.LongDescription = "Обработано успешно. Журнал обработки - см. данные.";
          break;
        case Command.Fail:
          message.Status = MessageStatus.Failed;
          entry.Description = "Обработано с ошибкой";
          entry.LongDescription = "Сообщение обработано с ошибкой и больше обрабатываться не будет. Журнал обработки - см. данные.";
          break;
        case Command.Retry:
          // The retry count is raised only on this path, so Keep never uses up retries.
          message.RetryCount = message.RetryCount + 1;
          message.Status = MessageStatus.Pending;
          entry.Description = "Временная ошибка";
          entry.LongDescription = "При попытке обработки возникла ошибка. Запланирована повторная обработка.";
          break;
      }
      if (entry != null)
      {
        entry.TypeRef = Message.Metadata.Id;
        entry.ObjectRef = message.Ref;
        entry.ObjectPresentation = message.Presentation;
        // The process-log lines are joined by newlines. The null check covers a handler that
        // cleared the log.
        entry.Data = message.ProcessLog?.Join("\n");
        message.AddLog(entry);
      }

      // The date and status are set for every outcome, and this second write persists the status,
      // retry count and log.
      message.ProcessDate = DateTimeOffset.UtcNow;
      message.Write();

      return command == Command.Ok;
    }

    /// <summary>
    /// Filters to this IS, the given direction and Pending, ordered by MessageDate.
    /// </summary>
    private Guid[] GetMessages(MessageDirection direction)
    {
      var messages = Message.Records()
        .Where(msg => (msg.ISRef == _ISRef) && (msg.Direction == direction) && (msg.Status == MessageStatus.Pending))
        .OrderBy(msg => msg.MessageDate)
        .Select(msg => new { Ref = msg.Ref, Postponed = msg.Postponed })
        .ToArray();
      // If every pending message is postponed, nothing is returned. Otherwise all are returned,
      // postponed ones included. For example, with three pending and one not postponed, all three
      // are processed.
      return messages.Any(a => !a.Postponed) ? messages.Select(a => a.Ref).ToArray() : new Guid[0];
    }
    private Message GetMessage(MessageDirection direction)
    {
      var messages = Message.Records()
        .Where(msg => (msg.ISRef == _ISRef) && (msg.Direction == direction) && (msg.Status == MessageStatus.Pending))
        .OrderBy(msg => msg.MessageDate)
        .ToArray();
      // Uses the same filter, but returns the earliest message by date, which may itself be
      // postponed.
      return messages.Any(a => !a.Postponed) ? messages.First() : null;
    }

    private Command ProcessEmpty(Message message)
    {
      message.ProcessLog.Add("Пустое сообщение проигнорировано");
      return Command.Ok;
    }

    private static string GetJobId(Guid isRef)
    {
      // For example, the id is "Ragtime.Exchange.QueueProcessor/" followed by the IS Guid.
      return typeof(QueueProcessor).FullName + '/' + isRef;
    }

    private static IS GetIS(Guid @ref)
    {
      IS @is = IS.Get(@ref);
      // An unknown reference throws, and Body's catch block logs the error.
      if (@is == null)
        throw new OperationError("2D9BDCDFF36C", "Информационная система неизвестна");
      return @is;
    }

    /// <summary>
    /// Выполняет действие и обрабатывает исключения и результат
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="message"></param>
    /// <param name="action"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    private T Execute<T>(Message message, Func<T> action, T defaultValue = default(T))
    {
      try
      {
        // Exceptions are caught rather than rethrown. The caller must set message.ProcessLog
        // first, because the catch block appends the full exception text to it and returns
        // defaultValue.
        return action();
      }
      catch (Exception e)
      {
        message.ProcessLog.Add(e.ToString());
        return defaultValue;
      }
    }

  }
}
