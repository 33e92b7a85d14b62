#pragma warning disable 1591

namespace ELTENOR.Data
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
    using ELTENOR.Data;
    using ELTENOR.ImportExport;
    using ELTENOR.Library;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="JumpAttributes")]
	internal class JumpAttribute : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private System.Guid _JumpId;
		
		private System.Guid _AttributeTypeId;
		
		private System.Guid _AttributeValueId;
		
	    private int _CreateOrder;

		private EntityRef<AttributeType> _AttributeType;

		private EntityRef<AttributeValue> _AttributeValue;

		private EntityRef<Jump> _Jump;

		public JumpAttribute()
		{
			this._AttributeType = default(EntityRef<AttributeType>);
			this._AttributeValue = default(EntityRef<AttributeValue>);
			this._Jump = default(EntityRef<Jump>);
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JumpId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid JumpId
		{
			get
			{
				return this._JumpId;
			}
			set
			{
				if ((this._JumpId != value))
				{
					if (this._Jump.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._JumpId = value;
					this.SendPropertyChanged("JumpId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttributeTypeId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid AttributeTypeId
		{
			get
			{
				return this._AttributeTypeId;
			}
			set
			{
				if ((this._AttributeTypeId != value))
				{
					if (this._AttributeType.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._AttributeTypeId = value;
					this.SendPropertyChanged("AttributeTypeId");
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateOrder", DbType="Int NOT NULL")]
		public int CreateOrder
		{
			get
			{
				return this._CreateOrder;
			}
			set
			{
				if ((this._CreateOrder != value))
				{
					this.SendPropertyChanging();
					this._CreateOrder = value;
					this.SendPropertyChanged("CreateOrder");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeType_JumpAttribute", Storage="_AttributeType", ThisKey="AttributeTypeId", OtherKey="Id", IsForeignKey=true)]
		public AttributeType AttributeType
		{
			get
			{
				return this._AttributeType.Entity;
			}
			set
			{
				if ((this._AttributeType.Entity != value))
				{
					this.SendPropertyChanging();
					this._AttributeType.Entity = value;
					this.SendPropertyChanged("AttributeType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttributeValue_JumpAttribute", Storage="_AttributeValue", ThisKey="AttributeValueId", OtherKey="Id", IsForeignKey=true)]
		public AttributeValue AttributeValue
		{
			get
			{
				return this._AttributeValue.Entity;
			}
			set
			{
				if ((this._AttributeValue.Entity != value))
				{
					this.SendPropertyChanging();
					this._AttributeValue.Entity = value;
					this.SendPropertyChanged("AttributeValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Jump_JumpAttribute", Storage="_Jump", ThisKey="JumpId", OtherKey="Id", IsForeignKey=true)]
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
						previousValue.JumpAttributes.Remove(this);
					}
					this._Jump.Entity = value;
					if ((value != null))
					{
						value.JumpAttributes.Add(this);
						this._JumpId = value.Id;
					}
					else
					{
						this._JumpId = default(Guid);
					}
					this.SendPropertyChanged("Jump");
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

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "JumpNotes")]
    internal class JumpNote : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private System.Guid _Id;

        private System.Guid _JumpId;

        private System.DateTime _DateCreated;

        private string _Data;

        private EntityRef<Jump> _Jump;

        public JumpNote()
        {
            this._Jump = default(EntityRef<Jump>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_JumpId", DbType = "UniqueIdentifier NOT NULL")]
        public System.Guid JumpId
        {
            get
            {
                return this._JumpId;
            }
            set
            {
                if ((this._JumpId != value))
                {
                    if (this._Jump.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._JumpId = value;
                    this.SendPropertyChanged("JumpId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateCreated", DbType = "DateTime NOT NULL")]
        public System.DateTime DateCreated
        {
            get
            {
                return this._DateCreated;
            }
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Data", DbType = "NVarChar(1000)")]
        public string Data
        {
            get
            {
                return this._Data;
            }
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

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Jump_JumpNote", Storage = "_Jump", ThisKey = "JumpId", OtherKey = "Id", IsForeignKey = true)]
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
                        previousValue.JumpNotes.Remove(this);
                    }
                    this._Jump.Entity = value;
                    if ((value != null))
                    {
                        value.JumpNotes.Add(this);
                        this._JumpId = value.Id;
                    }
                    else
                    {
                        this._JumpId = default(Guid);
                    }
                    this.SendPropertyChanged("Jump");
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

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "Jumps")]
    internal class Jump : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private System.Guid _Id;

        private System.Guid _AthleteId;

        private double _BodyWeight;

        private System.DateTime _DateOfRecording;

        private int _SamplingFrequency;

        private string _DataSourceDescription;

        private string _JumpType;

        private string _Comments;

        private System.Nullable<System.Guid> _AthleteProtocolId;

        private System.Nullable<System.Guid> _ProtocolJumpId;

        private System.Nullable<System.DateTime> _DateOfAnalysis;

        private string _AnalysisInfo;

        private System.Nullable<double> _JumpParam;

        private System.Guid _RecordingId;

        private System.Nullable<System.DateTime> _RecordedDate;

        private int _RecordedOffset;

        private string _RecordedTimezone;

        private System.Nullable<System.DateTime> _AnalysedDate;

        private int _AnalysedOffset;

        private string _AnalysedTimezone;

        private string _ParamJson;

        private EntitySet<Trial> _Trials;

        private EntitySet<JumpAttribute> _JumpAttributes;

        private EntitySet<JumpNote> _JumpNotes;

        private EntitySet<TestMedia> _TestMedias;

        private EntityRef<Athlete> _Athlete;

        private EntityRef<ProtocolJump> _ProtocolJump;

        private EntityRef<AthleteProtocol> _AthleteProtocol;

        private EntityRef<Recording> _Recording;

        public Jump()
        {
            this._Trials = new EntitySet<Trial>(new Action<Trial>(this.attach_Trials), new Action<Trial>(this.detach_Trials));
            this._JumpAttributes = new EntitySet<JumpAttribute>(new Action<JumpAttribute>(this.attach_JumpAttributes), new Action<JumpAttribute>(this.detach_JumpAttributes));
            this._JumpNotes = new EntitySet<JumpNote>(new Action<JumpNote>(this.attach_JumpNotes), new Action<JumpNote>(this.detach_JumpNotes));
            this._TestMedias = new EntitySet<TestMedia>(new Action<TestMedia>(this.attach_TestMedias), new Action<TestMedia>(this.detach_TestMedias));
            this._Athlete = default(EntityRef<Athlete>);
            this._ProtocolJump = default(EntityRef<ProtocolJump>);
            this._AthleteProtocol = default(EntityRef<AthleteProtocol>);
            this._Recording = default(EntityRef<Recording>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AthleteId", DbType = "UniqueIdentifier NOT NULL")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_BodyWeight", DbType = "Float NOT NULL")]
        public double BodyWeight
        {
            get
            {
                return this._BodyWeight;
            }
            set
            {
                if ((this._BodyWeight != value))
                {
                    this.SendPropertyChanging();
                    this._BodyWeight = value;
                    this.SendPropertyChanged("BodyWeight");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateOfRecording", DbType = "DateTime NOT NULL")]
        public System.DateTime DateOfRecording
        {
            get
            {
                return this._DateOfRecording;
            }
            set
            {
                if ((this._DateOfRecording != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfRecording = value;
                    this.SendPropertyChanged("DateOfRecording");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SamplingFrequency", DbType = "Int NOT NULL")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DataSourceDescription", DbType = "NVarChar(1000) NOT NULL", CanBeNull = false)]
        public string DataSourceDescription
        {
            get
            {
                return this._DataSourceDescription;
            }
            set
            {
                if ((this._DataSourceDescription != value))
                {
                    this.SendPropertyChanging();
                    this._DataSourceDescription = value;
                    this.SendPropertyChanged("DataSourceDescription");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_JumpType", DbType = "NVarChar(10) NOT NULL", CanBeNull = false)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Comments", DbType = "NVarChar(4000)")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AthleteProtocolId")]
        public System.Nullable<System.Guid> AthleteProtocolId
        {
            get
            {
                return this._AthleteProtocolId;
            }
            set
            {
                if ((this._AthleteProtocolId != value))
                {
                    if (this._AthleteProtocol.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._AthleteProtocolId = value;
                    this.SendPropertyChanged("AthleteProtocolId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ProtocolJumpId")]
        public System.Nullable<System.Guid> ProtocolJumpId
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DateOfAnalysis", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DateOfAnalysis
        {
            get
            {
                return this._DateOfAnalysis;
            }
            set
            {
                if ((this._DateOfAnalysis != value))
                {
                    this.SendPropertyChanging();
                    this._DateOfAnalysis = value;
                    this.SendPropertyChanged("DateOfAnalysis");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AnalysisInfo", DbType = "NVarChar(1000)")]
        public string AnalysisInfo
        {
            get
            {
                return this._AnalysisInfo;
            }
            set
            {
                if ((this._AnalysisInfo != value))
                {
                    this.SendPropertyChanging();
                    this._AnalysisInfo = value;
                    this.SendPropertyChanged("AnalysisInfo");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_JumpParam", DbType = "Float")]
        public System.Nullable<double> JumpParam
        {
            get
            {
                return this._JumpParam;
            }
            set
            {
                if ((this._JumpParam != value))
                {
                    this.SendPropertyChanging();
                    this._JumpParam = value;
                    this.SendPropertyChanged("JumpParam");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RecordingId", DbType = "UniqueIdentifier NOT NULL")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RecordedDate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> RecordedDate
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RecordedOffset", DbType = "Int NOT NULL")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RecordedTimezone", DbType = "NVarChar(150) NULL", CanBeNull = false)]
        public string RecordedTimezone
        {
            get
            {
                return this._RecordedTimezone;
            }
            set
            {
                if ((this._RecordedTimezone != value))
                {
                    this.SendPropertyChanging();
                    this._RecordedTimezone = value;
                    this.SendPropertyChanged("RecordedTimezone");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AnalysedDate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> Analysed
        {
            get
            {
                return this._AnalysedDate;
            }
            set
            {
                if ((this._AnalysedDate != value))
                {
                    this.SendPropertyChanging();
                    this._AnalysedDate = value;
                    this.SendPropertyChanged("Analysed");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AnalysedOffset", DbType = "Int NOT NULL")]
        public int AnalysedOffset
        {
            get
            {
                return this._AnalysedOffset;
            }
            set
            {
                if ((this._AnalysedOffset != value))
                {
                    this.SendPropertyChanging();
                    this._AnalysedOffset = value;
                    this.SendPropertyChanged("AnalysedOffset");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AnalysedTimezone", DbType = "NVarChar(150) NULL", CanBeNull = false)]
        public string AnalysedTimezone
        {
            get
            {
                return this._AnalysedTimezone;
            }
            set
            {
                if ((this._AnalysedTimezone != value))
                {
                    this.SendPropertyChanging();
                    this._AnalysedTimezone = value;
                    this.SendPropertyChanged("AnalysedTimezone");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ParamJson", DbType = "NVarChar(4000)")]
        public string ParamJson
        {
            get
            {
                return this._ParamJson;
            }
            set
            {
                if ((this._ParamJson != value))
                {
                    this.SendPropertyChanging();
                    this._ParamJson = value;
                    this.SendPropertyChanged("ParamJson");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Jump_Trial", Storage = "_Trials", ThisKey = "Id", OtherKey = "JumpId")]
        public EntitySet<Trial> Trials
        {
            get
            {
                return this._Trials;
            }
            set
            {
                this._Trials.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Jump_JumpAttribute", Storage = "_JumpAttributes", ThisKey = "Id", OtherKey = "JumpId")]
        public EntitySet<JumpAttribute> JumpAttributes
        {
            get
            {
                return this._JumpAttributes;
            }
            set
            {
                this._JumpAttributes.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Jump_JumpNote", Storage = "_JumpNotes", ThisKey = "Id", OtherKey = "JumpId")]
        public EntitySet<JumpNote> JumpNotes
        {
            get
            {
                return this._JumpNotes;
            }
            set
            {
                this._JumpNotes.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Jump_TestMedia", Storage = "_TestMedias", ThisKey = "Id", OtherKey = "TestId")]
        public EntitySet<TestMedia> TestMedias
        {
            get
            {
                return this._TestMedias;
            }
            set
            {
                this._TestMedias.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Athlete_Jump", Storage = "_Athlete", ThisKey = "AthleteId", OtherKey = "Id", IsForeignKey = true)]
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
                        previousValue.Jumps.Remove(this);
                    }
                    this._Athlete.Entity = value;
                    if ((value != null))
                    {
                        value.Jumps.Add(this);
                        this._AthleteId = value.Id;
                    }
                    else
                    {
                        this._AthleteId = default(Guid);
                    }
                    this.SendPropertyChanged("Athlete");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "ProtocolJump_Jump", Storage = "_ProtocolJump", ThisKey = "ProtocolJumpId", OtherKey = "Id", IsForeignKey = true)]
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
                        previousValue.Jumps.Remove(this);
                    }
                    this._ProtocolJump.Entity = value;
                    if ((value != null))
                    {
                        value.Jumps.Add(this);
                        this._ProtocolJumpId = value.Id;
                    }
                    else
                    {
                        this._ProtocolJumpId = default(Nullable<Guid>);
                    }
                    this.SendPropertyChanged("ProtocolJump");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "AthleteProtocol_Jump", Storage = "_AthleteProtocol", ThisKey = "AthleteProtocolId", OtherKey = "Id", IsForeignKey = true, DeleteRule = "CASCADE")]
        public AthleteProtocol AthleteProtocol
        {
            get
            {
                return this._AthleteProtocol.Entity;
            }
            set
            {
                AthleteProtocol previousValue = this._AthleteProtocol.Entity;
                if (((previousValue != value)
                            || (this._AthleteProtocol.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._AthleteProtocol.Entity = null;
                        previousValue.Jumps.Remove(this);
                    }
                    this._AthleteProtocol.Entity = value;
                    if ((value != null))
                    {
                        value.Jumps.Add(this);
                        this._AthleteProtocolId = value.Id;
                    }
                    else
                    {
                        this._AthleteProtocolId = default(Nullable<Guid>);
                    }
                    this.SendPropertyChanged("AthleteProtocol");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Recording_Jump", Storage = "_Recording", ThisKey = "RecordingId", OtherKey = "Id", IsForeignKey = true)]
        public Recording Recording
        {
            get
            {
                return this._Recording.Entity;
            }
            set
            {
                Recording previousValue = this._Recording.Entity;
                if (((previousValue != value)
                            || (this._Recording.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Recording.Entity = null;
                        previousValue.Jumps.Remove(this);
                    }
                    this._Recording.Entity = value;
                    if ((value != null))
                    {
                        value.Jumps.Add(this);
                        this._RecordingId = value.Id;
                    }
                    else
                    {
                        this._RecordingId = default(Guid);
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

        private void attach_Trials(Trial entity)
        {
            this.SendPropertyChanging();
            entity.Jump = this;
        }

        private void detach_Trials(Trial entity)
        {
            this.SendPropertyChanging();
            entity.Jump = null;
        }

        private void attach_JumpAttributes(JumpAttribute entity)
        {
            this.SendPropertyChanging();
            entity.Jump = this;
        }

        private void detach_JumpAttributes(JumpAttribute entity)
        {
            this.SendPropertyChanging();
            entity.Jump = null;
        }

        private void attach_JumpNotes(JumpNote entity)
        {
            this.SendPropertyChanging();
            entity.Jump = this;
        }

        private void detach_JumpNotes(JumpNote entity)
        {
            this.SendPropertyChanging();
            entity.Jump = null;
        }

        private void attach_TestMedias(TestMedia entity)
        {
            this.SendPropertyChanging();
            entity.Jump = this;
        }

        private void detach_TestMedias(TestMedia entity)
        {
            this.SendPropertyChanging();
            entity.Jump = null;
        }
    }

    [global::System.Data.Linq.Mapping.TableAttribute(Name="ResultNames")]
	internal class ResultName : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _Id;
		
		private string _Name;
		
		private string _Unit;

		public ResultName()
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Name", Storage="_Name", DbType="NVarChar(500) NOT NULL", CanBeNull=false)]
		public string ReferenceId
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
					this.SendPropertyChanged("ReferenceId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Unit", DbType="NVarChar(20) NOT NULL", CanBeNull=false)]
		public string Unit
		{
			get
			{
				return this._Unit;
			}
			set
			{
				if ((this._Unit != value))
				{
					this.SendPropertyChanging();
					this._Unit = value;
					this.SendPropertyChanged("Unit");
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
#pragma warning restore 1591
