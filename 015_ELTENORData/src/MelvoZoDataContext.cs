/*
 * Defines the LINQ to SQL context for the MelvoZo database. Every constructor hands one shared
 * attribute-based mapping source to the base DataContext, unless the caller supplies a mapping
 * source of its own. Each property exposes one entity table, so queries and change tracking for
 * all the model types go through a single context instance.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using ELTENOR.Model;

namespace ELTENOR.Data
{
    /// <summary>
    /// Sets the database name that LINQ to SQL uses for this context's mapping.
    /// </summary>
    [Database(Name = "MelvoZo")]
    internal class MelvoZoDataContext : DataContext
    {
        /// <summary>
        /// Opens with the connection string stored in the project settings, for callers that give
        /// no connection.
        /// </summary>
        public MelvoZoDataContext()
            : base(Properties.Settings.Default.MelvoZoConnectionString, mappingSource)
        {
        }

        public MelvoZoDataContext(string connection)
            : base(connection, mappingSource)
        {
        }

        public MelvoZoDataContext(IDbConnection connection)
            : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// The parameter named mappingSource hides the static field, so these two overloads pass
        /// the caller's mapping source to the base instead of the shared one.
        /// </summary>
        public MelvoZoDataContext(string connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public MelvoZoDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Each table property calls GetTable on every access, which returns this context's table
        /// for the entity type; queries on it run lazily, and rows changed through it are tracked
        /// by this context until SubmitChanges.
        /// </summary>
        internal Table<AthleteAttribute> AthleteAttributes
        {
            get
            {
                return this.GetTable<AthleteAttribute>();
            }
        }

        internal Table<Trial> Trials
        {
            get
            {
                return this.GetTable<Trial>();
            }
        }

        internal Table<AthleteInjury> AthleteInjuries
        {
            get
            {
                return this.GetTable<AthleteInjury>();
            }
        }

        internal Table<AthleteNote> AthleteNotes
        {
            get
            {
                return this.GetTable<AthleteNote>();
            }
        }

        internal Table<Athlete> Athletes
        {
            get
            {
                return this.GetTable<Athlete>();
            }
        }

        internal Table<AttributeType> AttributeTypes
        {
            get
            {
                return this.GetTable<AttributeType>();
            }
        }

        internal Table<AttributeValue> AttributeValues
        {
            get
            {
                return this.GetTable<AttributeValue>();
            }
        }

        /// <summary>
        /// Gives access to the stored database version rows through the same context as the data
        /// tables.
        /// </summary>
        internal Table<DatabaseVersion> DatabaseVersions
        {
            get
            {
                return this.GetTable<DatabaseVersion>();
            }
        }

        internal Table<InjuryName> InjuryNames
        {
            get
            {
                return this.GetTable<InjuryName>();
            }
        }

        internal Table<JumpAttribute> JumpAttributes
        {
            get
            {
                return this.GetTable<JumpAttribute>();
            }
        }

        internal Table<JumpNote> JumpNotes
        {
            get
            {
                return this.GetTable<JumpNote>();
            }
        }

        internal Table<Jump> Jumps
        {
            get
            {
                return this.GetTable<Jump>();
            }
        }

        internal Table<ResultName> ResultNames
        {
            get
            {
                return this.GetTable<ResultName>();
            }
        }

        /// <summary>
        /// Raw data rows are reached through their own table, separate from the Trials table above.
        /// </summary>
        internal Table<TrialRawData> TrialRawDatas
        {
            get
            {
                return this.GetTable<TrialRawData>();
            }
        }

        internal Table<TrialResult> TrialResults
        {
            get
            {
                return this.GetTable<TrialResult>();
            }
        }

        internal Table<Protocol> Protocols
        {
            get
            {
                return this.GetTable<Protocol>();
            }
        }

        internal Table<ProtocolJumpAttribute> ProtocolJumpAttributes
        {
            get
            {
                return this.GetTable<ProtocolJumpAttribute>();
            }
        }

        internal Table<ProtocolAttribute> ProtocolAttributes
        {
            get
            {
                return this.GetTable<ProtocolAttribute>();
            }
        }

        internal Table<ProtocolJump> ProtocolJumps
        {
            get
            {
                return this.GetTable<ProtocolJump>();
            }
        }

        internal Table<AthleteProtocol> AthleteProtocols
        {
            get
            {
                return this.GetTable<AthleteProtocol>();
            }
        }

        /// <summary>
        /// This property has the same name as its entity type, so code inside this class that means
        /// the type may need to qualify it.
        /// </summary>
        internal Table<DataStatus> DataStatus
        {
            get
            {
                return this.GetTable<DataStatus>();
            }
        }

        internal Table<Activation> Activations
        {
            get
            {
                return this.GetTable<Activation>();
            }
        }

        /// <summary>
        /// Data update rows share the context with KeyValues, so both can be read or changed in one
        /// SubmitChanges call.
        /// </summary>
        internal Table<DataUpdate> DataUpdates
        {
            get
            {
                return this.GetTable<DataUpdate>();
            }
        }

        internal Table<KeyValue> KeyValues
        {
            get
            {
                return this.GetTable<KeyValue>();
            }
        }

        internal Table<Recording> Recordings
        {
            get
            {
                return this.GetTable<Recording>();
            }
        }

        internal Table<RecordingRawData> RecordingRawDatas
        {
            get
            {
                return this.GetTable<RecordingRawData>();
            }
        }

        internal Table<Media> Medias
        {
            get
            {
                return this.GetTable<Media>();
            }
        }

        internal Table<AthleteMedia> AthleteMedias
        {
            get
            {
                return this.GetTable<AthleteMedia>();
            }
        }

        internal Table<TestMedia> TestMedias
        {
            get
            {
                return this.GetTable<TestMedia>();
            }
        }

        /// <summary>
        /// The static field is initialized before any constructor runs, so the base calls above
        /// always receive a ready mapping source; AttributeMappingSource reads the table and column
        /// mapping from attributes on the entity classes.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();
    }
}
