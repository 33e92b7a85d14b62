namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Convert boolean value to string
    /// </summary>
    public class BoolToStringConverter : BoolToGenericConverter<string>
    {
    }
}
