/// <summary>
/// Plain records for payment, prop-use and coin-purchase events, each storing strings in private
/// fields behind public snake_case properties. Amounts, times and coin counts are all strings, so
/// callers must format them before setting. When one of these is passed as the data of Statistics,
/// its public property values are read by reflection and concatenated into the signature in
/// reflection order.
/// </summary>
public class PayDataLog
{
	private string userName ;
	private string nickName;

	private string purchaseTime;
	private string sourceChannel;
	private string payMethod;
	private string orderId;
	private string payStatus;
	private string payCash;
	
	public string username
	{
		get{ return  userName;}
		set{userName = value ;}
		}	
	public string nickname
	{
		get{ return nickName; }
		set{ nickName = value; }
		}	
	public string purchase_time
	{
		get{ return purchaseTime; }
		set{ purchaseTime = value; }
		}	
	public string source_channel
	{
		get{ return sourceChannel; }
		set{ sourceChannel = value; }
		}
	public string pay_method
	{
		get{ return payMethod; }
		set{ payMethod = value; }
		}
	public string order_id
	{
		get{ return orderId; }
		set{ orderId = value; }
		}
	public string pay_status
	{
		get{ return payStatus; }
		set{ payStatus = value; }
		}
		
	public string pay_cash
	{
		get{ return payCash; }
		set{ payCash = value; }
		}
		
}

/// <summary>
/// The username property reads and writes a field named openID, so whatever id the caller sets as
/// username is what it stores.
/// </summary>
public class UsePoprLog 
{
	private string openID;
	private string nickName;

	private string propsUseTime;
	private string propsType;
	private string propsAmount;
	
	public string username
	{
		get{ return openID; }
		set{ openID = value; }
		}	
	public string nickname
	{
		get{ return nickName; }
		set{ nickName = value; }
		}	
	public string props_use_time
	{
		get{ return propsUseTime; }
		set{ propsUseTime = value; }
		}	
	public string props_type
	{
		get{ return propsType; }
		set{ propsType = value; }
		}
	public string props_amount
	{
		get{ return propsAmount; }
		set{ propsAmount = value; }
		}

}
/// <summary>
/// Uses the same string-holder pattern as UsePoprLog, adding inner_pay_time, left_coins and
/// cost_coins; username again maps to openID.
/// </summary>
public class BuyItemLog 
{
	private string openID;
	private string nickName;

	private string innerPayTime;
	private string leftCoins;
	private string propsType;
	private string propsAmount;
	private string costCoins;
	
	public string username
	{
		get{ return openID; }
		set{ openID = value; }
	}	
	public string nickname
	{
		get{ return nickName; }
		set{ nickName = value; }
	}	
	public string inner_pay_time
	{
		get{ return innerPayTime; }
		set{ innerPayTime = value; }
	}	
	public string left_coins
	{
		get{ return leftCoins; }
		set{ leftCoins = value; }
	}
	public string props_type
	{
		get{ return propsType; }
		set{ propsType = value; }
	}
	public string props_amount
	{
		get{ return propsAmount; }
		set{ propsAmount = value; }
	}
	public string cost_coins
	{
		get{ return costCoins; }
		set{ costCoins = value; }
	}

}
