/*
 * Sampling back end. It can be set up from a platform, a monitor, files or nothing, is driven by
 * Start, Pause and Stop, and reports actions, recordings, detected jumps, weight results,
 * sampling, platform errors, status, received points and raw buffers through events. Platforms are
 * listed both physically and as mapped, and the indexed lookups take a physical flag to choose
 * between the two lists.
 */
using JumpDemoPlus.Model;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Measurement;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace JumpDemoPlus.Service
{
	public interface IDataService : INotifyPropertyChanged, IDisposable
	{
		event EventHandler<DataServiceActionEventArgs> Action;
		event EventHandler<DataServiceRecordingEventArgs> RecordingStarted;
		event EventHandler<DataServiceJumpEventArgs> JumpDetected;
		event EventHandler<DataServiceWeightResultEventArgs> WeightUpdate;
		event EventHandler<MuxedSamplingActionEventArgs> SamplingAction;
		event EventHandler<DataServicePlatformErrorEventArgs> PlatformError;
		event EventHandler<DataServiceStatusUpdateEventArgs> StatusUpdated;
		event EventHandler<DataServicePointsReceivedEventArgs> PointsReceived;
		event EventHandler<DataServiceRawBufferEventArgs> RawBuffer;

		void SetActivation(ActivationUpdate activation);

		IPlatform PointSource { get; }

		ILiveSampleSource LiveSampleSource { get; }

		int PlatformCount { get; }
		List<int> PlatformMultiplexor { get; set; }
		IReadOnlyList<PlatformInfo> PhysicalPlatforms { get; }
		IReadOnlyList<PlatformInfo> MappedPlatforms { get; }

		PlatformInfo GetPlatformInfo(int index, bool physical);
		/// <summary>
		/// Both name prefixes are optional and default to null.
		/// </summary>
		string GetPlatformName(int index, bool physical, string initUnknownPre = null, string bareUnknownPre = null);
		bool IsPlatformValid(int index, bool physical);
		PlatformPowerStatus GetPlatformPowerStatus(int index, bool physical);

		PlatformConfig PlatformConfig { get; set; }

		DataServicePlatformEnum PlatformType { get; }
		IPlatformName PlatformName { get; }
		DataServicePlatformItem[] PlatformList { get; }

		/// <summary>
		/// The platform providers loaded from the plug-ins; changes are raised as "Providers".
		/// </summary>
		List<IPlatformProvider> Providers { get; }

		int ContextCount { get; set; }
		/// <summary>
		/// Adding and removing both take a start index and a count and return an int.
		/// </summary>
		int AddVirtualPlatforms(int index, int count);
		int RemoveVirtualPlatforms(int index, int count);

		int VirtualPlatformCount { get; }

		int VirtualPlatformIndex { get; set; }

		bool IsVirtual { get; }
		int SamplingFrequency { get; }

		/// <summary>
		/// InitPlatform, InitMonitor, Start and Stop return bool, while InitFiles, InitNone and
		/// Release return nothing.
		/// </summary>
		bool InitPlatform(bool all, bool reuse, int samplingFrequency);
		bool InitMonitor();
		void InitFiles(string[] filePaths, IDataImportDialogService dialogService, bool optionsRequested);
		void InitNone();
		void Release();

		bool IsConfigured { get; }
		bool IsFixed { get; }
		bool IsStream { get; }
		bool IsRecordable { get; }
		bool IsRecording { get; }
		bool IsPauseable { get; }
		bool IsPaused { get; }
		bool IsMonitoring { get; }
		bool IsWeighable { get; }

		bool Start();
		bool Stop();
		/// <summary>
		/// When omitted, pause is true.
		/// </summary>
		void Pause(bool pause = true);

		/// <summary>
		/// The weight detector options and the wanted flag are settable, while WeighState and
		/// IsWeighing are read-only.
		/// </summary>
		WeightDetectorOptions WeightDetectorOptions { get; set; }
		bool IsWeightWanted { get; set; }
		WeighStateTypeEnum WeighState { get; }
		bool IsWeighing { get; }

		List<JumpTypeParam> DetectJumpTypeParams { get; set; }

		/// <summary>
		/// Asynchronous: it returns a Task and works on one platform's recording, its data points
		/// and an accepted weight.
		/// </summary>
		Task Redetect(int platformIdx, Recording recording, ISampleList<DataPoint> dataPoints, double acceptedWeight);
	}
}
