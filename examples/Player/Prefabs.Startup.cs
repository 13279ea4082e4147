// The start-up scenes (SceneRoot, SceneReboot) and the prefabs they hold.
namespace Player
{
	public static partial class Builder
	{
		static partial void AddStartup()
		{
			Scenes["SceneRoot"] = typeof(SceneRoot);
			Scenes["SceneReboot"] = typeof(SceneReboot);
			Prefabs["SceneRoot.modalSelectGenrePrefab"] = typeof(Root.Modal.SelectGenre);
			Prefabs["SceneRoot.adjustPrefab"] = typeof(com.adjust.sdk.Adjust);
			Also["Object:Label_Text"] = new[] { typeof(Adv.Message.GeneralImageManager) };	// the common dialog's text with images
			Prefabs["SelectGenre.modalDataTransferFirstBootPrefab"] = typeof(Root.Modal.DataTransfer);
			Prefabs["DataTransfer.modalPasswordInputPrefab"] = typeof(Common.Modal.PasswordInput);
			Prefabs["DataTransfer.modalSavedataMismatchPrefab"] = typeof(Common.Modal.SaveDataMismatch);
		}
	}
}
