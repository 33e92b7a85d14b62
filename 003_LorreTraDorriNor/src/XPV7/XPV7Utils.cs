/*
 * Decodes the sample stream. SplitFrameData cuts buffered text into frames at each ---# leader,
 * and DecodeFrame turns a frame into eight values written as &H-prefixed hex numbers. Both return
 * null on bad input, while ParseHexUShort throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using ELTENOR.Library;

namespace LorreTra.DorriNor.XPV7
{
  public static class XPV7Utils
  {
    public const string HEX_LEADER = "&H";
    public const string FRAME_LEADER = "---#";        // This needs to be in sync with device
    public const int DATA_PER_FRAME = 8;

    #region Decoding

    public static ushort ParseHexUShort(string str)
    {
      // Requires the &H leader plus at least one more character, so "1F" and "&H" both throw
      // FormatException; for example, "&H1F" yields 31.
      if (str.Length < 3 || !str.StartsWith(HEX_LEADER))
        throw new FormatException($"Invalid hex string \"{str}\"");
      return ushort.Parse(str.Right(str.Length - HEX_LEADER.Length), NumberStyles.HexNumber);
    }

    public static List<string> SplitFrameData(string frameData, bool trimLeadin = false)
    {
      // Finds the frame leader tokens and returns a list of the data between them
      if (string.IsNullOrEmpty(frameData))                         // Returns a list of strings 
        return null;
      int pollIdx = frameData.IndexOf(FRAME_LEADER);
      // If any text comes before the first leader, the whole input is rejected unless trimLeadin
      // is set, in which case that text is dropped.
      if (pollIdx < 0 || (pollIdx > 0 && !trimLeadin))
        return null;

      var r = new List<string>();
      // For "---#a,b---#c" the loop yields "a,b" and then "c". Input that ends with the leader
      // adds a final empty string.
      while (pollIdx >= 0 && pollIdx < frameData.Length)
      {
        int nextIdx = pollIdx + FRAME_LEADER.Length;
        pollIdx = frameData.IndexOf(FRAME_LEADER, nextIdx);
        r.Add(pollIdx > 0 ? frameData.Substring(nextIdx, pollIdx - nextIdx) : frameData.Substring(nextIdx));
      }
      return r;
    }

    public static ushort[] DecodeFrame(string frame)
    {
      if (string.IsNullOrWhiteSpace(frame))
        return null;

      var tokens = frame.Split(",");
      if (tokens.Length < DATA_PER_FRAME)
        return null;

      try
      {
        var r = new ushort[DATA_PER_FRAME];
        // Only the first eight tokens are parsed, and a single bad token discards the whole frame
        // through the catch below.
        for (int i = 0; i < Math.Min(tokens.Length, DATA_PER_FRAME); i++)
          r[i] = XPV7Utils.ParseHexUShort(tokens[i]);
        return r;
      }
      catch (Exception ex)
      {
        Trace.TraceError("Invalid data in sample frame - " + ex.Message);
        return null;
      }
    }

    #endregion

  }     // Class XPV7Utils
}       // Namespace LorreTra.DorriNor.XPV7
