/*
 * Script command that holds the script for the number of seconds in its float argument.
 */
using System.Collections;
using UnityEngine;

namespace Adv.Commands {
    public class Wait : Base {
        float sec;

        public Wait () {

        }

        public override void SetCommand (Command cmd) {
            this.sec = ArgNextFloat(cmd);
        }

        public override IEnumerator Exec () {
            yield return new WaitForSeconds(sec);
        }
    }
}
