/*
 * Holds up to six anchor objects where selection items are placed.
 */
using UnityEngine;

namespace Adv.Select.Image
{
  public class ChoiseRoot : UIBase
  {
    [ObjectSet( "Button_Anchor_1", "Button_Anchor_2", "Button_Anchor_3", "Button_Anchor_4", "Button_Anchor_5", "Button_Anchor_6")]
    public GameObject[] goAnchors;

  }
}
