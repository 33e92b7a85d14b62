/*
 * Maps one AthleteNotes row for LINQ to SQL and links it to its Athlete through an EntityRef. The
 * Athlete setter and the parent's AthleteNotes handlers call into each other, and the order of
 * writes inside the setter is what stops that back-and-forth after one round. Scalar setters raise
 * PropertyChanging and PropertyChanged only when the value really changes.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Row of AthleteNotes: one dated note of an athlete.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="AthleteNotes")]
    internal partial class AthleteNote : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private System.Guid _Id;

        private System.Guid _AthleteId;

        private System.DateTime _DateCreated;

        private string _Data;

        /// <summary>
        /// Starts as default(EntityRef), meaning nothing is loaded or assigned. Both the AthleteId
        /// setter and the Athlete setter test that state.
        /// </summary>
        private EntityRef<Athlete> _Athlete;

        public AthleteNote()
        {
            this._Athlete = default(EntityRef<Athlete>);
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AthleteId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid AthleteId
        {
            get { return this._AthleteId; }
            set
            {
                if ((this._AthleteId != value))
                {
                    // Once a parent is linked, the key can only change through Athlete. For
                    // example, after note.Athlete = a, setting AthleteId to a different Guid
                    // throws, while setting it to a.Id passes the equality test and does nothing.
                    if (this._Athlete.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._AthleteId = value;
                    this.SendPropertyChanged("AthleteId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL")]
        public System.DateTime DateCreated
        {
            get { return this._DateCreated; }
            set
            {
                if ((this._DateCreated != value))
                {
                    this.SendPropertyChanging();
                    this._DateCreated = value;
                    this.SendPropertyChanged("DateCreated");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Data", DbType="NVarChar(4000)")]
        public string Data
        {
            get { return this._Data; }
            set
            {
                if ((this._Data != value))
                {
                    this.SendPropertyChanging();
                    this._Data = value;
                    this.SendPropertyChanged("Data");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteNote", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true)]
        public Athlete Athlete
        {
            get { return this._Athlete.Entity; }
            set
            {
                Athlete previousValue = this._Athlete.Entity;
                // The second test lets a first assignment of null to a never-set reference still
                // run, which marks the reference as assigned.
                if (((previousValue != value)
                            || (this._Athlete.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before Remove because Remove runs the parent's
                        // handler, which sets Athlete to null. That nested call finds null already
                        // stored and the reference assigned, so it returns without doing anything.
                        this._Athlete.Entity = null;
                        previousValue.AthleteNotes.Remove(this);
                    }
                    // The reference is stored before Add for the same reason: when Add runs the
                    // parent's handler and it sets Athlete to this same parent, the nested call
                    // sees no change and stops.
                    this._Athlete.Entity = value;
                    if ((value != null))
                    {
                        value.AthleteNotes.Add(this);
                        // The field is written directly, bypassing the AthleteId setter; that
                        // setter would throw now that a reference is assigned, and this way only
                        // the Athlete change event is raised.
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

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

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

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
