/*
 * Groups the parts of a decide button: off and on labels, diamond cost label and icon, checkmark,
 * and the tween and animation played on confirmation.
 */
using UnityEngine;

namespace Adv.Select.Image
{
  public class SelectButton : UIBase
  {
    [ObjectSet("Label_DiamondNumber")] public UILabel labelDiamond;
    [ObjectSet("Label_ImageName_OFF", "Label_ImageName_ON")] public UILabel[] labelTexts;
    [ObjectSet("")] public UIButton button;
    [ObjectSet("")] public UIPlayTween tweenClicked;
    [ObjectSet("Icon_Diamond")] public GameObject goIconDiamond;
    [ObjectSet("Icon_Checkmark")] public GameObject goIconCheckmark;
    [ObjectSet("")] public UIPlayAnimation playAnimation;
  }
}
