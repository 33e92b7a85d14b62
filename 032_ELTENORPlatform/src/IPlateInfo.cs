using ELTENOR.Library;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Describes a force plate model: its outline, the area where the feet stand and an optional
    /// image. The ranges are centred on the plate centre, in the units of the centre of pressure.
    /// </summary>
    public interface IPlateInfo
    {
        /// <summary>
        /// Gets the identifier of the plate model, unique within its provider.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the name of the provider of the plate.
        /// </summary>
        string Provider { get; }

        /// <summary>
        /// Gets the plate model name.
        /// </summary>
        string Model { get; }

        ValueRange OuterX { get; }
        ValueRange OuterY { get; }
        ValueRange FootX { get; }
        ValueRange FootY { get; }

        PlateInfoResourceType ImageResourceType { get; }
        object ImageResource { get; }
        ValueRange ImageX { get; }
        ValueRange ImageY { get; }

        /// <summary>
        /// Gets whether the plate model, and so its size, is not known.
        /// </summary>
        bool IsUnknown { get; }

        /// <summary>
        /// Gets further named properties of the plate, for display and tracing.
        /// </summary>
        (string key, string value)[] ExtraProperties { get; }
    }
}
