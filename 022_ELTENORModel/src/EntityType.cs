using System;

namespace ELTENOR.Model
{
    // NOTE:
    // This settings must be unique in complete system
    // because they are stored in database as 'tinyint'

    public enum EntityType
    {
        /// <summary>
        /// Values are stored as a tinyint; Athlete through Recording are 1 to 6 implicitly, and 7
        /// is left unassigned.
        /// </summary>
        None = 0,

        Athlete,
        AttributeType,
        AttributeValue,
        Test,
        Trial,
        Recording,

        /// <summary>
        /// Explicit 8 restarts numbering, so AthleteProtocol is 9, ProtocolTest 10, Tokens 11,
        /// AthleteMedia 12, TestMedia 13.
        /// </summary>
        Protocol = 8,
        AthleteProtocol,
        ProtocolTest,

        // Transient in-process entity
        // to pass the basic info over wire
        Tokens,

        AthleteMedia,
        TestMedia,

        /// <summary>
        /// Explicit 16 leaves 14 and 15 unassigned.
        /// </summary>
        RecordingMedia = 16,

        Injury = 17
    }

    /// <summary>
    /// Bit positions do not follow EntityType numbers (for example Protocol is 8 there but 0x80
    /// here), so converting between the two needs an explicit mapping, not a shift.
    /// </summary>
    [Flags]
    public enum
        EntityTypeFlag
    {
        None = 0,

        Athlete = 0x01,
        AttributeType = 0x02,
        AttributeValue = 0x04,
        Test = 0x08,
        Trial = 0x10,
        Recording = 0x20,

        Protocol = 0x80,
        AthleteProtocol = 0x100,
        ProtocolTest = 0x200,

        // Transient in-process entity
        // to pass the basic info over wire
        Tokens = 0x400,

        AthleteMedia = 0x800,
        TestMedia = 0x1000,

        /// <summary>
        /// 0x2000 and 0x4000 are left unassigned, as is 0x40.
        /// </summary>
        RecordingMedia = 0x8000,

        Injury = 0x10000,

        /// <summary>
        /// The sync change log changed (no EntityType counterpart).
        /// </summary>
        SyncLog = 0x20000,
    }

    public static class EntityTypeFlags
    {
        public const EntityTypeFlag CoreData =
                EntityTypeFlag.Athlete |
                EntityTypeFlag.AttributeType |
                EntityTypeFlag.AttributeValue |
                EntityTypeFlag.AthleteMedia;

        public const EntityTypeFlag TestData =
                EntityTypeFlag.Test |
                EntityTypeFlag.Trial |
                EntityTypeFlag.Recording |
                EntityTypeFlag.TestMedia |
                EntityTypeFlag.RecordingMedia;

        public const EntityTypeFlag ProtocolData =
                EntityTypeFlag.Protocol |
                EntityTypeFlag.AthleteProtocol |
                EntityTypeFlag.ProtocolTest;

        // Media types currently do not have subtypes
        // For media type (e.g AthleteMedia), use entity type
        public const EntityTypeFlag Media =
                EntityTypeFlag.AthleteMedia |
                EntityTypeFlag.TestMedia |
                EntityTypeFlag.RecordingMedia;

        /// <summary>
        /// AllData excludes Tokens, so only All covers the transient in-process entity.
        /// </summary>
        public const EntityTypeFlag AllData =
                EntityTypeFlags.CoreData |
                EntityTypeFlags.TestData |
                EntityTypeFlags.ProtocolData;

        public const EntityTypeFlag All =
                EntityTypeFlags.CoreData |
                EntityTypeFlags.TestData |
                EntityTypeFlags.ProtocolData |
                EntityTypeFlag.Tokens;
    }
}
