/*
 * Builds mailing log entries: one per run, one when mailing is inactive with a reason, and one per
 * sent or failed letter. Each factory returns an entry without writing it, and the caller calls
 * Write, as MailerJob does. Lifetimes run from hours for run steps through days for inactivity to
 * weeks for per-user outcomes.
 */
using Ragtime.Mail;
using Ragtime.Security;

namespace Ragtime.Mailing
{
    internal static class Log
    {
        /// <summary>
        /// Each factory below sets exactly one of these Op values.
        /// </summary>
        public const string OpStep = "Почтовая рассылка: очередная итерация";
        public const string OpInactive = "Почтовая рассылка: неактивна";
        public const string OpSent = "Почтовая рассылка: письмо послано";
        public const string OpSendFailed = "Почтовая рассылка: не удалось послать письмо";

        /// <summary>
        /// Written on every run, so it uses the shortest lifetime (hours) to keep the log small.
        /// </summary>
        public static Ragtime.Log Step() =>
            new Ragtime.Log
            {
                Op = OpStep,
                Description = "Очередная итерация почтовой рассылки",
                LongDescription = "Очередная итерация почтовой рассылки",
                TimeToLive = Ragtime.Log.Lifetime.Hours
            };

        /// <summary>
        /// The reason is appended to the long text as given; the short description is the same for
        /// any reason.
        /// </summary>
        public static Ragtime.Log Inactive(string reason) =>
            new Ragtime.Log
            {
                Op = OpInactive,
                Description = "Почтовая рассылка отключена",
                LongDescription = "Почтовая рассылка отключена. Причина: " + reason,
                TimeToLive = Ragtime.Log.Lifetime.Days
            };

        /// <summary>
        /// User must not be null, since its Name and Email are read into the text; the finished
        /// entry is then passed with the user to RefObject.Log.Complete.
        /// </summary>
        public static Ragtime.Log Sent(User user, string list)
        {
            var log = new Ragtime.Log
            {
                Op = OpSent,
                Description = $"Послано письмо '{list}'",
                LongDescription = $"Пользователю {user.Name} на адрес {user.Email} послано очередное письмо в рамках почтовой рассылки '{list}'",
                TimeToLive = Ragtime.Log.Lifetime.Weeks
            };

            Ragtime.RefObject.Log.Complete(log, user);
            return log;
        }

        public static Ragtime.Log SendFailed(User user, string list, string reason)
        {
            var log = new Ragtime.Log
            {
                Op = OpSendFailed,
                Description = $"Не удалось послать письмо '{list}'",
                LongDescription = $"Не удалось послать письмо на адрес {user.Email}. Причина: {reason}",
                TimeToLive = Ragtime.Log.Lifetime.Weeks
            };

            Ragtime.RefObject.Log.Complete(log, user);
            return log;
        }
    }
}
