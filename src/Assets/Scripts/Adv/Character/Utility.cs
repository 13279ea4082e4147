/*
 * Maps part types to fixed z positions and NGUI draw depths, builds asset names for parts, and
 * splits a "chara/base" id string into two numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CharaPartType = Adv.Character.CharaPartType;

namespace Adv.Character
{
	public static class Utility
	{
		/// <summary>
		/// Both tables are indexed by the numeric value of CharaPartType, so their order must
		/// follow the enum. A value past the end throws ArgumentOutOfRangeException.
		/// </summary>
		static readonly ReadOnlyCollection<float> CharaZ = Array.AsReadOnly(new float[]
		{
			0.0f,		// Shadow
			-51.0f,		// HairBack
			-52.0f,		// Base
			-53.0f,		// Outfit
			-54.0f,		// Blush
			-60.0f,		// Face
			-61.0f,
			-62.0f,		// HairFront
		});

		static readonly ReadOnlyCollection<int> CharaDepth = Array.AsReadOnly(new int[]
		{
			0,			// Shadow
			3,			// HairBack
			10,			// Base
			11,			// Outfit
			12,			// Blush
			13,			// Face
			14,
			15,			// HairFront
		});

		public static float GetCharaZ(CharaPartType type)
		{
			return CharaZ[(int)type];
		}

		public static int GetCharaDepth(CharaPartType type)
		{
			return CharaDepth[(int)type];
		}

		public static string GetCharaAssetName(CharaPartType type, int baseId, int partId)
		{
			switch (type)
			{
				case CharaPartType.HairBack:
					return string.Format("hair_back_{0}", partId.ToString());
				case CharaPartType.Base:
					return string.Format("base_{0}", partId.ToString());
				case CharaPartType.Outfit:
					return string.Format("outfit_{0}", partId.ToString());
				case CharaPartType.Blush:
					return "blush";
				case CharaPartType.Face:
					// Face names include the base id, so base 2 with face 5 becomes
					// "base_2-face_5".
					return string.Format("base_{0}-face_{1}", baseId.ToString(), partId.ToString());
				case CharaPartType.HairFront:
					return string.Format("hair_front_{0}", partId.ToString());
			}

			// Types without a case, such as Shadow, return an empty name.
			return string.Empty;
		}

		/// <summary>
		/// For example, "12/3" gives charaId 12, baseId 3 and true. "12", "12/3/4" and "a/3" return
		/// false. "12/x" returns false with charaId left at 12 and baseId 0. A null string throws.
		/// </summary>
		public static bool BaseImageIdToCharaIdAndBaseId(string baseImageId, out int charaId, out int baseId)
		{
			charaId = 0;
			baseId = 0;

			string[] result = baseImageId.Split('/');
			if (result.Length != 2)
			{
				return false;
			}

			if (!int.TryParse(result[0], out charaId))
			{
				return false;
			}

			if (!int.TryParse(result[1], out baseId))
			{
				return false;
			}

			return true;
		}
	}
}
