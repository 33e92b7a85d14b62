/*
 * Holds the settings one client import runs with, and lets one import action be offered as a
 * selectable item. Each property stores its value through SetProperty, which is what bound views
 * use to follow changes. IsManualChoice and HasManualChoice both depend on whether a manual filter
 * delegate is set, so assigning that delegate also raises notifications for both. DeepCopy builds
 * an independent options object: attribute records and attribute lists are copied, while the two
 * delegates are shared with the source. ClientImportSelect wraps a ClientActionInput so it can be
 * shown with its label and name and ticked on or off.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ELTENOR.Library;
using ELTENOR.Model;

using LorreTra.ClientModel;

using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.Client
{
    public class ClientImportOptions : BindableBase, IDeepCopyable<ClientImportOptions>
    {
        /// <summary>
        /// Reads true only when a manual filter delegate is set and the stored flag is true.
        /// Without a delegate the setter does nothing, so the stored flag keeps its old value. For
        /// example, with the delegate null the getter returns false even though the flag still
        /// holds its default of true.
        /// </summary>
        public bool IsManualChoice
        {
            get => HasManualChoice && _IsManualChoice;
            set
            {
                if (!HasManualChoice)
                    return;

                SetProperty(ref _IsManualChoice, value);
            }
        }
        /// <summary>
        /// Defaults to true, so manual choice reads as on as soon as a delegate is assigned, unless
        /// it was switched off while a delegate was set.
        /// </summary>
        private bool _IsManualChoice = true;

        /// <summary>
        /// Has no backing field of its own, so its change notification comes only from the
        /// ManualFilterTaskDelegate setter.
        /// </summary>
        public bool HasManualChoice => ManualFilterTaskDelegate != null;

        public Func<ClientTransferInput, ClientImportOptions, Task<ClientTransferInput>> ManualFilterTaskDelegate
        {
            get => _ManualFilterTaskDelegate;
            // Both dependent names are passed in one comma-separated string, because
            // IsManualChoice and HasManualChoice are computed from this delegate and would
            // otherwise show stale values after it changes.
            set => SetPropertyWithTestedDependants(ref _ManualFilterTaskDelegate, value, dependentProperties:nameof(IsManualChoice)+","+nameof(HasManualChoice));
        }
        private Func<ClientTransferInput, ClientImportOptions, Task<ClientTransferInput>> _ManualFilterTaskDelegate;

        public bool IsUploadRemoved
        {
            get => _IsUploadRemoved;
            set => SetProperty(ref _IsUploadRemoved, value);
        }
        private bool _IsUploadRemoved = true;

        public bool IsUploadExisting
        {
            get => _IsUploadExisting;
            set => SetProperty(ref _IsUploadExisting, value);
        }
        private bool _IsUploadExisting;

        public bool IsAthleteAttributeAuto
        {
            get => _IsAthleteAttributeAuto;
            set => SetProperty(ref _IsAthleteAttributeAuto, value);
        }
        private bool _IsAthleteAttributeAuto = true;

        public AttributeType AthleteAttributeType
        {
            get => _AthleteAttributeType;
            set => SetProperty(ref _AthleteAttributeType, value);
        }
        private AttributeType _AthleteAttributeType;

        public AttributeValue AthleteAttributeValue
        {
            get => _AthleteAttributeValue;
            set => SetProperty(ref _AthleteAttributeValue, value);
        }
        private AttributeValue _AthleteAttributeValue;

        public List<Attribute> AthleteAttributes
        {
            get => _AthleteAttributes;
            set => SetProperty(ref _AthleteAttributes, value);
        }
        private List<Attribute> _AthleteAttributes;

        public bool IsTestAttributeAuto
        {
            get => _IsTestAttributeAuto;
            set => SetProperty(ref _IsTestAttributeAuto, value);
        }
        private bool _IsTestAttributeAuto = true;

        public AttributeType TestAttributeType
        {
            get => _TestAttributeType;
            set => SetProperty(ref _TestAttributeType, value);
        }
        private AttributeType _TestAttributeType;

        public AttributeValue TestAttributeValue
        {
            get => _TestAttributeValue;
            set => SetProperty(ref _TestAttributeValue, value);
        }
        private AttributeValue _TestAttributeValue;

        public List<Attribute> TestAttributes
        {
            get => _TestAttributes;
            set => SetProperty(ref _TestAttributes, value);
        }
        private List<Attribute> _TestAttributes;

        public bool IsAllowPartialAttributes
        {
            get => _IsAllowPartialAttributes;
            set => SetProperty(ref _IsAllowPartialAttributes, value);
        }
        private bool _IsAllowPartialAttributes;

        public bool IsUseMultiSource
        {
            get => _IsUseMultiSource;
            set => SetProperty(ref _IsUseMultiSource, value);
        }
        private bool _IsUseMultiSource;

        public bool IsUseMultiDest
        {
            get => _IsUseMultiDest;
            set => SetProperty(ref _IsUseMultiDest, value);
        }
        private bool _IsUseMultiDest;

        public Action<ClientTransferResult> ResultDelegate
        {
            get => _ResultDelegate;
            set => SetProperty(ref _ResultDelegate, value);
        }
        private Action<ClientTransferResult> _ResultDelegate;

        public bool IsSelectAll
        {
            get => _IsSelectAll;
            set => SetProperty(ref _IsSelectAll, value);
        }
        private bool _IsSelectAll;

        public bool IsReanalyse
        {
            get => _IsReanalyse;
            set => SetProperty(ref _IsReanalyse, value);
        }
        private bool _IsReanalyse = true;

        public ClientImportOptions DeepCopy()
        {
            // The stored _IsManualChoice field is copied directly rather than through the
            // property. The getter returns the combined value and the setter ignores writes when
            // there is no delegate, so going through the property could lose the stored flag. A
            // null attribute record or list stays null because of the ?. calls.
            var copy = new ClientImportOptions
            {
                ManualFilterTaskDelegate = ManualFilterTaskDelegate, // shallow copy is fine

                _IsManualChoice = _IsManualChoice,

                IsUploadRemoved = IsUploadRemoved,
                IsUploadExisting = IsUploadExisting,

                IsAthleteAttributeAuto = IsAthleteAttributeAuto,
                AthleteAttributeType = AthleteAttributeType?.CopyRecord(ELTENOR.Model.EntityParts.All), // copy with all parts
                AthleteAttributeValue = AthleteAttributeValue?.CopyRecord(ELTENOR.Model.EntityParts.All),
                AthleteAttributes = AthleteAttributes?.DeepCopy(),

                IsTestAttributeAuto = IsTestAttributeAuto,
                TestAttributeType = TestAttributeType?.CopyRecord(ELTENOR.Model.EntityParts.All), // copy with all parts
                TestAttributeValue = TestAttributeValue?.CopyRecord(ELTENOR.Model.EntityParts.All), // copy with all parts
                TestAttributes = TestAttributes?.DeepCopy(),

                IsAllowPartialAttributes = IsAllowPartialAttributes,

                IsSelectAll = IsSelectAll,
                IsUseMultiSource = IsUseMultiSource,
                IsUseMultiDest = IsUseMultiDest,

                ResultDelegate = ResultDelegate, // shallow copy is fine

                IsReanalyse = IsReanalyse,
            };

            return copy;
        }
    }

    public class ClientImportSelect: SelectableItem<ClientActionInput>
    {
        /// <summary>
        /// The action is read for its label and name and is also kept as the item's payload, so it
        /// must not be null.
        /// </summary>
        public ClientImportSelect(ClientActionInput action, bool selected)
        :
            base(action.Label, action.Name, selected, action)
        {
        }
    }
}
