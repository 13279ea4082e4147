// Stand-in for the device's push-notification service: hands out one fixed device token.
public static class PushToken
{
	public static string DeviceToken = "standin-device-token";
}
