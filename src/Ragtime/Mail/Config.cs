using System;
using System.Net;
using System.Net.Mail;

namespace Ragtime.Mail
{
    /// <summary>
    /// Outgoing mail settings (SMTP server and sender address), read from the application
    /// settings on each call, so a change takes effect without a restart.
    /// </summary>
    public class Config
    {
        public const string Section = "ragtime:mail";
        public static Config Get() => Configuration.Current.Get<Config>(Section);

        /// <summary>
        /// Turns sending off while keeping the other settings.
        /// </summary>
        public bool Disabled { get; set; } = false;

        public string Host { get; set; }

        public int Port { get; set; } = 25;

        public bool EnableSsl { get; set; } = false;

        /// <summary>
        /// Without a user name the server is used without authentication.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Sender address for messages that name no sender of their own.
        /// </summary>
        public string FromEmail { get; set; }

        /// <summary>
        /// Timeout of one send, in milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// Mail can be sent when sending is not turned off and both the server and the sender
        /// address are set.
        /// </summary>
        public bool CanSendMail => GetReason() == null;

        public void CheckCanSendMail()
        {
            var reason = GetReason();
            if (reason != null)
                throw new ApplicationError("Отправка электронной почты невозможна: " + reason);
        }

        private string GetReason()
        {
            if (Disabled)
                return $"отправка отключена в настройках ({Section}.Disabled)";
            if (string.IsNullOrWhiteSpace(Host))
                return $"не задан почтовый сервер ({Section}.Host)";
            if (string.IsNullOrWhiteSpace(FromEmail))
                return $"не задан адрес отправителя ({Section}.FromEmail)";
            return null;
        }

        public SmtpClient CreateSmtpClient()
        {
            CheckCanSendMail();
            var client = new SmtpClient(Host, Port)
            {
                EnableSsl = EnableSsl,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                Timeout = Timeout
            };
            if (!string.IsNullOrEmpty(UserName))
                client.Credentials = new NetworkCredential(UserName, Password);
            else
                client.UseDefaultCredentials = false;
            return client;
        }
    }
}
