/*
 * Maps a stored media item: its content type, hash, length, binary content, picture size,
 * duration, frame rate, file name and notes, plus optional one-to-one links to an AthleteMedia row
 * and a TestMedia row. Media holds no foreign key itself; each link row carries MediaId, so the
 * two reference setters here only move object references and leave key fields to the other side.
 * Each reference setter detaches the previous partner and attaches the new one by calling the
 * partner's Media setter, which copies this item's Id into that row's key. Every scalar setter
 * compares first and raises PropertyChanging and PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ELTENOR.Data
{
	/// <summary>
	/// Without a Name, the mapped table takes the class name.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	internal class Media : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every changing notification on
		/// this type.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private string _ContentType;
		
		private string _ContentHash;
		
		private System.Int64 _ContentLength;
		
		private System.Data.Linq.Binary _Content;
		
		private int _Width;
		
		private int _Height;
		
		private double _Duration;
		
		private int _FrameRate;
		
		private string _FileName;
		
		private string _Notes;
		
		/// <summary>
		/// Holds at most one linked row; IsUnique on the association below makes this a single
		/// reference rather than a set.
		/// </summary>
		private EntityRef<AthleteMedia> _AthleteMedia;
		
		private EntityRef<TestMedia> _TestMedia;

    public Media()
    {
			this._AthleteMedia = default(EntityRef<AthleteMedia>);
			this._TestMedia = default(EntityRef<TestMedia>);
		}

        /// <summary>
        /// Both link rows copy this value into their MediaId when they are attached; this setter
        /// updates only this field.
        /// </summary>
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
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContentType", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
        public string ContentType
        {
            get
            {
                return this._ContentType;
            }
            set
            {
                // C# string inequality compares contents, so assigning an equal string raises no
                // notifications.
                if ((this._ContentType != value))
                {
                    this.SendPropertyChanging();
                    this._ContentType = value;
                    this.SendPropertyChanged("ContentType");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContentHash", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
        public string ContentHash
        {
            get
            {
                return this._ContentHash;
            }
            set
            {
                if ((this._ContentHash != value))
                {
                    this.SendPropertyChanging();
                    this._ContentHash = value;
                    this.SendPropertyChanged("ContentHash");
                }
            }
        }
		
        /// <summary>
        /// Set independently of Content; nothing in this class derives it from the stored bytes.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContentLength", DbType="BigInt NOT NULL")]
        public System.Int64 ContentLength
        {
            get
            {
                return this._ContentLength;
            }
            set
            {
                if ((this._ContentLength != value))
                {
                    this.SendPropertyChanging();
                    this._ContentLength = value;
                    this.SendPropertyChanged("ContentLength");
                }
            }
        }
		
        /// <summary>
        /// UpdateCheck.Never leaves this large column out of the optimistic concurrency comparison
        /// when the row is updated.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Content", DbType="Image", UpdateCheck=UpdateCheck.Never)]
        public System.Data.Linq.Binary Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                // Binary compares contents under !=, so reassigning identical bytes raises
                // nothing.
                if ((this._Content != value))
                {
                    this.SendPropertyChanging();
                    this._Content = value;
                    this.SendPropertyChanged("Content");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Width", DbType="Int NOT NULL")]
        public int Width
        {
            get
            {
                return this._Width;
            }
            set
            {
                if ((this._Width != value))
                {
                    this.SendPropertyChanging();
                    this._Width = value;
                    this.SendPropertyChanged("Width");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Height", DbType="Int NOT NULL")]
        public int Height
        {
            get
            {
                return this._Height;
            }
            set
            {
                if ((this._Height != value))
                {
                    this.SendPropertyChanging();
                    this._Height = value;
                    this.SendPropertyChanged("Height");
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
                // The test is exact for doubles: 2.0 to 2.0 raises nothing, while 2.0 to 2.0000001
                // raises both events.
                if ((this._Duration != value))
                {
                    this.SendPropertyChanging();
                    this._Duration = value;
                    this.SendPropertyChanged("Duration");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FrameRate", DbType="Int NOT NULL")]
        public int FrameRate
        {
            get
            {
                return this._FrameRate;
            }
            set
            {
                if ((this._FrameRate != value))
                {
                    this.SendPropertyChanging();
                    this._FrameRate = value;
                    this.SendPropertyChanged("FrameRate");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileName", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
        public string FileName
        {
            get
            {
                return this._FileName;
            }
            set
            {
                if ((this._FileName != value))
                {
                    this.SendPropertyChanging();
                    this._FileName = value;
                    this.SendPropertyChanged("FileName");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NVarChar(1000) NOT NULL", CanBeNull=false)]
        public string Notes
        {
            get
            {
                return this._Notes;
            }
            set
            {
                if ((this._Notes != value))
                {
                    this.SendPropertyChanging();
                    this._Notes = value;
                    this.SendPropertyChanged("Notes");
                }
            }
        }
		
		/// <summary>
		/// Media is the parent side here: ThisKey is its own Id and the link row holds the foreign
		/// key, so this setter never writes a key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Media_AthleteMedia", Storage="_AthleteMedia", ThisKey="Id", OtherKey="MediaId", IsUnique=true, IsForeignKey=false)]
		public AthleteMedia AthleteMedia
		{
			get
			{
				return this._AthleteMedia.Entity;
			}
			set
			{
				// Reading Entity may trigger a deferred load before the comparison.
				AthleteMedia previousValue = this._AthleteMedia.Entity;
				if (((previousValue != value) 
							|| (this._AthleteMedia.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing this side first means that when the old row's Media setter
						// calls back with null, it finds the reference already null and assigned
						// and stops.
						this._AthleteMedia.Entity = null;
						previousValue.Media = null;
					}
					this._AthleteMedia.Entity = value;
					if ((value != null))
					{
						// The row's Media setter copies this Id into its MediaId and calls back
						// here, where the reference already equals value, so nothing repeats.
						value.Media = this;
					}
					this.SendPropertyChanged("AthleteMedia");
				}
			}
		}
		
		/// <summary>
		/// Same shape as AthleteMedia above: one optional TestMedia row whose MediaId points at
		/// this Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Media_TestMedia", Storage="_TestMedia", ThisKey="Id", OtherKey="MediaId", IsUnique=true, IsForeignKey=false)]
		public TestMedia TestMedia
		{
			get
			{
				return this._TestMedia.Entity;
			}
			set
			{
				TestMedia previousValue = this._TestMedia.Entity;
				if (((previousValue != value) 
							|| (this._TestMedia.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TestMedia.Entity = null;
						// Setting the old row's Media to null also resets that row's MediaId to
						// the default Guid.
						previousValue.Media = null;
					}
					this._TestMedia.Entity = value;
					if ((value != null))
					{
						// The TestMedia setter copies this Id into the row's MediaId before the
						// change event here is raised.
						value.Media = this;
					}
					this.SendPropertyChanged("TestMedia");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before each field write, so change tracking sees the old value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new args object carries the property name, so listeners can tell which member changed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
