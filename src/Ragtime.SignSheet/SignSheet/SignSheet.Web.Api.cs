/*
 * Server methods behind the signing screens: lists of the user's sheets, delegation, the three
 * phase answers, rejection and reminder mails. The current user is matched to SignParticipant
 * records by UserRef, and a node belongs to the user when its ParticipantRef is one of those
 * records. Each answer takes the user's first waiting node of the open phase, marks it, activates
 * whoever is next, moves the sheet on when no one in the phase is still waiting, and writes the
 * sheet. Once no approver is waiting in the approval phase, it runs the Accept transition.
 */
using System;
using System.Linq;
using Ragtime.Client;
using Ragtime.Mail;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.SignSheet;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        private static System.Linq.IQueryable<SignSheet> GetMy(System.Linq.IQueryable<SignSheet> records)
        {
            // The refs are materialized as an array, so the Contains call becomes an IN list over
            // Ref in the database query.
            var refs = GetMyRefs();
            return records.Where(_ => refs.Contains(_.Ref));
        }

        /// <summary>
        /// Returns sheets where any participant record of the current user has a node, whatever its
        /// status. A user with no participant records gets an empty in-memory query rather than a
        /// database query, so any further operators on the result run in memory.
        /// </summary>
        public static System.Linq.IQueryable<SignSheet> GetIParticipant(System.Linq.IQueryable<SignSheet> records)
        {
            var pRefs = GetCurrentParticipants(false);
            if (pRefs.Length == 0)
                return new global::Ragtime.SignSheet.SignSheet[0].AsQueryable();

            // Node.Records() drops nodes whose sheet is killed or hidden. Distinct removes
            // duplicates when one user holds several nodes on the same sheet.
            var refs = Node.Records().Where(_ => pRefs.Contains(_.ParticipantRef)).Select(_ => _.OwnerRef).Distinct().ToArray();
            return records.Where(_ => refs.Contains(_.Ref));
        }

        /// <summary>
        /// Any exception from the lookup, not only a missing record, makes the answer false.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static bool DocExists(Guid documentTypeId, Guid documentRef)
        {
            try
            {
                global::Ragtime.RefObject.Data.Get(documentTypeId, documentRef);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts the distinct sheets that have at least one node waiting for the current user;
        /// these are the same refs that the My subset filters by.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static int GetMyCount()
        {
            return GetMyRefs().Length;
        }

        private static Guid[] GetMyRefs()
        {
            var pRefs = GetCurrentParticipants(false);
            if (pRefs.Length == 0)
                return new Guid[0];

            // Only nodes with status Await count. A sheet where the user's turn has not come yet,
            // or where the user has already answered, is not included.
            return Node.Records().Where(_ => _.Status == SignStatus.Await && pRefs.Contains(_.ParticipantRef)).Select(_ => _.OwnerRef).Distinct().ToArray();
        }

        /// <summary>
        /// Turns the guard's permission check into a boolean: an exception from CheckPermission
        /// gives false.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static bool CheckDelegationPermissions()
        {
            try
            {
                new SignGatheringGuard().CheckPermission(new Ragtime.Security.DelegateAction());
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first unanswered node, with status Await or None, whose participant belongs
        /// to the current user. When there is none, it returns a new empty Node rather than null,
        /// so callers must test its fields.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static Node GetParticipantNode(Guid sheetRef)
        {
            var sheet = Get(sheetRef);
            var nodes = sheet.Nodes.Where(_ => CheckStatus(_));
            foreach (var item in nodes)
            {
                if (item.Participant.UserRef == Security.User.Current.Ref)
                {
                    return item;
                }
                else
                {
                    continue;
                }
            }
            return new Node();
        }

        /// <summary>
        /// When the old participant belongs to someone other than the current user, the delegate
        /// permission is demanded first. Each unanswered node of the old participant's user gets a
        /// copy for the new participant, with the given role and position, appended at the end. The
        /// existing row is marked Delegated with DelegateRef set. Example: [A Endorse Await, B
        /// Approve None] delegated from A to D becomes [A Delegated, B, D Endorse Await], and the
        /// Write renumbers D to N = 3.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static Node[] DelegatedParticipant(Guid sheetRef, Guid roleRef, Guid participantRef, string position, Guid oldParticipantRef)
        {
            var sheet = Get(sheetRef, true);
            var nodes = sheet.Nodes;
            // The count is taken before the loop, so copies appended inside it are not visited and
            // delegated again.
            var count = nodes.Count;
            var oldParticipant = SignParticipant.Get(oldParticipantRef);
            if (oldParticipant.UserRef != global::Ragtime.Security.User.Current.Ref)
                new SignGatheringGuard().CheckPermission(new Ragtime.Security.DelegateAction());
            for (var i = 0; i < count; i++)
            {
                var item = nodes[i];
                // Matches on the participant's user rather than on the participant record, so
                // nodes held under any participant record of that user are delegated together.
                if (item.Participant.UserRef == oldParticipant.UserRef && CheckStatus(item))
                {
                    var newNode = new Node
                    {
                        Action = item.Action,
                        N = item.N,
                        Notes = item.Notes,
                        ParticipantRef = participantRef,
                        RoleRef = roleRef,
                        Status = item.Status,
                        Position = position
                    };
                    nodes.Add(newNode);
                    item.DelegateRef = participantRef;
                    item.Status = SignStatus.Delegated;
                    if (oldParticipant.UserRef != global::Ragtime.Security.User.Current.Ref)
                    {
                        // When someone delegates on another user's behalf, the existing row's
                        // notes are replaced with a line naming the acting user.
                        item.Notes = "Делегировано пользователем " + global::Ragtime.Security.User.Current.FullName;
                    }
                    sheet.NotifyParticipants(newNode);
                }
            }
            // One Write covers all changes. Store deletes the sheet's node rows and inserts the
            // current list, so the new rows and their new numbers are persisted together.
            sheet.Write();
            return nodes.ToArray();
        }

        /// <summary>
        /// The sheet must be in preliminary control, and the user must hold a waiting node of that
        /// action. That node is marked Accept with the notes, and the next later node of the phase
        /// still at None is set waiting. When no preliminary node is left waiting, the sheet moves
        /// on to endorsement, and on to approval if no one endorses, stamping each finished phase
        /// with today's date.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static void PreliminaryControl(Guid sheetRef, string notes)
        {
            var sheet = Get(sheetRef);
            if (sheet.Phase != SignAction.PreliminaryControl) throw new ApplicationError("Этот лист не ожидает предварительного контроля");
            // Throws when the user has no participant records at all, before the phase checks run.
            var pRefs = GetCurrentParticipants();
            //Проверить, содержится ли в списке участников текущий пользователь
            var nodes = (sheet.Nodes.Select(a => a).Where(a => pRefs.Contains(a.ParticipantRef) && a.Action == SignAction.PreliminaryControl));
            if (nodes.Count() == 0) throw new ApplicationError("Текущий пользователь не участвует в предварительном контроле документа");
            var found = false;
            var node = new Node();
            // Only the user's first waiting node is answered per call, so a user holding two
            // waiting nodes in the phase has to call twice.
            foreach (var item in nodes)
            {
                if (item.Status == SignStatus.Await)
                {
                    found = true;
                    node = item;
                    break;
                }
            }
            if (!found)
            {
                throw new ApplicationError("Документ не ожидает предварительного контроля со стороны текущего пользователя");
            }
            //установить статус в документе - согласовано.
            node.Status = SignStatus.Accept;
            node.Notes = notes;

            // Looks only after the answered node in list order, so nodes before it are not
            // reactivated.
            var nextNode = sheet.Nodes.SkipWhile(a => a != node).Skip(1).FirstOrDefault(a => a.Action == SignAction.PreliminaryControl && a.Status == SignStatus.None);
            //установить статус в следующем на ожидание согласования
            if (nextNode != null) nextNode.Status = SignStatus.Await;

            if (sheet.NoMorePreControlNeeded())
            {
                //Если нету дальше участников по предварительному контролю, перевести сборку подписей на следующую стадию.
                sheet.DatePreControlActual = DateTime.Now.Date;
                sheet.Phase = SignAction.Endorse;
                sheet.Nodes.Where(a => a.Action == SignAction.Endorse).ForEach(a => a.Status = SignStatus.Await);
                //Проверка, остались ли другие участники на согласовании
                if (sheet.NoMoreEndorsementNeeded())
                {
                    //посавить 1 в статус ожидания
                    sheet.DateEndorsementActual = DateTime.Now.Date;
                    sheet.Phase = SignAction.Approve;
                    sheet.Nodes.Where(a => a.Action == SignAction.Approve).ForEach((a, i) => a.Status = i == 0 ? SignStatus.Await : SignStatus.None);
                    if (sheet.NoMoreApprovalNeeded())
                    {
                        sheet.DateApprovalActual = DateTime.Now.Date;
                    }
                }
            }
            // The sheet is written with the new statuses before mail is sent and before any Accept
            // transition, which writes the sheet again.
            sheet.Write();
            sheet.NotifyParticipants(sheet.Phase);
            //перевести документ в подписанный, если нету никого на согласовании
            if (sheet.Phase == SignAction.PreliminaryControl && sheet.NoMorePreControlNeeded())
                sheet.ExecuteAcceptTransition();
            if (sheet.Phase == SignAction.Endorse && sheet.NoMoreEndorsementNeeded())
                sheet.ExecuteAcceptTransition();
            // Example: a sheet with one preliminary-control node and no endorsers or approvers
            // passes through Endorse into Approve in one call, gets DateApprovalActual, and is
            // accepted here.
            if (sheet.Phase == SignAction.Approve && sheet.NoMoreApprovalNeeded())
                sheet.ExecuteAcceptTransition();
        }

        /// <summary>
        /// Every endorser was set waiting together when the phase opened, so no next node is
        /// activated. The phase ends when no endorser is left waiting; the sheet then moves to
        /// approval with only the first approver waiting.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static void Endorse(Guid sheetRef, string notes)
        {
            var sheet = Get(sheetRef);
            if (sheet.Phase != SignAction.Endorse) throw new ApplicationError("Этот лист не ожидает согласования");
            var pRefs = GetCurrentParticipants();
            //Проверить, содержится ли в списке участников текущий пользователь
            var nodes = (sheet.Nodes.Select(a => a).Where(a => pRefs.Contains(a.ParticipantRef) && a.Action == SignAction.Endorse));
            if (nodes.Count() == 0) throw new ApplicationError("Текущий пользователь не участвует в согласовании документа");
            var found = false;
            var node = new Node();
            foreach (var item in nodes)
            {
                if (item.Status == SignStatus.Await)
                {
                    found = true;
                    node = item;
                    break;
                }
            }
            if (!found)
            {
                throw new ApplicationError("Документ не ожидает согласования со стороны текущего пользователя");
            }
            //установить статус в документе - согласовано.
            node.Status = SignStatus.Accept;
            node.Notes = notes;
            if (sheet.NoMoreEndorsementNeeded())
            {
                //перевести сборку подписей на следующую стадию.
                sheet.DateEndorsementActual = DateTime.Now.Date;
                sheet.Phase = SignAction.Approve;
                sheet.Nodes.Where(a => a.Action == SignAction.Approve).ForEach((a, i) => a.Status = i == 0 ? SignStatus.Await : SignStatus.None);
                if (sheet.NoMoreApprovalNeeded())
                {
                    sheet.DateApprovalActual = DateTime.Now.Date;
                }
            }
            sheet.Write();
            // Mail goes out only when an approver is now waiting. Endorsers were mailed when the
            // phase opened, so an endorsement answered while others are still pending sends
            // nothing.
            if (sheet.Phase == SignAction.Approve && !sheet.NoMoreApprovalNeeded()) sheet.NotifyParticipants(sheet.Phase);
            //перевести документ в подписанный, если нету никого на согласовании
            if (sheet.Phase == SignAction.Endorse && sheet.NoMoreEndorsementNeeded())
                sheet.ExecuteAcceptTransition();
            // Reached when the last endorser answers and the sheet has no approvers; the Accept
            // transition then runs.
            if (sheet.Phase == SignAction.Approve && sheet.NoMoreApprovalNeeded())
                sheet.ExecuteAcceptTransition();

        }

        /// <summary>
        /// Утверждение
        /// </summary>
        /// <param name="sheetRef"></param>
        /// <param name="notes"></param>
        [global::Ragtime.Client.UiAttribute]
        public static void Approve(Guid sheetRef, string notes)
        {
            // Approval passes from one approver to the next. The answered node hands the turn to
            // the next later approver still at None; when no such approver is left, the approval
            // date is stamped and the Accept transition runs. Example: with approvers [B, C], B
            // approves and C becomes waiting and is mailed; then C approves, no later approver
            // remains, DateApprovalActual is set and the sheet is accepted.
            var sheet = Get(sheetRef);
            if (sheet.Phase != SignAction.Approve) throw new ApplicationError("Этот лист не ожидает утверждения");
            var pRefs = GetCurrentParticipants();
            //Проверить, содержится ли в списке участников текущий пользователь
            var nodes = (sheet.Nodes.Select(a => a).Where(a => pRefs.Contains(a.ParticipantRef) && a.Action == SignAction.Approve));
            if (nodes.Count() == 0) throw new ApplicationError("Текущий пользователь не участвует в утверждении документа");
            var found = false;
            var node = new Node();
            foreach (var item in nodes)
            {
                if (item.Status == SignStatus.Await)
                {
                    found = true;
                    node = item;
                    break;
                }
            }
            if (!found)
            {
                throw new ApplicationError("Документ не ожидает утверждения со стороны текущего пользователя");
            }
            //установить статус в документе - утвержден.
            node.Status = SignStatus.Accept;
            node.Notes = notes;
            var nextNode = sheet.Nodes.SkipWhile(a => a != node).Skip(1).FirstOrDefault(a => a.Action == SignAction.Approve && a.Status == SignStatus.None);
            //установить статус в следующем на ожидание утверждения
            if (nextNode != null) nextNode.Status = SignStatus.Await;
            else sheet.DateApprovalActual = DateTime.Now.Date;
            sheet.Write();
            sheet.NotifyParticipants(sheet.Phase);
            if (sheet.NoMoreApprovalNeeded())
                sheet.ExecuteAcceptTransition();
        }

        /// <summary>
        /// Для контроля/согласования/утверждения
        /// </summary>
        /// <param name="sheetRef"></param>
        [global::Ragtime.Client.UiAttribute]
        public static void Reject(Guid sheetRef, string notes)
        {
            // Rejection works in any open phase. The user's first waiting node, whatever its
            // action, is marked Reject, and the notes become both the node's notes and the sheet's
            // RejectReason. The sheet is written first so these values are stored; then the Reject
            // transition clears the phase and passes RejectReason to the linked document.
            var sheet = Get(sheetRef);
            // Phase None means no phase is open: either Start has not run, or a closing transition
            // has already run ClearPhase.
            if (sheet.Phase == SignAction.None) throw new ApplicationError("Неверный этап. Требуется: 'Предварительный контроль' или 'Согласование' или 'Утверждение'");
            var pRefs = GetCurrentParticipants();
            //Проверить, содержится ли в списке участников текущий пользователь
            var nodes = (sheet.Nodes.Select(a => a).Where(a => pRefs.Contains(a.ParticipantRef)));
            if (nodes.Count() == 0) throw new ApplicationError("Текущий пользователь не участвует в процессе сбора подписей");
            var found = false;
            var node = new Node();
            foreach (var item in nodes)
            {
                if (item.Status == SignStatus.Await)
                {
                    found = true;
                    node = item;
                    break;
                }
            }
            if (!found)
            {
                throw new ApplicationError("Документ не ожидает действий со стороны текущего пользователя");
            }
            node.Status = SignStatus.Reject;
            node.Notes = notes;
            // RejectReason holds at most 2000 characters; longer notes make the following Write
            // fail in PreStore with an ApplicationError.
            sheet.RejectReason = notes;
            sheet.Write();
            sheet.ExecuteRejectTransition();
        }

        [global::Ragtime.Client.UiAttribute]
        public void Test1(int a)
        {
            DocNo = a.ToString();
        }

        /// <summary>
        /// Closes the phase: Phase becomes None and waiting nodes go back to None, while accepted,
        /// rejected and delegated nodes keep their status.
        /// </summary>
        private void ClearPhase()
        {
            Phase = SignAction.None;
            Nodes.Where(a => a.Status == SignStatus.Await).ForEach(a => a.Status = SignStatus.None);
        }

        /// <summary>
        /// One user may own several SignParticipant records, so all of their refs are returned.
        /// When there are none, a plain Exception is thrown, unless throwException is false, in
        /// which case an empty array is returned.
        /// </summary>
        private static Guid[] GetCurrentParticipants(bool throwException = true)
        {
            var pRefs = SignParticipant.Records().Where(_ => _.UserRef == User.Current.Ref).Select(_ => _.Ref).ToArray();
            if (pRefs.Length == 0)
            {
                if (throwException) throw new Exception("Текущий пользователь не входит в число участников процесса сбора подписей");
            }
            return pRefs;
        }

        /// <summary>
        /// Проверка: этап предварительного контроля состоялся
        /// </summary>
        /// <returns></returns>
        private bool NoMorePreControlNeeded() => !Nodes.Any(a => a.Action == SignAction.PreliminaryControl && a.Status == SignStatus.Await);

        /// <summary>
        /// Проверка: согласование состоялось
        /// </summary>
        /// <returns></returns>        
        private bool NoMoreEndorsementNeeded() => !Nodes.Any(a => a.Action == SignAction.Endorse && a.Status == SignStatus.Await);

        /// <summary>
        /// Проверка: утверждение состоялось
        /// </summary>
        /// <returns></returns>
        private bool NoMoreApprovalNeeded() => !Nodes.Any(a => a.Action == SignAction.Approve && a.Status == SignStatus.Await);

        /// <summary>
        /// Does nothing for an empty name. Otherwise it loads the linked document by DocumentTypeId
        /// and DocumentRef and requires it to have a state model. The document's transition runs
        /// inside the caller's transaction, so a failure there leaves the sheet's transition
        /// uncommitted as well.
        /// </summary>
        private void ExecuteDocumentTransition(string name, string comment = null)
        {
            if (NullOrEmpty.IsNullOrEmpty(name)) return;

            var doc = RefObject.Data.Get(DocumentTypeId, DocumentRef) as global::Ragtime.StateModel.IHasStateModel;
            ApplicationError.ThrowIf(doc == null, $"Плохой документ. (Ref={DocumentRef}. Статусная модель не поддерживается)");
            doc.ExecuteTransition(name, comment);
        }

        /// <summary>
        /// Mails the participants of one phase, adding the planned date when one is set.
        /// Preliminary control and approval mail only the first waiting node in list order;
        /// endorsement mails every waiting node. Phase None produces no message and sends nothing,
        /// and the send result is not inspected here.
        /// </summary>
        private void NotifyParticipants(global::Ragtime.SignSheet.SignAction action)
        {
            string msg = null;
            var addressees = new System.Collections.Generic.List<Guid>();
            Node node;
            if (action == SignAction.PreliminaryControl)
            {
                msg = "Вы участвуете в предварительном контроле." + Due(DatePreControlPlan);
                node = Nodes.Where(a => a.Action == SignAction.PreliminaryControl && a.Status == SignStatus.Await).FirstOrDefault();
                if (node != null) addressees.Add(node.Participant.UserRef);
            }
            else if (action == SignAction.Endorse)
            {
                msg = "Вы участвуете в согласовании." + Due(DateEndorsementPlan);
                var nodes = Nodes.Where(a => a.Action == SignAction.Endorse && a.Status == SignStatus.Await);
                foreach (var item in nodes) addressees.Add(item.Participant.UserRef);
            }
            else if (action == SignAction.Approve)
            {
                msg = "Вы участвуете в утверждении." + Due(DateApprovalPlan);
                node = Nodes.Where(a => a.Action == SignAction.Approve && a.Status == SignStatus.Await).FirstOrDefault();
                if (node != null) addressees.Add(node.Participant.UserRef);
            }
            if (msg != null)
            {
                foreach (var item in addressees)
                {
                    new Message()
                        .WithOwner(Metadata, Ref)
                        .WithTo(item)
                        .WithSubject($"Уведомление об ожидании ответа для листа сбора подписей {DocumentPresentation}")
                        .WithBody(msg)
                        .TrySend().Forget();
                }
            }
        }

        /// <summary>
        /// Mails a newly delegated participant. The text is chosen by the node's action and carries
        /// that phase's planned date; a node whose action is none of the three sends nothing.
        /// </summary>
        private void NotifyParticipants(Node node)
        {
            string msg = null;
            if (node.Action == SignAction.PreliminaryControl)
            {
                msg = "Вы были делегированы для участвия в предварительном контроле." + Due(DatePreControlPlan);
            }
            else if (node.Action == SignAction.Endorse)
            {
                msg = "Вы были делегированы для участия в согласовании." + Due(DateEndorsementPlan);
            }
            else if (node.Action == SignAction.Approve)
            {
                msg = "Вы были делегированы для участия в утверждении." + Due(DateApprovalPlan);
            }
            if (msg != null)
            {
                new Message()
                    .WithOwner(Metadata, node.OwnerRef)
                    .WithTo(node.Participant.UserRef)
                    .WithSubject($"Уведомление об ожидании ответа для листа сбора подписей {DocumentPresentation}")
                    .WithBody(msg)
                    .TrySend().Forget();
            }
        }

        /// <summary>
        /// A null date gives null, which string concatenation treats as empty, so the message then
        /// has no deadline line. Otherwise two line breaks and the date in the current culture's
        /// short format are appended.
        /// </summary>
        private static string Due(DateTime? date) => date == null ? null : $"\n\nПлановая дата ответа до {date.Value.ToShortDateString()} включительно.";

        /// <summary>
        /// True for unanswered nodes, those with status Await or None; accepted, rejected and
        /// delegated nodes are excluded.
        /// </summary>
        private static bool CheckStatus(Node node)
        {
            return (node.Status == SignStatus.Await || node.Status == SignStatus.None) && node.Status != SignStatus.Delegated;
        }

        /// <summary>
        /// Resends the current phase's reminder to one participant, with a subject marked as a
        /// repeat. A sheet in Phase None sends nothing.
        /// </summary>
        [global::Ragtime.Client.UiAttribute]
        public static void ResendLetterToParticipant(Guid sheetRef, Guid participantRef)
        {
            var sheet = Get(sheetRef);
            string msg = null;
            switch (sheet.Phase)
            {
                case SignAction.PreliminaryControl:
                    msg = "Вы участвуете в предварительном контроле." + Due(sheet.DatePreControlPlan);
                    break;
                case SignAction.Endorse:
                    msg = "Вы участвуете в согласовании." + Due(sheet.DateEndorsementPlan);
                    break;
                case SignAction.Approve:
                    msg = "Вы участвуете в утверждении." + Due(sheet.DateApprovalPlan);
                    break;
                default:
                    break;
            }
            if (msg != null) new Message()
                    .WithOwner(Metadata, sheetRef)
                    .WithTo(SignParticipant.Get(participantRef).UserRef)
                    .WithSubject($"Повторное сообщение: Уведомление об ожидании ответа для листа сбора подписей {sheet.DocumentPresentation}")
                    .WithBody(msg)
                    .TrySend().Forget();
        }
    }
}
