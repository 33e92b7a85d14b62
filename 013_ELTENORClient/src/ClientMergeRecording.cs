/*
 * Keeps a local Recording in step with a remote one as the remote copy raises property-change
 * events, using a third Compare copy that holds the last remote values seen. For each handled
 * property, nothing happens unless Remote differs from Compare. When it does, Local takes the
 * remote value if remote is favoured or Local still matches Compare, and Compare then takes the
 * remote value in either case. Local, Remote, Compare and IsFavourRemote are supplied by the
 * ClientMerge base.
 */
using System.ComponentModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client;

/// <summary>
/// This class resolves recordings that have been changed concurrently remote and local.
/// 
/// When a remote property changes, the local copy takes the remote value when remote is favoured
/// or the local value matches the compare copy, and the compare copy takes it too.
/// </summary>
public class ClientMergeRecording : ClientMerge<Recording>
{
	/// <summary>
	/// Remote changes win by default; pass false so that a local edit made since the last remote
	/// value survives later remote changes to the same property.
	/// </summary>
	public ClientMergeRecording(IClientRegister service, bool isFavourRemote = true) : base(service, isFavourRemote) { }

	/// <summary>
	/// Two links count as the same when their EntityId values match, so the Tests lists are
	/// compared by ids rather than by the link objects themselves.
	/// </summary>
	static bool _jumpComparer(EntityLink x, EntityLink y) => x.EntityId == y.EntityId;

	protected override void Remote_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Property names outside the cases below, including a null name, match no case and are
		// ignored.
		switch (e.PropertyName)
		{
			case nameof(Recording.Id):
				// Every case follows the same order: test Local against the old Compare, then update
				// Compare. In non-favoured mode Local is overwritten only when it still equals the
				// last seen remote value.
				if (Remote.Id != Compare.Id)
				{
					if (IsFavourRemote || Local.Id == Compare.Id)
						Local.Id = Remote.Id;
					Compare.Id = Remote.Id;
				}
				break;

			case nameof(Recording.Athlete):
				if (EntityLink.IsEqualIds(Remote.Athlete, Compare.Athlete) == false)
				{
					if (IsFavourRemote || EntityLink.IsEqualIds(Local.Athlete, Compare.Athlete))
						Local.Athlete = Remote.Athlete;
					Compare.Athlete = Remote.Athlete;
				}
				break;

			// The three recorded-time properties merge as one unit: for example, if remote changes
			// only RecordedOffset while Local has its own Recorded edit, non-favoured mode keeps
			// all three local values and Compare takes all three remote ones.
			case nameof(Recording.Recorded):
			case nameof(Recording.RecordedOffset):
			case nameof(Recording.RecordedTimezone):
				if (Remote.Recorded != Compare.Recorded || Remote.RecordedOffset != Compare.RecordedOffset || Remote.RecordedTimezone != Compare.RecordedTimezone)
				{
					if (IsFavourRemote || (Local.Recorded == Compare.Recorded && Local.RecordedOffset == Compare.RecordedOffset && Local.RecordedTimezone == Compare.RecordedTimezone))
					{
						Local.CopyRecorded(Remote);
					}
					Compare.CopyRecorded(Remote);
				}
				break;

			case nameof(Recording.RecordingInfo):
				if (Remote.RecordingInfo != Compare.RecordingInfo)
				{
					if (IsFavourRemote || Local.RecordingInfo == Compare.RecordingInfo)
						Local.RecordingInfo = Remote.RecordingInfo;
					Compare.RecordingInfo = Remote.RecordingInfo;
				}
				break;
			case nameof(Recording.DataSource):
				if (Remote.DataSource != Compare.DataSource)
				{
					if (IsFavourRemote || Local.DataSource == Compare.DataSource)
						Local.DataSource = Remote.DataSource;
					Compare.DataSource = Remote.DataSource;
				}
				break;
			case nameof(Recording.RecordingType):
				if (Remote.RecordingType != Compare.RecordingType)
				{
					if (IsFavourRemote || Local.RecordingType == Compare.RecordingType)
						Local.RecordingType = Remote.RecordingType;
					Compare.RecordingType = Remote.RecordingType;
				}
				break;
			case nameof(Recording.RecordingOutput):
				if (Remote.RecordingOutput != Compare.RecordingOutput)
				{
					if (IsFavourRemote || Local.RecordingOutput == Compare.RecordingOutput)
						Local.RecordingOutput = Remote.RecordingOutput;
					Compare.RecordingOutput = Remote.RecordingOutput;
				}
				break;
			case nameof(Recording.SamplingFrequency):
				if (Remote.SamplingFrequency != Compare.SamplingFrequency)
				{
					if (IsFavourRemote || Local.SamplingFrequency == Compare.SamplingFrequency)
						Local.SamplingFrequency = Remote.SamplingFrequency;
					Compare.SamplingFrequency = Remote.SamplingFrequency;
				}
				break;
			case nameof(Recording.Duration):
				if (Remote.Duration != Compare.Duration)
				{
					if (IsFavourRemote || Local.Duration == Compare.Duration)
						Local.Duration = Remote.Duration;
					Compare.Duration = Remote.Duration;
				}
				break;
			case nameof(Recording.File):
                if (Remote.File != Compare.File)
				{
					if (IsFavourRemote || Local.File == Compare.File)
						Local.File = Remote.File;
					Compare.File = Remote.File;
				}
				break;
			case nameof(Recording.Tests):
				// The Tests list is judged as a whole, so one differing id in either list decides
				// the outcome for the entire list rather than item by item.
				if (Remote.Tests.ContentEquals(Compare.Tests, _jumpComparer) == false)
				{
					if (IsFavourRemote || Local.Tests.ContentEquals(Compare.Tests, _jumpComparer))
						Local.Tests.CopyRange(Remote.Tests);
					Compare.Tests.CopyRange(Remote.Tests);
				}
				break;

			case nameof(Recording.Info):
				if (Remote.Info != Compare.Info)
				{
					if (IsFavourRemote || Local.Info == Compare.Info)
						Local.Info = Remote.Info;
					Compare.Info = Remote.Info;
				}
				break;
		}
	}
}
