/*
 * Wraps a serial port as a byte channel to a device, with reads served from a local buffer instead
 * of straight from the port. The port's DataReceived event appends incoming bytes to an in-memory
 * list and bumps a counter. ReadBytesAsync polls that counter every 5 ms and takes exactly the
 * requested number of bytes from the front once enough have arrived, or throws after the timeout.
 * Writes go through the port's base stream, raced against a delay of WriteTimeout, and open the
 * port first if needed. Flush discards both the driver buffers and the local list, and Close
 * flushes before closing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk.Exceptions;

#endregion

namespace Prirarel.ForceDevice.Sdk.Platforms.NETFramework;

public class SerialDeviceIO : IDeviceIO
{

    #region Constants

    /// <summary>
    /// Milliseconds; used for the port's read and write timeouts in OpenAsync and as the initial
    /// ReadTimeout.
    /// </summary>
    private const int DEFAULT_TIMEOUT = 5000;

  #endregion

    #region Properties / Ivars

    private readonly SerialPort serialPort;
    public IDeviceProperties DeviceProperties { get; private set; }

    // Timeout in milliseconds for read operations
    public int ReadTimeout { get; set; } = DEFAULT_TIMEOUT;

    /// <summary>
    /// Received bytes not yet consumed, oldest first; OnDataReceived appends and PopBytes removes
    /// from the front, both under readBufferLocker.
    /// </summary>
    private readonly List<byte> readBuffer = new();
    private readonly object readBufferLocker = new();
    private bool isDisposed;
    /// <summary>
    /// Kept equal to readBuffer.Count through Interlocked updates, so BytesAvailable and the
    /// ReadBytesAsync loop can check it without taking the lock.
    /// </summary>
    private int bytesAvailable;
    public int BytesAvailable => bytesAvailable;
    public byte PeekNextByte
    {
        get
        {
            // An empty buffer also yields 0, so BytesAvailable is needed to tell it apart from a
            // received zero byte.
            if (bytesAvailable == 0)
            {
                return 0;
            }
            lock (readBufferLocker)
            {
                return readBuffer.FirstOrDefault();
            }
        }
    }

    public bool IsOpen => serialPort.IsOpen;

    // File Writer for recording raw data
    private StreamWriter debugFileDataSentWriter;
    private StreamWriter debugFileDataReceivedWriter;
    #endregion

    #region Construction and Destruction

    public SerialDeviceIO(string portName, IDeviceProperties deviceProperties)
    {
        if (string.IsNullOrEmpty(portName))
        {
            throw new ArgumentNullException(nameof(portName));
        }
        DeviceProperties = deviceProperties ?? throw new ArgumentNullException(nameof(deviceProperties));

        serialPort = new SerialPort(portName);
        // SerialPort raises DataReceived on a secondary thread, so the handler shares readBuffer
        // with reader threads through the lock; it is unhooked in Dispose.
        serialPort.DataReceived += OnDataReceived;
    }

    ~SerialDeviceIO()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    #endregion

    #region Public Methods

    public Task OpenAsync()
    {
        if (!serialPort.IsOpen)
        {
            // Line settings are applied only when the port is closed; calling this on an open port
            // leaves the current settings in place.
            serialPort.BaudRate = 115200;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            serialPort.Parity = Parity.None;
            serialPort.Encoding = System.Text.Encoding.GetEncoding(28591);
            // RTS is raised and DTR held low at open; SetDtrEnable can change DTR afterwards, but
            // only while the port is open.
            serialPort.RtsEnable = true;
            serialPort.DtrEnable = false;

            serialPort.WriteTimeout = DEFAULT_TIMEOUT;
            serialPort.ReadTimeout = DEFAULT_TIMEOUT;

            serialPort.Open();
        }
        return Task.CompletedTask;
    }

    public Task CloseAsync()
    {
        Close();
        return Task.CompletedTask;
    }

    public void Close()
    {
        if (serialPort.IsOpen)
        {
            try
            {
                // Unsent output and unread input, including the local readBuffer, are discarded
                // before the port closes.
                Flush();
                serialPort.Close();
            }
            catch(IOException e) when (e.HResult == -2147024463 || e.HResult == -2147024865)
            {
                // IOException 0x800704e1 or 0x80070001 happens when trying to close a port
                // that has already been closed.  The device may spontaneously disconnect
                // while trying to shut it off.  That's ok, ignore the exception.
            }
        }
    }

    public void SetDtrEnable(bool enable)
    {
        if (serialPort.IsOpen)
        {
            serialPort.DtrEnable = enable;
        }
    }

    public Task FlushAsync(bool read = true, bool write = true)
    {
        Flush(read, write);
        return Task.CompletedTask;
    }

    public void Flush(bool read = true, bool write = true)
    {
        if (serialPort.IsOpen)
        {
            if (read)
            {
                serialPort.DiscardInBuffer();
            }
            if (write)
            {
                serialPort.DiscardOutBuffer();
            }
        }

        // The local buffer is cleared even when the port is closed, so stale bytes from an earlier
        // session never satisfy a later read.
        if (read)
        {
            lock (readBufferLocker)
            {
                readBuffer.Clear();
                Interlocked.Exchange(ref bytesAvailable, 0);

            }
        }
    }

    public async Task WriteAsync(byte[] data, CancellationToken cancellationToken = default)
    {
        if (!serialPort.IsOpen)
        {
            await OpenAsync();
        }

        using var timeoutCts = new CancellationTokenSource();
        using var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
        {
            // The linked token lets either the caller's token or the timeout source cancel the
            // write, while the delay races it for WriteTimeout milliseconds.
            var writeTask = serialPort.BaseStream.WriteAsync(data, 0, data.Length, combinedCts.Token);
            var timeoutTask = Task.Delay(serialPort.WriteTimeout, timeoutCts.Token);

            var completedTask = await Task.WhenAny(writeTask, timeoutTask).ConfigureAwait(false);

            // After a finished write this stops the pending delay; after a timeout it cancels the
            // write through the linked token.
            timeoutCts.Cancel();

            if (completedTask == writeTask)
            {
                // Awaiting again rethrows any exception or cancellation raised by the write
                // itself.
                await writeTask;
            }
            else
            {
                throw new TimeoutException("Timeout during write to serial port");
            }

            if (debugFileDataSentWriter != null)
            {
                debugFileDataSentWriter.WriteLine(data.ToHexString());
            }
        }
    }

    // Normal reads use the default ReadTimeout value of 5 seconds.  If specified, the
    // timeoutOverride will override that value when trying to satisfy the read.
    public async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count, int timeoutOverride = -1, CancellationToken cancellationToken = default)
    {
        // A non-positive override, such as the default -1 or 0, falls back to ReadTimeout; an
        // override of 200 gives a 200 ms window.
        int timeout = timeoutOverride > 0 ? timeoutOverride : ReadTimeout;

        Stopwatch stopwatch = Stopwatch.StartNew();
        while (stopwatch.ElapsedMilliseconds < timeout && !cancellationToken.IsCancellationRequested)
        {
            // Only whole requests succeed: with 3 bytes buffered and count 4, nothing is taken and
            // the loop waits. PopBytes rechecks the count under the lock.
            if (bytesAvailable >= count && PopBytes(buffer, offset, count) == count)
            {
                return count;
            }

            await Task.Delay(5); // Wait before retrying to prevent busy-waiting
            // A token already cancelled before the first pass skips the loop and ends in
            // ReadTimeoutException instead.
            cancellationToken.ThrowIfCancellationRequested();
        }

        // Bytes that arrived but were too few stay buffered for the next read.
        throw new ReadTimeoutException("Timeout during read from serial port");
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            // Unhooked first so no further data lands in readBuffer while the port is torn down.
            serialPort.DataReceived -= OnDataReceived;

            try
            {
                // Exceptions from disposing the port are swallowed so disposal still finishes and
                // sets isDisposed.
                serialPort.Dispose();
            }
            catch (Exception)
            {
            }

            if (debugFileDataReceivedWriter != null)
            {
                try
                {
                    debugFileDataReceivedWriter.Close();
                    debugFileDataSentWriter.Close();
                }
                catch (Exception)
                {
                }

                debugFileDataReceivedWriter = null;
                debugFileDataSentWriter = null;
            }

            // Makes repeated Dispose calls, or the finalizer after Dispose, do nothing.
            isDisposed = true;
        }
    }
    #endregion

    #region Private Methods

    private int PopBytes(byte[] buffer, int offset, int count)
    {
        lock (readBufferLocker)
        {
            // Returning 0 without removing anything means callers never receive part of a request.
            if (readBuffer.Count < count)
            {
                return 0;
            }
            // The counter drops inside the lock, so once the lock is released it again matches
            // readBuffer.Count.
            Interlocked.Add(ref bytesAvailable, -count);

            readBuffer.CopyTo(0, buffer, offset, count);
            readBuffer.RemoveRange(0, count);
            return count;
        }
    }

    #endregion

    #region SerialPort event handlers

    public event EventHandler Disconnected;

    private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            lock (readBufferLocker)
            {
                // Read can return fewer bytes than this snapshot, so the array is trimmed to n
                // before being appended.
                var count = serialPort.BytesToRead;
                var buffer = new byte[count];
                var n = serialPort.Read(buffer, 0, count);
                if (n > 0)
                {
                    Array.Resize(ref buffer, n);
                    readBuffer.AddRange(buffer);
                    Interlocked.Add(ref bytesAvailable, n);


                    if (debugFileDataReceivedWriter != null)
                    {
                        debugFileDataReceivedWriter.WriteLine(buffer.ToHexString());
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Errors are logged and swallowed so no exception escapes the port's event thread.
            Serilog.Log.ForContext<SerialDeviceIO>().Error(exception, "Exception during SerialPort data received handler");
        }
    }

    #endregion

}
