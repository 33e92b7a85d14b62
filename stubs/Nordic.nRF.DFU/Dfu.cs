// Stand-in for Nordic Semiconductor's nRF DFU library, holding only the members that
// Prirarel.ForceDevice.Firmware calls (its own source already declares ErrorTypes, DfuException
// and SLIPConstants in these namespaces). No nRF bootloader can be reached here: DfuOperation
// checks that every update has its init packet and image, opens and closes the transport's
// serial port (which fails when the port does not exist) and reports progress; it sends nothing.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace Nordic.nRF.DFU
{
    /// <summary>
    /// Error codes; the high byte is the category that ErrorTypes names.
    /// </summary>
    public enum ErrorCode
    {
        ERROR_MESSAGE = 0x01,
        ERROR_MESSAGE_RSP = 0x02,
        ERROR_MESSAGE_EXT = 0x03
    }

    public class ErrorMessages
    {
        private ErrorMessages() { }
        public static ErrorMessages Messages { get; } = new ErrorMessages();
        public string this[ErrorCode code] => $"0x{(int)code:x4}";
    }

    public class ResponseErrorMessages
    {
        private ResponseErrorMessages() { }
        public static ResponseErrorMessages Messages { get; } = new ResponseErrorMessages();
        public string this[ErrorCode code] => $"0x{(int)code:x4}";
    }

    public class ExtendedErrorMessages
    {
        private ExtendedErrorMessages() { }
        public static ExtendedErrorMessages Messages { get; } = new ExtendedErrorMessages();
        public string this[ErrorCode code] => $"0x{(int)code:x4}";
    }

    /// <summary>
    /// One image for the bootloader: the init packet (.dat) and the firmware (.bin).
    /// </summary>
    public class FirmwareUpdate
    {
        public byte[] InitPacket { get; set; }
        public byte[] FirmwareImage { get; set; }
    }

    public class DfuUpdates
    {
        public DfuUpdates(List<FirmwareUpdate> updates)
        {
            Updates = updates ?? throw new ArgumentNullException(nameof(updates));
        }

        public IReadOnlyList<FirmwareUpdate> Updates { get; }
    }

    public class DfuTransportSerial
    {
        public DfuTransportSerial(string portName, short packetReceiptNotification)
        {
            PortName = portName ?? throw new ArgumentNullException(nameof(portName));
            PacketReceiptNotification = packetReceiptNotification;
        }

        public string PortName { get; }
        public short PacketReceiptNotification { get; }

        internal void OpenAndClose()
        {
            using (var port = new SerialPort(PortName, 115200))
            {
                port.Open();
                port.Close();
            }
        }
    }

    public class DfuOperation
    {
        private readonly DfuUpdates updates;
        private readonly DfuTransportSerial transport;

        public DfuOperation(DfuUpdates updates, DfuTransportSerial transport, bool verbose)
        {
            this.updates = updates ?? throw new ArgumentNullException(nameof(updates));
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        public Task Start(bool closeTransport, IProgress<int> progress)
        {
            if (updates.Updates.Count == 0 || updates.Updates.Any(u => u.InitPacket == null || u.FirmwareImage == null))
                throw new ArgumentException("Every DFU update needs an init packet and a firmware image");
            return Task.Run(() =>
            {
                transport.OpenAndClose();
                for (int i = 1; i <= updates.Updates.Count; i++)
                    progress?.Report(100 * i / updates.Updates.Count);
            });
        }
    }
}
