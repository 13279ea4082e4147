/*
 * Holds a chapter script as an ordered list of Command records plus the assets it needs, with
 * Progress as a cursor into that list. Get, CurrentCommand and NextCommand read by position.
 * Search scans by command name, and the Jump methods move Progress by label, id or choice number.
 * Each Command carries seven string arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

namespace Adv
{
	[Serializable]
	public class Command
	{
		/// <summary>
		/// ToString reads args[0] through args[6] directly, so args must keep this length.
		/// </summary>
		public const int ArgNum = 7;

		public int id;
		public string commandName;
		public int jumpId;
		public int choiceNumber;
		public int choiceWordNumber;
		public string[] args = new string[ArgNum];

		public override string ToString()
		{
			return id + "," + commandName + "," +
					args[0] + "," + args[1] + "," + args[2] + "," + args[3] + "," + args[4] + "," + args[5] + "," + args[6] +
					", cond=" + jumpId +
                    ", choice=" + choiceNumber +
                    ", word=" + choiceWordNumber;
		}
	}

    [Serializable]
    public class AssetData
    {
        public enum AssetType
        {
            AssetBundle = 0,
			GeneralImage = 1,
        }

        public AssetType type;
        public string name;
        public int commandId;
    }

    public class ScriptData : ScriptableObject
	{
		[SerializeField]
		protected List<Command> commands = new List<Command>();

        public List<AssetData> AssetList = new List<AssetData>();

        /// <summary>
        /// A list index, not a Command id; JumpById converts an id into an index.
        /// </summary>
        public int Progress { get; set; }

        public int CommandCount { get { return this.commands.Count; } }

		public Command CurrentCommand { get { return this.Get(this.Progress); } }

		public Command NextCommand { get { return this.Get(this.Progress + 1); } }

        private static Dictionary<string, int> aem = null;

		public static string GetFileName(string chapterCode)
		{
			return chapterCode;
		}

		/// <summary>
		/// Returns null at or past the end, so NextCommand is null on the last command.
		/// </summary>
		public Command Get(int progress)
		{
			if (progress >= this.CommandCount)
			{
				return null;
			}
			
			return this.commands[progress];
		}

		public Command GetById(int id)
		{
			return this.commands.Find(p => p.id == id);
		}

		public int IndexOf(Command cmd)
		{
			return this.commands.IndexOf(cmd);
		}

		/// <summary>
		/// dir is clamped to -1, 0 or 1, and the scan starts at startIndex itself. For example,
		/// Search(5, "label", -1) checks 5, 4 … 0 and returns the first match, or -1.
		/// </summary>
		public int Search(int startIndex, string command, int dir = 1)
		{
			dir = Mathf.Clamp(dir, -1, 1);

			for(; startIndex < this.CommandCount && startIndex >= 0; startIndex += dir)
			{
				Command cmd = this.Get(startIndex);
				if(cmd == null)
				{
					break;
				}

				if(cmd.commandName == command)
				{
					return startIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// Searches outward from Progress, checking Progress+i before Progress-i for i = 1, 2 …, so
		/// the nearest match wins and the forward one wins ties. For example, at Progress 10 with
		/// labels at 7 and 13, i=3 finds 13 first. The current command is never checked, and
		/// Progress is unchanged if nothing matches.
		/// </summary>
		public void JumpByLabel(string label, string command = "label", int labelArg = 0)
		{
			for (int i = 1; true; i++)
			{
				// Remains true only when both directions are out of range, which ends the search.
				bool cont = true;

				// 前方検索
				if(this.Progress + i < this.CommandCount)
				{
					cont = false;

					Command cmd = this.Get(this.Progress + i);
					if (cmd != null && cmd.commandName == command)
					{
						if (cmd.args[labelArg] == label)
						{
							this.Progress = this.Progress + i;
							return;
						}
					}
				}

				// 後方検索
				if (this.Progress - i >= 0)
				{
					cont = false;

					Command cmd = this.Get(this.Progress - i);
					if (cmd != null && cmd.commandName == command)
					{
						if (cmd.args[labelArg] == label)
						{
							this.Progress = this.Progress - i;
							return;
						}
					}
				}

				if(cont)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Uses the first command with this id; returns false and leaves Progress unchanged if
		/// there is none.
		/// </summary>
		public bool JumpById(int id)
		{
			Command cmd = this.GetById(id);
			if(cmd != null)
			{
				int index = this.IndexOf(cmd);
				if(index >= 0)
				{
					this.Progress = index;
					return true;
				}
			}
			return false;
		}

		public void JumpByChoiceNumber(int choiceNumber)
		{
            // The first command with this choiceNumber is used; with no match Progress stays where
            // it is.
            Command ret = this.commands.Find(a => a.choiceNumber == choiceNumber);

            if (ret == null)
            {
                return;
            }

            this.Progress = this.IndexOf(ret);
        }

		public static bool IsSelectStartCommand(string commandName)
		{
			switch(commandName)
			{
				case "start_charasel_base":
				case "start_charasel_hair":
				case "start_charasel_outfit":
				case "start_charasel_hair_and_outfit":
				case "start_sel_emotion":
				case "start_sel_image":
				case "start_sel_text":
				case "start_sel_time":
					return true;
			}
			return false;
		}
	}
}
