/*
 * Maps the raw binary payload of one recording, keyed by that recording's own Id, so each
 * recording has at most one such row. Setting the Recording reference copies the recording's Id
 * into RecordingId and registers this row as its RecordingRawData; once the reference is loaded or
 * assigned, writing RecordingId directly throws.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ELTENOR.Data
{
	[global::System.Data.Linq.Mapping.TableAttribute()]
	internal class RecordingRawData : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every changing notification, so no new args object is made per write.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _RecordingId;
		
		private System.Data.Linq.Binary _RawData;
		
		private EntityRef<Recording> _Recording;

    public RecordingRawData()
    {
      this._Recording = default(EntityRef<Recording>);
    }

        /// <summary>
        /// This is both primary key and foreign key, so changing the Recording reference also
        /// changes this row's identity.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordingId", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
        public System.Guid RecordingId
        {
            get
            {
                return this._RecordingId;
            }
            set
            {
                if ((this._RecordingId != value))
                {
                    // With a Recording set whose Id is X, writing RecordingId = Y throws, while
                    // writing X again is skipped by the test above.
                    if (this._Recording.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._RecordingId = value;
                    this.SendPropertyChanged("RecordingId");
                }
            }
        }
		
        /// <summary>
        /// UpdateCheck.Never keeps this large binary out of the optimistic concurrency check on
        /// update.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RawData", DbType="Image", UpdateCheck=UpdateCheck.Never)]
        public System.Data.Linq.Binary RawData
        {
            get
            {
                return this._RawData;
            }
            set
            {
                if ((this._RawData != value))
                {
                    this.SendPropertyChanging();
                    this._RawData = value;
                    this.SendPropertyChanged("RawData");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Recording_RecordingRawData", Storage="_Recording", ThisKey="RecordingId", OtherKey="Id", IsForeignKey=true)]
		public Recording Recording
		{
			get
			{
				return this._Recording.Entity;
			}
			set
			{
				// Reading Entity may load the deferred reference before the comparison.
				Recording previousValue = this._Recording.Entity;
				if (((previousValue != value) 
							|| (this._Recording.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing this side before the old recording's setter calls back ends the
						// exchange, since that callback sees null on an assigned reference.
						this._Recording.Entity = null;
						previousValue.RecordingRawData = null;
					}
					this._Recording.Entity = value;
					if ((value != null))
					{
						value.RecordingRawData = this;
						// Copied after the back-reference is set; Recording's setter returns here
						// as a no-op because the reference already holds value.
						this._RecordingId = value.Id;
					}
					else
					{
						// Without a recording, the key returns to the default Guid.
						this._RecordingId = default(System.Guid);
					}
					this.SendPropertyChanged("Recording");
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
  }
}
