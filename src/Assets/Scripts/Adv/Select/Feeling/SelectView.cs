/*
 * Holds the feeling button prefab, five layout roots chosen by option count, and the tween
 * container.
 */
using UnityEngine;

namespace Adv.Select.Feeling
{
  public class SelectView : UIBase
  {
    public GameObject listItemFeelingButtonPrefab;

    [ObjectSet("1", "2", "3", "4", "5")]
    public Image.ChoiseRoot[] choiseRoot;

    [ObjectSet("ChoiceButton")]
    public GameObject goChoiseButton;


  }
}
