/*
 * Maps one row of the AthleteInjuries table: an athlete, an injury name, and optional occurrence
 * and recovery dates. Every column setter follows one pattern: return if unchanged, call the
 * Changing hook, raise PropertyChanging, store, raise PropertyChanged, then call the Changed hook.
 * Both references are two-way. Assigning Athlete or InjuryName removes this injury from the old
 * entity's AthleteInjuries collection, adds it to the new one, and copies that entity's Id into
 * the matching id field. Once a reference has been loaded or assigned, its id can no longer be
 * changed directly.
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

    [global::System.Data.Linq.Mapping.TableAttribute(Name="AthleteInjuries")]
    internal partial class AthleteInjury : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Primary key; any Guid is accepted, including Guid.Empty.
        /// </summary>
        private System.Guid _Id;
        
        private System.Guid _AthleteId;
        
        private System.Guid _InjuryNameId;
        
        /// <summary>
        /// Both dates are nullable and independent; nothing here requires the recovery date to
        /// follow the occurrence date.
        /// </summary>
        private System.Nullable<System.DateTime> _DateOfOccurence;
        
        private System.Nullable<System.DateTime> _DateOfRecovery;
        
        /// <summary>
        /// Each EntityRef records whether its entity was loaded or assigned, and that flag gates
        /// the direct id setters below.
        /// </summary>
        private EntityRef<Athlete> _Athlete;
        
        private EntityRef<InjuryName> _InjuryName;

        #region Extensibility Method Definitions
        /// <summary>
        /// Partial hooks; calls to any hook without an implementing body are removed by the
        /// language, so unused ones add no cost.
        /// </summary>
        partial void OnCreated();
        partial void OnIdChanging(System.Guid value);
        partial void OnIdChanged();
        partial void OnAthleteIdChanging(System.Guid value);
        partial void OnAthleteIdChanged();
        partial void OnInjuryNameIdChanging(System.Guid value);
        partial void OnInjuryNameIdChanged();
        partial void OnDateOfOccurenceChanging(System.Nullable<System.DateTime> value);
        partial void OnDateOfOccurenceChanged();
        partial void OnDateOfRecoveryChanging(System.Nullable<System.DateTime> value);
        partial void OnDateOfRecoveryChanged();
        #endregion

        public AthleteInjury()
        {
            // Default EntityRefs start unloaded and unassigned, so AthleteId and InjuryNameId can
            // still be set directly on a new instance.
            this._Athlete = default(EntityRef<Athlete>);
            this._InjuryName = default(EntityRef<InjuryName>);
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
                    // The Changing hook sees the new value while the field still holds the old
                    // one; if it throws, nothing changes and no event fires.
                    this.OnIdChanging(value);
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AthleteId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid AthleteId
        {
            get
            {
                return this._AthleteId;
            }
            set
            {
                if ((this._AthleteId != value))
                {
                    // After the Athlete reference is loaded or assigned, changing AthleteId here
                    // throws; move the injury by assigning Athlete instead.
                    if (this._Athlete.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnAthleteIdChanging(value);
                    this.SendPropertyChanging();
                    this._AthleteId = value;
                    this.SendPropertyChanged("AthleteId");
                    this.OnAthleteIdChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InjuryNameId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid InjuryNameId
        {
            get
            {
                return this._InjuryNameId;
            }
            set
            {
                if ((this._InjuryNameId != value))
                {
                    // The same guard applies to InjuryName. Example: set InjuryNameId = a, then
                    // assign InjuryName = n, which makes the id n.Id. Setting InjuryNameId = b
                    // afterwards throws unless b equals the stored id.
                    if (this._InjuryName.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnInjuryNameIdChanging(value);
                    this.SendPropertyChanging();
                    this._InjuryNameId = value;
                    this.SendPropertyChanged("InjuryNameId");
                    this.OnInjuryNameIdChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateOfOccurence", DbType="DateTime")]
        public System.Nullable<System.DateTime> DateOfOccurence
        {
            get
            {
                return this._DateOfOccurence;
            }
            set
            {
                // Nullable comparison: null to null counts as equal and raises nothing. Null to a
                // date, a date to null, or one date to another all run the full sequence.
                if ((this._DateOfOccurence != value))
                {
                    this.OnDateOfOccurenceChanging(value);
                    this.SendPropertyChanging();
                    this._DateOfOccurence = value;
                    this.SendPropertyChanged("DateOfOccurence");
                    this.OnDateOfOccurenceChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateOfRecovery", DbType="DateTime")]
        public System.Nullable<System.DateTime> DateOfRecovery
        {
            get
            {
                return this._DateOfRecovery;
            }
            set
            {
                if ((this._DateOfRecovery != value))
                {
                    this.OnDateOfRecoveryChanging(value);
                    this.SendPropertyChanging();
                    this._DateOfRecovery = value;
                    this.SendPropertyChanged("DateOfRecovery");
                    this.OnDateOfRecoveryChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteInjury", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true)]
        public Athlete Athlete
        {
            get
            {
                return this._Athlete.Entity;
            }
            set
            {
                Athlete previousValue = this._Athlete.Entity;
                // The branch runs when the entity differs or the reference was never touched. So
                // assigning null on a fresh instance still resets AthleteId to Guid.Empty and
                // marks the reference assigned.
                if (((previousValue != value) 
                            || (this._Athlete.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before the collection removal. If removal
                        // writes null back into this property, the setter sees null stored and
                        // returns rather than recursing.
                        this._Athlete.Entity = null;
                        previousValue.AthleteInjuries.Remove(this);
                    }
                    this._Athlete.Entity = value;
                    if ((value != null))
                    {
                        value.AthleteInjuries.Add(this);
                        // The field is written directly, bypassing the AthleteId setter, so its
                        // guard, hooks and change event do not run.
                        this._AthleteId = value.Id;
                    }
                    else
                    {
                        this._AthleteId = default(System.Guid);
                    }
                    this.SendPropertyChanged("Athlete");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="InjuryName_AthleteInjury", Storage="_InjuryName", ThisKey="InjuryNameId", OtherKey="Id", IsForeignKey=true)]
        public InjuryName InjuryName
        {
            get
            {
                return this._InjuryName.Entity;
            }
            set
            {
                InjuryName previousValue = this._InjuryName.Entity;
                // Unlike AttributeType and AttributeValue in AthleteAttribute, this reference is
                // two-way: the injury also joins or leaves the injury name's AthleteInjuries
                // collection.
                if (((previousValue != value) 
                            || (this._InjuryName.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._InjuryName.Entity = null;
                        previousValue.AthleteInjuries.Remove(this);
                    }
                    this._InjuryName.Entity = value;
                    if ((value != null))
                    {
                        value.AthleteInjuries.Add(this);
                        // The Guid is copied from the entity's Id at this moment; a later change
                        // to that entity's Id is not reflected here.
                        this._InjuryNameId = value.Id;
                    }
                    else
                    {
                        this._InjuryNameId = default(System.Guid);
                    }
                    this.SendPropertyChanged("InjuryName");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // The same shared argument, with an empty name, is sent for every property.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // PropertyChanged carries the actual property name, so listeners learn which
                // property changed from this event.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Static, so one PropertyChanging argument object serves all instances.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
