/*
 * Maps one row of the Trials table: a trial belonging to a jump, with a limb value, an optional
 * order number, optional start and end times, and a flag for whether results exist. Column setters
 * share one sequence: equality check, Changing hook, PropertyChanging, store, PropertyChanged,
 * Changed hook. Trial sits at the centre of three associations. It holds a foreign key to its Jump
 * and keeps that jump's Trials collection in step. It has at most one TrialRawData, whose key
 * points back at this Id. It also owns a TrialResults collection whose attach and detach callbacks
 * set or clear each result's Trial.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    [global::System.Data.Linq.Mapping.TableAttribute(Name="Trials")]
    internal partial class Trial : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Primary key; TrialRawData and TrialResults are matched to it through their TrialId.
        /// </summary>
        private System.Guid _Id;
        
        private System.Guid _JumpId;
        
        /// <summary>
        /// Plain int with no range check.
        /// </summary>
        private int _Limb;
        
        /// <summary>
        /// Backing field for the TrialOrder property. Its hooks keep the TrialNumber name, while
        /// change events use TrialOrder.
        /// </summary>
        private System.Nullable<int> _TrialNumber;
        
        private System.Nullable<double> _StartTime;
        
        private System.Nullable<double> _EndTime;
        
        /// <summary>
        /// Stored as its own column; nothing in this class derives it from the contents of
        /// TrialResults.
        /// </summary>
        private bool _HasTrialResults;
        
        /// <summary>
        /// Unique association whose key lives on the other side, so this class has no id field for
        /// it.
        /// </summary>
        private System.Data.Linq.EntityRef<TrialRawData> _TrialRawData;
        
        /// <summary>
        /// Results keyed by their TrialId; the set is created once per instance in the constructor.
        /// </summary>
        private EntitySet<TrialResult> _TrialResults;
        
        private EntityRef<Jump> _Jump;

        #region Extensibility Method Definitions
        partial void OnCreated();
        partial void OnIdChanging(System.Guid value);
        partial void OnIdChanged();
        partial void OnJumpIdChanging(System.Guid value);
        partial void OnJumpIdChanged();
        partial void OnLimbChanging(int value);
        partial void OnLimbChanged();
        partial void OnTrialNumberChanging(System.Nullable<int> value);
        partial void OnTrialNumberChanged();
        partial void OnStartTimeChanging(System.Nullable<double> value);
        partial void OnStartTimeChanged();
        partial void OnEndTimeChanging(System.Nullable<double> value);
        partial void OnEndTimeChanged();
        partial void OnHasTrialResultsChanging(bool value);
        partial void OnHasTrialResultsChanged();
        #endregion

        public Trial()
        {
            this._TrialRawData = default(EntityRef<TrialRawData>);
            // The callbacks run whenever an item is added to or removed from the set, keeping
            // membership and each result's Trial reference consistent.
            this._TrialResults = new EntitySet<TrialResult>(new Action<TrialResult>(this.attach_TrialResults), new Action<TrialResult>(this.detach_TrialResults));
            this._Jump = default(EntityRef<Jump>);
            // OnCreated runs after the set exists, so an implementation can use TrialResults.
            OnCreated();
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
        public System.Guid Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this.OnIdChanging(value);
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JumpId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid JumpId
        {
            get
            {
                return this._JumpId;
            }
            set
            {
                if ((this._JumpId != value))
                {
                    // Direct writes to JumpId throw once Jump has been loaded or assigned;
                    // reassign Jump instead. Writing the stored value is skipped before this
                    // check, so it never throws.
                    if (this._Jump.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnJumpIdChanging(value);
                    this.SendPropertyChanging();
                    this._JumpId = value;
                    this.SendPropertyChanged("JumpId");
                    this.OnJumpIdChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Limb", DbType="Int NOT NULL")]
        public int Limb
        {
            get
            {
                return this._Limb;
            }
            set
            {
                if ((this._Limb != value))
                {
                    this.OnLimbChanging(value);
                    this.SendPropertyChanging();
                    this._Limb = value;
                    this.SendPropertyChanged("Limb");
                    this.OnLimbChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TrialNumber", DbType="Int")]
        public System.Nullable<int> TrialOrder
        {
            get
            {
                return this._TrialNumber;
            }
            set
            {
                if ((this._TrialNumber != value))
                {
                    this.OnTrialNumberChanging(value);
                    this.SendPropertyChanging();
                    this._TrialNumber = value;
                    // The notification name is TrialOrder, matching the property, while the hooks
                    // use TrialNumber; listeners must watch TrialOrder.
                    this.SendPropertyChanged("TrialOrder");
                    this.OnTrialNumberChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartTime", DbType="Float")]
        public System.Nullable<double> StartTime
        {
            get
            {
                return this._StartTime;
            }
            set
            {
                // Nullable double comparison: null to null raises nothing. Because NaN compares
                // unequal to itself, assigning NaN over a stored NaN still runs the full sequence.
                if ((this._StartTime != value))
                {
                    this.OnStartTimeChanging(value);
                    this.SendPropertyChanging();
                    this._StartTime = value;
                    this.SendPropertyChanged("StartTime");
                    this.OnStartTimeChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndTime", DbType="Float")]
        public System.Nullable<double> EndTime
        {
            get
            {
                return this._EndTime;
            }
            set
            {
                if ((this._EndTime != value))
                {
                    this.OnEndTimeChanging(value);
                    this.SendPropertyChanging();
                    this._EndTime = value;
                    this.SendPropertyChanged("EndTime");
                    this.OnEndTimeChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasTrialResults", DbType="Bit NOT NULL")]
        public bool HasTrialResults
        {
            get
            {
                return this._HasTrialResults;
            }
            set
            {
                if ((this._HasTrialResults != value))
                {
                    this.OnHasTrialResultsChanging(value);
                    this.SendPropertyChanging();
                    this._HasTrialResults = value;
                    this.SendPropertyChanged("HasTrialResults");
                    this.OnHasTrialResultsChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Trial_TrialRawData", Storage="_TrialRawData", ThisKey="Id", OtherKey="TrialId", IsUnique=true, IsForeignKey=false)]
        public TrialRawData TrialRawData
        {
            get
            {
                return this._TrialRawData.Entity;
            }
            set
            {
                TrialRawData previousValue = this._TrialRawData.Entity;
                // Runs when the entity differs or when the reference was never touched, so
                // assigning null on a fresh instance still marks it assigned.
                if (((previousValue != value) 
                            || (this._TrialRawData.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // Cleared before detaching the old raw data. If that entity's Trial setter
                        // writes back here, this setter finds null stored and stops instead of
                        // recursing.
                        this._TrialRawData.Entity = null;
                        previousValue.Trial = null;
                    }
                    this._TrialRawData.Entity = value;
                    if ((value != null))
                    {
                        // No key is copied here because this side holds none; the link is recorded
                        // only by setting the other entity's Trial.
                        value.Trial = this;
                    }
                    this.SendPropertyChanged("TrialRawData");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Trial_TrialResult", Storage="_TrialResults", ThisKey="Id", OtherKey="TrialId")]
        public EntitySet<TrialResult> TrialResults
        {
            get
            {
                return this._TrialResults;
            }
            set
            {
                // Assign replaces the contents of the existing set, not the set itself, so the
                // attach and detach callbacks run for the items that enter and leave.
                this._TrialResults.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Jump_Trial", Storage="_Jump", ThisKey="JumpId", OtherKey="Id", IsForeignKey=true)]
        public Jump Jump
        {
            get
            {
                return this._Jump.Entity;
            }
            set
            {
                Jump previousValue = this._Jump.Entity;
                // Same condition as the other references: a changed entity, or a reference that
                // has never been loaded or assigned.
                if (((previousValue != value) 
                            || (this._Jump.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Jump.Entity = null;
                        previousValue.Trials.Remove(this);
                    }
                    this._Jump.Entity = value;
                    if ((value != null))
                    {
                        // The trial joins the new jump's Trials collection, then the jump's Id is
                        // copied into _JumpId directly, skipping the JumpId guard and hooks.
                        value.Trials.Add(this);
                        this._JumpId = value.Id;
                    }
                    else
                    {
                        // Clearing Jump sets JumpId to Guid.Empty.
                        this._JumpId = default(System.Guid);
                    }
                    this.SendPropertyChanged("Jump");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            // Every setter and both collection callbacks send this one shared argument with an
            // empty property name.
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Called by the EntitySet when a result is added: it raises PropertyChanging for this
        /// trial, then points the result's Trial at this instance.
        /// </summary>
        private void attach_TrialResults(TrialResult entity)
        {
            this.SendPropertyChanging();
            entity.Trial = this;
        }
        
        /// <summary>
        /// Called when a result leaves the set: it raises PropertyChanging, then clears the
        /// result's Trial reference.
        /// </summary>
        private void detach_TrialResults(TrialResult entity)
        {
            this.SendPropertyChanging();
            entity.Trial = null;
        }
        
        /// <summary>
        /// Static, so a single PropertyChanging argument object is shared by all Trial instances.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
