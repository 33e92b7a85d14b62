/*
 * Maps one Athletes row for LINQ to SQL. Each scalar property keeps its column in the private
 * field named by Storage, and each association exposes the child rows whose AthleteId equals this
 * Id. Every setter raises PropertyChanging before and PropertyChanged after a real change, so a
 * change tracker can record the original values; assigning an equal value raises neither event.
 * The constructor creates the child sets with handlers that point each added child back at this
 * athlete and clear the link on each removed one.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Row of Athletes: the athlete's names, body data and photo, with the rows that hang off it.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="Athletes")]
    internal partial class Athlete : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// IsDbGenerated is not set on this key, so whatever Guid this field holds is what gets
        /// inserted; a new Athlete starts with Guid.Empty.
        /// </summary>
        private System.Guid _Id;

        private string _Name;

        private string _GivenName;

        private string _FamilyName;

        private System.Nullable<double> _Height;

        private System.Nullable<System.DateTime> _DateOfBirth;

        private byte _Gender;

        private string _ExtId;

        private System.Data.Linq.Binary _Image;

        private System.Nullable<bool> _PhotoAndVideoRecordingAllowed;

        /// <summary>
        /// The seven child sets are created once in the constructor and never replaced, because the
        /// association setters copy rows into them instead of swapping the instance.
        /// </summary>
        private EntitySet<AthleteAttribute> _AthleteAttributes;

        private EntitySet<AthleteNote> _AthleteNotes;

        private EntitySet<AthleteInjury> _AthleteInjuries;

        private EntitySet<AthleteMedia> _AthleteMedias;

        private EntitySet<AthleteProtocol> _AthleteProtocols;

        private EntitySet<Recording> _Recordings;

        private EntitySet<Jump> _Jumps;

        /// <summary>
        /// Each child set keeps its rows' Athlete reference in step as rows are added or removed.
        /// </summary>
        public Athlete()
        {
            // Adding a note, for example, runs the first handler: it raises PropertyChanging on
            // this athlete and sets note.Athlete, whose setter copies this Id into the note's
            // AthleteId. Removing runs the second handler, which sets note.Athlete to null and so
            // resets the note's AthleteId to Guid.Empty.
            this._AthleteAttributes = new EntitySet<AthleteAttribute>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._AthleteNotes = new EntitySet<AthleteNote>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._AthleteInjuries = new EntitySet<AthleteInjury>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._AthleteMedias = new EntitySet<AthleteMedia>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._AthleteProtocols = new EntitySet<AthleteProtocol>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._Recordings = new EntitySet<Recording>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
            this._Jumps = new EntitySet<Jump>(e => { this.SendPropertyChanging(); e.Athlete = this; }, e => { this.SendPropertyChanging(); e.Athlete = null; });
        }

        /// <summary>
        /// A linked AthleteNote copies this value into its own AthleteId when it is attached, so
        /// changing Id afterwards does not update that note.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
        public System.Guid Id
        {
            get { return this._Id; }
            set
            {
                // The equality test keeps a no-op assignment from raising either event.
                // PropertyChanging fires before the field is written, so a listener can still read
                // the old value.
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// NOT NULL and the 300-character limit are declared only on the mapping; this setter
        /// accepts null or longer strings, and those limits come into play only when the row
        /// reaches the database.
        /// </summary>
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GivenName", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
        public string GivenName
        {
            get { return this._GivenName; }
            set
            {
                if ((this._GivenName != value))
                {
                    this.SendPropertyChanging();
                    this._GivenName = value;
                    this.SendPropertyChanged("GivenName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FamilyName", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
        public string FamilyName
        {
            get { return this._FamilyName; }
            set
            {
                if ((this._FamilyName != value))
                {
                    this.SendPropertyChanging();
                    this._FamilyName = value;
                    this.SendPropertyChanged("FamilyName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Height", DbType="Float")]
        public System.Nullable<double> Height
        {
            get { return this._Height; }
            set
            {
                // Comparison of nullables: null to null raises nothing, while null to 1.8 or 1.8
                // to null counts as a change and raises both events.
                if ((this._Height != value))
                {
                    this.SendPropertyChanging();
                    this._Height = value;
                    this.SendPropertyChanged("Height");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateOfBirth", DbType="DateTime")]
        public System.Nullable<System.DateTime> DateOfBirth
        {
            get { return this._DateOfBirth; }
            set
            {
                if ((this._DateOfBirth != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfBirth = value;
                    this.SendPropertyChanged("DateOfBirth");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Gender", DbType="TinyInt NOT NULL")]
        public byte Gender
        {
            get { return this._Gender; }
            set
            {
                if ((this._Gender != value))
                {
                    this.SendPropertyChanging();
                    this._Gender = value;
                    this.SendPropertyChanged("Gender");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExtId", DbType="NVarChar(255)")]
        public string ExtId
        {
            get { return this._ExtId; }
            set
            {
                if ((this._ExtId != value))
                {
                    this.SendPropertyChanging();
                    this._ExtId = value;
                    this.SendPropertyChanged("ExtId");
                }
            }
        }

        /// <summary>
        /// The athlete's photo. Image columns cannot be compared, so they take no part in the
        /// update check.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Image", DbType="Image", UpdateCheck=UpdateCheck.Never)]
        public System.Data.Linq.Binary Image
        {
            get { return this._Image; }
            set
            {
                // Binary compares by content, so assigning a new Binary holding the same bytes
                // raises no events.
                if ((this._Image != value))
                {
                    this.SendPropertyChanging();
                    this._Image = value;
                    this.SendPropertyChanged("Image");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PhotoAndVideoRecordingAllowed", DbType="Bit")]
        public System.Nullable<bool> PhotoAndVideoRecordingAllowed
        {
            get { return this._PhotoAndVideoRecordingAllowed; }
            set
            {
                // Three states are possible: null, true and false. A change from null to false
                // counts as a change like any other.
                if ((this._PhotoAndVideoRecordingAllowed != value))
                {
                    this.SendPropertyChanging();
                    this._PhotoAndVideoRecordingAllowed = value;
                    this.SendPropertyChanged("PhotoAndVideoRecordingAllowed");
                }
            }
        }

        /// <summary>
        /// Children are matched by their AthleteId against this Id. The association Name is the
        /// same one used on the child's reference side, which pairs the two ends of the link.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteAttribute", Storage="_AthleteAttributes", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<AthleteAttribute> AthleteAttributes
        {
            get { return this._AthleteAttributes; }
            // Assign replaces the set's contents but keeps the same EntitySet instance, so the add
            // and remove handlers from the constructor stay attached.
            set { this._AthleteAttributes.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteNote", Storage="_AthleteNotes", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<AthleteNote> AthleteNotes
        {
            get { return this._AthleteNotes; }
            set { this._AthleteNotes.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteInjury", Storage="_AthleteInjuries", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<AthleteInjury> AthleteInjuries
        {
            get { return this._AthleteInjuries; }
            set { this._AthleteInjuries.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteMedia", Storage="_AthleteMedias", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<AthleteMedia> AthleteMedias
        {
            get { return this._AthleteMedias; }
            set { this._AthleteMedias.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteProtocol", Storage="_AthleteProtocols", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<AthleteProtocol> AthleteProtocols
        {
            get { return this._AthleteProtocols; }
            set { this._AthleteProtocols.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_Recording", Storage="_Recordings", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<Recording> Recordings
        {
            get { return this._Recordings; }
            set { this._Recordings.Assign(value); }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_Jump", Storage="_Jumps", ThisKey="Id", OtherKey="AthleteId")]
        public EntitySet<Jump> Jumps
        {
            get { return this._Jumps; }
            set { this._Jumps.Assign(value); }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One shared empty-name argument is passed on every call, so this event says only that the
        /// object is about to change, not which property.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Unlike the changing event, a new argument is built on each call so that listeners learn
        /// which property changed.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Static, so every instance shares this one argument object, created when the type is
        /// first used.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
