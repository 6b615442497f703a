/*
 * Builds and sends one email through SMTP, then writes an Email entry to the application log.
 * Callers fill a Message through the With* methods, which return the same instance so calls can be
 * chained, and then call Send or TrySend. Send resolves the sender and recipient and builds a
 * MailMessage. It gets an SmtpClient from the Config held by the instance and runs only the
 * network send on a thread-pool task. Log records the outcome against the optional owner object.
 * Initialize installs a process-wide server certificate check.
 */
using Ragtime.DataService;
using Ragtime.Metadata;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Ragtime.Data;

namespace Ragtime.Mail
{
    public class Message
    {
        /// <summary>
        /// Settings are read once here, so the Message keeps the settings that were current when it
        /// was created, even if they change before Send.
        /// </summary>
        public Message()
        {
            _Config = Config.Get();
        }

        public Message(Config config)
        {
            _Config = config;
        }

        private Config _Config;

        public List<Attachment> Attachments = new List<Attachment>();

        public Guid FromUserRef;

        Ragtime.Security.User _FromUser;

        public string FromEmail;

        public Message WithFrom(Guid userRef)
        {
            this.FromUserRef = userRef;
            return this;
        }

        public Message WithFrom(string email)
        {
            this.FromEmail = email;
            return this;
        }

        public Ragtime.Security.User FromUser
        {
            get { return Utils.Cached(ref _FromUser, () => Ragtime.Security.User.TryGet(this.FromUserRef, false));}
        }

        public Guid ToUserRef;

        Ragtime.Security.User _ToUser;

        public string ToEmail;

        public Message WithTo(Guid userRef)
        {
            this.ToUserRef = userRef;
            return this;
        }

        public Message WithTo(string email)
        {
            this.ToEmail = email;
            return this;
        }

        public Ragtime.Security.User ToUser
        {
            get{ return Utils.Cached(ref _ToUser, () => Ragtime.Security.User.TryGet(this.ToUserRef, false));}
        }

        public string Subject;

        public Message WithSubject(string value)
        {
            this.Subject = value;
            return this;
        }

        public string Body;

        public bool IsBodyHtml;

        public Message WithBody(string value)
        {
            this.Body = value;
            return this;
        }

        public Message WithAttachment(Attachment value)
        {
            this.Attachments.Add(value);
            return this;
        }

        public bool NoLog;

        public IMetadataObject OwnerMetadata;

        public Guid OwnerRef;

        public Message WithOwner(IMetadataObject metadata, Guid @ref)
        {
            this.OwnerMetadata = metadata;
            this.OwnerRef = @ref;
            return this;
        }

        public Task Send()
        {
            MailAddress mailFrom = null;
            MailAddress mailTo = null;

             
            // The sender is chosen in this order: a user reference, then an explicit FromEmail,
            // then the configured sender. With a reference, a missing user or a user without an
            // email throws before anything is sent. FromEmail is overwritten so that Log shows the
            // address actually used.
            if (NullOrEmpty.IsNotNullOrEmpty(this.FromUserRef)) 
            {
                ApplicationError.ThrowIf(this.FromUser == null, $"Отправитель не найден: {this.FromUserRef}" );
                ApplicationError.ThrowIf(NullOrEmpty.IsNullOrEmpty(this.FromUser.Email), $"email отправителя не указан: {this.FromUser.Presentation}");
                this.FromEmail = this.FromUser.Email;
                mailFrom = new MailAddress(this.FromUser.Email, this.FromUser.Presentation);
            }

            if(mailFrom == null && NullOrEmpty.IsNotNullOrEmpty(this.FromEmail)) mailFrom = new MailAddress(this.FromEmail);
            if(mailFrom == null)
            {
                // FromEmail is also set here for Log; a null or empty configured sender makes the
                // MailAddress constructor throw at this point.
                this.FromEmail = _Config.FromEmail;
                mailFrom = new MailAddress(_Config.FromEmail);
            }
            ApplicationError.ThrowIf(mailFrom == null, "Отправитель не указан");

            // The recipient follows the same order as the sender but has no configured fallback,
            // so either ToUserRef or ToEmail must be set.
            if (NullOrEmpty.IsNotNullOrEmpty(this.ToUserRef)) 
            {
                ApplicationError.ThrowIf(this.ToUser == null, $"Получатель не найден: {this.ToUserRef}" );
                ApplicationError.ThrowIf(NullOrEmpty.IsNullOrEmpty(this.ToUser.Email), $"email получателя не указан: {this.ToUser.Presentation}");
                this.ToEmail = this.ToUser.Email;
                mailTo = new MailAddress(this.ToUser.Email, this.ToUser.Presentation);
            }

            if (mailTo == null && NullOrEmpty.IsNotNullOrEmpty(this.ToEmail)) mailTo = new MailAddress(this.ToEmail);
            ApplicationError.ThrowIf(mailTo == null, "Получатель не указан");

            var message = new MailMessage(mailFrom,mailTo);

            message.Subject = this.Subject;
            message.Body = this.Body;
            message.IsBodyHtml = this.IsBodyHtml;

            // Null entries in Attachments are skipped rather than passed to MailMessage.
            foreach(var v in this.Attachments)
            {
                if(v != null) message.Attachments.Add(v);
            }

            // Throws ApplicationError on the caller's thread when sending is disabled or the host
            // or sender is blank in settings, so no task is started.
            var smtp = _Config.CreateSmtpClient();

            // Every check above throws synchronously; only smtp.Send runs on the pool. A send
            // failure is logged and rethrown, so the returned task faults with it, and a success
            // is logged as Info.
            var task = Task.Run(
                () =>
                {
                    try
                    {
                        smtp.Send(message);
                        this.Log(null);
                    }
                    catch(Exception e)
                    {
                        this.Log(e);
                        throw;
                    }
                }
            );

            return task;
        }

        /// <summary>
        /// Returns false instead of throwing. Exceptions from the synchronous checks in Send and
        /// from the awaited task are both caught and logged here. A send failure was already logged
        /// inside the task, so it produces two log entries.
        /// </summary>
        public async Task<bool> TrySend()
        {
            try
            {
                await this.Send();
                return true;
            }
            catch(Exception e)
            {
                this.Log(e);
                return false;
            }
        }

        void Log(Exception e)
        {
            if(this.NoLog) return;

            using(Database.Use(null, true))
            {
                var log = new Ragtime.Log();

                log.Op = "Email";
                log.Severity = e == null ? ErrorSeverity.Info : ErrorSeverity.Error;

                log.ObjectRef = this.OwnerRef;
                // Without owner metadata the entry gets an empty type id and no caption. The
                // object presentation is looked up only when both the metadata and a non-empty
                // OwnerRef are present.
                log.TypeRef = this.OwnerMetadata?.Id ?? Guid.Empty;
                log.TypePresentation = this.OwnerMetadata?.Ui.Caption;

                if(this.OwnerMetadata != null && NullOrEmpty.IsNotNullOrEmpty(OwnerRef))
                {
                    log.ObjectPresentation = Presentation.Service.Get(this.OwnerMetadata.Id, this.OwnerRef);
                }

                // A resolved user's presentation is preferred over the raw address. When only an
                // address was given, that address is shown.
                var sender = this.FromUser?.Presentation ?? this.FromEmail;
                var recipient = this.ToUser?.Presentation ?? this.ToEmail;

                if(e == null)
                {
                    log.Description = $"{sender} => {recipient}";
                    log.LongDescription = $"Отправлен email. Отправитель: {sender}; Получатель: {recipient}";
                }
                else
                {
                    log.Description = $"Email ({sender} => {recipient}) не отправлен. Причина: {e.Message}";
                    log.LongDescription = $"Не удалось отправить email. Отправитель: {sender}; Получатель: {recipient}; Ошибка: {e.Message}";
                }

                log.TryWrite();
            }
        }        

        [Ragtime.Runtime.Init]
        static void Initialize()
        {
            // This replaces any callback already set, for every connection in the process. Exactly
            // SslPolicyErrors.None passes. A chain error alone passes only when each chain status
            // is NoError, except UntrustedRoot on a certificate whose subject equals its issuer,
            // so a self-signed server certificate is accepted. A name mismatch, alone or combined
            // with chain errors, fails the equality checks and is rejected.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
                {
                    if(sslPolicyErrors == SslPolicyErrors.None) return true;

                    if(sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
                    {                        
                        if(chain != null && chain.ChainStatus != null)
                        {
                            foreach(var v in chain.ChainStatus)
                            {
                                if(certificate.Subject == certificate.Issuer && v.Status == X509ChainStatusFlags.UntrustedRoot ) continue;
                                if(v.Status != X509ChainStatusFlags.NoError) return false;
                            }
                        }

                        // With no chain or no status array to inspect, a chain error is accepted.
                        return true;
                    }

                    return false;
                }
            );
                    
        }

    }
}
