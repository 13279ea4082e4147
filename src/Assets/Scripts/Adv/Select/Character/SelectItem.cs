/*
 * Fills a selection item with a layered character portrait instead of the base item's picture.
 * Init stores the select info, custom character data and command data, and hooks the toggle. It
 * then starts one of four coroutines by select type. Each coroutine resolves base, outfit and hair
 * ids and passes them to LoadChara. LoadChara uses the static IsLoading flag on the image
 * SelectController so only one item's portrait loads at a time, and it marks the item ready when
 * loading ends.
 */
using UnityEngine;
using System.Collections;
using Adv.Character;
using Adv.Select.Image;

namespace Adv.Select.Character
{
  public class SelectItem : Image.SelectItem
  {
    [SerializeField, ObjectSet("chara")] Adv.Character.Character chara;

    SelectInfo info;
    Adv.Data.Book.CustomCharacter.Data customCharaData = null;

    /// <summary>
    /// Does nothing when the texture is null or no character is bound.
    /// </summary>
    public void InitPrefab( Texture2D charaMaskTexture)
    {
      if( charaMaskTexture == null)
      {
        return;
      }

      if( chara == null)
      {
        return;
      }

      chara.textureMask = charaMaskTexture;
    }

    /// <summary>
    /// Sets Index and Data directly instead of calling the base Init, so the frame sprite and
    /// general image are not loaded. Types other than the four character cases start no coroutine.
    /// </summary>
    public void Init( SelectInfo _info, int index, SelectData _data, Adv.Data.Book.CustomCharacter.Data _customChara)
    {
      info = _info;

      customCharaData = _customChara;

      Index = index;
      this.Data = _data;

      EventDelegate.Set( toggle.onChange, OnChangeToggle);

      switch( info.Type)
      {
      default:
          break;
      case SelectInfo.SelectType.CharaBase:
          StartCoroutine( SetCharaBase());
          break;

      case SelectInfo.SelectType.CharaHair:
          StartCoroutine( SetCharaHair());
          break;

      case SelectInfo.SelectType.CharaOutfit:
          StartCoroutine( SetCharaOutfit());
          break;
      case SelectInfo.SelectType.CharaHairAndOutfit:
          StartCoroutine( SetCharaHairAndOutfit());
          break;
      }

    }

    /// <summary>
    /// The character and base ids come from the command's base image id, not from the custom data.
    /// Outfit and hair start from the custom data and are replaced by the command's value when that
    /// value is zero or more. For example, CharaOutfitId -1 keeps the custom outfit, while 3 loads
    /// outfit 3. If the id cannot be split, nothing is loaded.
    /// </summary>
    IEnumerator SetCharaBase()
    {
      if( customCharaData == null)
      {
        yield break;
      }

      int charaId = 0;
      int baseId = 0;

      int outfitId = customCharaData.OutfitId;
      int hairId = customCharaData.HairId;

      if( !Adv.Character.Utility.BaseImageIdToCharaIdAndBaseId( Data.cmd.CharaBaseImageId, out charaId, out baseId))
      {
        yield break;
      }

      if( Data.cmd.CharaOutfitId >= 0)
      {
        outfitId = Data.cmd.CharaOutfitId;
      }

      if( Data.cmd.CharaHairId >= 0)
      {
        hairId = Data.cmd.CharaHairId;
      }

      yield return LoadChara( charaId, baseId, outfitId, hairId);
    }

    IEnumerator SetCharaHair()
    {
      if( customCharaData == null)
      {
        yield break;
      }


      int charaId = customCharaData.CharaId;
      int baseId = customCharaData.BaseId;

      int outfitId = customCharaData.OutfitId;
      int hairId = customCharaData.GetHairId( Data.cmd.CharaHairId);

      yield return LoadChara( charaId, baseId, outfitId, hairId);
    }

    IEnumerator SetCharaOutfit()
    {
      if( customCharaData == null)
      {
        yield break;
      }


      int charaId = customCharaData.CharaId;
      int baseId = customCharaData.BaseId;

      int outfitId = customCharaData.GetOutfitId( Data.cmd.CharaOutfitId);
      int hairId = customCharaData.HairId;

      yield return LoadChara( charaId, baseId, outfitId, hairId);
    }

    IEnumerator SetCharaHairAndOutfit()
    {
      if( customCharaData == null)
      {
        yield break;
      }


      int charaId = customCharaData.CharaId;
      int baseId = customCharaData.BaseId;

      int outfitId = customCharaData.GetOutfitId( Data.cmd.CharaOutfitId);
      int hairId = customCharaData.GetHairId( Data.cmd.CharaHairId);

      yield return LoadChara( charaId, baseId, outfitId, hairId);
    }

    /// <summary>
    /// IsLoading is checked and set with no yield in between, and coroutines run one at a time on
    /// the main thread, so two items cannot both pass the wait in one frame. The same hair id is
    /// used for the back and front layers, and the face is always part 0. The flag is cleared and
    /// IsReady set only after chara.IsLoading turns false.
    /// </summary>
    IEnumerator LoadChara( int charaId, int baseId, int outfitId, int hairId)
    {
      while( Image.SelectController.IsLoading)
      {
        yield return null;
      }

      Image.SelectController.IsLoading = true;

      chara.CharaId = charaId;
      chara.BaseId = baseId;

      chara.RequestPart( PartRequestType.Load, CharaPartType.Base, baseId, false);
      chara.RequestPart( PartRequestType.Load, CharaPartType.Outfit, outfitId, false);

      chara.RequestPart( PartRequestType.Load, CharaPartType.HairBack, hairId, false);
      chara.RequestPart( PartRequestType.Load, CharaPartType.HairFront, hairId, false);

      chara.RequestPart( PartRequestType.Load, CharaPartType.Face, 0, false);
      chara.SubmitRequest( true);

      yield return new WaitWhile( () => { return chara.IsLoading;});

      Image.SelectController.IsLoading = false;
      IsReady = true;
    }
  }
}
