/*
 * Maps the InjuryNames table for LINQ to SQL: a Guid key, a non-nullable name of up to 300
 * characters, and the one-to-many set of AthleteInjury rows whose InjuryNameId matches this Id.
 * Scalar setters raise PropertyChanging before and PropertyChanged after a real change.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Row of InjuryNames: the list of injury names athletes' injuries refer to.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="InjuryNames")]
    internal partial class InjuryName : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Key that AthleteInjuries joins on, through the child's InjuryNameId.
        /// </summary>
        private System.Guid _Id;

        private string _Name;

        private EntitySet<AthleteInjury> _AthleteInjuries;

        public InjuryName()
        {
            // EntitySet runs the first delegate when an item is added and the second when one is
            // removed. Each first announces a change on this entity and then sets the child's back
            // reference so both ends agree. For example, adding injury x makes x.InjuryName this
            // entity, and removing x makes it null.
            this._AthleteInjuries = new EntitySet<AthleteInjury>(e => { this.SendPropertyChanging(); e.InjuryName = this; }, e => { this.SendPropertyChanging(); e.InjuryName = null; });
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

        /// <summary>
        /// The column is mapped as non-nullable, so Name needs a value before the row is inserted.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
        public string Name
        {
            get { return this._Name; }
            set
            {
                // C# compares strings by value here, so setting "Knee" over "Knee" raises no
                // events.
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="InjuryName_AthleteInjury", Storage="_AthleteInjuries", ThisKey="Id", OtherKey="InjuryNameId")]
        public EntitySet<AthleteInjury> AthleteInjuries
        {
            get { return this._AthleteInjuries; }
            // Assign keeps this EntitySet instance and only replaces its contents, so the handlers
            // from the constructor stay attached.
            set { this._AthleteInjuries.Assign(value); }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Carries no property name, so a listener learns only that this entity is about to change.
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
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Shared by every changing notice of this type.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
