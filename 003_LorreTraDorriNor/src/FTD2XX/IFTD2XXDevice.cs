namespace LorreTra.DorriNor.FTD2XX
{
  // IFTD2XXDevice provides a wrapper around the FTD2XX_NET driver interface (a .NET wrapper around the manufacturer drivers)

  public interface IFTD2XXDevice
  {
    // Timeouts in ms. A zero wait timeout returns the bytes currently in the receive buffer without waiting.
    uint ResponseWaitTimeout { get; set; }                         
    /// <summary>
    /// Each gap between chunks resets this window, so a steady stream keeps ReadResponse reading
    /// until maxNumBytes.
    /// </summary>
    uint ResponseReadEndTimeout { get; set; }                      // Extra timeout if more data is potentially available when we finish reading. 

    bool IsOpen { get; }

    void Open();
    void Close();

    /// <summary>
    /// Leaves the device closed with DTR low, opening it first when needed.
    /// </summary>
    void Cleanup();

    // Sends command and returns the number of bytes written.
    uint SendCommand(string command);        

    // Wait for up to the specified timeout for any data, or if none specified then wait up to ResponseWaitTimeout.
    uint WaitForResponse(uint? timeout = null);   

    // Reads up to maximum bytes, waits up to specified waitTimeout for data across multiple message (polling) responses, up to endTimeout after each response
    string ReadResponse(uint maxNumBytes, uint? waitTimeout = null, uint? endTimeout = null);
  }
}
