using Newtonsoft.Json.Converters;

namespace LorreTra.ApiServices.Dto
{
    /// <summary>
    /// Writes a date only ("yyyy-MM-dd"), as a date of birth is sent.
    /// </summary>
    internal class IsoDateConverter : IsoDateTimeConverter
    {
        public IsoDateConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
