/*
 * Product interface: id and consumable flag are read-only, while title, price, description and
 * purchased flag are settable.
 */
using UnityEngine;

namespace NorneFen.Billing {
public interface IProduct {
	string productId    { get; }
	string productTitle { get; set; }
	string productPrice { get; set; }
	string productDesc  { get; set; }

	bool isConsumable	{ get; }
	bool isPurchased    { get; set; }
}
} // NorneFen.Billing
