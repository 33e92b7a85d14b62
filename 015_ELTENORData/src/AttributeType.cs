/*
 * Maps one AttributeTypes row for LINQ to SQL, with its AttributeValue rows reached through an
 * EntitySet. Scalar setters raise PropertyChanging and PropertyChanged only on a real change, and
 * the set's handlers keep each value's AttributeType reference in step with membership.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Row of AttributeTypes: a named category of athlete or test attributes (Scope holds the
    /// AttributeScope), with its values.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="AttributeTypes")]
    internal partial class AttributeType : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// No database generation is mapped, so the Guid held here is inserted as it is; a new
        /// instance starts with Guid.Empty.
        /// </summary>
        private System.Guid _Id;

        /// <summary>
        /// Stored as a TinyInt, so it takes any value from 0 to 255; nothing in the setter limits
        /// it further.
        /// </summary>
        private byte _Scope;

        private string _Name;

        /// <summary>
        /// Three states are possible: null, true and false. A change from null to false raises both
        /// events.
        /// </summary>
        private System.Nullable<bool> _ShowInOverview;

        private EntitySet<AttributeValue> _AttributeValues;

        public AttributeType()
        {
            // Adding a value runs the first handler, which raises PropertyChanging on this type
            // and sets the value's AttributeType to this; removing one runs the second handler,
            // which sets it to null.
            this._AttributeValues = new EntitySet<AttributeValue>(e => { this.SendPropertyChanging(); e.AttributeType = this; }, e => { this.SendPropertyChanging(); e.AttributeType = null; });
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scope", DbType="TinyInt NOT NULL")]
        public byte Scope
        {
            get { return this._Scope; }
            set
            {
                if ((this._Scope != value))
                {
                    this.SendPropertyChanging();
                    this._Scope = value;
                    this.SendPropertyChanged("Scope");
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShowInOverview", DbType="Bit")]
        public System.Nullable<bool> ShowInOverview
        {
            get { return this._ShowInOverview; }
            set
            {
                if ((this._ShowInOverview != value))
                {
                    this.SendPropertyChanging();
                    this._ShowInOverview = value;
                    this.SendPropertyChanged("ShowInOverview");
                }
            }
        }

        /// <summary>
        /// Values are matched by their TypeId column against this Id, not by an AttributeTypeId
        /// column.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeType_AttributeValue", Storage="_AttributeValues", ThisKey="Id", OtherKey="TypeId")]
        public EntitySet<AttributeValue> AttributeValues
        {
            get { return this._AttributeValues; }
            // Assign copies rows into the existing set, so the handlers created in the constructor
            // stay attached.
            set { this._AttributeValues.Assign(value); }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The shared empty-name argument signals only that this row is about to change, not which
        /// property.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// A new argument is built on each call, carrying the changed property's name.
        /// </summary>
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
