using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.Billing
{
	// acts as if you installed a real device.
	public class BillingDummy : BillingApi
	{	
		#region Private Data Members

		HashSet<string> mPurchasedProducts = new HashSet<string>();

		#endregion

		#region Constructors

		public BillingDummy()
		{

		}

		#endregion

		#region Public Functions

		#region Implementation of BillingApi

		public override bool isProper
		{
			get
			{
				return true;
			}
		}

		protected override void Initialize(string[] productIds)
		{
			OnInitialized();
		}

		protected override void Purchase(string productId)
		{
			bool result = true;
			// fake server transaction!
			if(result)
			{
				// check if we can purchase
				IProduct product = GetProduct(productId);
				if(product != null)
				{
					// Consumables are not recorded, so they can be bought again and still report
					// as not purchased.
					if(!product.isConsumable && !mPurchasedProducts.Contains(productId))
					{
						mPurchasedProducts.Add(productId);
					}
				}

				OnProductPurchased(productId);
			}
			else
			{
				OnErrorTransaction(productId, "Editor.TestError");
			}
		}

		public override bool GetProductInfo(string productId, ref string productTitle, ref string productPrice, ref string productDesc)
		{
			// Leaves the ref values untouched, so the manager keeps each product's existing title,
			// price and description.
			return true;
		}

		public override bool IsProductPurchased(string productId)
		{
			return mPurchasedProducts.Contains(productId);
		}

		#endregion

		#endregion
	}
}
