/*
 * App Store back end that overrides only isProper, which returns false, so BillingManager never
 * selects it and the base virtual members stay in effect.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.Billing
{
	public class BillingIOSAppStore : BillingApi
	{
		#region Private Data Members
		
		#endregion
	
		#region Constructors
		
		public BillingIOSAppStore()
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

		#endregion

		#endregion
	}
}
