/*
 * Defines LINQ to SQL entity classes, each mapped by attributes to a database table, with every
 * mapped column held in a private field and exposed through a property. Each setter follows the
 * same steps: it skips equal values, raises PropertyChanging, writes the field, then raises
 * PropertyChanged with the property name, so a listener such as LINQ to SQL's change tracker sees
 * each real edit before and after it happens. AthleteProtocol is the only class here with
 * associations: it holds a parent Athlete and a parent Protocol through EntityRef fields and a
 * child Jump collection through an EntitySet. Its setters keep the foreign key fields, the parent
 * references and the parents' AthleteProtocols collections in step with each other. DataStatus,
 * Activation, DataUpdate and KeyValue are flat rows whose properties only store values and raise
 * notifications.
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
	/// Row of the AthleteProtocols table linking one Athlete to one Protocol by their Guid keys;
	/// its Id is the key that Jump rows point back to through AthleteProtocolId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="AthleteProtocols")]
	internal class AthleteProtocol : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name, reused for every PropertyChanging
		/// event, so this class never reports which property is about to change, only that one is.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _AthleteId;
		
		private System.Guid _ProtocolId;
		
		private System.DateTime _ProtocolDate;
		
		private string _Comments;
		
		private byte _Status;

		/// <summary>
		/// Child Jump rows; the set calls attach_Jumps and detach_Jumps whenever an item is added
		/// or removed.
		/// </summary>
		private EntitySet<Jump> _Jumps;

		/// <summary>
		/// Holds the loaded or assigned parent Athlete; the _AthleteId field holds the key value,
		/// and the Athlete setter keeps the two equal.
		/// </summary>
		private EntityRef<Athlete> _Athlete;
		
		private EntityRef<Protocol> _Protocol;

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		public AthleteProtocol()
		{
			// Wiring the callbacks here means that adding a Jump to Jumps also points that Jump
			// back at this row, without any separate step by the caller.
			this._Jumps = new EntitySet<Jump>(new Action<Jump>(this.attach_Jumps), new Action<Jump>(this.detach_Jumps));
			// A default EntityRef reports HasLoadedOrAssignedValue as false until Athlete is set
			// or loaded, and the AthleteId setter relies on that flag.
			this._Athlete = default(EntityRef<Athlete>);
			this._Protocol = default(EntityRef<Protocol>);
		}

		/// <summary>
		/// Not marked as database generated, so whatever Guid sits in _Id when the row is inserted
		/// is the key; a new instance starts with Guid.Empty.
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
				// Assigning the value already held raises no events, so the row is not reported as
				// changed.
				if ((this._Id != value))
				{
					// Changing is raised before the write so a listener can still read the old
					// value.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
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
					// Once a parent Athlete has been loaded or assigned, the key can only change
					// through the Athlete property; writing a different AthleteId directly throws,
					// while writing the same value passes the outer check and does nothing.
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
					// Same rule as AthleteId: after Protocol is loaded or assigned, a different
					// ProtocolId throws ForeignKeyReferenceAlreadyHasValueException.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProtocolDate", DbType="DateTime NOT NULL")]
		public System.DateTime ProtocolDate
		{
			get
			{
				return this._ProtocolDate;
			}

			set
			{
				if ((this._ProtocolDate != value))
				{
					this.SendPropertyChanging();
					this._ProtocolDate = value;
					this.SendPropertyChanged("ProtocolDate");
				}
			}
		}
		
		/// <summary>
		/// The only nullable column in this class; the setter does no length check against the
		/// NVarChar(4000) limit.
		/// </summary>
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
		
		/// <summary>
		/// Byte value from 0 to 255 stored as TinyInt; nothing in this class gives meaning to
		/// particular values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="TinyInt NOT NULL")]
		public byte Status
		{
			get
			{
				return this._Status;
			}

			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Jumps whose AthleteProtocolId equals this row's Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AthleteProtocol_Jump", Storage="_Jumps", ThisKey="Id", OtherKey="AthleteProtocolId")]
		public EntitySet<Jump> Jumps
		{
			get
			{
				return this._Jumps;
			}

			set
			{
				// Assign fills the existing set rather than replacing the field, so the callbacks
				// wired in the constructor stay in place.
				this._Jumps.Assign(value);
			}
		}

		/// <summary>
		/// DeleteOnNull means that setting Athlete to null marks this row for deletion on submit
		/// instead of leaving it without a parent.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Athlete_AthleteProtocol", Storage="_Athlete", ThisKey="AthleteId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Athlete Athlete
		{
			get
			{
				return this._Athlete.Entity;
			}

			set
			{
				Athlete previousValue = this._Athlete.Entity;
				// The second test lets the body run even when the value is unchanged but nothing
				// was ever assigned; for example, setting Athlete = null on a new instance still
				// marks the reference as assigned and writes Guid.Empty to _AthleteId.
				if (((previousValue != value) 
							|| (this._Athlete.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing this row from the old athlete's
						// collection, so if that removal sets Athlete to null again, the nested
						// call finds previousValue equal to value with the reference already
						// assigned and returns without recursing.
						this._Athlete.Entity = null;
						previousValue.AthleteProtocols.Remove(this);
					}
					this._Athlete.Entity = value;
					if ((value != null))
					{
						// Entity already holds the new athlete here, so if adding to its
						// collection sets Athlete back to the same value, that nested call changes
						// nothing.
						value.AthleteProtocols.Add(this);
						// Writes the field rather than the AthleteId property, because the
						// property would throw now that the reference is assigned.
						this._AthleteId = value.Id;
					}
					else
					{
						// With no parent, the key falls back to Guid.Empty.
						this._AthleteId = default(System.Guid);
					}
					this.SendPropertyChanged("Athlete");
				}
			}
		}

		/// <summary>
		/// Same rules as Athlete: DeleteOnNull marks this row for deletion on submit when Protocol
		/// is set to null, and the setter keeps ProtocolId and the old and new protocols'
		/// AthleteProtocols collections in step.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Protocol_AthleteProtocol", Storage="_Protocol", ThisKey="ProtocolId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Protocol Protocol
		{
			get
			{
				return this._Protocol.Entity;
			}

			set
			{
				Protocol previousValue = this._Protocol.Entity;
				// As with Athlete, the body also runs for an unchanged value when the reference
				// has never been loaded or assigned, so a first assignment of null still records
				// the reference and clears the key.
				if (((previousValue != value) 
							|| (this._Protocol.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before removal from the old protocol's collection, so a nested
						// setter call during Remove finds nothing to change.
						this._Protocol.Entity = null;
						previousValue.AthleteProtocols.Remove(this);
					}
					this._Protocol.Entity = value;
					if ((value != null))
					{
						value.AthleteProtocols.Add(this);
						// Field write, bypassing the ProtocolId setter, which would throw once the
						// reference is assigned.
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

		/// <summary>
		/// Virtual so a subclass can change how notification is raised; every setter calls it
		/// before writing.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates a new argument object on each call because it carries the changed property's
		/// name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Called by the Jumps set when a Jump is added; raises PropertyChanging on this parent,
        /// then sets the Jump's back-reference to this row.
        /// </summary>
        private void attach_Jumps(Jump entity)
		{
			this.SendPropertyChanging();
			entity.AthleteProtocol = this;
		}
		
		/// <summary>
		/// Called by the Jumps set when a Jump is removed; clears the Jump's back-reference after
		/// raising PropertyChanging on this parent.
		/// </summary>
		private void detach_Jumps(Jump entity)
		{
			this.SendPropertyChanging();
			entity.AthleteProtocol = null;
		}
	}
	
	/// <summary>
	/// TableAttribute has no Name, so LINQ to SQL maps this class to a table named after the class,
	/// DataStatus.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute]
    internal class DataStatus : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        private int _Id;

        /// <summary>
        /// The nullable Guid and DateTime fields map to columns that allow NULL; a new instance
        /// holds null in each until assigned.
        /// </summary>
        private System.Nullable<System.Guid> _LastJumpId;

        private System.Nullable<System.Guid> _LastJumpAthleteId;

        private System.Nullable<System.DateTime> _DateOfLastJumpUpdate;

        /// <summary>
        /// The int counters map to NOT NULL columns and start at 0 on a new instance.
        /// </summary>
        private int _LastJumpUpdate;

        private System.Nullable<System.DateTime> _DateOfAthleteUpdate;

        private int _AthleteUpdate;

        private System.Nullable<System.DateTime> _DateOfAttributeUpdate;

        private int _AttributeUpdate;

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		public DataStatus()
		{
		}

        /// <summary>
        /// The database assigns Id on insert, and AutoSync.OnInsert reads that value back into _Id
        /// after submit, so any Id set before insert is not the one kept.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastJumpId", DbType = "UniqueIdentifier")]
        public System.Nullable<System.Guid> LastJumpId
        {
            get
            {
                return this._LastJumpId;
            }
            set
            {
                // The lifted != on nullable Guids treats two nulls as equal and null against a
                // value as different, so clearing a set value raises both events while clearing an
                // empty one raises none.
                if ((this._LastJumpId != value))
                {
                    this.SendPropertyChanging();
                    this._LastJumpId = value;
                    this.SendPropertyChanged("LastJumpId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastJumpAthleteId", DbType = "UniqueIdentifier")]
        public System.Nullable<System.Guid> LastJumpAthleteId
        {
            get
            {
                return this._LastJumpAthleteId;
            }
            set
            {
                if ((this._LastJumpAthleteId != value))
                {
                    this.SendPropertyChanging();
                    this._LastJumpAthleteId = value;
                    this.SendPropertyChanged("LastJumpAthleteId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateOfLastJumpUpdate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DateOfLastJumpUpdate
        {
            get
            {
                return this._DateOfLastJumpUpdate;
            }
            set
            {
                // Same lifted comparison on nullable DateTime: null to a date and a date to null
                // both count as a change.
                if ((this._DateOfLastJumpUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfLastJumpUpdate = value;
                    this.SendPropertyChanged("DateOfLastJumpUpdate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastJumpUpdate", DbType = "Int NOT NULL")]
        public int LastJumpUpdate
        {
            get
            {
                return this._LastJumpUpdate;
            }
            set
            {
                // Int counter setter; assigning the current count again raises nothing.
                if ((this._LastJumpUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._LastJumpUpdate = value;
                    this.SendPropertyChanged("LastJumpUpdate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateOfAthleteUpdate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DateOfAthleteUpdate
        {
            get
            {
                return this._DateOfAthleteUpdate;
            }
            set
            {
                // Nullable date: moving from null to a date counts as a change and raises both
                // events.
                if ((this._DateOfAthleteUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfAthleteUpdate = value;
                    this.SendPropertyChanged("DateOfAthleteUpdate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AthleteUpdate", DbType = "Int NOT NULL")]
        public int AthleteUpdate
        {
            get
            {
                return this._AthleteUpdate;
            }
            set
            {
                // Int counter; a new instance holds 0 until assigned.
                if ((this._AthleteUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._AthleteUpdate = value;
                    this.SendPropertyChanged("AthleteUpdate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateOfAttributeUpdate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DateOfAttributeUpdate
        {
            get
            {
                return this._DateOfAttributeUpdate;
            }
            set
            {
                // Nullable date using the same null-aware comparison as the other date columns.
                if ((this._DateOfAttributeUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfAttributeUpdate = value;
                    this.SendPropertyChanged("DateOfAttributeUpdate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AttributeUpdate", DbType = "Int NOT NULL")]
        public int AttributeUpdate
        {
            get
            {
                return this._AttributeUpdate;
            }
            set
            {
                // Int counter with the same equality guard as the other counters.
                if ((this._AttributeUpdate != value))
                {
                    this.SendPropertyChanging();
                    this._AttributeUpdate = value;
                    this.SendPropertyChanged("AttributeUpdate");
                }
            }
        }

        /// <summary>
        /// Same notification pattern as AthleteProtocol, using this class's own shared empty-name
        /// args.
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

	/// <summary>
	/// Row of the Activations table, keyed by a string instead of a Guid.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Activations")]
	internal class Activation : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private string _Key;
		
		private System.DateTime _KeyDate;
		
		private string _KeyInfo;
		
		private System.Nullable<System.DateTime> _CodeDate;
		
		private string _Code;

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		public Activation()
		{
		}

		/// <summary>
		/// String primary key limited to 150 characters and declared non-null; the setter itself
		/// accepts null and does not check length.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Key", DbType="NVarChar(150) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string Key
		{
			get
			{
				return this._Key;
			}

			set
			{
				// String != compares content, so assigning an equal string held in a different
				// instance raises no events.
				if ((this._Key != value))
				{
					this.SendPropertyChanging();
					this._Key = value;
					this.SendPropertyChanged("Key");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyDate", DbType="DateTime NOT NULL")]
		public System.DateTime KeyDate
		{
			get
			{
				return this._KeyDate;
			}

			set
			{
				if ((this._KeyDate != value))
				{
					this.SendPropertyChanging();
					this._KeyDate = value;
					this.SendPropertyChanged("KeyDate");
				}
			}
		}
		
		/// <summary>
		/// Declared non-null, but a new instance holds null in _KeyInfo until a value is assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyInfo", DbType="NVarChar(1000) NOT NULL", CanBeNull=false)]
		public string KeyInfo
		{
			get
			{
				return this._KeyInfo;
			}

			set
			{
				if ((this._KeyInfo != value))
				{
					this.SendPropertyChanging();
					this._KeyInfo = value;
					this.SendPropertyChanged("KeyInfo");
				}
			}
		}
		
		/// <summary>
		/// CodeDate and Code are the only nullable columns in this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CodeDate", DbType="DateTime NULL")]
		public System.Nullable<System.DateTime> CodeDate
		{
			get
			{
				return this._CodeDate;
			}

			set
			{
				if ((this._CodeDate != value))
				{
					this.SendPropertyChanging();
					this._CodeDate = value;
					this.SendPropertyChanged("CodeDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="NVarChar(150) NULL")]
		public string Code
		{
			get
			{
				return this._Code;
			}

			set
			{
				// String content comparison: null to empty text counts as a change, while equal
				// text does not.
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}

		/// <summary>
		/// Raises the shared empty-name PropertyChanging args for every setter in this class.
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

    /// <summary>
    /// No table Name is given, so the table name is the class name, DataUpdate.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute]
	internal class DataUpdate : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private System.Guid _Id;
		
		private System.DateTime _DateOfUpdate;
		
		private byte _Action;
		
		private byte _Table;
		
		private int _Tag;
		
		private System.DateTime _DateOfCreation;
		
		private System.Guid _RemoteId;
		
		private System.DateTime _RemoteDate;
		
		private string _RemoteTag2;
		
		private byte _SyncType;
		
		private string _Name;
		
		private string _FullName;
		
		private string _CompareValue;
		
		private System.Guid _OwnerId;
		
		private byte _OwnerTable;
		
		private byte _DataState;

		private long _UpdateOrder;
		
		private System.Nullable<System.Guid> _LegacyId;

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		public DataUpdate()
		{
		}

		/// <summary>
		/// Id is one half of a composite primary key with Table, so two rows may share an Id as
		/// long as their Table values differ.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateOfUpdate", DbType="DateTime NOT NULL")]
		public System.DateTime DateOfUpdate
		{
			get
			{
				return this._DateOfUpdate;
			}

			set
			{
				if ((this._DateOfUpdate != value))
				{
					this.SendPropertyChanging();
					this._DateOfUpdate = value;
					this.SendPropertyChanged("DateOfUpdate");
				}
			}
		}
		
		/// <summary>
		/// The property is Action but the column is ActionType; LINQ queries use the property name
		/// and the generated SQL uses the column name.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ActionType", Storage="_Action", DbType="TinyInt NOT NULL")]
		public byte Action
		{
			get
			{
				return this._Action;
			}

			set
			{
				if ((this._Action != value))
				{
					this.SendPropertyChanging();
					this._Action = value;
					this.SendPropertyChanged("Action");
				}
			}
		}
		
		/// <summary>
		/// Second key column, mapped to TableType; together with Id it identifies a row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="TableType", Storage="_Table", DbType="TinyInt NOT NULL", IsPrimaryKey=true)]
		public byte Table
		{
			get
			{
				return this._Table;
			}

			set
			{
				if ((this._Table != value))
				{
					this.SendPropertyChanging();
					this._Table = value;
					this.SendPropertyChanged("Table");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tag", DbType="Int NOT NULL")]
		public int Tag
		{
			get
			{
				return this._Tag;
			}

			set
			{
				if ((this._Tag != value))
				{
					this.SendPropertyChanging();
					this._Tag = value;
					this.SendPropertyChanged("Tag");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateOfCreation", DbType="DateTime NOT NULL")]
		public System.DateTime DateOfCreation
		{
			get
			{
				return this._DateOfCreation;
			}

			set
			{
				if ((this._DateOfCreation != value))
				{
					this.SendPropertyChanging();
					this._DateOfCreation = value;
					this.SendPropertyChanged("DateOfCreation");
				}
			}
		}
		
		/// <summary>
		/// Non-nullable Guid; a new instance holds Guid.Empty until assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid RemoteId
		{
			get
			{
				return this._RemoteId;
			}

			set
			{
				if ((this._RemoteId != value))
				{
					this.SendPropertyChanging();
					this._RemoteId = value;
					this.SendPropertyChanged("RemoteId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteDate", DbType="DateTime NOT NULL")]
		public System.DateTime RemoteDate
		{
			get
			{
				return this._RemoteDate;
			}

			set
			{
				if ((this._RemoteDate != value))
				{
					this.SendPropertyChanging();
					this._RemoteDate = value;
					this.SendPropertyChanged("RemoteDate");
				}
			}
		}
		
		/// <summary>
		/// Column Name is not given, so the column takes the member name RemoteTag, while the value
		/// is stored in _RemoteTag2; notifications also use RemoteTag.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteTag2", DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
		public string RemoteTag
		{
			get
			{
				return this._RemoteTag2;
			}

			set
			{
				// Content comparison of strings, as in the other string setters.
				if ((this._RemoteTag2 != value))
				{
					this.SendPropertyChanging();
					this._RemoteTag2 = value;
					this.SendPropertyChanged("RemoteTag");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncType", DbType="TinyInt NOT NULL")]
		public byte SyncType
		{
			get
			{
				return this._SyncType;
			}

			set
			{
				if ((this._SyncType != value))
				{
					this.SendPropertyChanging();
					this._SyncType = value;
					this.SendPropertyChanged("SyncType");
				}
			}
		}
		
		/// <summary>
		/// The DEFAULT('') is only text in the column definition; this class does not apply it, so
		/// _Name stays null on a new instance until assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300) NOT NULL DEFAULT('')", CanBeNull=false)]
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
		
		/// <summary>
		/// Same as Name: non-null column with a DEFAULT in its definition, but the field starts as
		/// null here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FullName", DbType="NVarChar(600) NOT NULL DEFAULT('')", CanBeNull=false)]
		public string FullName
		{
			get
			{
				return this._FullName;
			}

			set
			{
				if ((this._FullName != value))
				{
					this.SendPropertyChanging();
					this._FullName = value;
					this.SendPropertyChanged("FullName");
				}
			}
		}
		
		/// <summary>
		/// Non-null, up to 1000 characters; the setter does not check length or reject null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompareValue", DbType="NVarChar(1000) NOT NULL DEFAULT('')", CanBeNull=false)]
		public string CompareValue
		{
			get
			{
				return this._CompareValue;
			}

			set
			{
				if ((this._CompareValue != value))
				{
					this.SendPropertyChanging();
					this._CompareValue = value;
					this.SendPropertyChanged("CompareValue");
				}
			}
		}
		
		/// <summary>
		/// OwnerId and OwnerTable are plain columns with no association attribute, so no related
		/// entity is loaded or kept in step with them.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnerId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid OwnerId
		{
			get
			{
				return this._OwnerId;
			}

			set
			{
				if ((this._OwnerId != value))
				{
					this.SendPropertyChanging();
					this._OwnerId = value;
					this.SendPropertyChanged("OwnerId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnerTable", DbType="TinyInt NOT NULL")]
		public byte OwnerTable
		{
			get
			{
				return this._OwnerTable;
			}

			set
			{
				if ((this._OwnerTable != value))
				{
					this.SendPropertyChanging();
					this._OwnerTable = value;
					this.SendPropertyChanged("OwnerTable");
				}
			}
		}
		
		/// <summary>
		/// Byte stored as TinyInt; this class gives no meaning to particular values.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataState", DbType="TinyInt NOT NULL")]
		public byte DataState
		{
			get
			{
				return this._DataState;
			}

			set
			{
				if ((this._DataState != value))
				{
					this.SendPropertyChanging();
					this._DataState = value;
					this.SendPropertyChanged("DataState");
				}
			}
		}
		
		/// <summary>
		/// 64-bit value mapped to BigInt NOT NULL; it is set by the caller, not generated by the
		/// database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdateOrder", DbType="BigInt NOT NULL")]
		public long UpdateOrder
		{
			get
			{
				return this._UpdateOrder;
			}

			set
			{
				if ((this._UpdateOrder != value))
				{
					this.SendPropertyChanging();
					this._UpdateOrder = value;
					this.SendPropertyChanged("UpdateOrder");
				}
			}
		}
		
		/// <summary>
		/// Nullable Guid; null and a value compare as different, so clearing a set value raises
		/// events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LegacyId", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> LegacyId
		{
			get
			{
				return this._LegacyId;
			}

			set
			{
				if ((this._LegacyId != value))
				{
					this.SendPropertyChanging();
					this._LegacyId = value;
					this.SendPropertyChanged("LegacyId");
				}
			}
		}

		/// <summary>
		/// Same notification helper as the other classes, each with its own static empty-name args.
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

	/// <summary>
	/// Row of the KeyValues table; its primary key is Id, not KeyName, so nothing in this mapping
	/// makes KeyName unique.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="KeyValues")]
	internal class KeyValue : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private string _Key;
		
		private string _Values;
		
		private byte _KeyType;

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		public KeyValue()
		{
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
		/// The property is KeyName and the field is _Key; without a column Name the mapped column
		/// takes the member name, KeyName.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Key", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		public string KeyName
		{
			get
			{
				return this._Key;
			}

			set
			{
				if ((this._Key != value))
				{
					this.SendPropertyChanging();
					this._Key = value;
					this.SendPropertyChanged("KeyName");
				}
			}
		}
		
		/// <summary>
		/// The property ValueStr is stored in _Values and holds up to 4000 characters as one
		/// string; any parsing is left to callers.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Values", DbType="NVarChar(4000) NOT NULL", CanBeNull=false)]
		public string ValueStr
		{
			get
			{
				return this._Values;
			}

			set
			{
				if ((this._Values != value))
				{
					this.SendPropertyChanging();
					this._Values = value;
					this.SendPropertyChanged("ValueStr");
				}
			}
		}
		
		/// <summary>
		/// Byte stored as TinyInt; a new instance holds 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyType", DbType="TinyInt NOT NULL")]
		public byte KeyType
		{
			get
			{
				return this._KeyType;
			}

			set
			{
				if ((this._KeyType != value))
				{
					this.SendPropertyChanging();
					this._KeyType = value;
					this.SendPropertyChanged("KeyType");
				}
			}
		}

		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raises PropertyChanged with the name that each setter passes in, which matches the
		/// property name rather than the field name.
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
