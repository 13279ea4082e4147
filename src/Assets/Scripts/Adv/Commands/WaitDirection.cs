/*
 * Script command that waits on a direction by id: for one-shot directions Exec waits while the
 * direction manager reports it running; any other direction returns at once.
 */
using Adv;
using Adv.Direction;
using System.Collections;
using UnityEngine;

namespace Adv.Commands {
    public class WaitDirection : Base {
        int id;

        public WaitDirection () {

        }

        public override void SetCommand (Command cmd) {
            this.id = ArgNextInt(cmd);
        }

        public override IEnumerator Exec () {
            Adv.Direction.Manager dm = main.directionManager;
            if (dm.IsOneShot(id)) {
                yield return new WaitWhile(() => dm.IsExecute(id));
            }
        }
    }
}
