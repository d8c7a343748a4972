/*
 * Item attachment whose contentValue is a JSON text kept in step with the item template, count and
 * message. The property setters rebuild that text through MakeContentText, and assigning
 * contentValue parses the text back into the fields. ReceiveContent adds the items through
 * ItemManager and raises onReceived. SendContent subtracts them when decreaseItem is set. Changes
 * to the template or the message also push the matching observable flag to DataManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.Mail {
public class MailContentItem : MailContentBase
{
	public const string CONTENT_TYPE = "Item";

	public override string contentType { get { return CONTENT_TYPE; } }
	public override string contentValue {
		get { return mContentText; }
		set { mContentText = value; ParseContentText(); }
	}

	/// <summary>
	/// True only while a template is set, through Unity's object-to-bool conversion.
	/// </summary>
	public override bool receivable { get { return mItemTemplate; } }
	public override bool hasMessage { get { return !string.IsNullOrEmpty(mMessage); } }

	public ItemTemplate itemTemplate {
		get { return mItemTemplate; }
		set { mItemTemplate = value; MakeContentText(); UpdateData("receivable", receivable); }
	}
	public int itemCount { get { return mItemCount; } set { mItemCount = value; MakeContentText(); } }

	public string message {
		get { return mMessage; }
		set { mMessage = value; MakeContentText(); UpdateData("hasMessage", hasMessage); }
	}

	//-------------------------------------------------------------------------
	public override bool ReceiveContent() {
		if (!itemTemplate) {
			Logger.LogError("MailContentItem.ReceiveContent() error : can't receive empty item !!!");
			return false;
		}

		// A zero count skips AddItem but still raises onReceived and returns true.
		if (itemTemplate && (itemCount != 0)) {
			if (!ManagerBase<ItemManager>.instance.AddItem(itemTemplate, itemCount)) {
				return false;
			}
		}

		onReceived.Invoke(mailData);
		return true;
	}

	public override void SendContent() {
		if (decreaseItem && itemTemplate) {
			// Passing the negated count to AddItem subtracts it; the result of that call is
			// ignored.
			ManagerBase<ItemManager>.instance.AddItem(itemTemplate, -itemCount);
		}
	}

	//-------------------------------------------------------------------------
	public bool decreaseItem = true;

	public MailContentItem() {}
	public MailContentItem(string msg, ItemTemplate template, int count) {
		mItemTemplate = template;
		mMessage = msg;
		mItemCount = count;

		// Builds the text directly, without pushing observable updates.
		MakeContentText();
	}

	//-------------------------------------------------------------------------
	protected ItemTemplate	mItemTemplate = null;
	protected int			mItemCount = 0;
	protected string		mMessage = null;

	protected string		mContentText = string.Empty;

	protected void ParseContentText() {
		// Cleared first, so an empty or non-object text leaves no template and an empty message;
		// mItemCount is not reset here.
		mItemTemplate = null;
		mMessage = string.Empty;

		if (string.IsNullOrEmpty(mContentText)) {
			return;
		}
		var dic = MiniJSON.Json.Deserialize(mContentText) as Dictionary<string, object>;
		if (dic == null) {
			return;
		}

		var guid = string.Empty;
		if (MiniJSON.Util.ParseString(dic, CONTENT_TYPE, ref guid) && !string.IsNullOrEmpty(guid)) {
			mItemTemplate = ManagerBase<ItemManager>.instance.GetTemplateByGuid(guid);
			if (mItemTemplate) {
				// The count may be a JSON number or a string, for example "ItemCount":"3". A
				// string that is unreadable or gives 0 drops the template and zeroes the count.
				if (!MiniJSON.Util.ParseInt(dic, "ItemCount", ref mItemCount)) {
					string text = string.Empty;
					if (!MiniJSON.Util.ParseString(dic, "ItemCount", ref text) || !int.TryParse(text, out mItemCount) || (mItemCount == 0)) {
						Logger.LogWarning("MailContentItem.ParseContentText() warning : item '" + mItemTemplate.itemName + "' count error !!!");
						mItemTemplate = null;
						mItemCount = 0;
					}
				}
			}
		}

		// Read even when the item part failed to resolve.
		MiniJSON.Util.ParseString(dic, "Message", ref mMessage);
	}
	protected void MakeContentText() {
		var dic = new Dictionary<string, object>();

		// Template and count are written only for a positive count, so a count of 0 or -2 yields
		// text holding only Message.
		if (mItemTemplate && (mItemCount > 0)) {
			dic.Add(CONTENT_TYPE, mItemTemplate.guid);
			dic.Add("ItemCount", mItemCount);
		}

		dic.Add("Message", mMessage);

		mContentText = MiniJSON.Json.Serialize(dic);
	}
}
}
