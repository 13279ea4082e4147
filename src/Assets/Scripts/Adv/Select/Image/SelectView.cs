/*
 * References for the image choice screen: item prefabs, the prompt label, diamond holdings, the
 * decision set, two sets of six layout roots, and the diamond and normal decide buttons.
 */
using UnityEngine;

namespace Adv.Select.Image
{
  public class SelectView : UIBase
  {
    public GameObject listItemImagePrefab;
    public GameObject listItemCharaPrefab;

    [ObjectSet("Label_Text")] public UILabel labelText;
    [ObjectSet("Have_Diamond")] public GameObject goHaveDiamond;
    [ObjectSet("Label_DiamondNumber")] public UILabel labelDiamond;
    [ObjectSet("Decision_set")] public GameObject goDecision;
    [ObjectSet("ChoiceButton/1", "ChoiceButton/2", "ChoiceButton/3", "ChoiceButton/4", "ChoiceButton/5", "ChoiceButton/6")] public ChoiseRoot[] choiseRoot;
    [ObjectSet("ChoiceButton_Chara/1", "ChoiceButton_Chara/2", "ChoiceButton_Chara/3", "ChoiceButton_Chara/4", "ChoiceButton_Chara/5", "ChoiceButton_Chara/6")] public ChoiseRoot[] choiseRootChara;
    [ObjectSet("Button_Diamond")] public SelectButton buttonDiamond;
    [ObjectSet("Button_Normal")] public SelectButton buttonNormal;

    /// <summary>
    /// Rewrites the diamond label from DiaParam every frame, so a purchase made in the buy modal
    /// shows without any other call.
    /// </summary>
    void Update()
    {
        SetText(labelDiamond, DiaParam.TotalDia.ToString());
    }
  }
}
