/*
 * Maps one row of the AttributeValues table as a LINQ to SQL entity that holds an id, the id of
 * its attribute type and a name. Each setter raises PropertyChanging and PropertyChanged only when
 * the value really differs, so the tracking context sees real edits only. The AttributeType
 * reference and the TypeId key are kept in step. TypeId cannot be set directly once a type has
 * been loaded or assigned, so the key is changed through AttributeType instead.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Row of AttributeValues: one named value of an attribute type.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="AttributeValues")]
    internal partial class AttributeValue : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private System.Guid _Id;

        private System.Guid _TypeId;

        private string _Name;

        /// <summary>
        /// Holds the related AttributeType; HasLoadedOrAssignedValue tells whether it has been
        /// fetched or set yet.
        /// </summary>
        private EntityRef<AttributeType> _AttributeType;

        public AttributeValue()
        {
            // Starts unloaded, so TypeId can still be set freely until the reference is read or
            // assigned.
            this._AttributeType = default(EntityRef<AttributeType>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
        public System.Guid Id
        {
            get { return this._Id; }
            set
            {
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TypeId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid TypeId
        {
            get { return this._TypeId; }
            set
            {
                if ((this._TypeId != value))
                {
                    // Changing the key while the reference is present would leave TypeId and
                    // AttributeType pointing at different types, so the code throws instead.
                    if (this._AttributeType.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TypeId = value;
                    this.SendPropertyChanged("TypeId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
        public string Name
        {
            get { return this._Name; }
            set
            {
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeType_AttributeValue", Storage="_AttributeType", ThisKey="TypeId", OtherKey="Id", IsForeignKey=true)]
        public AttributeType AttributeType
        {
            get { return this._AttributeType.Entity; }
            set
            {
                AttributeType previousValue = this._AttributeType.Entity;
                // An unloaded reference is assigned even when the value equals the current one
                // (e.g. null to null), which marks it as assigned.
                if (((previousValue != value)
                            || (this._AttributeType.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before leaving the old type's AttributeValues,
                        // so this value belongs to at most one collection at a time.
                        this._AttributeType.Entity = null;
                        previousValue.AttributeValues.Remove(this);
                    }
                    this._AttributeType.Entity = value;
                    if ((value != null))
                    {
                        value.AttributeValues.Add(this);
                        // Writes the field rather than the TypeId property, whose check would
                        // throw now that the reference is assigned.
                        this._TypeId = value.Id;
                    }
                    else
                    {
                        // The column is NOT NULL, so an unset type is stored as the empty Guid.
                        this._TypeId = default(System.Guid);
                    }
                    this.SendPropertyChanged("AttributeType");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // One shared instance with an empty property name serves every property change.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
