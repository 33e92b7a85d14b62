/*
 * Kinds of client translation, numbered from zero in declaration order, so Self is the default
 * value.
 */
namespace LorreTra.ClientModel
{
	public enum ClientTranslateType
	{
		Self,

		Owner,

		Link,

		Child,

		Attribute,

		Permission,

		Sync,
	}
}
