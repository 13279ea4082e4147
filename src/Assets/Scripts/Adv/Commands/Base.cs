/*
 * Abstract base for script commands: Init stores the shared Adv.Main, SetCommand reads a parsed
 * Command and applies its immediate effects, and Exec is a coroutine for timed or visible work.
 * Init must run before SetCommand, because subclasses reach main there.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public abstract class Base
		{
			protected Adv.Main main;
			/// <summary>
			/// Cursor into cmd.args, shared by every ArgNext helper. It starts at 0 and only moves
			/// forward, so subclasses skip unused slots with ++argIndex.
			/// </summary>
			protected int		argIndex = 0;

			protected Base()
			{
			}

			public virtual void	Init(Adv.Main _main)
			{
				main = _main;
			}

			public abstract void			SetCommand(Command cmd);
			public abstract IEnumerator		Exec();

			protected string	ArgNext(Command cmd, string strDefault = "")
			{
				if (argIndex >= cmd.args.Length) {
					return strDefault;
				}
				return cmd.args[argIndex++];
			}

			protected int	ArgNextInt(Command cmd, int def = 0)
			{
				if (argIndex >= cmd.args.Length) {
					return def;
				}
				int	n = 0;
				// A slot that fails to parse is still consumed: for args ["x","7"],
				// ArgNextInt(cmd, 5) returns 5 and the next call reads "7".
				if (!int.TryParse(cmd.args[argIndex++], out n)) {
					n = def;
				}
				return n;
			}

			protected bool	ArgNextBool(Command cmd, bool bDefault = false)
			{
				if (argIndex >= cmd.args.Length) {
					return bDefault;
				}
				bool	b = false;
				if (!bool.TryParse(cmd.args[argIndex++], out b)) {
					b = bDefault;
				}
				return b;
			}

			protected float	ArgNextFloat(Command cmd, float def = 0.0f)
			{
				if (argIndex >= cmd.args.Length) {
					return def;
				}
				float	f = 0.0f;
				if (!float.TryParse(cmd.args[argIndex++], out f)) {
					f = def;
				}
				return f;
			}
		}
	}
}
