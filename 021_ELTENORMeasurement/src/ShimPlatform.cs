/*
 * A PlatformBase whose lifecycle steps are decided by event handlers. Initialize, StartRecording,
 * StopRecording, PauseRecording and ZeroPlatform each raise their Shim event with a fresh
 * ShimResultEventArgs, and change state only if Result is still true afterwards. AddAction and
 * AddPoints let other code push sampling actions and data points through the base notifications as
 * if the platform produced them.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Platform;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Measurement
{
	public class ShimResultEventArgs : EventArgs
	{
		/// <summary>
		/// Defaults to true, so with no handler the step goes ahead. All handlers share one
		/// instance, so the last one to write Result decides.
		/// </summary>
		public bool Result { get; set; } = true;
	}

	public class ShimPlatform : PlatformBase
	{
		public event EventHandler<ShimResultEventArgs> ShimInitialize;
		public event EventHandler<ShimResultEventArgs> ShimStart;
		public event EventHandler<ShimResultEventArgs> ShimStop;
		public event EventHandler<ShimResultEventArgs> ShimPause;
		public event EventHandler<ShimResultEventArgs> ShimZero;

		private string _Description;

		public override string PlatformTitle
		{
			get { return _Description; }
		}

		public ShimPlatform( string description )
		{
			_Description = description;

			SetPlatformCount( 1 );
		}

		/// <summary>
		/// A count below 1 becomes 1, and an unchanged count keeps the current platforms. Otherwise
		/// all platforms are rebuilt and titled with the description and a number counted from 1,
		/// so description "Shim" with count 2 gives "Shim 1" and "Shim 2".
		/// </summary>
		public void SetPlatformCount( int count )
		{
			if( count < 1 )
			{
				count = 1;
			}

			if( PlatformCount == count )
			{
				return;
			}

			ClearPlatforms();

			for( int p = 0; p < count; p++ )
			{
				AddPlatform( new PlatformInfo( PlatformTitle + " " + (p + 1), "0", "ShimPlatform", RecordingType.Single, RecordingOutputs.All, null ) );
			}
		}

		public override bool Initialize()
		{
			var result = new ShimResultEventArgs();

			ShimInitialize?.Invoke( this, result );

			if( !result.Result )
			{
				return false;
			}

			IsInitialized = true;

			return true;
		}

		public override void PauseRecording( bool pause )
		{
			// A request that matches the current state returns before ShimPause is raised.
			if( pause == IsPaused )
			{
				return;
			}

			var result = new ShimResultEventArgs();

			ShimPause?.Invoke( this, result );

			if( !result.Result )
			{
				return;
			}

			IsPaused = pause;

			OnPausedRecording( pause );
		}

		public override void StartRecording()
		{
			var result = new ShimResultEventArgs();

			ShimStart?.Invoke( this, result );

			if( !result.Result )
			{
				return;
			}

			IsRecording = true;

			OnStartedRecording();
		}

		public override void StopRecording()
		{
			var result = new ShimResultEventArgs();

			ShimStop?.Invoke( this, result );

			if( !result.Result )
			{
				return;
			}

			IsRecording = false;

			OnStoppedRecording();
		}

		public override void ZeroPlatform()
		{
			var result = new ShimResultEventArgs();

			ShimZero?.Invoke( this, result );

			if( !result.Result )
			{
				return;
			}

			IsZeroed = true;
		}

		public void AddAction( int platformIdx, ISampleAction action )
		{
			OnSamplingAction( platformIdx, action );
		}

		public void AddPoints( int platformIdx, IList<DataPoint> dataPoints )
		{
			OnPointsReceived( platformIdx, dataPoints );
		}
	}
}
