using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Ragtime.Security;

namespace Ragtime.Mailing
{
    /// <summary>
    /// Mails the "what's new" list (the whatsNew entries of the manifests) to the users of the
    /// roles whose RoleConfig has the WhatsNew flag. Each user gets every entry once: a mail holds
    /// the entries dated after the newest one already mailed to that user. Every send and every
    /// failure is written to the log (Mailing.Log) and to MailerLog; a failed mail is tried again
    /// on the next run.
    /// </summary>
    internal class WhatsNewMailer
    {
        /// <summary>
        /// The name of the list in the log and in MailerLog.
        /// </summary>
        public const string List = "Что нового в программе";

        private readonly Mail.Config _Config;

        public WhatsNewMailer(Mail.Config config)
        {
            _Config = config;
        }

        public void Run()
        {
            var roleRefs = new HashSet<Guid>(RoleConfig.Records().Where(_ => _.WhatsNew).Select(_ => _.OwnerRef).ToArray());
            if (roleRefs.Count == 0) return;

            // Roles are kept as a serialized list in the user record, so they are matched here and
            // not in the query.
            var users = User.Records()
                .Where(_ => _.Active && !_.IsFolder && _.Email != null && _.Email != "")
                .ToArray()
                .Where(u => u.RoleRefs.ToValues().Any(roleRefs.Contains));

            foreach (var user in users)
            {
                var last = MailerLog.GetLastItemsDate(List, user.Ref);
                var items = Ragtime.WhatsNew.WhatsNew.GetRecords(last ?? DateTime.MinValue)
                    .Where(a => last == null || a.Date > last.Value)
                    .ToArray();
                if (items.Length == 0) continue;
                Send(user, items);
            }
        }

        private void Send(User user, Ragtime.WhatsNew.WhatsNew.Record[] items)
        {
            var record = new MailerLog(List, user)
            {
                ItemsDate = items.Max(a => a.Date)
            };
            try
            {
                var message = new Mail.Message(_Config)
                    .WithTo(user.Email)
                    .WithSubject(List)
                    .WithBody(GetBody(items));
                message.IsBodyHtml = true;
                // The mailer keeps its own log below.
                message.NoLog = true;
                message.Send().GetAwaiter().GetResult();

                record.Sent = true;
                record.Write();
                Log.Sent(user, List).Write();
            }
            catch (Exception e)
            {
                record.Sent = false;
                record.Error = e.Message;
                record.Write();
                Log.SendFailed(user, List, e.Message).Write();
            }
        }

        /// <summary>
        /// An HTML list, newest entry first: date, category and product, title, text and tasks.
        /// </summary>
        private static string GetBody(IEnumerable<Ragtime.WhatsNew.WhatsNew.Record> items)
        {
            string E(string value) => WebUtility.HtmlEncode(value ?? "");

            var body = new StringBuilder();
            body.Append("<html><body>");
            body.Append($"<h2>{E(List)}</h2>");
            foreach (var item in items)
            {
                body.Append("<div style=\"margin-bottom: 1em\">");
                var header = string.Join(", ", new[] { item.Date.ToString("dd.MM.yyyy"), item.Category, item.Product }.Where(a => !string.IsNullOrEmpty(a)));
                body.Append($"<div style=\"color: gray\">{E(header)}</div>");
                if (!string.IsNullOrEmpty(item.Title))
                    body.Append($"<h3 style=\"margin: 0\">{E(item.Title)}</h3>");
                if (!string.IsNullOrEmpty(item.Text))
                    body.Append($"<div style=\"white-space: pre-wrap\">{E(item.Text)}</div>");
                if (!string.IsNullOrEmpty(item.Tasks))
                    body.Append($"<div style=\"color: gray\">Задачи: {E(item.Tasks)}</div>");
                body.Append("</div>");
            }
            body.Append("</body></html>");
            return body.ToString();
        }
    }
}
