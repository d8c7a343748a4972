using System;
using NorneFen.Billing;

namespace NorneFen
{
	/// <summary>
	/// One offer of an item: count pieces of itemTemplate for price (coins when useCoin, else
	/// money through the store under storeId).
	/// </summary>
	[Serializable]
	public class ItemSaleData : IProduct
	{
		public ItemTemplate	itemTemplate;
		public int			count = 1;
		public float		price;
		public bool			useCoin;
		public string		comment;
		public string		storeId;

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
		public bool isConsumable { get { return true; } }
		public bool isPurchased { get { return mIsPurchased; } set { mIsPurchased = value; } }

		#endregion
	}
}
