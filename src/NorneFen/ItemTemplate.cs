/*
 * Defines one item kind by guid and name and exposes it as a store product under storeId, with the
 * consumable field deciding whether a purchase is consumed.
 */
using System;
using UnityEngine;
using NorneFen.Billing;

namespace NorneFen
{
	/// <summary>
	/// The definition of an item kind, found by its guid. As a product it is sold under storeId.
	/// </summary>
	public class ItemTemplate : DataContainer, IProduct
	{
		public string	guid;
		public string	itemName;
		public string	storeId;
		public bool		consumable = true;

		/// <summary>
		/// The product texts and the purchased flag are not serialized, so they start as null and
		/// false and are filled in through their setters.
		/// </summary>
		[NonSerialized] private string	mProductTitle;
		[NonSerialized] private string	mProductPrice;
		[NonSerialized] private string	mProductDesc;
		[NonSerialized] private bool	mIsPurchased;

		//--------------------------------------
		#region IProduct

		public string productId { get { return storeId; } }
		public string productTitle { get { return mProductTitle; } set { mProductTitle = value; } }
		public string productPrice { get { return mProductPrice; } set { mProductPrice = value; } }
		public string productDesc { get { return mProductDesc; } set { mProductDesc = value; } }
		public bool isConsumable { get { return consumable; } }
		public bool isPurchased { get { return mIsPurchased; } set { mIsPurchased = value; } }

		#endregion
	}
}
