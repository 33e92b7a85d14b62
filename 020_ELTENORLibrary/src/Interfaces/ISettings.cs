/*
 * Contract for typed settings stored by id; reads fall back to default(TValue) unless given a
 * default.
 */
namespace ELTENOR.Library.Interfaces
{
    public interface ISettings
    {
        TValue GetSettingValue<TValue>(string settingId, TValue defaultValue = default);
        void SetSettingValue<TValue>(string settingId, TValue value);
    }
}
