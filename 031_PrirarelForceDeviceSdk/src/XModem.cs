/*
 * Sends a byte array in 128-byte blocks. SendAsync opens the connection if needed and waits for
 * the receiver's start byte. It then frames each slice with CreateBlock and passes it to
 * SendWithRetryAsync, which writes it and reads a one-byte reply through ReadByteAsync. The
 * variant set in the constructor decides both the expected start byte and the block trailer. Each
 * read is bounded by SendInactivityTimeoutMillisec and the caller's token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// XModem sender over a device connection. The receiver starts the transfer by sending 'C'
    /// (CRC variant) or NAK (checksum variant); each block is SOH, block number, its complement,
    /// 128 data bytes padded with SUB, then the CRC16 (high byte first) or the byte sum. ACK moves
    /// on, NAK resends the block, CAN aborts; EOT ends the transfer.
    /// </summary>
    public class XModem
    {
        public enum Variants
        {
            XModemChecksum,
            XModemCrc
        }

        private const byte SOH = 0x01;
        private const byte EOT = 0x04;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;
        private const byte CAN = 0x18;
        private const byte SUB = 0x1A;
        private const byte CRC_START = (byte)'C';
        private const int BLOCK_SIZE = 128;
        private const int MAX_RETRIES = 10;

        private readonly IDeviceIO deviceIO;
        private readonly Variants variant;
        /// <summary>
        /// Starts from zero, as the CRC variant of XModem expects, and is reused for every block.
        /// </summary>
        private readonly CRC16CCITT crc = new CRC16CCITT(CRC16CCITT.InitialCrcValue.Zeros);
        private readonly ILogger logger = Log.ForContext<XModem>();

        /// <summary>
        /// Longest wait for the receiver's next byte, in milliseconds.
        /// </summary>
        public int SendInactivityTimeoutMillisec { get; set; } = 10000;

        public XModem(IDeviceIO deviceIO, Variants variant)
        {
            this.deviceIO = deviceIO ?? throw new ArgumentNullException(nameof(deviceIO));
            this.variant = variant;
        }

        /// <summary>
        /// Sends the data and returns the number of data bytes the receiver acknowledged; progress
        /// is reported in percent.
        /// </summary>
        public async Task<int> SendAsync(byte[] data, IProgress<int> progress = null, CancellationToken cancelToken = default(CancellationToken))
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            // The connection is opened only when it is closed, and it is left open after the
            // transfer.
            if (!deviceIO.IsOpen)
                await deviceIO.OpenAsync().ConfigureAwait(false);

            // The loop skips any byte other than this start byte or CAN, so stray bytes before the
            // handshake are ignored.
            var start = variant == Variants.XModemCrc ? CRC_START : NAK;
            byte response;
            do
            {
                response = await ReadByteAsync(cancelToken).ConfigureAwait(false);
                if (response == CAN)
                    throw new CommandFailedException("XModem transfer cancelled by receiver");
            }
            while (response != start);

            progress?.Report(0);
            int bytesSent = 0;
            // Numbers start at 1 and, being a byte, wrap from 255 to 0 after the 255th block.
            byte blockNumber = 1;
            while (bytesSent < data.Length)
            {
                // For example, 300 bytes go as 128, 128 and 44, and CreateBlock pads the last 44
                // with 84 SUB bytes.
                var count = Math.Min(BLOCK_SIZE, data.Length - bytesSent);
                await SendWithRetryAsync(CreateBlock(data, bytesSent, count, blockNumber), cancelToken).ConfigureAwait(false);
                bytesSent += count;
                blockNumber++;
                // 100L keeps 100 times a large byte count from overflowing int; 256 of 300 bytes
                // reports 85.
                progress?.Report((int)(100L * bytesSent / data.Length));
            }

            // EOT goes through the same retry loop, so it is resent until acknowledged. An empty
            // array sends only EOT and returns 0.
            await SendWithRetryAsync(new[] { EOT }, cancelToken).ConfigureAwait(false);
            logger.Information("XModem sent {BytesSent} bytes", bytesSent);
            return bytesSent;
        }

        private byte[] CreateBlock(byte[] data, int offset, int count, byte blockNumber)
        {
            var trailerLength = variant == Variants.XModemCrc ? 2 : 1;
            // Three header bytes, 128 data bytes, then 1 checksum byte or 2 CRC bytes, giving 132
            // or 133 bytes.
            var block = new byte[3 + BLOCK_SIZE + trailerLength];
            block[0] = SOH;
            block[1] = blockNumber;
            // The ones' complement of the block number; block 1 gives 254.
            block[2] = (byte)(255 - blockNumber);
            var payload = new byte[BLOCK_SIZE];
            Array.Copy(data, offset, payload, 0, count);
            for (int i = count; i < BLOCK_SIZE; i++)
                payload[i] = SUB;
            payload.CopyTo(block, 3);
            if (variant == Variants.XModemCrc)
            {
                // Only the 128 payload bytes, padding included, go into the CRC, not the header.
                var checksum = crc.ComputeChecksum(payload);
                block[3 + BLOCK_SIZE] = (byte)(checksum >> 8);
                block[4 + BLOCK_SIZE] = (byte)checksum;
            }
            else
            {
                // The sum wraps modulo 256 because byte addition is unchecked.
                byte sum = 0;
                foreach (var b in payload)
                    sum += b;
                block[3 + BLOCK_SIZE] = sum;
            }
            return block;
        }

        private async Task SendWithRetryAsync(byte[] packet, CancellationToken cancelToken)
        {
            // Any reply other than ACK or CAN, such as NAK, counts as a failed attempt and the
            // packet is written again.
            for (int attempt = 0; attempt < MAX_RETRIES; attempt++)
            {
                cancelToken.ThrowIfCancellationRequested();
                await deviceIO.WriteAsync(packet, cancelToken).ConfigureAwait(false);
                var response = await ReadByteAsync(cancelToken).ConfigureAwait(false);
                if (response == ACK)
                    return;
                if (response == CAN)
                    throw new CommandFailedException("XModem transfer cancelled by receiver");
            }
            throw new CommandFailedException($"XModem transfer failed after {MAX_RETRIES} attempts");
        }

        private async Task<byte> ReadByteAsync(CancellationToken cancelToken)
        {
            var buffer = new byte[1];
            await deviceIO.ReadBytesAsync(buffer, 0, 1, SendInactivityTimeoutMillisec, cancelToken).ConfigureAwait(false);
            return buffer[0];
        }
    }
}
