using UnityEngine;


/// <summary>
/// PushNotificationによる通知テスト
/// </summary>
public class Test_PushNotification : MonoBehaviour
{
}
