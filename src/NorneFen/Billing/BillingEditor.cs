/*
 * Simulated store with delays and random outcomes. Initialization reports success after one
 * second. Each purchase waits a random 0.3 to 1.3 seconds, then either succeeds or reports the
 * error 'Editor.TestError'. Because isProper is false, BillingManager's Awake never selects this
 * one on its own.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;

namespace NorneFen.Billing
{
	public class BillingEditor : BillingApi
	{
		#region Private Data Members

		HashSet<string> mPurchasedProducts = new HashSet<string>();

		#endregion
	
		#region Constructors

		public BillingEditor()
		{

		}

		#endregion
		
		#region Public Functions

		#region Implementation of BillingApi 

		public override bool isProper
		{
			get
			{
				return false;
			}
		}

		protected override void Initialize(string[] productIds)
		{
			StartCoroutine(ProcessInitialize());
		}

		IEnumerator ProcessInitialize() 
		{
			yield return (new WaitForSeconds(1.0f));

			OnInitialized();
		}

		protected override void Purchase(string productId)
		{
			StartCoroutine(ProcessPurchase(productId));
		}

		IEnumerator ProcessPurchase(string productId)
		{
			yield return (new WaitForSeconds(UnityEngine.Random.Range(0.3f,1.3f)));

			// A random value in 0 to 1 at or below 0.7 counts as success, so about seven purchases
			// in ten go through; for example, a roll of 0.71 takes the error branch.
			if (UnityEngine.Random.Range(0.0f, 1.0f) <= 0.7f) 
			{
				// check if we can purchase
				IProduct product = GetProduct(productId);
				if (product != null)
				{
					// Only non-consumables are remembered, so IsProductPurchased stays false for
					// consumables after a purchase.
					if (!product.isConsumable && !mPurchasedProducts.Contains(productId))
					{
						mPurchasedProducts.Add (productId);
					}
				}

				OnProductPurchased (productId);
			}
			else
			{
				OnErrorTransaction(productId, "Editor.TestError");
			}		
		}
	
		public override bool GetProductInfo(string productId, ref string productTitle, ref string productPrice, ref string productDesc)
		{
			// Returns true without filling anything in, so products keep the title, price and
			// description they already had.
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
