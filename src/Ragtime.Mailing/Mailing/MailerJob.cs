/*
 * Periodic job that, unless Config disables mailing, opens the database, logs a step, reads mail
 * settings and runs WhatsNewMailer with them, or logs why mail cannot be sent.
 */
using Ragtime.Mail;
using Ragtime.Metadata;
using Ragtime.Serialization;
using Ragtime.Jobs;
using Ragtime.Data;


namespace Ragtime.Mailing
{
    [Periodical(10, 0)]
    internal class MailerJob : Job<bool>
    {
        public MailerJob() =>
            Id = GetType().FullName;

        public override string Title =>
            "Почтовая рассылка";

        public override bool ShouldRun =>
            !Config.Get().Disabled;

        private Mail.Config _MailConfig;

        public override bool Body()
        {
            // Without a configured database, nothing is logged or sent.
            if (Data.Database.Configured())
            {
                using (Data.Database.Use())
                {
                    Log.Step().Write();
                    _MailConfig = Mail.Config.Get();

                    if (!_MailConfig.CanSendMail)
                    {
                        Log.Inactive("Настройки почты не позволяют отправлять электронные письма").Write();
                        // Every path returns true, including this one.
                        return true;
                    }
                    new WhatsNewMailer(_MailConfig).Run();
                    
                }
            }
            return true;
        }
    }
}
