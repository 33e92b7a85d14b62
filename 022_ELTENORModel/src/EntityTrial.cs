/*
 * Models one trial inside a jump: its number, limb, start and end times and an optional evaluation
 * result container. Each setter raises change notifications for the derived names and flags that
 * depend on it. DataState combines the stored flags with derived ones: the entity's source type,
 * and Loaded whenever a result container is present. MergeLoad and Unload add and remove that
 * container. CopyEntity, CopyToEntity and CopyFromEntity all route through DeepCopyTo. The
 * extension class picks the best or worst matching result across a set of trials, or their highest
 * result repeat.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    public class Trial : BindableBase, ILoadableEntity, IEntity, IEmbeddedChildEntity
    {
        //
        //  Entity
        #region Entity

        private EntityId _entityId;
        public EntityId EntityId {
            get { return _entityId; }
            // Id is passed as a dependant because the Id getter reads through EntityId, so both
            // must be re-announced together.
            private set { SetPropertyWithDependants(ref _entityId, value, nameof(Id)); }
        }
        public EntityType Entity { get { return EntityType.Trial; } }
        /// <summary>
        /// Newtonsoft serializes this property under the JSON name "DatabaseId" rather than "Id".
        /// </summary>
        [JsonProperty(PropertyName = "DatabaseId")]
        public Guid Id {
            // Before any EntityId is assigned, Id reads as Guid.Empty instead of failing on the
            // null.
            get { return EntityId?.Id ?? Guid.Empty; }
            // Setting Id rebuilds the whole EntityId, tagged with this entity's type, so Id and
            // EntityId cannot disagree.
            set { EntityId = EntityId.FromValue(Entity, value); } 
        }
        //
        // Entity Access
        //
        public IEntityAccess Access { get; private set; }
        /// <summary>
        /// Changing access also re-points the jump link to that access; a null jump link stays
        /// null.
        /// </summary>
        public void SetAccess(IEntityAccess access, bool keepDirect)
        {
            Access = access;
            Jump = Jump?.UpdateCopy(access, keepDirect);
        }

        //
        //  Entity Members
        //
        private EntityLink<Jump> _jump;

        public EntityLink<Jump> Jump
        {
            get { return _jump; }
            private set
            {
                // Only links whose Entity is EntityType.Test are accepted, and null is allowed;
                // anything else throws before the field changes.
                if (value != null && value.Entity != EntityType.Test)
                {
                    throw new ArgumentException(ModelResources.EntityType.Trial.Capital + " " + ModelResources.EntityType.Test.Lower + " link cannot be of type '" + value.Entity.ToValueString() + "'");
                }
                // Owner, FullName and InfoName all read Jump, so they are re-announced with it.
                SetPropertyWithDependants(ref _jump, value, "Owner,FullName,InfoName");
            }
        }
        
        private int _number;
        public int Number
        {
            get { return _number; }
            // Number feeds Name, and through it FullName and InfoName.
            set { SetPropertyWithDependants(ref _number, value, "Name,FullName,InfoName"); }
        }
        
        private ResultLimb _limb;
        public ResultLimb Limb
        {
            get { return _limb; }
            // A limb change invalidates the names and all three limb flags below.
            set { SetPropertyWithDependants(ref _limb, value, "Name,FullName,InfoName,IsBothLimbs,IsLeftLimb,IsRightLimb"); }
        }
        
        private EvaluationResultContainer _resultContainer;
        public EvaluationResultContainer ResultContainer
        {
            get { return _resultContainer; }
            // The container's presence decides the derived Loaded flag, so DataState is
            // re-announced with it.
            set { SetPropertyWithDependants(ref _resultContainer, value, nameof(DataState)); }
        }
        
        private double _startTime;
        public double StartTime
        {
            get { return _startTime; }
            // A value of -1 marks a placeholder; see IsPlaceholder and BuildPlaceholder.
            set { SetProperty(ref _startTime, value); }
        }
        
        private double _endTime;
        public double EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value); }
        }
        
        public bool IsBothLimbs { get { return _limb == ResultLimb.Both; } }
        public bool IsLeftLimb { get { return _limb == ResultLimb.Left; } }
        public bool IsRightLimb { get { return _limb == ResultLimb.Right; } }

        public String Name {
            // Gives the limb's value string, a space, then the number; for example Number 2 with
            // the right limb gives that limb's string followed by " 2".
            get { return String.Format("{0} {1}", EnumUtils.ToValueString(Limb), Number); }
        }
        public String FullName {
            get {
                // The jump's full name is prefixed only when a jump link exists and is named,
                // giving "<jump full name> - <Name>"; otherwise only Name is returned.
                if (Jump != null && Jump.IsNamed)
                {
                    return Jump.FullName + " - " + Name;
                }

                return Name; 
            }
        }
        public String InfoName { get { return FullName; } }
        
        public override string ToString()
        {
            return this.EntityToString(true);
        }
        
        //  create a full deep copy of this entity
        public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // The copy is built on the same jump link and Id and then filled by DeepCopyTo. The
            // default parts exclude State, so the copy's DataState goes through the masked setter.
            return CopyToEntity(new Trial(Jump, Id), part);
        }
        //  copy this entity to an existing one (usually created with Id to make the copy)
        protected IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Data maps to copyResults, Members to copyMembers and State to copyState; the
            // Attributes and Embedded flags are not consulted. A non-Trial entity casts to null,
            // and DeepCopyTo returns null for it.
            return DeepCopyTo(entity as Trial, part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members), part.HasFlag(EntityPart.State));
        }
        //  copy an existing entity to this one which already exists
        public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Returns false when the source is not a Trial; otherwise the source copies itself
            // onto this instance.
            return (entity as Trial)?.CopyToEntity(this, part) != null;
        }
        public IEntityLink Owner { get { return Jump; } }
        
        private EntityInfo _info;
        public EntityInfo Info
        {
            get { return _info; }
            set { SetPropertyOnReferenceChange(ref _info, value); }
        }
        
        //  A placeholder is an entity with basic data only - no calculated or detailed data.
        public bool IsPlaceholder { get { return StartTime == -1; } }
        public bool IsGenerated { get { return false; } }

        #endregion Entity

        //
        //  Loadable
        #region Loadable

        public RegisterType RegisterType { get; set; }
        public EntityId EmbeddedParentId {
            // The embedded parent is whatever the jump link points to; it is null when there is no
            // jump link.
            get { return Jump?.EntityId; }
        }

        public DataState TransitionalDataState
        {
            get
            {
                EntitySourceType sourceType = this.SourceType();
                // The source type adds Offline or Primary; any other source adds nothing.
                DataState dataState = sourceType == EntitySourceType.Offline ? DataState.Offline :
                    sourceType == EntitySourceType.Primary ? DataState.Primary : default(DataState);

                if (ResultContainer != null)
                {
                    // Loaded is derived only from the container being set. For example, a Primary
                    // source with results reports Primary | Loaded.
                    dataState |= DataState.Loaded;
                }

                return dataState;
            }
        }
        private DataState _dataState;

        public DataState DataState
        {
            // Reads add the derived flags on top of the stored ones, so a value read back can hold
            // more flags than were written.
            get { return _dataState | TransitionalDataState; }
            set
            {
                // Only persistent flags are kept, so derived flags such as Loaded or Offline cannot
                // be written through this setter.
                SetProperty(ref _dataState, value & (DataState.Basic | DataState.AvailableLocal | DataState.AvailableMaster | DataState.Loading | DataState.LoadingFailed));
            }
        }

        /// <summary>
        /// Private path that stores flags unmasked while still announcing DataState; DeepCopyTo
        /// uses it when copyState is requested.
        /// </summary>
        private DataState FullDataState
        {
            get { return _dataState; }
            set
            {
                SetProperty(ref _dataState, value, nameof(DataState));
            }
        }

        public void SetLoading(DataState dataState)
        {
            if (dataState.IsLoading())
            {
                // Loading is set and LoadingFailed cleared, so this method leaves at most one of
                // the two set.
                DataState = (_dataState | DataState.Loading) & ~DataState.LoadingFailed;
            }
            else if (dataState.IsLoadingFailed())
            {
                DataState = (_dataState | DataState.LoadingFailed) & ~DataState.Loading;
            }
            else
            {
                // Any state that is neither loading nor failed clears both flags.
                DataState = _dataState & ~(DataState.Loading | DataState.LoadingFailed);
            }
        }
        public void SetAvailable(DataState dataState, bool merge)
        {
            if (dataState.IsAvailable())
            {
                // With merge, the existing availability bits are kept and the incoming ones
                // (masked by DataState.Available) are added. Without merge, they are replaced.
                // Example: stored AvailableLocal plus incoming AvailableMaster gives both when
                // merging, and only AvailableMaster otherwise.
                DataState = (merge ? _dataState : _dataState & ~(DataState.AvailableLocal | DataState.AvailableMaster)) 
                            | (dataState & DataState.Available);
            }
            else
            {
                // A non-available state clears both availability bits.
                DataState = _dataState & ~(DataState.AvailableLocal | DataState.AvailableMaster);
            }
        }

        public bool MergeLoad(ILoadableEntity from, bool embedded)
        {
            // If the trial is already loaded, it keeps its own results and the source is ignored.
            if (DataState.IsLoaded())
            {
                return true;    // we already have data so merge is complete
            }

            Trial fromTrial = from as Trial;
            // The source must be a Trial that is itself loaded; otherwise nothing changes and
            // false is returned.
            if (fromTrial == null || !fromTrial.IsLoaded())
            {
                return false;   //  invalid from object
            }

            // Only a placeholder takes limb and times from the source. Number is never copied, and
            // a non-placeholder keeps all its own members.
            if (IsPlaceholder)
            {
                Limb = fromTrial.Limb;
                StartTime = fromTrial.StartTime;
                EndTime = fromTrial.EndTime;
            }
            // The new container is owned by this trial and reuses the source's results and
            // messages, with null characteristic points. Assigning it makes DataState report
            // Loaded.
            ResultContainer = new EvaluationResultContainer(
                this, fromTrial.ResultContainer.Results, fromTrial.ResultContainer.Messages, null);
            return true;
        }
        public bool Unload()
        {
            // Returns false when there was nothing loaded to drop.
            if (ResultContainer == null)
            {
                return false;
            }

            ResultContainer = null;
            //  the Jump is unloaded with the Test to which it belongs so no need to unload it here
            //  if we unloaded it here it may not get reloaded when it is wanted (unless it is an "Always" embedded entity).
            return true;
        }

        #endregion Loadable

        //  Local Constructors, factories and initialisers
        #region Local Constructors, factories and initialisers
      
        public Trial(EntityLink<Jump> jump, Guid id)
        {
            // Jump is assigned first through the validating setter, so a link of the wrong type
            // throws before Id is set.
            Jump = jump;
            Id = id;
        }

        public static Trial BuildPlaceholder(EntityLink<Jump> jump, Guid id)
        {
            // Times of -1 make IsPlaceholder true; Number keeps its default of 0.
            return new Trial(jump, id) { Limb = ResultLimb.Both, StartTime = -1, EndTime = -1 };
        }
        
        //
        //  Evaluation functions
        
        
        //
        //  Format a trial number and limb combination.
        //
        public string FormatRepeatName(int? resultRepeat = null)
        {
            // A null or negative repeat gives just the number, e.g. "3". Repeats are shown
            // 1-based, so Number 3 with resultRepeat 0 gives "3.1".
            string id = resultRepeat == null || resultRepeat < 0 ? Number.ToString() : $"{Number}.{resultRepeat + 1}";
            // Left and Right have their own format resources; Both and any other limb use the
            // general format.
            return Limb switch
            {
                ResultLimb.Left => string.Format(Resources.RepeatNameLeftFormat, id),
                ResultLimb.Right => string.Format(Resources.RepeatNameRightFormat, id),
                _ => string.Format(Resources.RepeatNameFormat, id),
            };
        }
        #region DeepCopy functions

        public Trial DeepCopyTo(Trial copy, bool copyResults = true, bool copyMembers = true, bool copyState = false, bool copyIds = true, EvaluationResultContainer results = null)
        {
            // A null target, such as a failed cast in CopyToEntity, produces null rather than an
            // exception.
            if (copy == null)
            {
                return null;
            }

            if (copyIds)
            {
                copy.EntityId = EntityId;
                copy.Access = Access;
                // The target keeps its own jump link, re-pointed to this trial's access with
                // keepDirect set to true.
                copy.Jump = copy.Jump?.UpdateCopy(Access, true);
            }

            if (copyMembers)
            {
                copy.Number = Number;
                copy.Limb = Limb;
                copy.StartTime = StartTime;
                copy.EndTime = EndTime;
            }

            // Results are copied only when copyState is off. The copy gets a new container owned
            // by it that shares this trial's results, messages and characteristic points.
            if (copyResults && ResultContainer != null && !copyState)
            {
                copy.ResultContainer = new EvaluationResultContainer(copy, ResultContainer.Results, ResultContainer.Messages, ResultContainer.CharacteristicPoints);
            }
            else if (!copyResults && results != null && !copyState)
            {
                copy.ResultContainer = results;
            }

            if (copyState)
            {
                // Copies every stored flag, unmasked, into the stored field.
                copy.FullDataState = _dataState;
            }
            else
            {
                // Through the masked setter, only Basic, availability and loading flags reach the
                // copy.
                copy.DataState = _dataState;
            }
            // Info is shared by reference in every branch.
            copy.Info = Info;

            return copy;
        }

        #endregion 
    }
    #endregion

    //  Extension methods for an IEnumerable collection of Trial
    public static class TrialContainerExtensions
    {
        //  Make extension methods on Trial enumerators for use elsewhere
        public static EvaluationResult BestResult(this System.Collections.Generic.IEnumerable<Trial> trials, Result result, ResultLimb resultLimb)
        {
            EvaluationResult bestResult = null;

            foreach (Trial trial in trials)
            {
                EvaluationResult termResult = trial.ResultContainer?.FindResult(result, resultLimb, null);
                if (termResult != null)
                {
                    // A candidate replaces the current best when the best's BetterThan against it
                    // is negative. Ties keep the earlier trial's result, trials without a matching
                    // result are skipped, and null is returned if none match.
                    if (bestResult == null || (bestResult.BetterThan(termResult) < 0))
                    {
                        bestResult = termResult;
                    }
                }
            }
            return bestResult;
        }
        public static EvaluationResult BestResult(this System.Collections.Generic.IEnumerable<Trial> trials, ResultTerm resultTerm)
        {
            return trials.BestResult(resultTerm.Result, resultTerm.ResultLimb);
        }
        public static EvaluationResult WorstResult(this System.Collections.Generic.IEnumerable<Trial> trials, Result result, ResultLimb resultLimb)
        {
            EvaluationResult worstResult = null;

            foreach (Trial trial in trials)
            {
                EvaluationResult termResult = trial.ResultContainer?.FindResult(result, resultLimb, null);
                if (termResult != null)
                {
                    // Mirrors BestResult with the sign reversed; ties again keep the earliest
                    // match.
                    if (worstResult == null || (worstResult.BetterThan(termResult) > 0))
                    {
                        worstResult = termResult;
                    }
                }
            }
            return worstResult;
        }
        public static EvaluationResult WorstResult(this System.Collections.Generic.IEnumerable<Trial> trials, ResultTerm resultTerm)
        {
            return trials.WorstResult(resultTerm.Result, resultTerm.ResultLimb);
        }
        //  -1 is result for Trial with no filters and 0 if several result terms exist.
        public static int MaxResultRepeat(this System.Collections.Generic.IEnumerable<Trial> trials)
        {
            // Enumerable.Max on ints throws InvalidOperationException for an empty sequence.
            return trials.Max(t => t.ResultContainer?.MaxResultRepeat() ?? -1);
        }
    }
}
