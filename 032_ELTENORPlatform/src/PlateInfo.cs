using ELTENOR.Library;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Plate information built from the half sizes of the plate: the outline runs from -outerX to
    /// outerX and -outerY to outerY, the foot area likewise.
    /// </summary>
    public class PlateInfo : IPlateInfo
    {
        /// <summary>
        /// The Id of the plate used when the plate model is not known.
        /// </summary>
        public const string UNKNOWN_ID = "Unknown";

        /// <summary>
        /// Without image ranges the image covers the outline.
        /// </summary>
        public PlateInfo(string id, string provider, string model, double outerX, double outerY, double footX, double footY,
                         PlateInfoResourceType imageResourceType = PlateInfoResourceType.None, object imageResource = null,
                         ValueRange imageX = null, ValueRange imageY = null, bool isAdjusted = false)
        {
            Id = id;
            Provider = provider;
            Model = model;
            OuterX = new ValueRange(-outerX, outerX);
            OuterY = new ValueRange(-outerY, outerY);
            FootX = new ValueRange(-footX, footX);
            FootY = new ValueRange(-footY, footY);
            ImageResourceType = imageResourceType;
            ImageResource = imageResource;
            ImageX = imageX ?? OuterX;
            ImageY = imageY ?? OuterY;
            IsAdjusted = isAdjusted;
        }

        public string Id { get; }
        public string Provider { get; }
        public string Model { get; }
        public ValueRange OuterX { get; }
        public ValueRange OuterY { get; }
        public ValueRange FootX { get; }
        public ValueRange FootY { get; }
        public PlateInfoResourceType ImageResourceType { get; protected set; }
        public object ImageResource { get; protected set; }
        public ValueRange ImageX { get; }
        public ValueRange ImageY { get; }

        /// <summary>
        /// Gets whether the sizes were adjusted to fit the recorded data rather than given by the
        /// plate model.
        /// </summary>
        public bool IsAdjusted { get; }

        /// <summary>
        /// An adjusted copy of the unknown plate keeps its Id, so it stays unknown.
        /// </summary>
        public bool IsUnknown => Id == UNKNOWN_ID;

        public virtual (string key, string value)[] ExtraProperties => null;

        public override string ToString()
        {
            return string.IsNullOrWhiteSpace(Provider) ? Model : $"{Provider} {Model}";
        }
    }

    /// <summary>
    /// The plate shown when the plate model is not known.
    /// </summary>
    public class DefaultPlateInfo : PlateInfo
    {
        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        public static IPlateInfo Instance { get; } = new DefaultPlateInfo();

        /// <summary>
        /// A foot area of 100 by 100 inside an outline 1.25 times as large.
        /// </summary>
        private DefaultPlateInfo()
            : base(UNKNOWN_ID, "", UNKNOWN_ID, 62.5, 62.5, 50, 50)
        {
        }
    }
}
