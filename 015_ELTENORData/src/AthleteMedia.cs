/*
 * Maps one row that links a media item to an athlete and carries a byte-sized kind code, keeping
 * the two key columns in step with the Media and Athlete references. Setting a reference copies
 * the referenced Id into the matching key and updates the other side, so links should be changed
 * through the reference properties; once a reference is loaded or assigned, writing its key
 * directly throws. Each real change raises PropertyChanging before the write and PropertyChanged
 * after it, which LINQ to SQL change tracking and any bound listeners rely on.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ELTENOR.Data
{
	/// <summary>
	/// With no Name given, LINQ to SQL maps this class to a table of the same name.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	internal class AthleteMedia : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every changing notification, so no new args object is made per write; its
		/// empty property name tells listeners only that something on the row is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _MediaId;
		
		private System.Guid _AthleteId;
		
		private System.Byte _AthleteMediaType;
		
		private EntityRef<Media> _Media;
		
		private EntityRef<Athlete> _Athlete;

    public AthleteMedia()
    {
			this._Media = default(EntityRef<Media>);
			this._Athlete = default(EntityRef<Athlete>);
		}

        /// <summary>
        /// The media key is both this row's primary key and the foreign key to Media, so at most
        /// one link row exists per media item.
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
                    // This guard keeps key and reference from disagreeing: after Media is set to
                    // an item whose Id is X, writing MediaId = Y throws, while writing X again is
                    // skipped by the inequality test above.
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
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AthleteMediaType", DbType="TinyInt NOT NULL")]
        public System.Byte AthleteMediaType
        {
            get
            {
                return this._AthleteMediaType;
            }
            set
            {
                if ((this._AthleteMediaType != value))
                {
                    this.SendPropertyChanging();
                    this._AthleteMediaType = value;
                    this.SendPropertyChanged("AthleteMediaType");
                }
            }
        }
		
		/// <summary>
		/// Repoints the link once the reference is in use: it clears the old media's
		/// back-reference, sets the new one and copies the new Id into the key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Media_AthleteMedia", Storage="_Media", ThisKey="MediaId", OtherKey="Id", IsForeignKey=true)]
		public Media Media
		{
			get
			{
				return this._Media.Entity;
			}
			set
			{
				// Reading Entity here loads a deferred reference first, so the old media is known
				// before it is detached.
				Media previousValue = this._Media.Entity;
				// The second test lets a first assignment go through even when it matches, so
				// assigning null to a never-loaded reference still marks it assigned.
				if (((previousValue != value) 
							|| (this._Media.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing this side before telling the old media stops the round trip:
						// its setter calls back here, finds null equal to null on an assigned
						// reference, and returns.
						this._Media.Entity = null;
						previousValue.AthleteMedia = null;
					}
					this._Media.Entity = value;
					if ((value != null))
					{
						// Media's setter calls back into this one, but the reference already holds
						// value, so that call does nothing.
						value.AthleteMedia = this;
						this._MediaId = value.Id;
					}
					else
					{
						// With no media, the key falls back to the default Guid.
						this._MediaId = default(System.Guid);
					}
					this.SendPropertyChanged("Media");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteMedia", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true)]
		public Athlete Athlete
		{
			get
			{
				return this._Athlete.Entity;
			}
			set
			{
				Athlete previousValue = this._Athlete.Entity;
				if (((previousValue != value) 
							|| (this._Athlete.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Athlete.Entity = null;
						// Athlete keeps a collection rather than a single reference, so the row
						// leaves the old athlete's AthleteMedias and joins the new one's.
						previousValue.AthleteMedias.Remove(this);
					}
					this._Athlete.Entity = value;
					if ((value != null))
					{
						value.AthleteMedias.Add(this);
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
		
		/// <summary>
		/// Raised before a field changes, so change tracking can record the original values.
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
