/*
 * Maps a Recordings row for one athlete: when it was recorded, descriptive text, type and output
 * codes, sampling frequency and duration. It links to its athlete through AthleteId, owns a set of
 * Jump rows through their RecordingId, and has at most one RecordingRawData row that uses its Id
 * as key. Reference and collection changes keep both ends consistent: the Athlete setter moves the
 * recording between athletes' Recordings collections and copies the athlete's Id, while adding
 * jumps to or removing them from the set sets or clears each jump's Recording through callbacks.
 * Scalar setters raise PropertyChanging and PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ELTENOR.Data
{
	/// <summary>
	/// Name maps this class to the Recordings table rather than to one named after the class.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Recordings")]
	internal class Recording : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every changing notification; the empty name says only that the row is about to
		/// change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _AthleteId;
		
		private System.DateTime _RecordedDate;
		
		private int _RecordedOffset;
		
		private string _RecordedTimezone;
		
		private string _RecordingInfo;
		
		private string _DataSource;
		
		private System.Byte _RecordingType;
		
		private System.Byte _RecordingOutput;
		
		private int _SamplingFrequency;
		
		private double _Duration;
		
		/// <summary>
		/// Child rows; the set is built in the constructor with callbacks, so membership changes
		/// also update each jump.
		/// </summary>
		private EntitySet<Jump> _Jumps;
		
		private EntityRef<RecordingRawData> _RecordingRawData;
		
		private EntityRef<Athlete> _Athlete;

    public Recording()
    {
      // The attach and detach delegates run when jumps are added to or removed from the set, so
      // the set must exist here before any jump is added.
      this._Jumps = new EntitySet<Jump>(new Action<Jump>(this.attach_Jumps), new Action<Jump>(this.detach_Jumps));
			this._RecordingRawData = default(EntityRef<RecordingRawData>);
			this._Athlete = default(EntityRef<Athlete>);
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
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
        /// <summary>
        /// Foreign key to Athlete; once the Athlete reference is loaded or assigned, any different
        /// value throws, so change the athlete through the Athlete property instead.
        /// </summary>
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
                    // Writing the same value is skipped by the test above, so only a real change
                    // can reach this throw.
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
		
        /// <summary>
        /// RecordedOffset and RecordedTimezone are separate columns; this setter stores the
        /// DateTime as given and converts nothing.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordedDate", DbType="DateTime NOT NULL")]
        public System.DateTime RecordedDate
        {
            get
            {
                return this._RecordedDate;
            }
            set
            {
                if ((this._RecordedDate != value))
                {
                    this.SendPropertyChanging();
                    this._RecordedDate = value;
                    this.SendPropertyChanged("RecordedDate");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordedOffset", DbType="Int NOT NULL")]
        public int RecordedOffset
        {
            get
            {
                return this._RecordedOffset;
            }
            set
            {
                if ((this._RecordedOffset != value))
                {
                    this.SendPropertyChanging();
                    this._RecordedOffset = value;
                    this.SendPropertyChanged("RecordedOffset");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordedTimezone", DbType="NVarChar(150) NULL", CanBeNull=false)]
        public string RecordedTimezone
        {
            get
            {
                return this._RecordedTimezone;
            }
            set
            {
                // String inequality compares contents, so an equal string raises no events.
                if ((this._RecordedTimezone != value))
                {
                    this.SendPropertyChanging();
                    this._RecordedTimezone = value;
                    this.SendPropertyChanged("RecordedTimezone");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordingInfo", DbType="NVarChar(1000) NULL", CanBeNull=false)]
        public string RecordingInfo
        {
            get
            {
                return this._RecordingInfo;
            }
            set
            {
                if ((this._RecordingInfo != value))
                {
                    this.SendPropertyChanging();
                    this._RecordingInfo = value;
                    this.SendPropertyChanged("RecordingInfo");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataSource", DbType="NVarChar(1000) NULL", CanBeNull=false)]
        public string DataSource
        {
            get
            {
                return this._DataSource;
            }
            set
            {
                if ((this._DataSource != value))
                {
                    this.SendPropertyChanging();
                    this._DataSource = value;
                    this.SendPropertyChanged("DataSource");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordingType", DbType="TinyInt NOT NULL")]
        public System.Byte RecordingType
        {
            get
            {
                return this._RecordingType;
            }
            set
            {
                if ((this._RecordingType != value))
                {
                    this.SendPropertyChanging();
                    this._RecordingType = value;
                    this.SendPropertyChanged("RecordingType");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordingOutput", DbType="TinyInt NOT NULL")]
        public System.Byte RecordingOutput
        {
            get
            {
                return this._RecordingOutput;
            }
            set
            {
                if ((this._RecordingOutput != value))
                {
                    this.SendPropertyChanging();
                    this._RecordingOutput = value;
                    this.SendPropertyChanged("RecordingOutput");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SamplingFrequency", DbType="Int NOT NULL")]
        public int SamplingFrequency
        {
            get
            {
                return this._SamplingFrequency;
            }
            set
            {
                if ((this._SamplingFrequency != value))
                {
                    this.SendPropertyChanging();
                    this._SamplingFrequency = value;
                    this.SendPropertyChanged("SamplingFrequency");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Duration", DbType="Float NOT NULL")]
        public double Duration
        {
            get
            {
                return this._Duration;
            }
            set
            {
                if ((this._Duration != value))
                {
                    this.SendPropertyChanging();
                    this._Duration = value;
                    this.SendPropertyChanged("Duration");
                }
            }
        }
		
        /// <summary>
        /// No IsForeignKey here: the Jump rows hold RecordingId, so this side only manages the
        /// collection.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Recording_Jump", Storage="_Jumps", ThisKey="Id", OtherKey="RecordingId")]
        public EntitySet<Jump> Jumps
        {
            get
            {
                return this._Jumps;
            }
            set
            {
                // Assign replaces the contents of the existing set rather than the set object, so
                // the attach and detach callbacks stay wired.
                this._Jumps.Assign(value);
            }
        }
		
		/// <summary>
		/// One-to-one: the raw data row uses this recording's Id as its own key, and IsUnique makes
		/// the association a single reference.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Recording_RecordingRawData", Storage="_RecordingRawData", ThisKey="Id", OtherKey="RecordingId", IsUnique=true, IsForeignKey=false)]
		public RecordingRawData RecordingRawData
		{
			get
			{
				return this._RecordingRawData.Entity;
			}
			set
			{
				// Reading Entity may load a deferred reference before the comparison.
				RecordingRawData previousValue = this._RecordingRawData.Entity;
				if (((previousValue != value) 
							|| (this._RecordingRawData.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing this side first means the old raw row's setter, calling back
						// with null, finds nothing to change.
						this._RecordingRawData.Entity = null;
						previousValue.Recording = null;
					}
					this._RecordingRawData.Entity = value;
					if ((value != null))
					{
						// The raw row's Recording setter copies this Id into its RecordingId and
						// calls back here as a no-op, since the reference already holds value.
						value.Recording = this;
					}
					this.SendPropertyChanged("RecordingRawData");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_Recording", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true)]
		public Athlete Athlete
		{
			get
			{
				return this._Athlete.Entity;
			}
			set
			{
				Athlete previousValue = this._Athlete.Entity;
				// The second test lets the first assignment through even when it matches, so
				// assigning null to a never-loaded reference still marks it assigned.
				if (((previousValue != value) 
							|| (this._Athlete.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Athlete.Entity = null;
						// The recording leaves the old athlete's Recordings collection before it
						// joins the new one.
						previousValue.Recordings.Remove(this);
					}
					this._Athlete.Entity = value;
					if ((value != null))
					{
						value.Recordings.Add(this);
						// Copied after the collection add, so from then on AthleteId cannot be
						// written directly without throwing.
						this._AthleteId = value.Id;
					}
					else
					{
						// Without an athlete, the key falls back to the default Guid.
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
    /// <summary>
    /// Called by the Jumps set when a jump is added; it raises PropertyChanging on this recording
    /// and points the jump back here.
    /// </summary>
    private void attach_Jumps(Jump entity)
    {
      this.SendPropertyChanging();
      entity.Recording = this;
    }

    /// <summary>
    /// Called when a jump leaves the set; it raises PropertyChanging here and clears the jump's
    /// Recording.
    /// </summary>
    private void detach_Jumps(Jump entity)
    {
      this.SendPropertyChanging();
      entity.Recording = null;
    }
  }
}
