/*
 * Coordinates billing between game items and the store back end. Awake picks the first child
 * BillingApi whose isProper is true and disables the rest. Start registers every item template
 * that has a product id and initializes the chosen API with those ids. The API then calls back
 * OnInitialized, OnProductPurchased or OnErrorTransaction, which refresh product data, mark
 * non-consumables as purchased, and fan out to the event lists and the pending purchase callback.
 * IsProductPurchased and PurchaseProduct need an API to have been chosen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using NorneFen;

namespace NorneFen.Billing
{
	public class BillingManager : ManagerBase<BillingManager>
	{
		#region Public Data Members

		[System.NonSerialized]
		public BillingApi	api;
		public EventDelegates0 onInitialized = new EventDelegates0();
		public EventDelegates1<IProduct> onProductPurchased = new EventDelegates1<IProduct>();
		public EventDelegates2<IProduct, string> onErrorTransaction = new EventDelegates2<IProduct, string>();

		public Dictionary<string, IProduct> mProductDict = new Dictionary<string, IProduct>();

		#endregion

		#region Private Data Members

		bool mStarted = false;

		/// <summary>
		/// Only one purchase callback is held at a time: a second PurchaseProduct call before the
		/// first result replaces it, and it is cleared after it has been invoked once.
		/// </summary>
		System.Action<IProduct, bool, string>	onResultPurchase = null;

		#endregion
	
		#region Constructors

		public BillingManager()
		{

		}
		
		#endregion

		#region MonoBehaviour Functions

		protected override void Awake()
		{
			base.Awake();

			BillingApi[] apis = GetComponentsInChildren<BillingApi>();
			for(int i = 0 ; i < apis.Length ; i++)
			{
				// The first proper API wins. For example, with children Editor (false), Dummy
				// (true) and Other (true), Dummy is enabled and the other two are disabled.
				if(apis[i].isProper == true && api == null)
				{
					api = apis[i];
					apis[i].enabled = true;
				}
				else
				{
					apis[i].enabled = false;
				}
			}
		}

		protected virtual void Start()
		{
			// add all production requests here
			// items are global
			ItemTemplate[] itemTemplates = ManagerBase<ItemManager>.instance.GetAllItemTemplates();
			foreach(ItemTemplate itemTemplate in itemTemplates)
			{
				if(!string.IsNullOrEmpty(itemTemplate.productId))
				{
					AddProduct(itemTemplate);
				}
			}

			mStarted = true;

			// With no API chosen, products are still registered and mStarted is still set, but no
			// initialization is started.
			if(api == null)
			{
				return;
			}

			List<string> productIds = new List<string>();
			foreach(KeyValuePair<string, IProduct> p in mProductDict)
			{
				productIds.Add(p.Key);
			}
			api.InitializeApi(productIds.ToArray());
		}
		#endregion

		#region Public Functions

		public void AddProduct(IProduct product)
		{
			// A repeated id throws before anything is added. The checks below only log, so a
			// product added after Start is still stored.
			if(mProductDict.ContainsKey(product.productId))
			{
				throw new Exception("BillingManager.AddProduct exception : already added key '"+product.productId+"' !!!");
			}

			if(mStarted)
			{
				Logger.LogException(new Exception("BillingManager.AddProduct() error : already started !!!"));
			}
			
			if(string.IsNullOrEmpty(product.productId))
			{
				Logger.LogException(new Exception("BillingManager.AddProduct() error : invalid productId (null or empty) !!!"));
			}

			if(mProductDict.ContainsKey(product.productId))
			{
				Logger.LogException(new Exception("BillingManager.AddProduct() error : duplicate product id exists '"+product.productId+"' !!!"));
			}

			mProductDict.Add(product.productId, product);
		}
		
		public IProduct GetProduct(string productId)
		{
			IProduct product;
			if(!mProductDict.TryGetValue(productId, out product))
			{
				return null;
			}
			return product;
		}

		public bool IsProductPurchased(string productId)
		{
			return api.IsProductPurchased(productId);
		}

		public void PurchaseProduct(string productId, System.Action<IProduct, bool, string> resultCallback)
		{
			onResultPurchase = resultCallback;
			api.PurchaseProduct(productId);
		}

		public void OnInitialized()
		{
			// Update Managed Object information.
			foreach(KeyValuePair<string, IProduct> p in mProductDict)
			{
				// The current values are passed by ref, so an API that leaves them untouched keeps
				// what the product already had.
				string productTitle = p.Value.productTitle;
				string productPrice = p.Value.productPrice;
				string productDesc = p.Value.productDesc;

				if(api.GetProductInfo(p.Key, ref productTitle, ref productPrice, ref productDesc) == false)
				{
					Logger.LogException(new Exception("BillingManager.OnIntialized() error : can't get product info from API '"+p.Key+"' !!!"));
				}

				p.Value.productTitle = productTitle;
				p.Value.productPrice = productPrice;
				p.Value.productDesc = productDesc;

				// Purchase state is read from the API only for non-consumables; consumables keep
				// whatever isPurchased value they had.
				if(p.Value.isConsumable == false)
				{
					p.Value.isPurchased = IsProductPurchased(p.Key);
				}
			}
			
			if(onInitialized != null)
			{
				onInitialized.Invoke();
			}
		}

		public void OnProductPurchased(string productId)
		{
			Logger.Log("BillingManager.OnProductPurchased() info : '"+productId+"'");

			IProduct product = GetProduct(productId);
			if(product == null)
			{
				Logger.LogException(new Exception("BillingManager.OnProductPurchased() error : can't find product '"+productId+"' !!!"));
			}

			// An unknown id is logged, but the listeners and the callback still run and receive a
			// null product.
			if(product != null && product.isConsumable == false)
			{
				product.isPurchased = true;
			}

			if(onProductPurchased != null)
			{
				onProductPurchased.Invoke(product);
			}

			if(onResultPurchase != null)
			{
				onResultPurchase(product, true, string.Empty);
				onResultPurchase = null;
			}
		}

		public void OnErrorTransaction(string productId, string error)
		{
			IProduct product = null;

			// An empty id skips the lookup and reports a null product without logging anything.
			if(productId != string.Empty)
			{
				product = GetProduct(productId);
				if(product == null)
				{
					Logger.LogException(new Exception("BillingManager.OnProductPurchased() error : can't find product '"+productId+"' !!!"));
				}
			}
			
			if(onErrorTransaction != null)
			{
				onErrorTransaction.Invoke(product, error);
			}

			// Fires the same pending callback with false and the error text, then clears it so
			// that it runs only once.
			if(onResultPurchase != null)
			{
				onResultPurchase(product, false, error);
				onResultPurchase = null;
			}
		}

		#endregion
	}	
}
