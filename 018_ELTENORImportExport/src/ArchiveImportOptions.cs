/*
 * Holds bindable settings for the attribute type and value used for imported athletes and,
 * separately, for imported tests. Each group has a boolean flag that starts true. Every setter
 * goes through SetProperty, so bound views are notified of changes. DeepCopy builds a separate
 * instance whose records can be edited without touching this one.
 */
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    public class ArchiveImportOptions : BindableBase, IDeepCopyable<ArchiveImportOptions>
    {
        #region Attributes

        private bool _IsAthleteAttributeAuto = true;
        public bool IsAthleteAttributeAuto
        {
            get { return _IsAthleteAttributeAuto; }
            set { SetProperty(ref _IsAthleteAttributeAuto, value); }
        }

        /// <summary>
        /// Starts null, like the other three record fields. Only the two flags have non-default
        /// initial values.
        /// </summary>
        private AttributeType _AthleteAttributeType;
        public AttributeType AthleteAttributeType
        {
            get { return _AthleteAttributeType; }
            set { SetProperty(ref _AthleteAttributeType, value); }
        }

        private AttributeValue _AthleteAttributeValue;
        public AttributeValue AthleteAttributeValue
        {
            get { return _AthleteAttributeValue; }
            set { SetProperty(ref _AthleteAttributeValue, value); }
        }

        private bool _IsTestAttributeAuto = true;
        public bool IsTestAttributeAuto
        {
            get { return _IsTestAttributeAuto; }
            set { SetProperty(ref _IsTestAttributeAuto, value); }
        }

        private AttributeType _TestAttributeType;
        public AttributeType TestAttributeType
        {
            get { return _TestAttributeType; }
            set { SetProperty(ref _TestAttributeType, value); }
        }

        private AttributeValue _TestAttributeValue;
        public AttributeValue TestAttributeValue
        {
            get { return _TestAttributeValue; }
            set { SetProperty(ref _TestAttributeValue, value); }
        }

        /// <summary>
        /// Attribute records are copied with CopyRecord(EntityParts.All), so editing the copy
        /// leaves this instance's records untouched. Null stays null.
        /// </summary>
        public ArchiveImportOptions DeepCopy()
        {
            // The object initializer runs the public setters on a fresh instance, so each value
            // passes through SetProperty. The two flags are plain value copies.
            return new ArchiveImportOptions()
            {
                IsAthleteAttributeAuto = IsAthleteAttributeAuto,
                AthleteAttributeType = AthleteAttributeType?.CopyRecord(EntityParts.All),
                AthleteAttributeValue = AthleteAttributeValue?.CopyRecord(EntityParts.All),
                IsTestAttributeAuto = IsTestAttributeAuto,
                TestAttributeType = TestAttributeType?.CopyRecord(EntityParts.All),
                TestAttributeValue = TestAttributeValue?.CopyRecord(EntityParts.All)
            };
        }

        #endregion Attributes
    }
}
