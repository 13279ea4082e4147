/*
 * Script command that stops one sound effect by id, dropping that id from the chapter sound data's
 * list in SetCommand and stopping playback in Exec.
 */
namespace Adv.Commands {
    public class StopSe : Base {
        int soundId;

        public StopSe () {
        }

        public override void SetCommand(Command cmd) {
            soundId = ArgNextInt(cmd);

            Data.Chapter.Sound soundData = main.chapterDataManager.SoundData;
            if (soundData.seIds.Contains(soundId)) {
                soundData.seIds.Remove(soundId);
            }
        }

        public override System.Collections.IEnumerator Exec() {
            Sound.Manager.StopSE(soundId);
            yield break;
        }
    }
}
