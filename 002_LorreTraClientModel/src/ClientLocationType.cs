/*
 * Lists the kinds of client data location. Each member has an explicit number that does not follow
 * declaration order, so any new or moved member must keep the existing numbers.
 */
namespace LorreTra.ClientModel
{
	public enum ClientLocationType
	{
		None = 0,

		Dummy = 1,

		Offline = 2,

		OfflineLogin = 10,

		LoadDatabaseFile = 3,

		UserDatabaseFile = 11,

		MelvoZoDatabase = 4,

		PreClientDatabase = 9,

		DatabaseService = 5,

		TestService = 6,

		WebService = 7,

		CustomerWebService = 8,

		StagingWebService = 12,

		DevelopmentWebService = 13,
	}
}
