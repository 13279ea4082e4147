/*
 * A single feeling button. Init stores the index and data, sends the button click to OnClick with
 * the item itself, and picks the off and on sprites from the command's emotion.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Adv.Select.Feeling
{
  public class SelectItem : UIBase
  {
    public System.Action<SelectItem> OnClick;

    [SerializeField, ObjectSet("Button")] UIButton button;

    [SerializeField, ObjectSet("base_off")] UISprite spriteBaseOff;
    [SerializeField, ObjectSet("base_on")] UISprite spriteBaseOn;

    static readonly Dictionary<SelectEmotion, string> spriteNames = new Dictionary<SelectEmotion, string>()
    {
      { SelectEmotion.Happy, "joy" },
      { SelectEmotion.Anger, "anger" },
      { SelectEmotion.Sad, "sorrow" },
      { SelectEmotion.Enjoy, "pleasant" },
      { SelectEmotion.Worry, "trouble" }
    };

    public SelectData Data { get; private set; }
    public int Index { get; private set; }

    public void Init( int index, SelectData data)
    {
      Index = index;
      this.Data = data;

      SetButtonListener( button, 
      () => {
        if( OnClick != null)
        {
          OnClick( this);
        }
      }, true);
      SetButtonSE( button, uiConfigParam.SE_ButtonTable.SelectOK);

      string nameOff = string.Empty;
      string nameOn = string.Empty;
      string emotionName = string.Empty;
      // The emotion's suffix goes into both names, so Happy gives adv_button_feeling_joy_off and
      // adv_button_feeling_joy_on. An emotion missing from the table leaves both names empty.
      if( spriteNames.TryGetValue( Data.cmd.Emotion, out emotionName))
      {
        nameOff = "adv_button_feeling_" + emotionName + "_off";
        nameOn = "adv_button_feeling_" + emotionName + "_on";
      }

      SetSpriteName( spriteBaseOff, nameOff);
      SetSpriteName( spriteBaseOn, nameOn);
    }
  }
}
