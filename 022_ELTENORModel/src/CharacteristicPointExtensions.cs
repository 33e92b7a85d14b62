/*
 * Builds a resource key by prefixing "CHARACTERISTIC_POINT_" to the name EnumUtils.ToEnumName
 * returns, then looks that key up in the project resources for Resources.Culture.
 */
using ELTENOR.Library;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model;

public static class CharacteristicPointExtensions
{
    public static string IDString(this CharacteristicPoint charPoint)
        => "CHARACTERISTIC_POINT_" + EnumUtils.ToEnumName(charPoint);

    public static string ResourceString(this CharacteristicPoint charPoint)
        => Resources.ResourceManager.GetString(charPoint.IDString(), Resources.Culture);
}
