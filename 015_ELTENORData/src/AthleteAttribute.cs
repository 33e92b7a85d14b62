/*
 * Maps one row of the AthleteAttributes table to an object LINQ to SQL can track, linking an
 * athlete to one attribute type and one attribute value along with a creation order. Every column
 * setter runs the same sequence: return if the value is unchanged, call the partial Changing hook,
 * raise PropertyChanging, store the value, raise PropertyChanged, then call the Changed hook. The
 * three id columns share state with the three EntityRef fields. An id can be written directly only
 * while its reference has never been loaded or assigned, and assigning a reference overwrites the
 * id with that entity's Id. Of the three references, only Athlete also updates the other side's
 * collection.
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

    [global::System.Data.Linq.Mapping.TableAttribute(Name="AthleteAttributes")]
    internal partial class AthleteAttribute : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Primary key; the setter accepts any Guid, including Guid.Empty.
        /// </summary>
        private System.Guid _Id;
        
        private System.Guid _AttributeTypeId;
        
        private System.Guid _AttributeValueId;
        
        private System.Guid _AthleteId;
        
        /// <summary>
        /// Plain int ordering value; no range or uniqueness check is made here.
        /// </summary>
        private int _CreateOrder;
        
        /// <summary>
        /// Each EntityRef holds the related entity and records whether it has been loaded or
        /// assigned; that flag decides whether the matching id setter may run.
        /// </summary>
        private EntityRef<Athlete> _Athlete;
        
        private EntityRef<AttributeType> _AttributeType;
        
        private EntityRef<AttributeValue> _AttributeValue;

        #region Extensibility Method Definitions
        /// <summary>
        /// Partial hooks: C# removes every call to a partial void method that has no implementing
        /// body, so unused hooks add no cost. Each Changing hook receives the new value while the
        /// field still holds the old one.
        /// </summary>
        partial void OnCreated();
        partial void OnIdChanging(System.Guid value);
        partial void OnIdChanged();
        partial void OnAttributeTypeIdChanging(System.Guid value);
        partial void OnAttributeTypeIdChanged();
        partial void OnAttributeValueIdChanging(System.Guid value);
        partial void OnAttributeValueIdChanged();
        partial void OnAthleteIdChanging(System.Guid value);
        partial void OnAthleteIdChanged();
        partial void OnCreateOrderChanging(int value);
        partial void OnCreateOrderChanged();
        #endregion

        public AthleteAttribute()
        {
            // default(EntityRef<T>) starts with nothing loaded or assigned, so
            // HasLoadedOrAssignedValue stays false until the first load or assignment.
            this._Athlete = default(EntityRef<Athlete>);
            this._AttributeType = default(EntityRef<AttributeType>);
            this._AttributeValue = default(EntityRef<AttributeValue>);
            // OnCreated runs last, so an implementation sees the references already initialised.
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
                // Equal values return early, so reassigning the current Guid raises no events and
                // calls no hooks.
                if ((this._Id != value))
                {
                    // The hook runs before any event or store; if OnIdChanging throws, the field
                    // is unchanged and no event has fired.
                    this.OnIdChanging(value);
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttributeTypeId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid AttributeTypeId
        {
            get
            {
                return this._AttributeTypeId;
            }
            set
            {
                if ((this._AttributeTypeId != value))
                {
                    // Once the AttributeType reference is loaded or assigned, the id must be
                    // changed through that reference, and a direct write throws. Because of the
                    // equality check above, writing the id that is already stored never throws.
                    if (this._AttributeType.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnAttributeTypeIdChanging(value);
                    this.SendPropertyChanging();
                    this._AttributeTypeId = value;
                    this.SendPropertyChanged("AttributeTypeId");
                    this.OnAttributeTypeIdChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttributeValueId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid AttributeValueId
        {
            get
            {
                return this._AttributeValueId;
            }
            set
            {
                if ((this._AttributeValueId != value))
                {
                    if (this._AttributeValue.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnAttributeValueIdChanging(value);
                    this.SendPropertyChanging();
                    this._AttributeValueId = value;
                    this.SendPropertyChanged("AttributeValueId");
                    this.OnAttributeValueIdChanged();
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
                    // Example: on a new instance, setting AthleteId to g succeeds. After Athlete
                    // has been assigned once, even to null, setting AthleteId to any other Guid
                    // throws ForeignKeyReferenceAlreadyHasValueException.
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateOrder", DbType="Int NOT NULL")]
        public int CreateOrder
        {
            get
            {
                return this._CreateOrder;
            }
            set
            {
                // CreateOrder has no related reference, so its setter has no foreign-key guard.
                if ((this._CreateOrder != value))
                {
                    this.OnCreateOrderChanging(value);
                    this.SendPropertyChanging();
                    this._CreateOrder = value;
                    this.SendPropertyChanged("CreateOrder");
                    this.OnCreateOrderChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteAttribute", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true)]
        public Athlete Athlete
        {
            get
            {
                return this._Athlete.Entity;
            }
            set
            {
                Athlete previousValue = this._Athlete.Entity;
                // The second condition lets an assignment run on a never-touched reference even
                // when both sides are null. Example: on a fresh instance with AthleteId = g,
                // setting Athlete = null enters the branch, resets AthleteId to Guid.Empty and
                // marks the reference as assigned.
                if (((previousValue != value) 
                            || (this._Athlete.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before leaving the old athlete's collection. If
                        // that removal assigns null back to this property, the setter finds null
                        // stored and the reference already assigned, so it returns instead of
                        // recursing.
                        this._Athlete.Entity = null;
                        previousValue.AthleteAttributes.Remove(this);
                    }
                    this._Athlete.Entity = value;
                    if ((value != null))
                    {
                        // Joining the new athlete's collection keeps both sides in step. The id is
                        // then written to the field directly, so no AthleteId hooks or AthleteId
                        // event fire, only the Athlete event.
                        value.AthleteAttributes.Add(this);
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
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeType_AthleteAttribute", Storage="_AttributeType", ThisKey="AttributeTypeId", OtherKey="Id", IsForeignKey=true)]
        public AttributeType AttributeType
        {
            get
            {
                return this._AttributeType.Entity;
            }
            set
            {
                AttributeType previousValue = this._AttributeType.Entity;
                // Unlike Athlete, this setter updates no collection on the other side.
                // AttributeTypeId is copied from the assigned entity.
                if ((previousValue != value))
                {
                    // The condition tests only reference inequality. Assigning null on a fresh
                    // instance therefore does nothing: the id keeps any value set directly, and
                    // the reference stays unassigned.
                    this.SendPropertyChanging();
                    this._AttributeType.Entity = value;
                    if ((value != null))
                    {
                        this._AttributeTypeId = value.Id;
                    }
                    else
                    {
                        // Clearing the reference resets the id to Guid.Empty rather than leaving
                        // the old key.
                        this._AttributeTypeId = default(System.Guid);
                    }
                    this.SendPropertyChanged("AttributeType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeValue_AthleteAttribute", Storage="_AttributeValue", ThisKey="AttributeValueId", OtherKey="Id", IsForeignKey=true)]
        public AttributeValue AttributeValue
        {
            get
            {
                return this._AttributeValue.Entity;
            }
            set
            {
                AttributeValue previousValue = this._AttributeValue.Entity;
                // Like AttributeType, this setter updates no collection on the other side.
                // AttributeValueId is copied from the assigned entity.
                if ((previousValue != value))
                {
                    this.SendPropertyChanging();
                    // From here the reference counts as assigned, even when value is null. After
                    // that, any direct write that changes AttributeValueId throws.
                    this._AttributeValue.Entity = value;
                    if ((value != null))
                    {
                        this._AttributeValueId = value.Id;
                    }
                    else
                    {
                        this._AttributeValueId = default(System.Guid);
                    }
                    this.SendPropertyChanged("AttributeValue");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Every setter passes one shared argument carrying an empty property name, so
        /// PropertyChanging listeners cannot tell which property is changing; PropertyChanged
        /// supplies the name.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // A new args object is built on each call because it carries the specific property
                // name.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Static, so all instances share one PropertyChanging argument object instead of
        /// allocating per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
