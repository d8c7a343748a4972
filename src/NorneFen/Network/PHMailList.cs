/*
 * Fetches the mail list and rebuilds MailManager's mail from it. On reply, OnReceive clears the
 * stored mail and converts each MailItem through ToMailData. ToMailData creates the entry with
 * AddMailData(Name, ContentType) and resolves the receiver and sender through SNSManager.
 * OnReceive then passes the result to AddMailData(mail). Mail that is still Sended, or has status
 * 0, is switched to Received locally and reported to the server through PHMailStatus.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.Network
{
    public class MailListRequest : PacketDataBase
    {
    }

    public class MailListResponse : ResponsePacketDataBase
    {
        /// <summary>
        /// Can be null in a reply. In that case OnReceive leaves MailManager empty after clearing
        /// it.
        /// </summary>
        public List<MailItem> Datas;

        public class MailItem
        {
            public string Name;
            public string ContentType;
            public int Status;
            public string RecvDate;
            public string ReceiverType;
            public string ReceiverId;
            public string SenderType;
            public string SenderId;
            public string MailValue;

            /// <summary>
            /// Throws if MailManager cannot create the entry, returns null when both sender fields
            /// are empty, and otherwise returns the filled MailData. Enum.Parse throws on a type
            /// name that is not a MailUserType member.
            /// </summary>
            public Mail.MailData ToMailData()
            {
                var mailData = ManagerBase<Mail.MailManager>.instance.AddMailData(Name, ContentType);
                if (mailData == null)
                    throw new Exception("MailItem.ToMailData() exception : NewMailData failed '" + Name + "', '" + ContentType + "' !!!");

                // The integer is cast directly, so a value with no named MailStatus member is kept
                // as it is.
                mailData.status = (Mail.MailStatus)Status;

                // With no receiver type, a receiver id alone is looked up as a user. With a type,
                // System maps to the shared system user and any other type looks up ReceiverId.
                if (string.IsNullOrEmpty(ReceiverType))
                {
                    if (!string.IsNullOrEmpty(ReceiverId))
                        mailData.receiver = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.RequestUserInfo(ReceiverId, null);
                }
                else
                {
                    var recverType = (Mail.MailUserType)Enum.Parse(typeof(Mail.MailUserType), ReceiverType);
                    if (recverType == Mail.MailUserType.System)
                        mailData.receiver = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.systemUser;
                    else
                        mailData.receiver = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.RequestUserInfo(ReceiverId, null);
                }

                // A receiver that is still null falls back to the local user. Example: an item
                // with both ReceiverType and ReceiverId empty is addressed to selfUser.
                if (mailData.receiver == null)
                    mailData.receiver = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.selfUser;

                // Unlike the receiver, the sender has no fallback. When both sender fields are
                // empty, an error is logged and null is returned, and OnReceive skips that item.
                if (string.IsNullOrEmpty(SenderType))
                {
                    if (string.IsNullOrEmpty(SenderId))
                    {
                        Logger.LogError("PHMailData.ToMailData() error : SenderType and SenderId is empty !!!");
                        return null;
                    }
                    mailData.sender = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.RequestUserInfo(SenderId, null);
                }
                else
                {
                    var senderType = (Mail.MailUserType)Enum.Parse(typeof(Mail.MailUserType), SenderType);
                    if (senderType == Mail.MailUserType.System)
                        mailData.sender = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.systemUser;
                    else
                        mailData.sender = ManagerLogic<SNS.SNSManager, SNS.Status>.instance.RequestUserInfo(SenderId, null);
                }

                // TryParse writes sentTime directly. The || skips parsing when the string is
                // empty, and an empty or unparseable date falls back to the current UTC clock.
                if (string.IsNullOrEmpty(RecvDate) || DateTime.TryParse(RecvDate, out mailData.sentTime) == false)
                {
                    mailData.sentTime = Clock.UtcNow;
                }

                // The raw value is stored both as rawString and as the content value before
                // UpdateData runs.
                mailData.rawString = MailValue;
                mailData.content.contentValue = MailValue;

                mailData.UpdateData();

                return mailData;
            }
        }
    }

    public class PHMailList : PacketHandler<MailListRequest, MailListResponse>
    {
        public PHMailList()
            : base()
        {
        }

        public static PHMailList instance { get { return PacketHandler<MailListRequest, MailListResponse>.instance as PHMailList; } }

        #region override

        public override int requestPacketType { get { return 71; } }
        public override int responsePacketType { get { return 72; } }

        public override bool OnReceive(RequestPacketBase<MailListRequest, MailListResponse> request, ResponsePacketBase<MailListRequest, MailListResponse> response)
        {
            // The store is cleared before the list is read, so mail missing from the reply
            // disappears locally.
            ManagerBase<Mail.MailManager>.instance.ClearMailData();

            if (response.packetData.Datas != null)
            {
                foreach (var item in response.packetData.Datas)
                {
                    // An exception from ToMailData propagates out of the loop, and the remaining
                    // items are not added.
                    var mail = item.ToMailData();

                    if (mail == null)
                        continue;

                    // A mail with status 0 or Sended counts as newly delivered: the local copy
                    // becomes Received and one status request is sent for it. Example: three
                    // Sended items trigger three PHMailStatus requests.
                    if (mail.status == Mail.MailStatus.Sended ||
                         (int)mail.status == 0)
                    {
						mail.status = Mail.MailStatus.Received;
						PHMailStatus.instance.RequestMailStatus(mail.guid, (int)Mail.MailStatus.Received);
                    }

                    ManagerBase<Mail.MailManager>.instance.AddMailData(mail);
                }
            }

            return true;
        }

        #endregion override

        public void RequestMailList()
        {
            RequestMailList(null);
        }

        public void RequestMailList(Action<MailListRequest, MailListResponse> onResponse)
        {
            var newRequest = NewRequest(onResponse);

            network.SendRequest(newRequest);
        }
    }
}
