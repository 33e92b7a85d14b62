/*
 * Lists media states; Empty is zero, so it is the default.
 */
namespace ELTENOR.Model
{
	public enum MediaStatus
	{
		Empty = 0,
		Uploaded = 1,
		Uploading = 2,
		Processing = 3
	}
}
