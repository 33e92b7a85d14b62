namespace ELTENOR.Platform
{
    /// <summary>
    /// The kind of image resource held in IPlateInfo.ImageResource.
    /// </summary>
    public enum PlateInfoResourceType
    {
        /// <summary>
        /// No image.
        /// </summary>
        None = 0,

        /// <summary>
        /// The resource is a string holding XAML markup.
        /// </summary>
        Xaml,

        /// <summary>
        /// Same as <see cref="Xaml"/>.
        /// </summary>
        XamlResource = Xaml,
    }
}
