/*
 * Wires the adventure screen's quit and settings buttons to static events that other code
 * subscribes to, and removes the auto button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Screen_Adv : UIBase
{
    public static event Action OnQuitEvent;
    public static event Action OnSettingEvent;

	[SerializeField, ObjectSet("Button_Quit")]
	UIButton buttonQuit;

    [SerializeField, ObjectSet("Button_Settings")]
    UIButton buttonSettings;

    [SerializeField, ObjectSet("Button_Auto")]
    UIButton buttonAuto;

    public void Init()
	{
        SetButtonListener(buttonQuit, OnQuit, false);
        SetButtonListener(buttonSettings, OnSettings, false);

        if (buttonAuto != null)
        {
            Destroy(buttonAuto.gameObject);
        }
    }	

	private void OnQuit()
	{
        if (OnQuitEvent != null)
        {
            OnQuitEvent.Invoke();
        }

        // Both events are emptied after a quit, so subscribers must register again for the next
        // screen.
        OnQuitEvent = null;
        OnSettingEvent = null;
    }

    private void OnSettings()
    {
        if(OnSettingEvent != null)
        {
            OnSettingEvent.Invoke();
        }
    }
}
