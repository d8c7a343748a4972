/*
 * Mail delivery states and mail sender types; Max values are 5 and 4.
 */
namespace NorneFen.Mail {
public enum MailStatus {
	None,
	
	Sended,
	Received,
	ContentReceived,
	Deleted,
	
	Max
};

public enum MailUserType {
	None,
	
	User,
	System,
	Group,
	
	Max
};
}
