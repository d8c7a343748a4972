/*
 * Compose dialog for sending mail to a friend or to the system user, optionally with a gift. A
 * single toggle slider picks the gift: off means a heart and on means coins, and the gift is
 * ignored for the system user. Start sets a default coin count, hooks toggle changes and listens
 * for MailManager send results. OnSend builds the mail content, and OnSendMail either closes the
 * dialog and fires onSendSuccess or shows an error. The listener is removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.SNS;
using NorneFen.Network;
using NorneFen.Mail;

namespace PopStarArcade
{
	public class UIDlgNewMail : UIDlgCommon
    {
        #region Inspector Settable

        public UILabel labelRecipient;

        public UILabel labelMessage;

        public UIToggleSlider toggleItem;

        public UIInput inputItemCount;

        public GameObject objectItemCount;

        public GameObject objectItem;

        #endregion

        #region Events

        /// <summary>
        /// Raised after a successful send, once the dialog has closed; UIDlgMailbox adds its
        /// handler here.
        /// </summary>
        public EventDelegates0 onSendSuccess = new EventDelegates0();

        #endregion

        #region Properties

        private SNSUser mRecipiend;

        [DataObservable]
        public SNSUser recipient
        {
            get { return mRecipiend; }
            // Assigning the same user returns early. A new non-null user is asked to UpdateData,
            // and the item row is hidden for the system user.
            set
            {
                if (mRecipiend == value)
                    return;

                mRecipiend = value;

                if (mRecipiend != null)
                {
                    mRecipiend.UpdateData();
                }

                if (labelRecipient)
                    labelRecipient.text = mRecipiend != null ? mRecipiend.name : string.Empty;

                    if (objectItem)
                    objectItem.SetActive(!mRecipiend.systemUser);
            }
        }

        public string message
        {
            get { return labelMessage ? labelMessage.text : string.Empty; }
            set
            {
                if (labelMessage)
                    labelMessage.text = value;
            }
        }

        public bool itemHeart
        {
            // The heart is the toggle's off state. Both item properties are false when there is no
            // recipient, the recipient is the system user, or there is no toggle.
            get { return mRecipiend != null && !mRecipiend.systemUser && (toggleItem ? !toggleItem.isOn : false); }
            set
            {
                // Returns when the toggle is missing or already in the requested state; otherwise
                // it flips the toggle and runs OnChangeItem to update the count row.
                if (toggleItem == null || toggleItem.isOn == !value)
                    return;

                toggleItem.isOn = !value;
                OnChangeItem(toggleItem.isOn);
            }
        }

        public bool itemCoin
        {
            get { return mRecipiend != null && !mRecipiend.systemUser && (toggleItem ? toggleItem.isOn : false); }
            set
            {
                if (toggleItem == null || toggleItem.isOn == value)
                    return;

                toggleItem.isOn = value;
                OnChangeItem(toggleItem.isOn);
            }
        }
        
        public int itemCount
        {
            // A heart always counts as 1. For coins the input text is parsed, and unparsable text
            // such as "abc" gives 0; in every other case the count is 0.
            get
            {
                if (itemHeart)
                    return 1;

                if (itemCoin && inputItemCount) {

                    int value;

                    return int.TryParse(inputItemCount.value, out value) ? value : 0;
                }

                return 0;
            }
            set
            {
                // Writes only in coin mode, clamped between 0 and the player's coin count; for
                // example, 50 with 30 coins becomes "30".
                if (itemCoin && inputItemCount)
                    inputItemCount.value = Mathf.Clamp(value, 0, ItemManager.instance.coinItem.itemCount).ToString();
            }
        }

        #endregion

        #region Actions

        protected override void Start()
        {
            base.Start();

            if (inputItemCount)
                inputItemCount.value = "10";
                
            if (toggleItem)
                toggleItem.onChangeValue.Add(OnChangeItem);
                    
            // Syncs the count row with the toggle's current state once at start.
            OnChangeItem(itemCoin);

            MailManager.instance.onSendMail.Add(OnSendMail);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (MailManager.instance)
                MailManager.instance.onSendMail.Remove(OnSendMail);
        }

        public void OnChangeItemCount()
        {
            // The self-assignment runs the setter, which re-clamps the typed coin count.
            itemCount = itemCount;
        }

        private void OnChangeItem(bool isCoin)
        {
            if (objectItemCount)
                objectItemCount.SetActive(isCoin);

            itemCount = itemCount;
        }

        public void OnSend()
        {
            ItemTemplate itemTemp = null;

            if (itemHeart) {
                itemTemp = ItemManager.instance.heartItem.itemTemplate;
            }
            else if (itemCoin) {
                itemTemp = ItemManager.instance.coinItem.itemTemplate;
            }

            MailContentItem content = new MailContentItem(message, itemTemp, itemCount);
            // decreaseItem is set only for coins, so a heart gift does not set it.
            content.decreaseItem = itemCoin;
            
            // System recipients are sent as MailUserType.System and all others as User, addressed
            // by recipient id.
            MailManager.instance.SendMail(recipient.systemUser ? MailUserType.System : MailUserType.User, recipient.id, content, true);
        }
        
        private void OnSendMail(SendMailRequest request, SendMailResponse response)
        {
            // Every send result reaches this handler while the dialog is alive. On OK the dialog
            // closes before onSendSuccess is raised.
            if (response.errorCode == ErrorCode.OK) {
                CloseDialog();
                onSendSuccess.Invoke();
            }
            else {
                UIDlgCommon dlg = UIManager.instance.OpenErrorDialog();
                dlg.text = string.Format(LocalizationManager.instance.Get("Dialog/Error/SendHeart/Content"), response.errorString);
            }
        }
        #endregion
    }
}
