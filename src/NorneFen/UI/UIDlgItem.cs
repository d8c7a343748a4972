/*
 * Item dialog holding an item template or instance. Assigning either one updates that object's
 * data (an instance only when not null) and then calls RefreshItem, which runs the dialog's own
 * UpdateData. Assigning an instance also takes the template from it, or clears the template when
 * the instance or its template is null.
 */
using NorneFen;
using UnityEngine;

namespace NorneFen.UI {
	public class UIDlgItem : UIDlgCommon {
		ItemTemplate mItemTemplate;
		[DataObservable]
		public ItemTemplate itemTemplate {
			get { return mItemTemplate; }
			set {
				mItemTemplate = value;
				itemTemplate.UpdateData();
				RefreshItem();
			}
		}
		
		ItemInstance mItemInstance;
		[DataObservable]
		public ItemInstance itemInstance {
			get { return mItemInstance; }
			set {
				mItemInstance = value;
				if (mItemInstance == null || mItemInstance.template == null) {
					mItemTemplate = null;
				} else {
					mItemTemplate = mItemInstance.template;
				}
				if (itemInstance != null) {
					itemInstance.UpdateData();
				}
				RefreshItem();
			}
		}

		protected virtual void RefreshItem() {
			UpdateData();
		}
	}
}
