using Adv.Select.Image;

namespace Adv.Select.Character
{
    /// <summary>
    /// Character variant of image select. It uses the chara choice roots and items, and on decide
    /// writes the chosen base, hair or outfit into CustomCharaData.
    /// </summary>
    public class SelectController : Adv.Select.Image.SelectController
    {
        #region -- プロパティ --
        public Adv.Data.Book.CustomCharacter.Data CustomCharaData { get; set; }
        #endregion

        #region -- パブリック関数 --
        public override void Init(Main _main, SelectInfo _info, Adv.Select.Image.SelectView _view)
        {
            base.Init(_main, _info, _view);

            // 決定時にアイテムを保存
            DidDecide = _DidDecide;
        }
        #endregion

        #region -- プライベート関数

        protected override Adv.Select.Image.ChoiseRoot GetChoiseRoot(int index)
        {
            // 立ち絵選択画面では立ち絵選択画面専用のスプライト等を使う
            return view.choiseRootChara[index] ?? view.choiseRoot[index];
        }

        protected override void MakeItem(int index, SelectData data, UnityEngine.GameObject goRoot)
        {
            SelectItem item = UIBase.Instantiate<SelectItem>(view.listItemCharaPrefab, goRoot.transform);
            item.Init(info, index, data, CustomCharaData);
            item.OnChange = OnChangeToggle;

            // Adding to items lets the base Start wait for IsReady and lets OnClickDecide find the
            // item.
            items.Add(item);
        }

        void _DidDecide()
        {
            // Without custom character data nothing is recorded.
            if(CustomCharaData == null)
            {
                return;
            }

            SelectData data = info.Datas[info.SelectedIndex];
            int vid = 0;

            switch (info.Type)
            {
                case SelectInfo.SelectType.CharaBase:
                    // 立ち絵とattach-idを覚えて置く
                    {
                        int chara_id = 0;
                        int base_id = 0;
                        // A base image id that fails to split leaves the data untouched.
                        if (!Adv.Character.Utility.BaseImageIdToCharaIdAndBaseId(data.cmd.CharaBaseImageId, out chara_id, out base_id))
                        {
                            return;
                        }
                        CustomCharaData.CharaId = chara_id;
                        CustomCharaData.BaseId = base_id;
                        // A negative hair or outfit id means the command leaves that part as it
                        // is.
                        if (data.cmd.CharaHairId >= 0) CustomCharaData.HairId = data.cmd.CharaHairId;
                        if (data.cmd.CharaOutfitId >= 0) CustomCharaData.OutfitId = data.cmd.CharaOutfitId;
                    }
                    break;
                case SelectInfo.SelectType.CharaHair:
                    // IDとVIDを記録
                    vid = CustomCharaData.GetHairId(data.cmd.CharaHairId);
                    CustomCharaData.SaveHair(data.cmd.CommandId);
                    CustomCharaData.HairId = vid;
                    break;
                case SelectInfo.SelectType.CharaOutfit:
                    // IDとVIDを記録
                    vid = CustomCharaData.GetOutfitId(data.cmd.CharaOutfitId);
                    CustomCharaData.SaveOutfit(data.cmd.CommandId);
                    CustomCharaData.OutfitId = vid;
                    break;
                // The same CommandId is saved for both hair and outfit.
                case SelectInfo.SelectType.CharaHairAndOutfit:
                    // IDとVIDを記録
                    vid = CustomCharaData.GetHairId(data.cmd.CharaHairId);
                    CustomCharaData.SaveHair(data.cmd.CommandId);
                    CustomCharaData.HairId = vid;
                    vid = CustomCharaData.GetOutfitId(data.cmd.CharaOutfitId);
                    CustomCharaData.SaveOutfit(data.cmd.CommandId);
                    CustomCharaData.OutfitId = vid;
                    break;
            }
        }
        #endregion
    }
}
