/*
 * Maps one row that attaches a media item to a jump, with a byte-sized kind code and a start time.
 * MediaId is both primary key and foreign key to Media, so each media item has at most one such
 * row, and TestId is the foreign key used for Jump. The Media and Jump setters copy the referenced
 * Id into the key and update the other side, Media through its single TestMedia reference and Jump
 * through its TestMedias collection. After a reference is loaded or assigned, writing its key
 * directly throws.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ELTENOR.Data
{
	[global::System.Data.Linq.Mapping.TableAttribute()]
	internal class TestMedia : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every changing notification; its empty property name names no particular
		/// member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _MediaId;
		
		private System.Guid _TestId;
		
		private System.Byte _TestMediaType;
		
		private double _StartTime;
		
		private EntityRef<Media> _Media;
		
		private EntityRef<Jump> _Jump;

    public TestMedia()
    {
			this._Media = default(EntityRef<Media>);
			this._Jump = default(EntityRef<Jump>);
		}

        /// <summary>
        /// Shares the media item's Id as its own primary key, which is what limits each media item
        /// to one row.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MediaId", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
        public System.Guid MediaId
        {
            get
            {
                return this._MediaId;
            }
            set
            {
                if ((this._MediaId != value))
                {
                    // With Media set to an item whose Id is X, writing MediaId = Y throws, while
                    // writing X again is skipped by the inequality test.
                    if (this._Media.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._MediaId = value;
                    this.SendPropertyChanged("MediaId");
                }
            }
        }
		
        /// <summary>
        /// Foreign key matched against Jump's Id by the association below.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestId", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid TestId
        {
            get
            {
                return this._TestId;
            }
            set
            {
                if ((this._TestId != value))
                {
                    // Once Jump is loaded or assigned, only the Jump property may change this key.
                    if (this._Jump.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TestId = value;
                    this.SendPropertyChanged("TestId");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TestMediaType", DbType="TinyInt NOT NULL")]
        public System.Byte TestMediaType
        {
            get
            {
                return this._TestMediaType;
            }
            set
            {
                if ((this._TestMediaType != value))
                {
                    this.SendPropertyChanging();
                    this._TestMediaType = value;
                    this.SendPropertyChanged("TestMediaType");
                }
            }
        }
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartTime", DbType="Float NOT NULL")]
        public double StartTime
        {
            get
            {
                return this._StartTime;
            }
            set
            {
                // The test is exact for doubles: 1.5 to 1.5 raises nothing, while 1.5 to 1.50001
                // raises both events.
                if ((this._StartTime != value))
                {
                    this.SendPropertyChanging();
                    this._StartTime = value;
                    this.SendPropertyChanged("StartTime");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Media_TestMedia", Storage="_Media", ThisKey="MediaId", OtherKey="Id", IsForeignKey=true)]
		public Media Media
		{
			get
			{
				return this._Media.Entity;
			}
			set
			{
				// Reading Entity may load a deferred reference before the comparison.
				Media previousValue = this._Media.Entity;
				// The second test lets a first assignment through even when it matches, so the
				// reference is marked assigned.
				if (((previousValue != value) 
							|| (this._Media.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing this side first lets the old media's TestMedia setter, when it
						// calls back with null, see no change and stop.
						this._Media.Entity = null;
						previousValue.TestMedia = null;
					}
					this._Media.Entity = value;
					if ((value != null))
					{
						// Media's setter calls back here; since the reference already holds value,
						// that call does nothing, and the key is copied afterwards.
						value.TestMedia = this;
						this._MediaId = value.Id;
					}
					else
					{
						this._MediaId = default(System.Guid);
					}
					this.SendPropertyChanged("Media");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Jump_TestMedia", Storage="_Jump", ThisKey="TestId", OtherKey="Id", IsForeignKey=true)]
		public Jump Jump
		{
			get
			{
				return this._Jump.Entity;
			}
			set
			{
				Jump previousValue = this._Jump.Entity;
				if (((previousValue != value) 
							|| (this._Jump.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Jump.Entity = null;
						// Jump holds a collection, so this row leaves the old jump's TestMedias
						// and joins the new one's.
						previousValue.TestMedias.Remove(this);
					}
					this._Jump.Entity = value;
					if ((value != null))
					{
						value.TestMedias.Add(this);
						this._TestId = value.Id;
					}
					else
					{
						// With no jump, the key returns to the default Guid.
						this._TestId = default(System.Guid);
					}
					this.SendPropertyChanged("Jump");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a field write, so change tracking can record the original values.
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
	}
}
