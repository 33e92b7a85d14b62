using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Pairs an archived object with an optional existing database object that replaces it on
    /// import.
    /// </summary>
    public class ImportMapping<T> : BindableBase where T : class
    {
        private T _existingObject;

        public T SourceObject { get; private set; }

        /// <summary>
        /// Gets or sets a duplicate database object or null to create a new object on import
        /// </summary>
        public T ExistingObject
        {
            get { return _existingObject; }
            set
            {
                if(SetProperty(ref _existingObject, value))
                {
                    OnPropertyChanged(nameof(MappedObject));

                    OnPropertyChanged(nameof(IsExisting));
                    OnPropertyChanged(nameof(IsMapped));
                    OnPropertyChanged(nameof(IsNew));
                }
            }
        }

        /// <summary>
        /// Gets the object to be used when importing an archived test or other object
        /// </summary>
        public T MappedObject
        {
            get
            {
                // An existing object wins. An incomplete source with no existing object maps to
                // null.
                return IsExisting ? ExistingObject : (IsSourceComplete ? SourceObject : default(T));
            }
        }

        /// <summary>
        /// Gets whether the source item is complete
        /// </summary>
        public bool IsSourceComplete { get; private set; }

        /// <summary>
        /// Gets whether an ExistingObject in the database has been specified
        /// </summary>
        public bool IsExisting { get { return ExistingObject != null; } }

        /// <summary>
        /// Gets whether the source item is complete or an ExistingObject has been specified
        /// </summary>
        public bool IsMapped { get { return IsExisting || IsSourceComplete; } }

        /// <summary>
        /// Gets whether the source item is complete and no ExistingObject has been specified
        /// </summary>
        public bool IsNew { get { return IsSourceComplete && !IsExisting; } }

        public ImportMapping(T srcObject, bool isSrcComplete, T link = null)
        {
            SourceObject = srcObject;
            IsSourceComplete = isSrcComplete;
            // Assigned through the setter so the derived flags are raised from the start.
            ExistingObject = link;
        }
    }
}
