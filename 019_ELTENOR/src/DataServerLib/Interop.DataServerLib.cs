/*
 * Declares the managed view of a COM data-acquisition library, reached through embedded interop
 * types. A server object builds an acquisition object from a configuration file, a board type and
 * a board number. That object comes back as a plain object, which callers cast to the interface
 * they need. The control interface starts and stops scanning and returns a device collection.
 * Entries are looked up by name and read as plates, whose sample arrays cover a range of scan
 * indices.
 */
namespace DataServerLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, and those numbers cross
    /// the COM boundary, so inserting or reordering members changes which board is requested.
    /// </summary>
    [Guid("359FD4B6-2E71-4FCB-B59D-0962D623D131"), TypeIdentifier("0f22982f-f8b2-4605-8f6d-2922770b9087", "DataServerLib.BoardType")]
    public enum BoardType
    {
        brdKistler5691A1,
        brdKistler5695A1,
        brdMCC1602_16
    }

    [TypeIdentifier, Guid("CC437592-56E6-4F51-A7D2-740101187586"), ComImport]
    public interface IDaqControl
    {
        [DispId(1)]
        void MeasureOn();
        [DispId(2)]
        void MeasureOff();
        /// <summary>
        /// Rate and sample count are marshaled as 32-bit integers, and the two enums pass as their
        /// numeric values.
        /// </summary>
        [DispId(3)]
        void Start([MarshalAs(UnmanagedType.I4), In] int rate_per_chan, [MarshalAs(UnmanagedType.I4), In] int samples_per_chan, [In] TriggerType trigger, [In] RangeType range);
        [DispId(4)]
        void Stop();
        [DispId(5)]
        int LastAvailableScan { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetDeviceCollection();
        [DispId(10)]
        void ReadOffsets([In] RangeType range);
    }

    [Guid("6EC800BB-C07E-4A9E-BD1A-B9CCAFF76122"), ComImport, TypeIdentifier]
    public interface IDataServer
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(1)]
        object CreateDaqObject([MarshalAs(UnmanagedType.BStr), In] string config_filename, [In] BoardType board_type, [In] int board_nbr);
    }

    /// <summary>
    /// DefaultMember and IEnumerable let callers index and enumerate the collection through COM;
    /// get_DeviceByName is the accessor of a named property, exposed as a method.
    /// </summary>
    [Guid("A62B64B0-FB06-4330-97CA-6C795B9F6B57"), TypeIdentifier, ComImport, DefaultMember("Item")]
    public interface IDeviceCollection : IEnumerable
    {
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(2)]
        object get_DeviceByName([MarshalAs(UnmanagedType.BStr), In] string str_name);
    }

    /// <summary>
    /// Each method returns the samples of one channel for the given scan range as an Array. The
    /// DispIds must match the COM type library, so they cannot be renumbered.
    /// </summary>
    [Guid("3B96FFC4-46EB-46C1-B020-6FEECF099817"), TypeIdentifier, ComImport]
    public interface IKistlerPlate : IPlate
    {
        [DispId(19)]
        Array arrFx([In] int scan_start, [In] int scan_end);
        [DispId(20)]
        Array arrFy([In] int scan_start, [In] int scan_end);
        [DispId(21)]
        Array arrFz([In] int scan_start, [In] int scan_end);
        [DispId(22)]
        Array arrMx([In] int scan_start, [In] int scan_end);
        [DispId(23)]
        Array arrMy([In] int scan_start, [In] int scan_end);
        [DispId(24)]
        Array arrMz([In] int scan_start, [In] int scan_end);
        [DispId(25)]
        Array arrTz([In] int scan_start, [In] int scan_end);
        [DispId(26)]
        Array arrAx([In] int scan_start, [In] int scan_end);
        [DispId(27)]
        Array arrAy([In] int scan_start, [In] int scan_end);
        [DispId(28)]
        Array arrFt([In] int scan_start, [In] int scan_end);
        [DispId(29)]
        Array arrCOFx([In] int scan_start, [In] int scan_end);
        [DispId(30)]
        Array arrCOFy([In] int scan_start, [In] int scan_end);
        [DispId(0x1f)]
        Array arrCOFxy([In] int scan_start, [In] int scan_end);
        [DispId(40)]
        Array arrFx12([In] int scan_start, [In] int scan_end);
        [DispId(0x29)]
        Array arrFx34([In] int scan_start, [In] int scan_end);
        [DispId(0x2a)]
        Array arrFy14([In] int scan_start, [In] int scan_end);
        [DispId(0x2b)]
        Array arrFy23([In] int scan_start, [In] int scan_end);
        [DispId(0x2c)]
        Array arrFz1([In] int scan_start, [In] int scan_end);
        [DispId(0x2d)]
        Array arrFz2([In] int scan_start, [In] int scan_end);
        [DispId(0x2e)]
        Array arrFz3([In] int scan_start, [In] int scan_end);
        [DispId(0x2f)]
        Array arrFz4([In] int scan_start, [In] int scan_end);
    }

    /// <summary>
    /// Values are set explicitly and are not in declaration order, so only the numbers matter to
    /// the COM side: members may move, but their values must not change.
    /// </summary>
    [Guid("3B893B95-258C-4BA7-BFDD-9ECB8A04D2FA"), TypeIdentifier("0f22982f-f8b2-4605-8f6d-2922770b9087", "DataServerLib.RangeType")]
    public enum RangeType
    {
        rngBIP10VOLTS = 1,
        rngBIP5VOLTS = 0,
        rngBIP2PT5VOLTS = 2,
        rngBIP2VOLTS = 14,
        rngBIP1PT25VOLTS = 3,
        rngBIP1VOLTS = 4,
        rngBIPPT5VOLTS = 6,
        rngBIPPT2VOLTS = 13,
        rngBIPPT1VOLTS = 7,
        rngUNI10VOLTS = 100,
        rngUNI5VOLTS = 0x65,
        rngUNI2PT5VOLTS = 0x66,
        rngUNI1PT25VOLTS = 0x68
    }
}
