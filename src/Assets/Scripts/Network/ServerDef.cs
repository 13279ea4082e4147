/*
 * Numeric codes found in server replies; each enum's comment names the field it matches.
 */
namespace Network
{
	// api_status.api_status
	public enum AppStatus
	{
		/// <summary>
		/// Manager maps 1, 3 and 4 to Error values and treats every other status as refused.
		/// </summary>
		Success = 1,
		Refused = 2,
		Maintenance = 3,
		Update = 4,
	}

	// status.list[].id (system/getServerStatus)
	public enum ServerStatusType
	{
		KeyRecoverySec = 1,
		KeyRecoveryMax = 2,
		ReReviewSec = 3,
		ReSnsSec = 4,
		AdDesign = 5,
		ScrollType = 6,
		AdDisplay = 7,
		AdRate = 8,
		QuestRepopTime = 9,
		ReEnqueteSec = 10,
	}

	// server_url.list[].type (user/login)
	public enum ServerUrlType
	{
		Help = 1,
		PaymentLaw = 2,
		TransactionLaw = 3,
		HomePage = 4,
		userPolicy = 5,
		privacyPolicy = 6,
		CustomerService = 7,
	}

	// server_message.list[].type (user/login)
	public enum ServerMessageType
	{
		FirstGenre = 1,
		TrophyDefault = 2,
	}

	// book_list.sns[].id (info/getHomeData)
	public enum SnsId
	{
		Facebook = 1,
		Twitter = 2,
		Instagram = 3,
	}
}
