/*
 * Script command that waits for a tap: it clears main.IsClick and checks each frame until it is
 * true, then hides the tap request.
 */
using Adv;
using System.Collections;
using UnityEngine;

namespace Adv.Commands {
    public class WaitTap : Base {
        public WaitTap () {
        }

        public override void SetCommand (Command cmd) {
        }

        public override IEnumerator Exec () {
            float time = 0f;
            main.IsClick = false;
            while (!main.IsClick) {
                yield return null;
                // Paused frames do not add time; after more than 10 seconds of unpaused waiting
                // the tap request is shown and stays until the tap.
                if (main.IsPause) {
                    continue;
                }
                if (main != null) {
                    time += Time.deltaTime;
                    if (time > 10f) {
                        if (!main.IsVisibleTapRequest) {
                            main.EnableTapRequest();
                        }
                    }

                }
            }

            if (main != null) {
                main.DisableTapRequest();
            }

            yield break;
        }
    }
}
