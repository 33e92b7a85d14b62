namespace ELTENOR.Model
{
/* The settings see media only via single item request, by class
 * Note that the class type does not know "what" is loaded but
 * it does know where/how. This applies to settings items even
 * with parent not loaded, as the SQL knows to pick-up from the
 * settings file and global settings path.
 * So even for session level, SQL can set file via current user id.
 *
 * Note: that the MediaClass and the TypeFor attribute are related
 * but not equal. For example, the app and user settings are both
 * media class user, but different type levels. Other thigns only
 * exist at one level, for example trial thumbnail and session photo.
 * So we have an outer relationship, actually I don't think the
 * type can correlate entirely to the MediaClass. e.g. for athlete
 * media class, there are two types possible and four generic types
 *
 * These classes are thus only used/consulted for generic (type independent)
 * media only.
 */

	public enum MediaClass
	{
		/// <summary>
		/// Values are explicit, so reordering members does not change them. Changing a number
		/// changes what any stored value means.
		/// </summary>
		Undefined = 0,
		AthletePhoto = 1,
		User = 2,
		TrialThumbnail = 3,
		SessionPhoto = 4,
		SessionVideo = 5,
		Other = 6,
	}
}
