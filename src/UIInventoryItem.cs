/*
 * Storage item view that adds a label for the item's count.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

public class UIInventoryItem : UIStorageItem
{
	public	UILabel		labelCount;
}
