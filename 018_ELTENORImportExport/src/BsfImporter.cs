/*
 * Reads a binary BSF force-platform recording and turns it into time-stamped force samples per
 * platform. ReadHeader opens the file, and ReadHeaderBSF parses the fixed header and one block per
 * instrument into a BsfContext. From that it derives a per-channel scale table, converts inch and
 * pound values to SI, and lays out platform geometry. It then checks that the remaining byte count
 * matches frames × channels. GetPoints, which must follow a successful ReadHeader, repeatedly
 * calls GetPoint to decode one frame at a time using that context and the options saved from
 * ReadHeader. It closes the reader when the frames run out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
	//Objects from BTK//
	internal class BsfInstrumentHeader
	{
		/// <summary>
		/// Filled strictly in file order by _extractInstrumentHeader; the arrays are preallocated
		/// here so the reader can write into them, and any values beyond an array's length are
		/// skipped.
		/// </summary>
		public int       headerSize;
		public int       serialNumber;        // serial number
		public int       layoutPlatformNumber;// Number of the layout to which cthe platform number refers to
		public string    name;                // Instrument Name
		public int       numberOfChannels;    // Number of used channels
		public int       hardwareStartChannel;// Sarting physical channel
		public int       hardwareEndChannel;  // Ending physical channel
		public int       softwareStartChannel;// Sarting software channel
		public int       softwareEndChannel;  // Ending software channel
		public float     length;              // Length
		public float     width;               // Width
		public float[]   offset = new float[3];     // Offset
		/// <summary>
		/// Sized to the maximum channel count because each instrument block always stores that many
		/// entries, whatever numberOfChannels says.
		/// </summary>
		public float[]   sensitivity = new float[BsfContext._btk_bsf_maximum_channel_number];// Sensitivity of the calibration
		public short[]   channels = new short[BsfContext._btk_bsf_maximum_channel_number];	// hardware channel which corresponds to each software channel
		public float[]   transformation = new float[16]; // Transformation table - Not Used
		public float     zeroPeriod;          // Zero period
		public float     latencyPeriod;       // Latency period
		public float     triggerTime;         // Trigger time
		public float     endTime;             // End time
		public float     postTrigTime;        // Post trigger time
		public float[]   interDistance = new float[3];        // Distance between platform and origin
		public float[]   amplifierGain = new float[BsfContext._btk_bsf_maximum_channel_number];// Amplifier gain
		public float[]   excitationVoltage = new float[BsfContext._btk_bsf_maximum_channel_number];	// Excitation voltage
		public float[]   acquisitionCardRange = new float[BsfContext._btk_bsf_maximum_channel_number];// Acquisition card range
		public int[]     zero = new int[BsfContext._btk_bsf_maximum_channel_number]; // zero
		public int       rate;                // Sampling rate
		public float     triggerValue;        // Trigger value
		public float     endValue;            // End value

		public BsfInstrumentHeader()
		{
		}
	}

	/// <summary>
	/// Shared parse state: header values, the instrument blocks, the derived scale table and
	/// geometry, plus the frame cursor and reusable value buffer used by GetPoint.
	/// </summary>
	internal class BsfContext
	{
		/// <summary>
		/// Every force platform must report exactly this many channels; GetPoint and the unit
		/// conversion both index platform channels as blocks of six.
		/// </summary>
		public static readonly int _btk_bsf_maximum_channel_number = 32;
		public static readonly int _btk_bsf_platform_channels = 6;
		public static readonly double _lb_to_kg = 0.45359237;
		public static readonly double _lb_to_N = 4.4482216152605;

		public uint version;
		public int numberOfActivePlatforms;
		public int numberOfActiveInstruments;
		public string subjectName;
		public string testDate;
		public System.DateTime RecordingDate = DateTime.Now;
		public string subjectDateOfBirth;
		public double weight;
		public double totaleTimeTrial;
		public int rate;
		public double period;
		public string protocol;
		public string testType;
		public string commentFile;
		public string trialDescriptionFile;
		public string examinerName;
		public int units;
		/// <summary>
		/// Stays -1 when the header weight is zero or negative, meaning no usable mass.
		/// </summary>
		public double BodyMass = -1;

		public BsfInstrumentHeader[] instrumentHeaders = null;

		public int totalNumberOfChannels; // total
		/// <summary>
		/// One multiplier per channel across all instruments in header order; each raw sample is
		/// multiplied by its entry.
		/// </summary>
		public double[] scale = null;

		/// <summary>
		/// Twelve floats per platform: four corners of x, y, z each.
		/// </summary>
		public float[]  corners = null;
		public float[]  origin = null; // For each platform, Get spatial origin.
		public short[]  channel = null; // For each platform, Get channels of central point.
		public float[]  globalOrigin;

		public int frameCurrent;
		public int frameNumber;

		/// <summary>
		/// Reused for every frame, so its contents are overwritten on each GetPoint call.
		/// </summary>
		public double[] current = null;
	}

	public class BsfDataImport : IDataImport, System.IDisposable
	{
		/// <summary>
		/// Owns the open file stream; it is disposed and nulled by ClearReader when reading ends or
		/// fails.
		/// </summary>
		private BinaryReader _Reader;
		private BsfContext _Context;
		/// <summary>
		/// Saved during ReadHeaderBSF; GetPoints and GetPoint depend on it, so they need a prior
		/// successful ReadHeader.
		/// </summary>
		private DataImportOptions _Options;

		#region Properties

		public uint Version
		{
			get { return _Context != null ? _Context.version : 0; }
		}

		public int SamplingFrequency
		{
			get { return _Context != null ? _Context.rate : 0; }
        }

        public System.DateTime RecordingDate
        {
            get { return _Context != null ? _Context.RecordingDate : System.DateTime.Now; }
        }

        public double BodyMass
		{
			get { return _Context != null ? _Context.BodyMass : -1; }
		}

        #endregion

        #region IDataImport

        public string Type { get; } = "BSF";

		public bool ReadHeader(string filename, DataImportOptions options)
		{
			// Drops any earlier file and context so one instance can be reused for several files.
			Clear();

            try
            {
                _Reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
                if (_Reader.BaseStream.CanRead == false) { Clear(); return false; }

				ReadHeaderBSF(options);
            }
            catch (Exception)
            {
                // Any parse or I/O error, including ImportException from header checks, resets the
                // object and reports failure instead of throwing.
                Clear();
                return false;
            }
			return IsOpen ? IsValid : false;
		}

		public bool IsValid
		{
			get
			{
				// Only the two versions the header parser accepts count as valid; a missing
				// context yields version 0 and so fails here.
				if (Version != 100 && Version != 105) return false;
				if (SamplingFrequency == 0) return false;
				return true;
			}
        }

        public bool IsOpen
		{
			get
			{
				if (_Reader == null) return false;
				if (_Reader.BaseStream.CanRead == false) return false;
				return true;
			}
		}

		public List<ISampleList<DataPoint>> GetPoints(uint count)
		{
            // One output list per platform slot in the options, not per platform in the file.
            int pc = _Options.PlatformCount;

            var lists = new List<ISampleList<DataPoint>>();
            var buffer = new List<DataPoint>();
			for (int i = 0; i < pc; i++)
			{
                // Requests above 60000 samples use the block list, and the rest use a plain list.
                lists.Add(count > 60000 ? (count > 60000 ? new DataPointBlockList() : (ISampleList<DataPoint>)new SampleList<DataPoint>()) : (ISampleList<DataPoint>)new SampleList<DataPoint>());
                buffer.Add(null);
			}

			try
			{
				for (long i = 0; i < count; i++)
				{
					// GetPoint returns false once all frames are read, so asking for more points
					// than the file holds just stops early.
					if (GetPoint(buffer) == false) break;
					for (int j = 0; j < pc; j++) lists[j].Add(buffer[j]);
				}
			}
			catch (Exception) { }
			// An exception mid-read keeps the points gathered so far; null is returned only when
			// not a single frame was read.
			return lists[0].Count == 0 ? null : lists;
        }

        public void Close()
        {
            this.ClearReader();
        }
        #endregion

        #region Support

        private void _BSFSeek(long offset)
		{
			_Reader.BaseStream.Seek(offset, SeekOrigin.Current);
		}

		private short _BSFReadInt16()
		{
			return _Reader.ReadInt16();
		}

		private int _BSFReadInt32()
		{
			return _Reader.ReadInt32();
		}

		private void _BSFReadArrayInt32(int count, int[] dest)
		{
            // Reads up to the destination's capacity, then skips any remaining 4-byte values so
            // the stream position still advances by count × 4.
            for (int i = 0; i < count && i < dest.Length; i++) dest[i] = _Reader.ReadInt32();
            for (int i = dest.Length; i < count; i++) _Reader.BaseStream.Seek(4, SeekOrigin.Current);
        }

		private UInt32 _BSFReadUInt32()
		{
			return _Reader.ReadUInt32();
		}

		private float _BSFReadFloat()
		{
			return _Reader.ReadSingle();
		}

        private void _BSFReadArrayFloat(int count, float[] dest)
        {
			for (int i = 0; i < count && i < dest.Length; i++) dest[i] = _Reader.ReadSingle();
			for (int i = dest.Length; i < count; i++) _Reader.BaseStream.Seek(4, SeekOrigin.Current);
        }

		private double _BSFReadDouble()
		{
			return _Reader.ReadDouble();
		}

		/// <summary>
		/// Always consumes exactly count bytes so the next field stays aligned, even though text
		/// stops at the first zero byte.
		/// </summary>
		private string _BSFReadString(int count, bool trim = true)
		{
            var bytes = _Reader.ReadBytes(count);
			StringBuilder buffer = new StringBuilder();
			foreach (var b in bytes)
			{
				if (b == 0) break;
				buffer.Append((char)(sbyte)b);
			}
			return trim ? buffer.ToString().Trim() : buffer.ToString();
        }

        private void ReadHeaderBSF(DataImportOptions options)
        {
            // The context is replaced wholesale, so nothing from a previous header survives.
            options.ResetAbilities(Type, true, true);
            _Options = options;

			// The options' scale factor is applied to the body weight and to every force-platform
			// channel's scale below.
			double scale = options.ScaleFactor;
			_Context = new BsfContext();

			UInt32 version = _Context.version = _BSFReadUInt32();

			switch (version)
			{
				case 100:
				case 105: break;
                default: throw new ImportException("Unhandled file version");
			}

			// 4
			_BSFSeek(4);

			// 8
			_Context.numberOfActivePlatforms = (int)_BSFReadInt32();
			_Context.numberOfActiveInstruments = (int)_BSFReadInt32();

			// 16
			_Context.subjectName = _BSFReadString(100);
			// 116
			_Context.testDate = _BSFReadString(12);
            // The header's date text is kept only as a string; RecordingDate is set to the time of
            // import.
            _Context.RecordingDate = System.DateTime.Now;
            // 128
            _Context.subjectDateOfBirth = _BSFReadString(12);
			// 140
			_Context.weight = scale * _BSFReadDouble();
			// 148
			_BSFSeek(12 + 4);
			_Context.totaleTimeTrial = _BSFReadDouble();
			_BSFSeek(12 + 24);

			_BSFSeek(4);
			_Context.rate = _BSFReadInt32();

			_Context.protocol = _BSFReadString(150);
			_Context.testType = _BSFReadString(200);
			_Context.commentFile = _BSFReadString(150);
			_Context.trialDescriptionFile = _BSFReadString(150);
			_Context.examinerName = _BSFReadString(100);

			_BSFSeek(2);
			_Context.units = _BSFReadInt32();

			// Checked before computing the period, since a zero rate would divide by zero.
			if (_Context.rate == 0) throw new ImportException("Invalid frame rate");
			_Context.period = 1.0 / (double)_Context.rate;

            // Weight is read in pounds; for example, a raw 150 with scale 1 gives 150 × 0.45359237
            // ≈ 68.04 kg.
            _Context.BodyMass = _Context.weight > 0.0 ? _Context.weight * BsfContext._lb_to_kg : -1;

            // Force platforms acquisition.
            BsfInstrumentHeader[] instrumentHeaders = _Context.instrumentHeaders = new BsfInstrumentHeader[_Context.numberOfActivePlatforms + _Context.numberOfActiveInstruments];

            // Platforms
            for (int i = 0; i < _Context.numberOfActivePlatforms; ++i)
            {
                instrumentHeaders[i] = _extractInstrumentHeader();
            }

            // Others...
            for (int i = 0; i < _Context.numberOfActiveInstruments; ++i)
            {
                instrumentHeaders[i + _Context.numberOfActivePlatforms] = _extractInstrumentHeader();
            }

            // Check for different rates...
            for (int i=0; i< instrumentHeaders.Length; i++)
            {
                // An instrument rate of zero is treated as inheriting the file rate; only a
                // non-zero, different rate is rejected.
                if (instrumentHeaders[i].rate != 0 && instrumentHeaders[i].rate != _Context.rate) throw new ImportException("Unsupported file: An instrument has a different rate. Contact the developers to improve this reader.");
            }

            // Check for allowed channels dimension
            for (int i=0; i<_Context.numberOfActivePlatforms; i++)
            {
                // This guarantees the platform channels form consecutive blocks of six at the
                // start of the scale table.
                if (instrumentHeaders[i].numberOfChannels != BsfContext._btk_bsf_platform_channels) throw new ImportException("Unsupported file: A force platform has more than 6 channels. Contact the developers to improve this reader.");
            }

            // Update file opening options
            options.ChannelCount = _Context.numberOfActivePlatforms;

            // Total channels...
            _Context.totalNumberOfChannels = 0;
            for (int i = 0; i < instrumentHeaders.Length; ++i)
            {
                _Context.totalNumberOfChannels += instrumentHeaders[i].numberOfChannels;
            }

            // Compute from header
            double[] dest = _Context.scale = new double[_Context.totalNumberOfChannels];
            int destcount = 0;
            for (int p = 0; p < instrumentHeaders.Length; ++p)
            {
                if (version == 100)
                {
                    for (int i = 0; i < instrumentHeaders[p].numberOfChannels; ++i)
                    {
                        // Version 100 stores 16-bit raw counts, so the scale comes from the
                        // calibration fields as 1e6 divided by sensitivity × gain × excitation ×
                        // range; version 105 stores doubles that get a scale of 1.
                        dest[i + destcount] = (1e+6) / (instrumentHeaders[p].sensitivity[i] * instrumentHeaders[p].amplifierGain[i] * instrumentHeaders[p].excitationVoltage[i] * instrumentHeaders[p].acquisitionCardRange[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < instrumentHeaders[p].numberOfChannels; ++i)
                    {
                        dest[i + destcount] = 1;
                    }
                }
                destcount += instrumentHeaders[p].numberOfChannels;
            }

            _Context.frameCurrent = 0;
            // Truncated to whole frames; for example, 10.0 s at 1000 Hz gives 10000 frames.
            _Context.frameNumber = (int)(_Context.totaleTimeTrial * _Context.rate);

            // Platform specification in inch to Metric

            // Convert inch to SI and scale factor where needed...
            BsfInstrumentHeader h;

            // Inches to metres for every instrument; this must run before the inter-distance
            // default below, which adds these lengths.
            for (int p = 0; p < instrumentHeaders.Length; ++p)
            {
                h = instrumentHeaders[p];
                h.length *= 0.0254f;
                h.width *= 0.0254f;
                h.offset[0] *= 0.0254f;
                h.offset[1] *= 0.0254f;
                h.offset[2] *= 0.0254f;
            }

            // Convert force, moment where needed
            for (int i=0; i<_Context.numberOfActivePlatforms; i++)
            {
                // The first three channels of each platform are forces converted from pounds-force
                // to newtons; the next three are moments converted from pound-inches to
                // newton-metres.
                dest[i * 6] *= BsfContext._lb_to_N;
                dest[i * 6 + 1] *= BsfContext._lb_to_N;
                dest[i * 6 + 2] *= BsfContext._lb_to_N;
                dest[i * 6 + 3] *= (BsfContext._lb_to_N * 0.0254);
                dest[i * 6 + 4] *= (BsfContext._lb_to_N * 0.0254);
                dest[i * 6 + 5] *= (BsfContext._lb_to_N * 0.0254);

                if (scale != 1.0)
                {
                    for (int j=0; j<6; j++) dest[i * 6 + j] *= scale;
                }
            }

            _Context.corners = new float[12 * _Context.numberOfActivePlatforms];
            _Context.origin = new float[3 * _Context.numberOfActivePlatforms];
            _Context.channel = new short[6 * _Context.numberOfActivePlatforms];
            _Context.globalOrigin = new float[3];

            // Running count of channels in earlier platforms, used to turn each platform's local
            // channel numbers into positions in the full channel list.
            int channelcount = 0;
            for (int p = 0; p < _Context.numberOfActivePlatforms; ++p)
            {
                BsfInstrumentHeader h2 = instrumentHeaders[p];

                // update when distance not computed, otherwise use provied distance.
                if (p > 0 &&
                    h2.interDistance[0] == 0 &&
                    h2.interDistance[1] == 0 &&
                    h2.interDistance[2] == 0)
                {
                    h2.interDistance[1] = (h2.length + instrumentHeaders[p - 1].length) / 2.0f;
                }

                // The global origin accumulates distances platform by platform, so each platform's
                // corners are offset by the sum of all distances up to and including its own.
                _Context.globalOrigin[0] += h2.interDistance[0];
                _Context.globalOrigin[1] += h2.interDistance[1];
                _Context.globalOrigin[2] += h2.interDistance[2];

                // Must run after the origin update, because it reads globalOrigin and writes the
                // channel mapping that the next loop then adjusts.
                _extractConfiguration(p);

                for (int i = 0; i < 6; ++i)
                {
                    // _extractConfiguration stores hardware channel + 1; adding the earlier
                    // platforms' channel count shifts that into the combined numbering.
                    _Context.channel[p * 6 + i] += (short)channelcount;
                }

                channelcount += h2.numberOfChannels;
            }

            _Context.current = new double[_Context.totalNumberOfChannels];

            //Check that the header and file size is correct
            long headerlength = _Reader.BaseStream.Length - _Reader.BaseStream.Position;
            // Version 100 samples are 2-byte integers and version 105 samples are 8-byte doubles;
            // for example, 10000 frames × 12 channels × 2 gives 240000 bytes, which must equal
            // what is left after the header.
            long expectedlength = (long)_Context.frameNumber * _Context.totalNumberOfChannels * (version == 100 ? 2 : 8);
			if (headerlength != expectedlength) throw new ImportException("Unexpected number of data bytes. Found " + headerlength + ", expecting " + expectedlength);
		}

        /// <summary>
        /// Reads one instrument block field by field in file order; any change to the order or
        /// sizes misaligns every later block and the data.
        /// </summary>
        private BsfInstrumentHeader _extractInstrumentHeader()
        {
            BsfInstrumentHeader h = new BsfInstrumentHeader();

            h.headerSize = (int)_BSFReadInt32();
            h.serialNumber = (int)_BSFReadInt32();
            h.layoutPlatformNumber = (int)_BSFReadInt32();
            h.name = _BSFReadString(20);
            h.numberOfChannels = (int)_BSFReadInt32();
            h.hardwareStartChannel = (int)_BSFReadInt32();
            h.hardwareEndChannel = (int)_BSFReadInt32();
            h.softwareStartChannel = (int)_BSFReadInt32();
            h.softwareEndChannel = (int)_BSFReadInt32();
            h.length = _BSFReadFloat();
            h.width = _BSFReadFloat();

            _BSFReadArrayFloat(3, h.offset);
            _BSFReadArrayFloat(BsfContext._btk_bsf_maximum_channel_number, h.sensitivity);

            // Each channel entry occupies 4 bytes, of which only the first 16-bit value is kept.
            for (int i = 0; i < BsfContext._btk_bsf_maximum_channel_number; ++i)
            {
                h.channels[i] = _BSFReadInt16();
                _BSFSeek(2);
            }
            _BSFReadArrayFloat(16, h.transformation);
            _BSFReadArrayFloat(3, h.interDistance);
            _BSFReadArrayFloat(BsfContext._btk_bsf_maximum_channel_number, h.amplifierGain);
            _BSFReadArrayFloat(BsfContext._btk_bsf_maximum_channel_number, h.excitationVoltage);
            _BSFReadArrayFloat(BsfContext._btk_bsf_maximum_channel_number, h.acquisitionCardRange);
            h.zeroPeriod = _BSFReadFloat();
            h.latencyPeriod = _BSFReadFloat();
            h.triggerTime = _BSFReadFloat();
            h.endTime = _BSFReadFloat();
            h.postTrigTime = _BSFReadFloat();
            _BSFReadArrayInt32(BsfContext._btk_bsf_maximum_channel_number, h.zero);
            h.rate = _BSFReadInt32();
            h.triggerValue = _BSFReadFloat();
            h.endValue = _BSFReadFloat();

            return h;
        }

        /// <summary>
        /// Writes the channel mapping, corners and origin for one platform into its slots of the
        /// shared context arrays, using six, twelve and three entries per platform respectively.
        /// </summary>
        private void _extractConfiguration(int platform)
        {
            BsfInstrumentHeader h = _Context.instrumentHeaders[platform];

            float[] origin = _Context.globalOrigin;
            short[] chanel_mapping = _Context.channel;

            // local range start and define corner access...
            float[] cor = _Context.corners;
            float[] orig = _Context.origin;

            int cmIdx = platform * 6;
            int corIdx = platform * 12;
            int origIdx = platform * 3;

            //get mapping of each channel
            for (int i = 0; i < 6; ++i)
            {
                chanel_mapping[cmIdx + i] = (short)(h.channels[i] + 1);
            }

            // Corners are half-width and half-length around the accumulated global origin, at z =
            // 0.
            float width = h.width / 2.0f;
            float length = h.length / 2.0f;
                // update offset
            cor[corIdx++] = width + origin[0];  // x
            cor[corIdx++] = (-length) + origin[1];  // y
            cor[corIdx++] = 0.0f + origin[2];  // z

            cor[corIdx++] = (-width) + origin[0];  // x
            cor[corIdx++] = (-length) + origin[1];    // y
            cor[corIdx++] = 0.0f + origin[2];    // z

            cor[corIdx++] = (-width) + origin[0];  // x
            cor[corIdx++] = (length) + origin[1];  // y
            cor[corIdx++] = 0.0f + origin[2]; // z

            cor[corIdx++] = (width) + origin[0];  // x
            cor[corIdx++] = (length) + origin[1];   // y
            cor[corIdx++] = 0.0f + origin[2];  // z

            orig[origIdx++] = h.offset[0];
            orig[origIdx++] = h.offset[1];
            orig[origIdx++] = h.offset[2];
        }

        private bool GetPoint(List<DataPoint> buffer)
		{
			// At the end the reader is closed, so IsOpen turns false and later calls keep
			// returning false.
			if (_Context.frameCurrent >= _Context.frameNumber)
			{
				ClearReader();
				return false;
			}

			// The time stamp is rounded to four decimals; for example, at 1000 Hz the fourth frame
			// (index 3) is stamped 0.003 s.
			double time = MathHelper.RoundTo(_Context.period * _Context.frameCurrent, 4);
			++_Context.frameCurrent;
			double[] v = _Context.current, dest = _Context.scale;

			// Values...
			if (_Context.version == 100)
			{
				for (int i = 0; i<_Context.totalNumberOfChannels; ++i)
				{
					// Version 100 raw counts are negated before scaling.
					v[i] = (double)(-1.0f * (float) _BSFReadInt16()) * dest[i];
				}
			}
			else
			{
				for (int i = 0; i< _Context.totalNumberOfChannels; ++i)
				{
					v[i] = _BSFReadDouble() * dest[i];
				}
			}

			// Set value into buffer
			for (int p=0; p<buffer.Count; p++)
			{
				DataPoint hsdp = buffer[p] = new DataPoint();
				hsdp.Time = time;
				// These indices choose which file platform feeds each side of an output slot; a
				// negative value means no platform.
				int left = _Options.ChannelIndex(p, true), right = _Options.ChannelIndex(p, false);

				// With a single platform (same index on both sides, or no right side), its
				// vertical force is split evenly, so Z = 800 gives 400 on each side, while X and Y
				// are copied to both sides.
				if (left == right || right < 0)
				{
					if (left >= 0)
					{
						// Platform channels are read as blocks of six, using offsets 0, 1 and 2 of
						// the block for X, Y and Z.
						int left6 = left * 6;
						hsdp.Z = MathHelper.RoundTo(v[left6 + 2], 4);
						hsdp.ZLeft = hsdp.ZRight = MathHelper.RoundTo(hsdp.Z * 0.5, 4);
						hsdp.XLeft = hsdp.XRight = MathHelper.RoundTo(v[left6], 4);
						hsdp.YLeft = hsdp.YRight = MathHelper.RoundTo(v[left6 + 1], 4);
					}
					else
					{
						hsdp.Z = hsdp.ZLeft = hsdp.ZRight = hsdp.XLeft = hsdp.XRight = hsdp.YLeft = hsdp.YRight = 0;
					}
				}
				else
				{
					if (left >= 0)
					{
						int left6 = left * 6;
						hsdp.ZLeft = MathHelper.RoundTo(v[left6 + 2], 4);
						hsdp.XLeft = MathHelper.RoundTo(v[left6], 4);
						hsdp.YLeft = MathHelper.RoundTo(v[left6 + 1], 4);
					}
					else
					{
						hsdp.ZLeft = hsdp.XLeft = hsdp.YLeft = 0;
					}

					if (right >= 0)
					{
						int right6 = right * 6;
						hsdp.ZRight = MathHelper.RoundTo(v[right6 + 2], 4);
						hsdp.XRight = MathHelper.RoundTo(v[right6], 4);
						hsdp.YRight = MathHelper.RoundTo(v[right6 + 1], 4);
					}
					else
					{
						hsdp.ZRight = hsdp.XRight = hsdp.YRight = 0;
					}

					// With two platforms, the total vertical force is the sum of the left and
					// right sides.
					hsdp.Z = MathHelper.RoundTo(hsdp.ZLeft + hsdp.ZRight, 4);
				}
			}

			return true;
        }

        #endregion

        #region Management

        private void Clear()
        {
            ClearData();
            ClearReader();
        }

        private void ClearData()
        {
            _Context = null;
            _Options = null;
        }

        private void ClearReader()
        {
            if (_Reader == null) return;
            _Reader.Dispose();
            _Reader = null;
        }

        #endregion

        #region Disposable

        /// <summary>
        /// Makes repeated Dispose calls no-ops.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Disposing only closes the reader; the parsed context is left in place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    ClearReader();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion
    }
}
