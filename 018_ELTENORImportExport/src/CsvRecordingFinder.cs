/*
 * Finds, among the CSV recordings under a set of base folders, the file whose force samples match
 * a given trial's data. SetPaths records the folders and flags a rescan. FindRecordingFile then
 * rescans if flagged, caching one Item per file with date, athlete and jump type hints taken from
 * folder and file names. It ranks the items with _SortOrder and checks them in descending score
 * with _Check until one matches. Each file's timing and decimated samples are cached on its Item
 * after the first read, and match IDs found or failed are remembered across calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.Sample;
using static ELTENOR.Library.DateTimeExtensions;
using static ELTENOR.Library.DictionaryExtensions;
using static ELTENOR.Library.EnumerableExtensions;
using static ELTENOR.Library.MathHelper;
using static ELTENOR.Library.StringExtensions;

namespace ELTENOR.ImportExport
{
	public class CsvRecordingFinder : IRecordingFinder
	{
		/// <summary>
		/// Step in seconds of the decimated grid built by _ExtractSamples; a recording's own
		/// sampling period only sets the matching tolerance.
		/// </summary>
		private const double SamplePeriod = 0.4;

		/// <summary>
		/// Splits the file name, without its extension, on '-'. It looks from the right for a
		/// date-time pair, then a jump type, and takes the parts left of both as the athlete name.
		/// For 'Jane-Doe-CMJ-2021.03.04-10.20.30.csv' the pair is found at index 3, and if the
		/// lookup recognises 'CMJ' at index 2 the athlete is 'Jane-Doe'. Returns true only when a
		/// date was found. Without allowPartial and with two or more parts, a missing pair returns
		/// false at once.
		/// </summary>
		public static bool DecodeFilename(
			string fileName, out DateTime recordingDate, out string athleteName, out string jumpTypeId, bool allowPartial)
		{
			var nameParts = Path.GetFileNameWithoutExtension(fileName).Split("-");
			var count = nameParts.Length;
			recordingDate = DateTime.MinValue;
			athleteName = "";
			jumpTypeId = "";

			var jumpType = "";
			int partInd = -1;
			string partial = null;

			// Date
			if (count >= 2)
			{
				// Starting at count - 2 makes sure part i + 1 exists as the time part; the first
				// pair that parses stops the loop, so the rightmost valid pair wins.
				for (int i = count - 2; i >= 0 && partInd == -1; --i)
				{
					var dateParts = nameParts[i].SplitClean(".");
					var timeParts = nameParts[i + 1].SplitClean(".");

					// Only shapes are checked here: piece lengths 4, 2 and 2 for the date, and 2,
					// 2 and at least 2 for the time. Bad values are rejected by the DateTime
					// constructor and caught below.
					if (dateParts.Length == 3 && timeParts.Length == 3 &&
						dateParts[0].Length == 4 && dateParts[1].Length == 2 && dateParts[2].Length == 2 &&
						timeParts[0].Length == 2 && timeParts[1].Length == 2 && timeParts[2].Length >= 2)
					{
						// Text stuck onto the seconds is kept for a later jump type lookup, e.g.
						// '10.20.30CMJ' gives seconds '30' and partial 'CMJ'.
						if (allowPartial && timeParts[2].Length > 2)
						{
							partial = timeParts[2].Substring(2);
							timeParts[2] = timeParts[2].Left(2);
						}

						// A failed parse leaves partInd at -1 so the search moves further left. It
						// also clears partial so the suffix of a rejected pair is not used.
						try
						{
							recordingDate = new DateTime(
								int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]),
								int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2]));

							partInd = i; // Record date position to assist with other detection
						}
						catch (Exception) { partial = null; }
					}
				}

				if (!allowPartial && partInd == -1)
				{
					return false;
				}
			}

			// Just date
			if (count >= 1 && partInd == -1)
			{
				// Fallback when there is no usable time, and the only date search when there is a
				// single part: the rightmost date-shaped part is taken, at midnight.
				for (int i = count - 1; i >= 0 && partInd == -1; --i)
				{
					var dateParts = nameParts[i].SplitClean(".");

					if (dateParts.Length == 3 &&
						dateParts[0].Length == 4 && dateParts[1].Length == 2 && dateParts[2].Length == 2)
					{
						try
						{
							recordingDate = new DateTime(
								int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]));

							partInd = i; // Record date position to assist with other detection
						}
						catch (Exception) {}
					}
				}
			}

			// Jump type
			int jumpInd = -1;
			if (count >= 1)
			{
				// Skips the date and the part after it and stops at the first part the lookup
				// recognises.
				for (int i = count - 1; i >= 0 && jumpInd == -1; --i)
				{
					if (partInd != -1 && (i == partInd || i == partInd + 1)) // Skip date/time (two parts)
					{
						continue;
					}

					jumpType = JumpTypeFactory.LookupJumpTypeNameId(nameParts[i]);
					if (!jumpType.IsEmptyOrWhiteSpace())
					{
						jumpInd = i;
					}
				}
			}

			// When no whole part names a jump type, the suffix split from the seconds is tried.
			if (jumpInd == -1 && !partial.IsEmptyOrWhiteSpace())
			{
				jumpType = JumpTypeFactory.LookupJumpTypeNameId(partial);
			}

			if (!jumpType.IsEmptyOrWhiteSpace())
			{
				jumpTypeId = jumpType;
			}


			// Athlete
			if (count >= 1)
			{
				// athleteCount is the index of the last name part. It becomes the smaller of count
				// - 1, jumpInd - 1 and partInd - 1 for whichever of those were found. A negative
				// value, when the jump type or date is the first part, leaves the name empty.
				var athleteCount = count - 1;
				if (jumpInd >= 0 && athleteCount >= jumpInd)
				{
					athleteCount = jumpInd - 1;
				}
				if (partInd >= 0 && athleteCount >= partInd)
				{
					athleteCount = partInd - 1;
				}

				if (athleteCount == 0)
				{
					athleteName = nameParts[0];
				}
				else if (athleteCount > 0)
				{
					athleteName = string.Join("-", nameParts, 0, athleteCount + 1);
				}
			}

			return partInd != -1;
		}

		#region Support

		private static TraceSource Trace => ImportExportTrace.Source;

		/// <summary>
		/// E.g. 12 items and 3 failures give '12, 3 failed', 12 and 0 give '12', and 0 and 0 give
		/// an empty string, which drops the brackets from TracePre.
		/// </summary>
		private string TraceCount
		{
			get
			{
				var count = AllFiles.Count;
				var fails = FailedFiles.Count;
				return (count != 0 ? $"{count}" : "") + (count != 0 && fails != 0 ? ", " : "") + (fails != 0 ? $"{fails} failed" : "");
			}
		}

		private string TracePre
		{
			get
			{
				var count = TraceCount;
				return $"CsvRecordingFinder {(count.IsEmptyOrWhiteSpace() ? "" : $"({count}) ")}-";
			}
		}

		/// <summary>
		/// order is the item's sort score, shown beside the attempts made so far for these
		/// criteria.
		/// </summary>
		private string TraceInput(Criteria input, int order)
		{
			var count = TraceCount;
			return $"CsvRecordingFinder ({(count.IsEmptyOrWhiteSpace() ? "" : $"{count}, ")}{order}, {input.Attempts} attempt{(input.Attempts == 1 ? "" : "s")}) -";
		}

		#endregion
		#region Structures

		/// <summary>
		/// Holds the search target: the hints passed to FindRecordingFile plus timing and points
		/// copied from the trial data. With null trial data these stay at their defaults, IsValid
		/// is false and no file is checked. _Check and _FailedMatch update Attempts and Found.
		/// </summary>
		internal class Criteria
		{
			public Guid MatchId { get; }
			public DateTime RecordingDate { get; }
			public Guid AthleteId { get; }
			public string AthleteName { get; }
			public string JumpTypeId { get; }

			/// <remarks> These are taken from the extractedTrialData or extractedRecordingFile </remarks>
			public double SamplingPeriod { get; }
			public int SamplingFrequency { get; }
			public double StartTime { get; }
			public double EndTime { get; }
			public double Duration { get; }
			/// <summary>
			/// The trial's points decimated by _ExtractSamples; they are compared first, before the
			/// costlier full comparison on Points.
			/// </summary>
			public IList<SamplePoint> Samples { get; }
			public ISampleList<SamplePoint> Points { get; }

			public int Attempts { get; set; } = 0;
			public bool Found { get; set; } = false;

			public Criteria(
				Guid matchId, DateTime recordingDate, Guid athleteId, string athleteName, string jumpTypeId,
				RecordingData extractedTrialData, IList<SamplePoint> samples)
			{
				MatchId = matchId;
				RecordingDate = recordingDate;
				AthleteId = athleteId;
				// Trimmed to line up with the trimmed name hints stored by _AddItem.
				AthleteName = athleteName?.Trim();
				JumpTypeId = jumpTypeId;

				if (extractedTrialData != null)
				{
					SamplingPeriod = extractedTrialData.SamplingPeriod;
					SamplingFrequency = extractedTrialData.SamplingFrequency;
					StartTime = extractedTrialData.StartTime;
					EndTime = extractedTrialData.EndTime;
					Duration = extractedTrialData.Duration;
					Points = extractedTrialData.Points;
				}

				Samples = samples;
			}

			/// <summary>
			/// incID shows the match ID itself instead of 'valid ID', and incInvalid adds 'invalid'
			/// when there is no data. caps chooses capitalised words, and block wraps the details
			/// in angle brackets.
			/// </summary>
			public string GetInfo(bool incID, bool incInvalid, bool caps, bool block, string name)
			{
				var invalidOk = incInvalid && !IsValid;
				return $"{(invalidOk ? (caps ? "Invalid " : "invalid ") : "")}{(name.IsEmptyOrWhiteSpace() ? "" : (invalidOk && caps ? name.ToLower() + " " : name + " "))}" +
				       $"{(block ? "<" : "")}" +
				       $"{(IsMatch ? (incID ? $"{MatchId}, " : (caps | block ? "Valid ID, " : "valid ID, ")) : "")}" +
				       $"{RecordingDate.ToCompactString()}" +
				       $"{(IsAthleteName ? ", " + AthleteName : "")}{(IsJumpTypeId ? ", " + JumpTypeId : "")}" +
				       $"{(IsValid ? $", {SamplingFrequency}Hz, {Duration.RoundTo(1)}s" : "")}" +
				       $"{(block ? ">" : "")}";
			}

			public string InlineInfo => GetInfo(false, true, false, true, "search criteria");

			public override string ToString() => GetInfo(true, true, true, false, null);

			public bool IsMatch => MatchId != Guid.Empty;
			public bool IsRecordingDate => RecordingDate.IsRecent();
			public bool IsAthleteName => !AthleteName.IsEmptyOrWhiteSpace();
			public bool IsAthleteId => AthleteId != Guid.Empty;
			public bool IsJumpTypeId => !JumpTypeId.IsEmptyOrWhiteSpace();

			/// <summary>
			/// Both stages of _Check need these: the decimated samples and the full points.
			/// </summary>
			public bool IsValid => Points != null && Samples != null;
		}

		/// <summary>
		/// Cached state of one CSV file: ranking hints from names and metadata, and, once read, its
		/// timing, decimated samples and the match IDs it satisfied. An item stays in AllFiles
		/// until its base path is removed.
		/// </summary>
		internal class Item
		{
			public string BasePath { get; }
			public string FullPath { get; }
			public string FileName { get; }
			public RecordingFile RecordingFile { get; set; } // Set once determined IsValid

			/// <summary>
			/// Possible athlete names from the folder and filename.
			/// </summary>
			public HashSet<string> PossibleAthleteNames { get; }

			/// <summary>
			/// Possible dates from the filename and metadata.
			/// </summary>
			public HashSet<DateTime> PossibleDates { get; }

			/// <summary>
			/// Possible jump type from the filename (e.g. "CMJBS").
			/// </summary>
			public string PossibleJumpTypeId { get; set; }

			public bool IsPossibleAthleteName => PossibleAthleteNames.Count > 0;
			public bool IsPossibleDate => PossibleDates.Count > 0;
			public bool IsPossibleJumpTypeId => !PossibleJumpTypeId.IsEmptyOrWhiteSpace();

			/// <summary>
			/// The label is 'Failed Item' with the file name when the item was read but is invalid,
			/// 'Unread Item' before a read, and 'Cached Item' otherwise.
			/// </summary>
			public override string ToString()
			{
				List<string> info = new List<string>();
				if (IsPossibleAthleteName)
				{
					if (PossibleAthleteNames.Count > 1)
					{
						info.Add($"({string.Join(", ", PossibleAthleteNames)})");
					}
					else
					{
						info.AddRange(PossibleAthleteNames);
					}
				}
				if (IsPossibleDate)
				{
					if (PossibleDates.Count > 1)
					{
						info.Add($"({string.Join(", ", PossibleDates.Select(dt => dt.ToCompactString()))})");
					}
					else
					{
						info.AddRange(PossibleDates.Select(dt => dt.ToCompactString()));
					}
				}
				if (IsPossibleJumpTypeId)
				{
					info.Add(PossibleJumpTypeId);
				}
				if (IsRead)
				{
					info.Add($"{SamplingFrequency}Hz");
					info.Add($"{Duration.RoundTo(1)}s");
				}
				if (IsMatched)
				{
					switch (MatchIds.Count)
					{
						case 1: info.Add("Matched once"); break;
						case 2: info.Add("Matched twice"); break;
						default: info.Add($"Matched {MatchIds.Count} times"); break;
					}
				}

				var infoString = info.Count > 0 ? " for " + string.Join(", ", info) : "";
				if (IsError)
				{
					return $"Failed Item '{FileName}'" + infoString;
				}

				if (!IsRead)
				{
					return "Unread Item" + infoString;
				}
				return "Cached Item" + infoString;
			}

			public Item(string basePath, string fullPath)
			{
				BasePath = basePath;
				FullPath = fullPath;
				FileName = Path.GetFileName(fullPath);
				PossibleAthleteNames = new HashSet<string>();
				PossibleDates = new HashSet<DateTime>();
				MatchIds = new HashSet<Guid>();
			}

			#region Metadata

			/// <remarks> Avoid using FullPath and FileName unless !IsRead or !IsValid </remarks>
			public bool IsRead { get; set; } = false;
			/// <summary>
			/// _Check sets IsRead before opening the file, while _ReadFile sets IsValid only after
			/// every check passes. A read that throws therefore leaves IsError true, and later
			/// searches skip the item.
			/// </summary>
			public bool IsValid { get; set; } = false;
			public bool IsError => IsRead && !IsValid;
			public string HeaderVersion { get; set; } = null;
			public RecordingMetadata Metadata { get; set; } = null;
			/// <summary>
			/// An empty GUID in the metadata counts as no athlete ID.
			/// </summary>
			public Guid? PossibleAthleteId => Metadata?.AthleteId is Guid athleteId && athleteId != Guid.Empty
				? athleteId
				: (Guid?)null;
			public int SamplingFrequency { get; set; }
			public double StartTime { get; set; }
			public double EndTime { get; set; }
			public double Duration { get; set; }
			public RecordingType RecordingType { get; set; }
			public RecordingOutput RecordingOutput { get; set; }

			public IList<SamplePoint> Samples { get; set; } = null;
			public bool IsSamples => Samples != null && Samples.Count > 0;

			/// <remarks> All findIDs of matches </remarks>
			public HashSet<Guid> MatchIds { get; }
			public bool IsMatched => MatchIds.Count > 0;

			#endregion
		}

		#endregion
		#region Variables

		/// <summary>
		/// Guards the path set, item cache and failure sets; SetPaths and the search in
		/// FindRecordingFile hold it for their whole update.
		/// </summary>
		private object Locker { get; } = new object();

		private HashSet<string> BasePathSet { get; } = new HashSet<string>();

		/// <summary>
		/// All files in BasePaths (and sub-paths) indexed by full path.
		/// </summary>
		private Dictionary<string, Item> AllFiles { get; } = new Dictionary<string, Item>();

		/// <summary>
		/// All FullPaths that failed contents checking at some point.
		/// </summary>
		private HashSet<string> FailedFiles { get; } = new HashSet<string>();

		/// <summary>
		/// All findIDs where once all items have been checked, RecordingFile.Valid could not be found.
		/// </summary>
		private HashSet<Guid> FailedMatchIds { get; } = new HashSet<Guid>();

		private bool IsFailedMatched => FailedMatchIds.Count > 0;

		/// <summary>
		/// Set when SetPaths adds a path it did not hold before, and cleared once FindRecordingFile
		/// has enumerated the folders; removing paths alone does not cause a rescan.
		/// </summary>
		private bool IsRefill { get; set; } = false;

		#endregion

		public List<string> BasePaths => BasePathSet?.ToList();

		/// <summary>
		/// Items under kept paths keep their read state and match IDs. The failure sets are cleared
		/// because files under the new paths may satisfy criteria that failed before. Any exception
		/// is swallowed, leaving the state as far as it got.
		/// </summary>
		public void SetPaths(IEnumerable<string> paths)
		{
			try
			{
				lock (Locker)
				{
					// Snapshot used afterwards to spot added paths and for the removed, kept and
					// added traces.
					var oldPaths = BasePathSet.ToHash();
					if (paths == null)
					{
						BasePathSet.Clear();
					}
					else
					{
						BasePathSet.CopyRange(paths);
					}

					// Remove items of old paths
					AllFiles.Where(kv => !BasePathSet.Contains(kv.Value.BasePath)).ToList().ForEach(kv =>
					{
						// The entries were copied by ToList first, because removing from the
						// dictionary during its own enumeration would throw.
						AllFiles.Remove(kv.Key); Trace?.TraceVerbose($"{TracePre} Removed Item - {kv.Key} - {kv.Value}");
					});

					// Check if we need to find new files
					if (BasePathSet.Any(path => !oldPaths.Contains(path)))
					{
						IsRefill = true;
					}

					// Clear these as may not be.... now
					FailedMatchIds.Clear();
					FailedFiles.Clear();

					if (Trace != null)
					{
						oldPaths.Where(oldPath => !BasePathSet.Contains(oldPath)).ForEach(oldPath => Trace.TraceInformation($"{TracePre} Removed Path - {oldPath}"));
						BasePathSet.Where(keepPath => oldPaths.Contains(keepPath)).ForEach(keepPath => Trace.TraceInformation($"{TracePre} Kept Path - {keepPath}"));
						BasePathSet.Where(newPath => !oldPaths.Contains(newPath)).ForEach(newPath => Trace.TraceInformation($"{TracePre} Added Path - {newPath}"));
					}
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}

		public CsvRecordingFinder()
		{
			Trace?.TraceVerbose($"{TracePre} Created");
		}

		#region Files

		/// <summary>
		/// Returns the cached item for a path, or creates one. A new item is seeded with the folder
		/// name passed by _RefillPaths as an athlete hint, and with the date, athlete and jump type
		/// decoded from the file name with allowPartial. A date is kept only when IsRecent holds,
		/// and blank names are ignored.
		/// </summary>
		private Item _AddItem(string basePath, string fullPath, string athleteName = null)
		{
			var item = AllFiles.FindValue(fullPath);
			if (item != null)
			{
				Trace?.TraceVerbose($"{TracePre} Existing Item - {fullPath} - {item}");
			}
			else
			{
				item = AllFiles[fullPath] = new Item(basePath, fullPath);

				// Possible athlete name from invoking folder
				if (!athleteName.IsEmptyOrWhiteSpace())
				{
					item.PossibleAthleteNames.Add(athleteName.Trim());
				}

				// Possible date, athlete name and jump type from filename
				DecodeFilename(item.FileName, out DateTime dt, out string athleteFromFile, out string jumpTypeIdFromFile, true);
				if (dt.IsRecent())
				{
					item.PossibleDates.Add(dt);
				}
				if (!athleteFromFile.IsEmptyOrWhiteSpace())
				{
					item.PossibleAthleteNames.Add(athleteFromFile.Trim());
				}
				if (!jumpTypeIdFromFile.IsEmptyOrWhiteSpace())
				{
					item.PossibleJumpTypeId = jumpTypeIdFromFile;
				}

				Trace?.TraceVerbose($"{TracePre} Added Item - {fullPath} - {item}");
			}

			return item;
		}

		/// <summary>
		///  Higher scores checked first i.e. Descending order.<br/>
		///  Negative scores can prevent checking.
		/// </summary>
		private int _SortOrder(Item item, Criteria input)
		{
			// Definitely not it
			if (item.IsError)
			{
				// FindRecordingFile also filters these out and drops any negative score.
				return -100;
			}

			if (input.IsMatch)
			{
				// Definitely it
				if (item.IsMatched && item.MatchIds.Contains(input.MatchId))
				{
					// Outranks every hint combination, whose maximum is 5760 + 2000 + 1000 + 500 =
					// 9260.
					return 100000;
				}

				// Already failed this match
				if (IsFailedMatched && FailedMatchIds.Contains(input.MatchId))
				{
					return -9;
				}
			}

			if (item.IsRead)
			{
				// Mirrors the cheap checks in _Check so read items that cannot match are not
				// checked again; unread items have no timing yet and go straight to hint scoring.
				if (Math.Abs(item.SamplingFrequency - input.SamplingFrequency) > 2)
				{
					return -8;
				}
				if (item.StartTime - 0.01 > input.StartTime)
				{
					return -7;
				}
				if (item.EndTime + 0.01 < input.EndTime)
				{
					return -6;
				}
			}

			int score = 0;
			if (input.IsRecordingDate && item.IsPossibleDate)
			{
				// Scores the closest candidate date with three capped terms. A 30 second gap gives
				// 3570 + 1440 + 720 = 5730, since whole minutes and hours truncate to 0. An exact
				// match gives 5760, a two day gap 0 + 0 + 672 = 672, and 720 hours or more 0.
				int dScore = item.PossibleDates.Max(dt =>
				{
					if (!dt.IsRecent()) return 0;

					var ts = input.RecordingDate - dt;
					int secs = 3600 - Math.Min(Math.Abs((int)ts.TotalSeconds), 3600);
					int mins = 1440 - Math.Min(Math.Abs((int)ts.TotalMinutes), 1440);
					int hours = 720 - Math.Min(Math.Abs((int)ts.TotalHours), 720);
					if (secs == 0 && mins == 0 && hours == 0)
					{
						return 0;
					}
					return secs + mins + hours;
				});

				if (dScore != 0)
				{
					score += dScore;
				}
			}

			// The hint points are 2000 for a metadata athlete ID, 1000 for an exact name, 800 for
			// a case-insensitive name and 400 for one name containing the other. A matching jump
			// type adds 500.
			if (input.IsAthleteId)
			{
				if (item.PossibleAthleteId.HasValue && item.PossibleAthleteId.Value == input.AthleteId)
				{
					score += 2000;
				}
			}

			if (input.IsAthleteName && item.IsPossibleAthleteName)
			{
				if (item.PossibleAthleteNames.Contains(input.AthleteName))
				{
					score += 1000;
				}
				else
				{
					var lAthleteName = input.AthleteName.ToLower();
					var possNames = item.PossibleAthleteNames.Select(n => n.ToLower());
					if (possNames.Any(n => n == lAthleteName))
					{
						score += 800;
					}
					else if (possNames.Any(n => n.Contains(lAthleteName)))
					{
						score += 400;
					}
					else if (possNames.Any(n => lAthleteName.Contains(n)))
					{
						score += 400;
					}
				}
			}

			if (input.IsJumpTypeId && item.IsPossibleJumpTypeId && item.PossibleJumpTypeId == input.JumpTypeId)
			{
				score += 500;
			}

			return score;
		}

		#endregion
		#region Matching

		/// <summary>
		/// Keeps, for each multiple of SamplePeriod, the first point within a quarter of the source
		/// period of it. At 100 Hz (slop 0.0025) the points at 0, 0.4, 0.8 and so on are kept.
		/// Returns null for a non-positive period or when nothing is kept. The flag is false when a
		/// gap made the grid jump ahead.
		/// </summary>
		private Tuple<List<SamplePoint>, bool> _ExtractSamples(IList<SamplePoint> points, double period)
		{
			if (period <= 0.0)
			{
				return null;
			}

			double slop = period * 0.25;
			var dest = new List<SamplePoint>();
			bool contig = true;
			double next = 0.0;
			foreach (var pt in points)
			{
				var t = pt.Time;
				var min = t - slop;
				var max = t + slop;

				// Moves the grid to the first multiple of 0.4 at or after t - slop. This is a
				// break except at the start, where next is still zero: a first point at 5.0 gives
				// ceil(4.9975 / 0.4) * 0.4 = 5.2.
				if (next < min)
				{
					if (contig && next > 0.0)
					{
						contig = false;
					}

					next = Math.Ceiling(min / SamplePeriod) * SamplePeriod;
				}

				if (next < max)
				{
					dest.Add(pt);
					next = next + SamplePeriod;
				}
			}

			return dest.Count == 0 ? null : Tuple.Create(dest, contig);
		}

		/// <summary>
		/// True when the two forces differ by less than 0.1.
		/// </summary>
		private bool _MatchForce(double p1, double p2) => p1 < p2 + 0.1 && p1 > p2 - 0.1;

		/// <summary>
		/// Walks both lists forward once, so both must be in ascending time. For each input sample
		/// it advances to the first file sample at or after the input time minus a quarter period.
		/// That sample must be no later than the input time plus the slop, and its left and right
		/// Fz must match. Extra file samples are allowed, but every input sample must be covered.
		/// </summary>
		private bool _MatchSamples(IList<SamplePoint> fileSamples, IList<SamplePoint> inputSamples, double period)
		{
			if (inputSamples == null || inputSamples.Count < 1 ||
				fileSamples == null || fileSamples.Count < 1)
			{
				return false;
			}

			double slop = period * 0.25;
			int fi = 0;
			int fic = fileSamples.Count - 1;
			foreach (var ip in inputSamples)
			{
				var it = ip.Time;
				var min = it - slop;
				var max = it + slop;
				var fp = fileSamples[fi];
				// Running out of file samples means the file ends before the trial does.
				while (fp.Time < min)
				{
					if (fi >= fic)
					{
						return false;
					}
					
					fp = fileSamples[++fi];
				}

				if (fp.Time > max)
				{
					return false;
				}

				if (!_MatchForce(fp.ForceLeft.Fz, ip.ForceLeft.Fz) || !_MatchForce(fp.ForceRight.Fz, ip.ForceRight.Fz))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Throws RecordingFinderException on any failed check, so that _Check marks the item. With
		/// fill, which is the first read, it also stores metadata dates as extra hints, the
		/// RecordingFile, and the timing and samples, setting IsValid last. Without fill it only
		/// returns the data.
		/// </summary>
		private RecordingData _ReadFile(Item item, bool fill)
		{
			using (var stream = new FileStream(item.FullPath, FileMode.Open, FileAccess.Read))
			using (var reader = new RecordingDataReader())
			{
				if (stream.Length <= 0 || !stream.CanRead)
				{
					throw new RecordingFinderException($"Invalid read stream");
				}

				// Files over 100,000,000 bytes are refused before parsing.
				if (stream.Length > 100000000)
				{
					throw new RecordingFinderException("Exceeded maximum recording size");
				}

				if (!reader.ReadHeader(stream))
				{
					throw new RecordingFinderException("Unrecognised/invalid recording data");
				}

				// Stored before header validity is checked, so an item failing that check still
				// keeps its metadata.
				if (fill)
				{
					item.HeaderVersion = reader.Version;
					var md = item.Metadata = reader.Metadata;
					if (md.DateOfRecording.HasValue)
					{
						item.PossibleDates.Add(md.DateOfRecording.Value);
					}
					if (md.DateOfAnalysis.HasValue)
					{
						item.PossibleDates.Add(md.DateOfAnalysis.Value);
					}

					item.RecordingFile = new RecordingFile(item.FullPath, stream.Length, false, reader.Type == "CSVZ");
				}
				
				if (!reader.IsValid)
				{
					throw new RecordingFinderException($"Invalid header details");
				}

				var data = reader.ReadData();
				if (data == null || !data.IsValid)
				{
					throw new RecordingFinderException($"Invalid data points");
				}
				
				if (fill)
				{
					item.SamplingFrequency = data.SamplingFrequency;
					item.StartTime = data.StartTime;
					item.EndTime = data.EndTime;
					item.Duration = data.Duration;
					item.RecordingType = data.RecordingType;
					item.RecordingOutput = data.RecordingOutput;

					var sampleSet = _ExtractSamples(data.Points, data.SamplingPeriod);
					if (sampleSet == null)
					{
						throw new RecordingFinderException("Sample extraction failed");
					}
					// A file whose decimated grid had to jump over a gap is rejected as a whole.
					if (!sampleSet.Item2)
					{
						throw new RecordingFinderException("Non-contiguous points");
					}

					item.Samples = sampleSet.Item1;
					item.IsValid = true;
				}

				return data;
			}
		}

		/// <summary>
		/// Tests in rising cost: cached match IDs first, then a frequency within 2 Hz and a time
		/// range covering the trial's. Next come the decimated samples, and last a full read
		/// compared point by point. Returns the RecordingFile on a match and null otherwise. Every
		/// path adds one attempt except the quick return for a known match.
		/// </summary>
		private RecordingFile _Check(Item item, Criteria input, int order, CancelChecker cancel, IProgressUpdater scanUpdater)
		{
			// Cancellation is checked only before an item that must be read from disk.
			if (!item.IsRead)
			{
				cancel?.Check("_Check");
			}

			var startScan = !item.IsRead;
			try
			{
				RecordingData readData = null;
				
				// Read file
				if (!item.IsRead)
				{
					startScan = true;
					// Set before reading, so a throwing read is never retried. startScan stays
					// true only if this read throws, which limits the progress error below to
					// first-read failures.
					item.IsRead = true;

					readData = _ReadFile(item, true);
					Trace?.TraceVerbose($"{TraceInput(input, order)} Read Item - {item.FullPath} - {item}");
					// The progress count was set to the unread total plus one, so ProgressCount -
					// 1 is that total.
					scanUpdater?.Information($"Scanned CSV file {scanUpdater.ProgressValue + 1} of {scanUpdater.ProgressCount - 1} - {item.FullPath}", logged: ProgressLogged.Yes);
					startScan = false;
				}

				if (!item.IsValid)
				{
					throw new RecordingFinderException("Previous read failure");
				}

				// Quick checks for already checked files/matches
				if (item.IsMatched && input.IsMatch && item.MatchIds.Contains(input.MatchId))
				{
					return item.RecordingFile;
				}
				if (IsFailedMatched && input.IsMatch && FailedMatchIds.Contains(input.MatchId))
				{
					return _FailedMatch(item, input, order, "previous mismatch");
				}

				// Cheap checks
				if (Math.Abs(item.SamplingFrequency - input.SamplingFrequency) > 2)
				{
					return _FailedMatch(item, input, order, "sampling frequency mismatch");
				}
				if (item.StartTime - 0.01 > input.StartTime)
				{
					return _FailedMatch(item, input, order, "start time range");
				}
				if (item.EndTime + 0.01 < input.EndTime)
				{
					return _FailedMatch(item, input, order, "end time range");
				}

				// Expensive checks
				if (!_MatchSamples(item.Samples, input.Samples, input.SamplingPeriod))
				{
					return _FailedMatch(item, input, order, "sample data mismatch");
				}

				// Read the whole file like for normal operation
				if (readData == null)
				{
					readData = _ReadFile(item, false);
					Trace?.TraceVerbose($"{TraceInput(input, order)} Re-Read Item - {item}");
				}

				if (!_MatchSamples(readData.Points, input.Points, input.SamplingPeriod))
				{
					return _FailedMatch(item, input, order, "full data mismatch");
				}

				// Found it
				if (input.MatchId != Guid.Empty)
				{
					item.MatchIds.Add(input.MatchId);
				}

				++input.Attempts;
				input.Found = true;

				Trace?.TraceVerbose($"{TraceInput(input, order)} Matched {input} to {item.FullPath} - {item}");

				return item.RecordingFile;
			}
			catch (Exception ex)
			{
				// Any exception, even from re-reading an item that was valid, marks the item
				// invalid and failed so later searches skip it.
				item.IsValid = false;
				FailedFiles.Add(item.FullPath);
				++input.Attempts;

				Trace?.TraceError($"{TraceInput(input, order)} Failed to load item - {item.FullPath} - {item} - {ex.Message}");
				if (startScan)
				{
					scanUpdater?.Error($"Failed to scan CSV file {scanUpdater.ProgressValue + 1} of {scanUpdater.ProgressCount - 1} - {item.FullPath} - {ex.Message}");
				}
				return null;
			}
		}

		/// <summary>
		/// Leaves the item unmarked, since it may still match other criteria.
		/// </summary>
		private RecordingFile _FailedMatch(Item item, Criteria input, int order, string reason)
		{
			++input.Attempts;

			Trace?.TraceVerbose($"{TraceInput(input, order)} Did not match {input} to {item} due to {reason}");

			return null;
		}

		#endregion

		#region FindRecordingFile

		/// <summary>
		/// Uses extractedTrialData, or the data read from extractedRecordingFile when that is null.
		/// Once inside the search it does not return null: no match, missing data or an exception
		/// all end in RecordingFinderException. foundFilePath is the matched item's full path, or
		/// empty.
		/// </summary>
		public RecordingFile FindRecordingFile(Guid matchId, DateTime recordingDate, Guid athleteId, string athleteName, string jumpTypeId, RecordingData extractedTrialData, RecordingFile extractedRecordingFile,
		                                       out string foundFilePath, ICancel cancel = null, IProgressUpdater updater = null)
		{
			extractedTrialData = extractedTrialData ?? extractedRecordingFile?.ReadData();

			// Built before the null check so that the failure messages can describe the criteria.
			var input = new Criteria(matchId, recordingDate, athleteId, athleteName, jumpTypeId, extractedTrialData,
				extractedTrialData != null ? _ExtractSamples(extractedTrialData.Points, extractedTrialData.SamplingPeriod)?.Item1 : null);

			RecordingFile result = null;
			bool hadCriteria = false;
			foundFilePath = "";
			try
			{
				if (extractedTrialData == null)
				{
					// Thrown inside the try so it is reported wrapped, with the criteria details.
					throw new ArgumentNullException(nameof(extractedTrialData));
				}

				lock (Locker)
				{
					// Discover all the files
					if (IsRefill)
					{
						Trace?.TraceVerbose($"{TracePre} Searching for CSV files...");
						var oldCount = AllFiles.Count;

						// ReSharper disable once AccessToModifiedClosure
						BasePathSet.ForEach(basePath =>
						{
							// Files directly in a base path get no folder athlete hint, and items
							// already cached are kept unchanged.
							Directory.EnumerateFiles(basePath, "*.csv").ForEach(fullPath => _AddItem(basePath, fullPath));
							_RefillPaths(basePath, basePath, 0);
						});

						IsRefill = false;

						var newCount = AllFiles.Count - oldCount;

						Trace?.TraceInformation($"{TracePre} Found {newCount} CSV file{(newCount == 1 ? "" : "s")}");
					}

					// Check all the possibilities
					Trace?.TraceVerbose($"{TracePre} Finding data for {input}");

					// Without trial data nothing is checked; the exception is raised after the
					// lock is released.
					if (!input.IsValid)
					{
						Trace?.TraceError($"{TracePre} Did not find data for {input}");
					}
					else if (IsFailedMatched && input.IsMatch && FailedMatchIds.Contains(input.MatchId))
					{
						Trace?.TraceWarning($"{TracePre} Did not find data for {input} due to previous matching failure");
						// Selects the 'previously checked' message below; no file is read for a
						// match ID already known to fail.
						hadCriteria = true;
					}
					else
					{
						CancelChecker cancelChecker = cancel != null ? new CancelChecker(cancel, 20) : null;
						// Ordered by descending score, so known matches come first and files rich
						// in hints come next.
						var chks = AllFiles.Values.Where(item => !item.IsError)
							.Select(item => Tuple.Create(item, _SortOrder(item, input)))
							.Where(t => t.Item2 >= 0)
							.OrderBy(t => -t.Item2)
							.ToList();

						using (var scanUpdater = updater?.Snapshot(0))
						{
							// Indicate the total count of items (read and unread)
							int c = chks.Count(t => !t.Item1.IsRead);
							// Progress is shown only when unread files will be scanned, and c
							// counts only those.
							if (c > 0 && scanUpdater != null)
							{
								scanUpdater.Count($"Scanning {c} CSV file{(c == 1 ? "" : "s")}", c + 1, logged: ProgressLogged.Yes); // + 1 == Get 100%
							}

							// matches is lazy, so FirstOrDefault runs _Check item by item in score
							// order and stops at the first match. Lower ranked files stay unread
							// in this search.
							var matches = chks.Select(t => Tuple.Create(t.Item1, _Check(t.Item1, input, t.Item2, cancelChecker, scanUpdater))).Where(v => v.Item2 != null);
							var match = matches.FirstOrDefault();
							var matchItem = match?.Item1;
							result = match?.Item2;
							foundFilePath = matchItem?.FullPath ?? "";

							// If still not found, leave to maybe throw
							if (Trace != null)
							{
								// Info if found or not found
								if (result == null)
								{
									Trace.TraceWarning($"{TracePre} Did not find data for {input} after {input.Attempts} attempt{(input.Attempts == 1 ? "" : "s")}");
								}
								else
								{
									Trace.TraceInformation($"{TracePre} Found data for {input} in {input.Attempts} attempt{(input.Attempts == 1 ? "" : "s")} within {matchItem.FullPath} - {matchItem}");
								}
							}

							// Remember this failed so we never try contents matching again on an input to save thrashing
							if (result == null && input.IsMatch && !FailedMatchIds.Contains(input.MatchId))
							{
								// Reached only when the search finished without an exception, so
								// an aborted search does not block the ID.
								Trace?.TraceWarning($"{TracePre} Adding {input} to matching failure set");
								FailedMatchIds.Add(input.MatchId);
							}

							// Put a total file scan count in for information
							if (c > 0 && scanUpdater != null)
							{
								var s = scanUpdater.ProgressValue;
								if (s == c)
								{
									scanUpdater.Information($"Scanned {c} CSV file{(c == 1 ? "" : "s")}", logged: ProgressLogged.Yes);
								}
								else
								{
									scanUpdater.Information($"Scanned {s} of {c} CSV file{(c == 1 ? "" : "s")} before matching", logged: ProgressLogged.Yes);
									scanUpdater.Sync();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Reached for missing trial data or failures in enumerating, ranking or reporting;
				// exceptions in _Check's checks are caught there.
				Trace?.TraceError($"{TracePre} Failed to find data for {input} after {input.Attempts} attempt{(input.Attempts == 1 ? "" : "s")} - {ex.Message}");
				// Filter through to outer catch
				throw new RecordingFinderException($"Failed to find CSV recording data for {input.InlineInfo} within {input.Attempts} file{(input.Attempts == 1 ? "" : "s")} - {ex.Message}", ex);
			}

			// One message each for missing trial data, a match ID known to fail, and no file
			// matched after the counted attempts.
			if (result == null)
			{
				if (!input.IsValid)
				{
					throw new RecordingFinderException("Did not find CSV recording data for " + input.InlineInfo);
				}

				if (hadCriteria)
				{
					throw new RecordingFinderException("Did not find CSV recording data for previously checked " + input.InlineInfo);
				}

				throw new RecordingFinderException($"Did not find CSV recording data for {input.InlineInfo} within {input.Attempts} file{(input.Attempts == 1 ? "" : "s")}");
			}

			return result;
		}


		/// <summary>
		/// Adds the CSV files of each subfolder with that subfolder's name as an athlete hint,
		/// recursing while depth is below 4. Called with depth 0 on a base path, it reaches files
		/// up to five folder levels below it.
		/// </summary>
		private void _RefillPaths(string basePath, string fromPath, int depth)
		{
			// Possible athlete name from folder
			Directory.EnumerateDirectories(fromPath).ForEach(subPath =>
			{
				var dirName = new DirectoryInfo(subPath).Name;
				Directory.EnumerateFiles(subPath, "*.csv").ForEach(fullPath => _AddItem(basePath, fullPath, dirName));

				// Returning only ends this subfolder's lambda; the subfolder's siblings are still
				// enumerated.
				if (depth >= 4)
				{
					return;
				}

				_RefillPaths(basePath, subPath, depth + 1);
			});
		}
		#endregion
	}
}
