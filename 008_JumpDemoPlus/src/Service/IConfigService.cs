/*
 * Holds a live Config and a DefaultConfig. The platform, layout, list, chart, weight and misc
 * sections each get a CopyDefault, an IsDefault and an UpdateDefault member, and whole-config
 * forms exist too. Factory copies, file import and export through a file dialog service, and the
 * persistence flags sit beside these. Source list scroll, grouping and search state, platform
 * naming and sequence definition choices complete it, and ConfigChanged signals changes.
 */
using JumpDemoPlus.Model;
using ELTENOR.WPFLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IConfigService : INotifyPropertyChanged, IDisposable
	{
		Config Config { get; }
		Config DefaultConfig { get; }

		/// <summary>
		/// IsPersistEnabled is settable, while the two dirty flags are read-only and keep the live
		/// and default configs apart.
		/// </summary>
		bool IsPersistEnabled { get; set; }
		bool IsPersistLiveDirty { get; }
		bool IsPersistDefaultDirty { get; }

		void CopyDefaultConfig();
		bool IsDefaultConfig { get; }

		/// <summary>
		/// Only the factory config has an availability check.
		/// </summary>
		bool IsFactoryConfigAvailable { get; }
		void CopyFactoryConfig();
		bool IsFactoryConfig { get; }

		void CopyDefaultConfigPlatform();
		bool IsDefaultConfigPlatform { get; }

		void CopyDefaultConfigLayout();
		bool IsDefaultConfigLayout { get; }

		void CopyDefaultConfigList();
		bool IsDefaultConfigList { get; }
		/// <summary>
		/// Per-jump-type variants take a jumpTypeId string, and only the list and chart sections
		/// have them.
		/// </summary>
		void CopyDefaultJumpTypeConfigList(string jumpTypeId);
		bool IsDefaultJumpTypeConfigList(string jumpTypeId);

		int ScrolledSourceResultListIndex { get; set; }

		void CopyDefaultConfigChart();
		bool IsDefaultConfigChart { get; }
		void CopyDefaultJumpTypeConfigChart(string jumpTypeId);
		bool IsDefaultJumpTypeConfigChart(string jumpTypeId);

		void CopyDefaultConfigWeight();
		bool IsDefaultConfigWeight { get; }

		void CopyDefaultConfigMisc();
		bool IsDefaultConfigMisc { get; }

		int ScrolledSourceChartListIndex { get; set; }

		void ResetSourceListIndexes();

		void UpdateDefaultConfig();
		void UpdateDefaultConfigPlatform();
		void UpdateDefaultConfigLayout();
		void UpdateDefaultConfigList();
		void UpdateDefaultConfigChart();
		void UpdateDefaultConfigWeight();
		void UpdateDefaultConfigMisc();

		event EventHandler ConfigChanged;

		bool IsSourceGrouped { get; set; }
		string SourceSearch { get; set; }

		bool IsAutoExportPathValid { get; }

		/// <summary>
		/// When omitted, liveConfig is true.
		/// </summary>
		bool Export(IFileDialogService dialogService, bool liveConfig = true);
		bool Import(IFileDialogService dialogService, bool liveConfig = true);

		// allow name of platforms to be played with regarding monitors and offline activity
		IPlatformName PlatformName { get; set; }

		List<SequenceDefn> SequenceDefnChoices { get; }
		SequenceDefn SingleSequenceDefn { get; }
		int DistinctSequenceCount { get; }
		bool IsMultiSequenceDefn { get; }

		string SequenceDefnInfo { get; }
	}
}
