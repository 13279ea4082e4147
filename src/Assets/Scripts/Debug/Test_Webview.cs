using UnityEngine;


/// <summary>
/// Webviewテスト
/// </summary>
public class Test_Webview : MonoBehaviour
{
}
