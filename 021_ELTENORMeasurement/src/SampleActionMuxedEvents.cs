/*
 * Event-argument subclasses that carry a physical platform index next to the base PlatformIdx, and
 * show it in ToString. The extension methods turn plain args into their muxed form, with the
 * physical index defaulting to the platform index, and read the physical index back from either
 * kind. MuxMerge groups points events by PlatformIdx. Within each platform, it joins consecutive
 * events that share a physical index into one event.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Measurement
{
	public class MuxedSamplingActionEventArgs: SamplingActionEventArgs
	{
		public int PhysicalPlatformIdx { get;}

		public MuxedSamplingActionEventArgs( int platformIdx, ISampleAction action, int physicalPlatformIdx ) : base( platformIdx, action )
		{
			PhysicalPlatformIdx = physicalPlatformIdx;
		}

		public override string ToString()
		{
			// Shows the physical index counted from 1, so index 0 gives "(R1)".
			return $"{base.ToString()} (R{PhysicalPlatformIdx + 1})";
		}
	}

	public class MuxedSamplingErrorEventArgs : SamplingErrorEventArgs
	{
		public int PhysicalPlatformIdx { get; }

		/// <summary>
		/// The base constructor takes its arguments in a different order from this one.
		/// </summary>
		public MuxedSamplingErrorEventArgs( int platformIdx, string errMsg, Exception errException, bool samplingAborted, int physicalPlatformIdx ) : base( errMsg, errException, platformIdx, samplingAborted )
		{
			PhysicalPlatformIdx = physicalPlatformIdx;
		}

		public override string ToString()
		{
			return $"{base.ToString()} (R{PhysicalPlatformIdx + 1})";
		}
	}

	public class MuxedStatusUpdatedEventArgs : StatusUpdatedEventArgs
	{
		public int PhysicalPlatformIdx { get; }

		public MuxedStatusUpdatedEventArgs( int platformIdx, PlatformPowerStatus powerStatus, int physicalPlatformIdx ) : base( powerStatus, platformIdx )
		{
			PhysicalPlatformIdx = physicalPlatformIdx;
		}

		public override string ToString()
		{
			return $"{base.ToString()} (R{PhysicalPlatformIdx + 1})";
		}
	}

	public class MuxedPointsReceivedEventArgs: PointsReceivedEventArgs
	{
		public int PhysicalPlatformIdx { get; }

		public MuxedPointsReceivedEventArgs( int platformIdx, IList<DataPoint> dataPoints, int physicalPlatformIdx ) : base( platformIdx, dataPoints )
		{
			PhysicalPlatformIdx = physicalPlatformIdx;
		}

		public override string ToString()
		{
			return $"{base.ToString()} (R{PhysicalPlatformIdx + 1})";
		}
	}

	public static class MuxedEventArgsExtensions
	{
		public static MuxedSamplingActionEventArgs ToMuxed( this SamplingActionEventArgs args )
		{
			// Args that are already muxed are returned as they are. Others are copied, with the
			// physical index set to the platform index.
			return args as MuxedSamplingActionEventArgs ?? new MuxedSamplingActionEventArgs( args.PlatformIdx, args.Action, args.PlatformIdx );
		}

		public static MuxedSamplingErrorEventArgs ToMuxed( this SamplingErrorEventArgs args )
		{
			return args as MuxedSamplingErrorEventArgs ?? new MuxedSamplingErrorEventArgs( args.PlatformIdx, args.ErrorMessage, args.ErrorException, args.SamplingAborted, args.PlatformIdx );
		}

		public static MuxedStatusUpdatedEventArgs ToMuxed( this StatusUpdatedEventArgs args )
		{
 		   return args as MuxedStatusUpdatedEventArgs ?? new MuxedStatusUpdatedEventArgs( args.PlatformIdx, args.PowerStatus, args.PlatformIdx );
		}

		public static int PhysicalPlatformIndex( this SamplingActionEventArgs args )
		{
			// Non-muxed args fall back to PlatformIdx, so callers can read both kinds the same
			// way.
			return ( args as MuxedSamplingActionEventArgs )?.PhysicalPlatformIdx ?? args.PlatformIdx;
		}

		public static int PhysicalPlatformIndex( this SamplingErrorEventArgs args )
		{
			return ( args as MuxedSamplingErrorEventArgs )?.PhysicalPlatformIdx ?? args.PlatformIdx;
		}

		public static int PhysicalPlatformIndex( this StatusUpdatedEventArgs args )
		{
			return ( args as MuxedStatusUpdatedEventArgs )?.PhysicalPlatformIdx ?? args.PlatformIdx;
		}

		public static int PhysicalPlatformIndex( this PointsReceivedEventArgs args )
		{
			return ( args as MuxedPointsReceivedEventArgs )?.PhysicalPlatformIdx ?? args.PlatformIdx;
		}

		public static List<PointsReceivedEventArgs> MuxMerge( this List<PointsReceivedEventArgs> events )
		{
			using ( TimerStats.Monitor( "MuxedEventArgsExtensions-MuxMerge" ) )
			{
				// A null list or a list with one event is returned unchanged, as the same
				// instance.
				if( events == null || events.Count < 2 )
				{
					return events;
				}

				// Maps each PlatformIdx to its runs in arrival order. Each run pairs a physical
				// index with the points gathered for it.
				var dict = new Dictionary<int, List<Tuple<int, List<DataPoint>>>>();

				foreach( var evt in events )
				{
					var list = dict.FindValue( evt.PlatformIdx );

					if( list == null )
					{
						dict[evt.PlatformIdx] = list = new List<Tuple<int, List<DataPoint>>>();
					}

					// A new run starts only when the physical index differs from the previous one
					// for that platform. For example, physical indexes 2, 2, 3, 2 give runs 2, 3,
					// 2, with the points of the first two events joined.
					if( list.Count == 0 || list.LastItem().Item1 != evt.PhysicalPlatformIndex() )
					{
						list.Add( Tuple.Create( evt.PhysicalPlatformIndex(), new List<DataPoint>() ) );
					}

					list.LastItem().Item2.AddRange( evt.DataPoints );
				}

				// Every output event is muxed and gets a new point list. Run order within a
				// platform is kept, while platforms follow the dictionary's enumeration order.
				return dict.SelectMany( kv => kv.Value.Select( v => (PointsReceivedEventArgs)new MuxedPointsReceivedEventArgs( kv.Key, v.Item2, v.Item1 ) ) ).ToList();
			}
		}
	}
}
