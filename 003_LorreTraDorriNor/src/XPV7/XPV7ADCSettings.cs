/*
 * Holds ADC calibration parsed from a device's comma-separated settings reply: an offset and a
 * gain for each of four channels, then the sample frequency and the averaging count. The
 * constructor parses at once, so an instance exists only if the reply parsed.
 */
using System;
using System.Globalization;

namespace LorreTra.DorriNor.XPV7
{
  public class XPV7ADCSettings
  {
    public double[] ChannelOffset { get; private set; }
    public double[] ChannelGain { get; private set; }
    public int      SampleFrequency { get; private set; }
    public int      Average { get; private set; }

    public XPV7ADCSettings(string vhResponse)
    {
      ParseVHResponse(vhResponse);
    }

    public void ParseVHResponse(string vhResponse)
    {
      if (string.IsNullOrWhiteSpace(vhResponse))
        throw new ArgumentNullException("vhResponse");
      // The layout is offset0,gain0 through offset3,gain3, then frequency, then average; any
      // tokens after the tenth are ignored.
      string[] tokens = vhResponse.Split(new[] { ',' });
      if (tokens.Length < 10)
        throw new FormatException(string.Format("Insufficient tokens in parameters response ({0})", tokens.Length));
      var offsets = new double[4];
      var gains = new double[4];
      _ParseChannel(tokens[0], tokens[1], out offsets[0], out gains[0]);
      _ParseChannel(tokens[2], tokens[3], out offsets[1], out gains[1]);
      _ParseChannel(tokens[4], tokens[5], out offsets[2], out gains[2]);
      _ParseChannel(tokens[6], tokens[7], out offsets[3], out gains[3]);
      int sampFreq;
      // The frequency must parse as an integer of at least 50, so "49" and "50.0" are both
      // rejected.
      if (!int.TryParse(tokens[8], out sampFreq) || sampFreq < 50)
        throw new FormatException("Invalid sampling frequency in parameters response (" + tokens[8] + ")");
      int avg;
      if (!int.TryParse(tokens[9], out avg))
        throw new FormatException("Invalid average value in parameters response (" + tokens[9] + ")");
      // The properties are set only after every token has parsed, so a failed ParseVHResponse call
      // on an existing instance leaves its previous values in place.
      ChannelOffset = offsets;
      ChannelGain = gains;
      SampleFrequency = sampFreq;
      Average = avg;
    }

    /// <summary>
    /// Parses with the invariant culture, so the period decimal separator of device output always matches.
    /// </summary>
    private void _ParseChannel(string offsetStr, string gainStr, out double offset, out double gain)
    {
      if (!double.TryParse(offsetStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out offset))
        throw new FormatException("Invalid offset in parameters response (" + offsetStr + ")");
      if (!double.TryParse(gainStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out gain))
        throw new FormatException("Invalid gain in parameters response (" + gainStr + ")");
    }
  }
}
