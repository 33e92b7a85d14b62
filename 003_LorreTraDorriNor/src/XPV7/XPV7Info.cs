/*
 * Parses a device's comma-separated information reply into trimmed text fields. XPV7Device joins
 * ModelNo and SerialNo to form its device id.
 */
using System;

namespace LorreTra.DorriNor.XPV7
{
  public class XPV7Info
  {
    public string       SettingsId { get; private set; }
    public string       Copyright { get; private set; }
    public string       TradeMark { get; private set; }
    public string       ModelNo { get; private set; }
    public string       SystemOptions { get; private set; }
    public string       VersionNo { get; private set; }
    public string       SerialNo { get; private set; }

    public XPV7Info(string voResponse)
    {
      ParseVOResponse(voResponse);
    }

    public void ParseVOResponse(string voResponse)
    {
      if (string.IsNullOrWhiteSpace(voResponse))
        throw new ArgumentNullException("voResponse");
      string[] tokens = voResponse.Split(new[] { ','});
      // At least 13 tokens are required, but only tokens 0 to 5 and token 12 are read. VersionNo
      // comes from token 4, ahead of SerialNo at token 5.
      if (tokens.Length < 13)
        throw new FormatException(string.Format("Insufficient tokens in information response ({0})", tokens.Length));
      SettingsId    = tokens[0].Trim();
      Copyright     = tokens[1].Trim();
      TradeMark     = tokens[2].Trim();
      ModelNo       = tokens[3].Trim();
      VersionNo     = tokens[4].Trim();
      SerialNo      = tokens[5].Trim();
      SystemOptions = tokens[12].Trim();
    }
  }
}
