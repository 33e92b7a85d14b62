/*
 * Maps trial raw data, trial results, protocols, protocol jumps and their attribute links to
 * classes for LINQ to SQL. ColumnAttribute binds each property to a column, and
 * AssociationAttribute binds each relation. Each entity raises PropertyChanging before a real
 * value change and PropertyChanged after it, which is what a DataContext listens to when tracking
 * edits. Parent and child links are kept in step from both sides: a child's reference setter moves
 * itself between the parents' EntitySets, and the parents' attach and detach callbacks set the
 * child's reference. A foreign-key column can be set directly only while its reference is neither
 * loaded nor assigned; after that the key follows the reference.
 */
namespace ELTENOR.Data
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// TableAttribute has no Name, so the table name is taken from the class name. TrialId is both
	/// the primary key and the key that points at the Trial, so each Trial can have at most one
	/// raw-data row.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	internal class TrialRawData : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One instance is shared by every PropertyChanging raise in this class. Its empty property
		/// name tells listeners only that something is about to change, and no new args object is
		/// allocated per call.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _TrialId;
		
		private System.Data.Linq.Binary _RawData;
		
		/// <summary>
		/// Left at its default, the reference is neither loaded nor assigned. The TrialId setter
		/// checks that state before it lets the key be written directly.
		/// </summary>
		private EntityRef<Trial> _Trial;

		public TrialRawData()
		{
			this._Trial = default(EntityRef<Trial>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TrialId", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid TrialId
		{
			get
			{
				return this._TrialId;
			}
			set
			{
				if ((this._TrialId != value))
				{
					// Once the Trial reference is loaded or assigned, the key is owned by the
					// reference. Writing only the Guid would let the two disagree, so the setter
					// throws; assign Trial instead.
					if (this._Trial.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// PropertyChanging is raised before the field is overwritten so a change
					// tracker can still read the old value.
					this.SendPropertyChanging();
					this._TrialId = value;
					this.SendPropertyChanged("TrialId");
				}
			}
		}

		/// <summary>
		/// UpdateCheck.Never keeps this image column out of the optimistic-concurrency comparison
		/// made on updates and deletes.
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
		
		/// <summary>
		/// ThisKey TrialId is matched to Trial.Id, and IsForeignKey marks this side as the one
		/// holding the key. There is no DeleteOnNull here, so setting Trial to null does not by
		/// itself schedule this row for deletion.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Trial_TrialRawData", Storage="_Trial", ThisKey="TrialId", OtherKey="Id", IsForeignKey=true)]
		public Trial Trial
		{
			get
			{
				return this._Trial.Entity;
			}
			set
			{
				Trial previousValue = this._Trial.Entity;
				// The body runs when the new Trial differs or when the reference has never been
				// loaded or assigned. For example, assigning null to a fresh object still runs it:
				// the key becomes Guid.Empty and the reference counts as assigned.
				if (((previousValue != value) 
							|| (this._Trial.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// This object's reference is cleared before the old Trial is touched. If
						// the Trial side calls back here with null, the nested call then finds
						// previous and new both null and stops.
						this._Trial.Entity = null;
						previousValue.TrialRawData = null;
					}
					this._Trial.Entity = value;
					if ((value != null))
					{
						// The Trial side holds a single reference rather than a collection, which
						// is the one-to-one counterpart of the collection Add in TrialResult.
						value.TrialRawData = this;
						// The key is copied from Trial.Id at the moment of assignment.
						this._TrialId = value.Id;
					}
					else
					{
						// The column is NOT NULL, so a row with no Trial keeps Guid.Empty as its
						// key.
						this._TrialId = default(System.Guid);
					}
					this.SendPropertyChanged("Trial");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Nothing is raised when there are no subscribers. It is virtual so a subclass can add to
		/// it.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Unlike PropertyChanging, this builds new args on each call so the property name is
		/// passed along.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Many result rows can point at one Trial through TrialId. NameId is a plain Guid column with
	/// no association in this class.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="TrialResults")]
	internal class TrialResult : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _TrialId;
		
		private System.Guid _NameId;
		
		private double _Time;
		
		/// <summary>
		/// Value and Repeat map nullable columns. Nullable != treats null and null as equal, so
		/// null to null raises nothing, while null to 0 raises both events.
		/// </summary>
		private System.Nullable<double> _Value;
		
		private System.Nullable<int> _Repeat;
		
		private EntityRef<Trial> _Trial;

		public TrialResult()
		{
			this._Trial = default(EntityRef<Trial>);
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TrialId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid TrialId
		{
			get
			{
				return this._TrialId;
			}
			set
			{
				if ((this._TrialId != value))
				{
					if (this._Trial.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TrialId = value;
					this.SendPropertyChanged("TrialId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NameId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid NameId
		{
			get
			{
				return this._NameId;
			}
			set
			{
				if ((this._NameId != value))
				{
					this.SendPropertyChanging();
					this._NameId = value;
					this.SendPropertyChanged("NameId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Time", DbType="Float NOT NULL")]
		public double Time
		{
			get
			{
				return this._Time;
			}
			set
			{
				// For doubles, NaN != NaN is true, so assigning NaN over NaN still raises both
				// events.
				if ((this._Time != value))
				{
					this.SendPropertyChanging();
					this._Time = value;
					this.SendPropertyChanged("Time");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="Float")]
		public System.Nullable<double> Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Repeat", DbType="Int")]
		public System.Nullable<int> Repeat
		{
			get
			{
				return this._Repeat;
			}
			set
			{
				if ((this._Repeat != value))
				{
					this.SendPropertyChanging();
					this._Repeat = value;
					this.SendPropertyChanged("Repeat");
				}
			}
		}
		
		/// <summary>
		/// This is the many-to-one reference side of Trial.TrialResults.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Trial_TrialResult", Storage="_Trial", ThisKey="TrialId", OtherKey="Id", IsForeignKey=true)]
		public Trial Trial
		{
			get
			{
				return this._Trial.Entity;
			}
			set
			{
				Trial previousValue = this._Trial.Entity;
				if (((previousValue != value) 
							|| (this._Trial.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove, so any callback from the old
						// Trial's collection that sets Trial to null re-enters with nothing left
						// to undo.
						this._Trial.Entity = null;
						previousValue.TrialResults.Remove(this);
					}
					this._Trial.Entity = value;
					if ((value != null))
					{
						// Entity already holds the new Trial here, so a callback that sets Trial
						// back to this Trial finds an equal, assigned value and stops.
						value.TrialResults.Add(this);
						this._TrialId = value.Id;
					}
					else
					{
						this._TrialId = default(System.Guid);
					}
					this.SendPropertyChanged("Trial");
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

	/// <summary>
	/// Parent of protocol attributes, protocol jumps and athlete protocols, each held in its own
	/// EntitySet keyed by ProtocolId on the child.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Protocols")]
	internal class Protocol : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private string _Name;
		
		private string _Comments;
		
		private EntitySet<ProtocolAttribute> _ProtocolAttributes;
		
		private EntitySet<ProtocolJump> _ProtocolJumps;
		
		private EntitySet<AthleteProtocol> _AthleteProtocols;

		public Protocol()
		{
			// Each EntitySet is given attach and detach callbacks that it runs when an item is
			// added or removed. They set or clear the child's Protocol reference, forming the
			// parent half of the two-sided link.
			this._ProtocolAttributes = new EntitySet<ProtocolAttribute>(new Action<ProtocolAttribute>(this.attach_ProtocolAttributes), new Action<ProtocolAttribute>(this.detach_ProtocolAttributes));
			this._ProtocolJumps = new EntitySet<ProtocolJump>(new Action<ProtocolJump>(this.attach_ProtocolJumps), new Action<ProtocolJump>(this.detach_ProtocolJumps));
			this._AthleteProtocols = new EntitySet<AthleteProtocol>(new Action<AthleteProtocol>(this.attach_AthleteProtocols), new Action<AthleteProtocol>(this.detach_AthleteProtocols));
		}
		
		/// <summary>
		/// Children copy this Id when they are attached, as in ProtocolJump.Protocol, so a later
		/// change here is not pushed into keys they already hold.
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
		
		/// <summary>
		/// Nothing here checks the 300-character limit or rejects null; CanBeNull=false only
		/// records the rule in the mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comments", DbType="NVarChar(4000)")]
		public string Comments
		{
			get
			{
				return this._Comments;
			}
			set
			{
				if ((this._Comments != value))
				{
					this.SendPropertyChanging();
					this._Comments = value;
					this.SendPropertyChanged("Comments");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_ProtocolAttribute", Storage="_ProtocolAttributes", ThisKey="Id", OtherKey="ProtocolId")]
		public EntitySet<ProtocolAttribute> ProtocolAttributes
		{
			get
			{
				return this._ProtocolAttributes;
			}
			set
			{
				// Assign changes the contents in place instead of swapping the EntitySet object,
				// so the callbacks wired in the constructor stay in effect.
				this._ProtocolAttributes.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_ProtocolJump", Storage="_ProtocolJumps", ThisKey="Id", OtherKey="ProtocolId")]
		public EntitySet<ProtocolJump> ProtocolJumps
		{
			get
			{
				return this._ProtocolJumps;
			}
			set
			{
				this._ProtocolJumps.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_AthleteProtocol", Storage="_AthleteProtocols", ThisKey="Id", OtherKey="ProtocolId")]
		public EntitySet<AthleteProtocol> AthleteProtocols
		{
			get
			{
				return this._AthleteProtocols;
			}
			set
			{
				this._AthleteProtocols.Assign(value);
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
		/// PropertyChanging is raised on this Protocol first, then the child is pointed at it. The
		/// child's setter then adds itself to this set, so the collection and the reference agree
		/// whichever side changed first.
		/// </summary>
		private void attach_ProtocolAttributes(ProtocolAttribute entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = this;
		}
		
		/// <summary>
		/// The child association has DeleteOnNull=true, so an attribute removed from a Protocol is
		/// scheduled for deletion on submit rather than being kept with Guid.Empty as its key.
		/// </summary>
		private void detach_ProtocolAttributes(ProtocolAttribute entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = null;
		}
		
		private void attach_ProtocolJumps(ProtocolJump entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = this;
		}
		
		private void detach_ProtocolJumps(ProtocolJump entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = null;
		}
		
		/// <summary>
		/// The same pattern applies here, setting the Protocol reference of the AthleteProtocol
		/// being added.
		/// </summary>
		private void attach_AthleteProtocols(AthleteProtocol entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = this;
		}
		
		private void detach_AthleteProtocols(AthleteProtocol entity)
		{
			this.SendPropertyChanging();
			entity.Protocol = null;
		}
	}

	/// <summary>
	/// Links a ProtocolJump to an attribute value by Guid. Only the jump side is an association;
	/// AttributeValueId is a plain column that can be set at any time.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="ProtocolJumpAttributes")]
	internal class ProtocolJumpAttribute : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _ProtocolJumpId;
		
		private System.Guid _AttributeValueId;
		
		private EntityRef<ProtocolJump> _ProtocolJump;

		public ProtocolJumpAttribute()
		{
			this._ProtocolJump = default(EntityRef<ProtocolJump>);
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProtocolJumpId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid ProtocolJumpId
		{
			get
			{
				return this._ProtocolJumpId;
			}
			set
			{
				if ((this._ProtocolJumpId != value))
				{
					if (this._ProtocolJump.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProtocolJumpId = value;
					this.SendPropertyChanged("ProtocolJumpId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttributeValueId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid AttributeValueId
		{
			get
			{
				return this._AttributeValueId;
			}
			set
			{
				if ((this._AttributeValueId != value))
				{
					this.SendPropertyChanging();
					this._AttributeValueId = value;
					this.SendPropertyChanged("AttributeValueId");
				}
			}
		}
		
		/// <summary>
		/// With DeleteOnNull, setting ProtocolJump to null schedules this row for deletion on
		/// submit. The CASCADE DeleteRule describes the rule on the database side.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProtocolJump_ProtocolJumpAttribute", Storage="_ProtocolJump", ThisKey="ProtocolJumpId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public ProtocolJump ProtocolJump
		{
			get
			{
				return this._ProtocolJump.Entity;
			}
			set
			{
				ProtocolJump previousValue = this._ProtocolJump.Entity;
				if (((previousValue != value) 
							|| (this._ProtocolJump.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ProtocolJump.Entity = null;
						previousValue.ProtocolJumpAttributes.Remove(this);
					}
					this._ProtocolJump.Entity = value;
					if ((value != null))
					{
						value.ProtocolJumpAttributes.Add(this);
						this._ProtocolJumpId = value.Id;
					}
					else
					{
						this._ProtocolJumpId = default(System.Guid);
					}
					this.SendPropertyChanged("ProtocolJump");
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

	/// <summary>
	/// Join row between a Protocol and an AttributeValue. Both references use DeleteOnNull, so
	/// clearing either one schedules the row for deletion.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="ProtocolAttributes")]
	internal class ProtocolAttribute : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _ProtocolId;
		
		private System.Guid _AttributeValueId;
		
		private EntityRef<AttributeValue> _AttributeValue;
		
		private EntityRef<Protocol> _Protocol;

		public ProtocolAttribute()
		{
			this._AttributeValue = default(EntityRef<AttributeValue>);
			this._Protocol = default(EntityRef<Protocol>);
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProtocolId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid ProtocolId
		{
			get
			{
				return this._ProtocolId;
			}
			set
			{
				if ((this._ProtocolId != value))
				{
					if (this._Protocol.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProtocolId = value;
					this.SendPropertyChanged("ProtocolId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttributeValueId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid AttributeValueId
		{
			get
			{
				return this._AttributeValueId;
			}
			set
			{
				if ((this._AttributeValueId != value))
				{
					// The same guard as ProtocolId applies here: once AttributeValue is loaded or
					// assigned, the key can only change through it.
					if (this._AttributeValue.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._AttributeValueId = value;
					this.SendPropertyChanged("AttributeValueId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeValue_ProtocolAttribute", Storage="_AttributeValue", ThisKey="AttributeValueId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public AttributeValue AttributeValue
		{
			get
			{
				return this._AttributeValue.Entity;
			}
			set
			{
				// This setter swaps the reference and copies the key into _AttributeValueId, but
				// touches no collection on the attribute-value side, unlike the Protocol setter
				// below.
				if ((this._AttributeValue.Entity != value))
				{
					// Only the entities are compared here. On a fresh object, assigning null
					// changes nothing, so a directly set AttributeValueId is kept.
					this.SendPropertyChanging();
					this._AttributeValue.Entity = value;
					if ((value != null))
					{
						this._AttributeValueId = value.Id;
					}
					else
					{
						this._AttributeValueId = default(System.Guid);
					}
					this.SendPropertyChanged("AttributeValue");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_ProtocolAttribute", Storage="_Protocol", ThisKey="ProtocolId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Protocol Protocol
		{
			get
			{
				return this._Protocol.Entity;
			}
			set
			{
				Protocol previousValue = this._Protocol.Entity;
				if (((previousValue != value) 
							|| (this._Protocol.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Protocol.Entity = null;
						// Remove runs detach_ProtocolAttributes on the old Protocol, which sets
						// this.Protocol to null and re-enters this setter. Because Entity was
						// cleared just above, that nested call sees null to null on an assigned
						// reference and returns.
						previousValue.ProtocolAttributes.Remove(this);
					}
					this._Protocol.Entity = value;
					if ((value != null))
					{
						// Add runs attach_ProtocolAttributes, which assigns this.Protocol = value
						// again. Entity already equals value, so the nested call does nothing;
						// that is why Entity is set before Add.
						value.ProtocolAttributes.Add(this);
						this._ProtocolId = value.Id;
					}
					else
					{
						this._ProtocolId = default(System.Guid);
					}
					this.SendPropertyChanged("Protocol");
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

	/// <summary>
	/// Is both a child of Protocol and the parent of its Jumps and ProtocolJumpAttributes.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="ProtocolJumps")]
	internal class ProtocolJump : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _ProtocolId;
		
		/// <summary>
		/// Nothing in this class enforces a range for JumpOrder or its uniqueness within a
		/// protocol.
		/// </summary>
		private int _JumpOrder;
		
		/// <summary>
		/// The column holds at most 10 characters, but no length check is done here.
		/// </summary>
		private string _JumpType;
		
		private string _Comments;
		
		private EntitySet<Jump> _Jumps;
		
		private EntitySet<ProtocolJumpAttribute> _ProtocolJumpAttributes;
		
		private EntityRef<Protocol> _Protocol;

		public ProtocolJump()
		{
			// As in Protocol, the callbacks keep each child's ProtocolJump reference in step with
			// these sets.
			this._Jumps = new EntitySet<Jump>(new Action<Jump>(this.attach_Jumps), new Action<Jump>(this.detach_Jumps));
			this._ProtocolJumpAttributes = new EntitySet<ProtocolJumpAttribute>(new Action<ProtocolJumpAttribute>(this.attach_ProtocolJumpAttributes), new Action<ProtocolJumpAttribute>(this.detach_ProtocolJumpAttributes));
			this._Protocol = default(EntityRef<Protocol>);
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProtocolId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid ProtocolId
		{
			get
			{
				return this._ProtocolId;
			}
			set
			{
				if ((this._ProtocolId != value))
				{
					if (this._Protocol.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProtocolId = value;
					this.SendPropertyChanged("ProtocolId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JumpOrder", DbType="Int NOT NULL")]
		public int JumpOrder
		{
			get
			{
				return this._JumpOrder;
			}
			set
			{
				if ((this._JumpOrder != value))
				{
					this.SendPropertyChanging();
					this._JumpOrder = value;
					this.SendPropertyChanged("JumpOrder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JumpType", DbType="NVarChar(10) NOT NULL", CanBeNull=false)]
		public string JumpType
		{
			get
			{
				return this._JumpType;
			}
			set
			{
				if ((this._JumpType != value))
				{
					this.SendPropertyChanging();
					this._JumpType = value;
					this.SendPropertyChanged("JumpType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comments", DbType="NVarChar(4000)")]
		public string Comments
		{
			get
			{
				return this._Comments;
			}
			set
			{
				if ((this._Comments != value))
				{
					this.SendPropertyChanging();
					this._Comments = value;
					this.SendPropertyChanged("Comments");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProtocolJump_Jump", Storage="_Jumps", ThisKey="Id", OtherKey="ProtocolJumpId")]
		public EntitySet<Jump> Jumps
		{
			get
			{
				return this._Jumps;
			}
			set
			{
				// Assign keeps the same EntitySet, so the attach and detach callbacks still run
				// for the items that change.
				this._Jumps.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProtocolJump_ProtocolJumpAttribute", Storage="_ProtocolJumpAttributes", ThisKey="Id", OtherKey="ProtocolJumpId")]
		public EntitySet<ProtocolJumpAttribute> ProtocolJumpAttributes
		{
			get
			{
				return this._ProtocolJumpAttributes;
			}
			set
			{
				this._ProtocolJumpAttributes.Assign(value);
			}
		}
		
		/// <summary>
		/// DeleteOnNull means that detaching a jump from its Protocol schedules the jump for
		/// deletion on submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_ProtocolJump", Storage="_Protocol", ThisKey="ProtocolId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Protocol Protocol
		{
			get
			{
				return this._Protocol.Entity;
			}
			set
			{
				Protocol previousValue = this._Protocol.Entity;
				if (((previousValue != value) 
							|| (this._Protocol.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// This is the same clear-before-remove order as
						// ProtocolAttribute.Protocol: detach_ProtocolJumps re-enters with null and
						// stops at once.
						this._Protocol.Entity = null;
						previousValue.ProtocolJumps.Remove(this);
					}
					this._Protocol.Entity = value;
					if ((value != null))
					{
						value.ProtocolJumps.Add(this);
						this._ProtocolId = value.Id;
					}
					else
					{
						this._ProtocolId = default(System.Guid);
					}
					this.SendPropertyChanged("Protocol");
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
		/// Points the added Jump's ProtocolJump reference at this object after raising this
		/// object's PropertyChanging.
		/// </summary>
		private void attach_Jumps(Jump entity)
		{
			this.SendPropertyChanging();
			entity.ProtocolJump = this;
		}
		
		private void detach_Jumps(Jump entity)
		{
			this.SendPropertyChanging();
			entity.ProtocolJump = null;
		}
		
		private void attach_ProtocolJumpAttributes(ProtocolJumpAttribute entity)
		{
			this.SendPropertyChanging();
			entity.ProtocolJump = this;
		}
		
		/// <summary>
		/// ProtocolJumpAttribute.ProtocolJump has DeleteOnNull=true, so an attribute removed from
		/// this set is scheduled for deletion on submit.
		/// </summary>
		private void detach_ProtocolJumpAttributes(ProtocolJumpAttribute entity)
		{
			this.SendPropertyChanging();
			entity.ProtocolJump = null;
		}
	}
}
