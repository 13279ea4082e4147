namespace Adv.Sns
{
	// SNS の画像の種類
	public enum ImageType
	{
		Photo,
		Stamp,
	}
}
