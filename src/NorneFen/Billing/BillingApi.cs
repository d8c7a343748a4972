/*
 * Base for store back ends that drives billing through a status machine. InitializeApi stores the
 * product ids and enters the logic, and the Initializing step hands those ids to the subclass
 * Initialize. Subclasses report back through OnInitialized, OnProductPurchased and
 * OnErrorTransaction, which set the next status and forward to the BillingManager singleton. The
 * virtual members that a subclass does not override log an exception instead of throwing.
 */
using System;

namespace NorneFen.Billing
{
	public abstract class BillingApi : NorneFen.Logic.LogicStatusBase<Status>
	{
		#region Public Data Members

		public abstract bool isProper { get; }

		#endregion

		#region Private Data Members

		string[] mProductIds = null;

		#endregion
	
		#region Constructors

		protected BillingApi()
		{

		}
	
		#endregion
	
		#region Public Functions

		public void InitializeApi(string[] productIds)
		{
			// Stored before EnterLogic so that Initialize receives these ids once the Initializing
			// status is entered.
			mProductIds = productIds;
			EnterLogic();
		}

		void OnEnterInitializing()
		{
			Initialize(mProductIds);
		}

		public void PurchaseProduct(string productId)
		{
			EnterStatus(Status.Purchasing);
			Purchase(productId);
		}

		protected void OnInitialized()
		{
			EnterStatus(Status.Waiting);
			ManagerBase<BillingManager>.instance.OnInitialized();
		}

		protected void OnProductPurchased(string productId)
		{
			EnterStatus(Status.Purchased);
			ManagerBase<BillingManager>.instance.OnProductPurchased(productId);
		}

		protected void OnErrorTransaction(string productId, string error)
		{
			// The manager is told before the status changes, so its listeners still see the status
			// the failure happened in.
			ManagerBase<BillingManager>.instance.OnErrorTransaction(productId, error);
			// The status at failure time picks the outcome: an error while Initializing becomes
			// InitializationFailed, and an error in any other status becomes PurchaseFailed.
			if(status == Status.Initializing)
			{
				EnterStatus(Status.InitializationFailed);
			}
			else
			{
				EnterStatus(Status.PurchaseFailed);
			}
		}

		protected virtual void Initialize(string[] productIds)
		{
			Logger.LogException(new Exception("BillingApi.Initialize() exception : no implementation !!!"));
		}

		protected virtual void Purchase(string productId)
		{
			Logger.LogException(new Exception("BillingApi.Purchase() exception : no implementation !!!"));
		}

		public virtual bool GetProductInfo(string productId, ref string productTitle, ref string productPrice, ref string productDesc)
		{
			Logger.LogException(new Exception("BillingApi.Purchase() exception : no implementation !!!"));
			return false;
		}

		public virtual bool IsProductPurchased(string productId)
		{
			Logger.LogException(new Exception("BillingApi.Purchase() exception : no implementation !!!"));
			return false;
		}

		public IProduct GetProduct(string productId)
		{
			return ManagerBase<BillingManager>.instance.GetProduct(productId);
		}

		#endregion

		/// <summary>
		/// None advances to Initializing, and Purchased and PurchaseFailed settle back to Waiting.
		/// Every other status, such as Purchasing or InitializationFailed, maps to itself.
		/// </summary>
		public override Status GetNextStatus(Status status)
		{
			switch(status)
			{
				case Status.None :
					return Status.Initializing;

				case Status.Purchased :
				case Status.PurchaseFailed :
					return Status.Waiting;
				
				default:
					return status;
			}
		}
	}
}
