using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// Stores all the information required by the Kistler provider - this configuration
   /// is a one-to-one mapping to Kistler.LorreTra types.
   /// </summary>
   public class KistlerConfig : BindableBase, IDeepCopyable<KistlerConfig>, IProviderConfig
   {
      /// <summary>
      /// Public constants
      /// </summary>
      public static readonly string PLATENAME_LEFT = "Left";
      /// <summary>
      /// PLATENAME_LEFT and PLATENAME_RIGHT prefix the device names built in
      /// GetKistlerConfiguration, followed by the platform index, e.g. "Left0", "Right0".
      /// </summary>
      public static readonly string PLATENAME_RIGHT = "Right";

      // tracing
      public static TraceSource Trace => PlatformTrace.Source;

      // backing variables
      KistlerBoardType _boardType;
      int _boardNo;
      KistlerRangeType _rangeType;

      /// <summary>
      /// Board properties - PUBLIC
      /// </summary>
      public KistlerBoardType BoardType
      {
         get => _boardType;
         // MaxDAQPlateNo is derived from BoardType, so changing the board also raises a change
         // notice for it.
         set => SetPropertyWithDependants( ref _boardType, value, nameof( MaxDAQPlateNo ), nameof( BoardType ) );
      }

      public int BoardNo
      {
         get => _boardNo;
         set => SetProperty( ref _boardNo, value );
      }

      public KistlerRangeType RangeType
      {
         get => _rangeType;
         set => SetProperty( ref _rangeType, value );
      }

      /// <summary>
      /// Maximum number of supported DAQ channels - set according to BoardType
      /// </summary>
      public const int NUM_DAQ_CHANNELS_PER_PLATE = 8;
      /// <summary>
      /// BoardNo must lie in MIN_BOARD_NO..MAX_BOARD_NO inclusive, as checked by Validate.
      /// </summary>
      public const int MIN_BOARD_NO = 0;
      public const int MAX_BOARD_NO = 16;
      public const int MAX_PLATE_NO_5691 = 2;
      public const int MAX_PLATE_NO_5695 = 8;
      /// <summary>
      /// DAQ plate numbers are 1-based; MIN_PLATE_NO is the lowest valid channel.
      /// </summary>
      public const int MIN_PLATE_NO = 1;

      /// <summary>
      /// Derived from BoardType and not persisted; it returns 2 for the 5691, 8 for the 5695 and 0
      /// for any other board.
      /// </summary>
      [Newtonsoft.Json.JsonIgnore]
      public int MaxDAQPlateNo
      {
         get
         {
            switch( BoardType )
            {
               case KistlerBoardType.brdKistler5691A1:
                  return MAX_PLATE_NO_5691;

               case KistlerBoardType.brdKistler5695A1:
                  return MAX_PLATE_NO_5695;
            }

            // With zero as the maximum, Validate rejects every platform channel for an unsupported
            // board type.
            return 0;
         }
      }

      // Force plate configuration
      [XmlElement( "ForcePlate" )]
      public ObservableCollection<KistlerForcePlate> ForcePlates { get; set; } = new ObservableCollection<KistlerForcePlate>();

      // Platform configuration
      public ObservableCollection<KistlerPlatformConfig> Platforms { get; set; } = new ObservableCollection<KistlerPlatformConfig>();

      /// <summary>
      /// The provider counts as enabled only when at least one platform is defined; force plate
      /// definitions alone do not enable it.
      /// </summary>
      [Newtonsoft.Json.JsonIgnore]
      public bool IsEnabled => Platforms.Count > 0;

      /// <summary>
      /// Add a new default force plate definition
      /// </summary>
      /// <returns></returns>
      public KistlerForcePlate AddForcePlate()
      {
         var forcePlate = KistlerForcePlate.Default();
         ForcePlates.Add( forcePlate );
         return forcePlate;
      }

      /// <summary>
      /// Remove the specified force plate definition
      /// </summary>
      /// <returns></returns>
      public void RemoveForcePlate( int idx )
      {
         // The index must refer to an existing definition; it is checked before anything is
         // changed.
         if( idx < 0 || idx >= ForcePlates.Count )
         {
            throw new ArgumentException( "Force plate index is out of range", nameof( idx ) );
         }

         // A plate referenced by any platform cannot be removed, because the platforms hold
         // positional indexes into ForcePlates.
         if( Platforms.IsForcePlateInUse( idx ) )
         {
            throw new InvalidOperationException( "Force plate is used by one or more defined platforms" );
         }

         // Remove the force plate
         ForcePlates.RemoveAt( idx );

         // And rejigger any references above the deleted plate
         Platforms.AdjustRemovedForcePlateIndex( idx );
      }

      /// <summary>
      /// Validate the configuration
      /// </summary>
      public void Validate()
      {
         // The board type is checked first, since MaxDAQPlateNo depends on it and the platform
         // checks below rely on that limit.
         if( BoardType != KistlerBoardType.brdKistler5691A1 && BoardType != KistlerBoardType.brdKistler5695A1 )
         {
            throw new InvalidOperationException( "LorreTra only supports Kistler DAQ device types 5691 and 5695" );
         }

         if( BoardNo < MIN_BOARD_NO || BoardNo > MAX_BOARD_NO )
         {
            throw new InvalidOperationException( $"DAQ board number must be between 0 and 16" );
         }

         foreach( var fp in ForcePlates )
         {
            fp.Validate();
         }

         foreach( var pl in Platforms )
         {
            pl.Validate( MaxDAQPlateNo );
         }

         // check for all devices configured as different channels
         var chanset = new HashSet<int>();
         // Each DAQ plate number may appear only once across all left and right devices, e.g. two
         // platforms both using channel 2 are rejected. A right device is counted only when it is
         // set.
         foreach( var pl in Platforms )
         {
            if( pl.LeftDevice != null && !chanset.Add( pl.LeftDevice.DAQPlateNo ) )
            {
               throw new KistlerException( $"Channel number {pl.LeftDevice.DAQPlateNo} is used in multiple platform definitions" );
            }
            if( pl.RightDevice != null && pl.RightDevice.IsSet && !chanset.Add( pl.RightDevice.DAQPlateNo ) )
            {
               throw new KistlerException( $"Channel number {pl.RightDevice.DAQPlateNo} is used in multiple platform definitions" );
            }
         }
      }

      //
      // Generate the Kistler device configuration for the LorreTra API
      //
      public KistlerConfiguration GetKistlerConfiguration()
      {
         // Validation runs first, so every platform has a valid left device and every channel is
         // in range before the devices are built.
         Validate();

         KistlerConfiguration config = new KistlerConfiguration
         {
            ConfigurationName = "Configuration 1",
         };

         // Walk the platform configurations and add a device for each plate
         for( int pl = 0; pl < Platforms.Count; pl++ )
         {
            // One or two devices are added per platform, in platform order, left before right.
            var leftDevice = GetKistlerDevice( Platforms[pl].LeftDevice, PLATENAME_LEFT + pl.ToString() );
            config.Device.Add( leftDevice );

            // A right device is only added when it is set; otherwise the platform is single and
            // only the left device is produced.
            if( !Platforms[pl].IsSingle )
            {
               var rightDevice = GetKistlerDevice( Platforms[pl].RightDevice, PLATENAME_RIGHT + pl.ToString() );
               config.Device.Add( rightDevice );
            }
         }

         return config;
      }

      /// <summary>
      /// Each DAQ plate occupies NUM_DAQ_CHANNELS_PER_PLATE consecutive amp channels, so the offset
      /// is (DAQPlateNo - 1) * 8, e.g. plate 1 gives 0 and plate 3 gives 16.
      /// </summary>
      KistlerDevice GetKistlerDevice( KistlerDeviceConfig config, string deviceName )
      {
         // Kistler plate and amp channels run vertically e.g. 1,2,3,4, 5,6,7,8, 9...

         int amp = (config.DAQPlateNo - 1) * NUM_DAQ_CHANNELS_PER_PLATE;

         // ForcePlateIdx indexes ForcePlates directly; this relies on Validate having run.
         return ForcePlates[config.ForcePlateIdx].ToKistlerDevice( amp, deviceName );
      }

      /// <summary>
      /// JSON serialization methods for IO.
      /// The UI will serialize using JSON but can can deserialize either method.
      /// </summary>
      public string Serialize()
      {
         return Serialize( this );
      }

      /// <summary>
      /// Serialize a configuration object - used to store settings in a component.
      /// </summary>
      /// <returns></returns>
      public static string Serialize( KistlerConfig config )
      {
         try
         {
            return Newtonsoft.Json.JsonConvert.SerializeObject( config, Newtonsoft.Json.Formatting.Indented );
         }
         catch( Exception ex )
         {
            Trace.TraceError( "Failure serialising Kistler configuration - {0}", ex.Message );
            // Failures are traced and reported as null rather than thrown, so callers must check
            // for null.
            return null;
         }
      }

      public static KistlerConfig Deserialize( string data )
      {
         // Empty or whitespace-only input gives null rather than a default configuration.
         if( string.IsNullOrWhiteSpace( data ) )
         {
            return null;
         }

         // auto-detect XML or JSON serialized data
         if( data.StartsWith( "<?xml" ) )
         {
            // The XML check is case-sensitive and requires the declaration at the very start;
            // leading whitespace sends the data to the JSON parser.
            return _DeserializeXml( data );
         }

         try
         {
            // Both the JSON and XML paths return null on a parse failure, after tracing the error.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<KistlerConfig>( data );
         }
         catch( Exception ex )
         {
            Trace.TraceError( "Failure deserialising Kistler configuration - {0}", ex.Message );
            return null;
         }
      }

      /// <summary>
      /// Deserialize a configuration object - used to retrieve settings from a component.
      /// </summary>
      /// <returns></returns>
      static KistlerConfig _DeserializeXml( string xml )
      {
         if( string.IsNullOrWhiteSpace( xml ) )
         {
            return null;
         }

         try
         {
            // Configure to ignore any whitespace in the XML document
            var xmlSettings = new XmlReaderSettings()
            {
               IgnoreWhitespace = true,
               IgnoreComments = true,
            };
            // ForcePlates is read from repeated "ForcePlate" elements, as set by its XmlElement
            // attribute.
            var serializer = new XmlSerializer( typeof( KistlerConfig ) );
            using( var sr = new StringReader( xml ) )
            using( var sx = XmlReader.Create( sr, xmlSettings ) )
            {
               return serializer.Deserialize( sx ) as KistlerConfig;
            }
         }
         catch( Exception ex )
         {
            Trace.TraceError( "Failure deserialising Kistler configuration - {0}", ex.Message );
            return null;
         }
      }

      /// <summary>
      /// Deep Copy methods
      /// </summary>
      public void DeepCopyTo( KistlerConfig copy )
      {
         // Platforms is copied element by element, so the copy has its own Platforms collection.
         copy.BoardType = BoardType;
         copy.BoardNo = BoardNo;
         copy.RangeType = RangeType;
         copy.ForcePlates = ForcePlates?.DeepCopy();
         copy.Platforms = Platforms == null ? null : new ObservableCollection<KistlerPlatformConfig>( Platforms.Select( p => p.DeepCopy() ) );
      }

      public KistlerConfig DeepCopy()
      {
         var copy = new KistlerConfig();
         DeepCopyTo( copy );
         return copy;
      }

   }

   /// <summary>
   /// Manage a platform configuration which consists of left and right force plate configs 
   /// along with the name to write to the OpenField.txt files.
   /// </summary>
   public class KistlerPlatformConfig : BindableBase, IDeepCopyable<KistlerPlatformConfig>
   {
      private string _name = "";

      private KistlerDeviceConfig _leftDevice;
      private KistlerDeviceConfig _rightDevice;

      // The name of the platform
      public string Name
      {
         get => _name;
         // Each setter also raises change notices for the derived IsSet and IsSingle flags, which
         // depend on the devices.
         set => SetPropertyWithDependants( ref _name, value, nameof( IsSet ) + "," + nameof( IsSingle ), nameof( Name ) );
      }

      // Left plate configuration
      public KistlerDeviceConfig LeftDevice
      {
         get => _leftDevice;
         set => SetPropertyWithDependants( ref _leftDevice, value, nameof( IsSet ) + "," + nameof( IsSingle ), nameof( LeftDevice ) );
      }

      // Right plate configuration
      [Newtonsoft.Json.JsonProperty( NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore )]
      public KistlerDeviceConfig RightDevice
      {
         get => _rightDevice;
         set => SetPropertyWithDependants( ref _rightDevice, value, nameof( IsSet ) + "," + nameof( IsSingle ), nameof( RightDevice ) );
      }

      [Newtonsoft.Json.JsonIgnore]
      public bool IsSet => _leftDevice != null && _leftDevice.IsSet && (_rightDevice == null || _rightDevice.IsSet);

      // if the right device is not set then treat as a single platform
      [Newtonsoft.Json.JsonIgnore]
      public bool IsSingle => _leftDevice != null && _leftDevice.IsSet && (_rightDevice == null || !_rightDevice.IsSet);

      /// <summary>
      /// Constructors
      /// </summary>
      KistlerPlatformConfig() { }

      public KistlerPlatformConfig( string name, KistlerDeviceConfig leftDevice = null, KistlerDeviceConfig rightDevice = null )
      {
         _name = name;
         // The constructor stores copies of the devices, so later changes to the passed-in objects
         // do not affect this platform.
         _leftDevice = leftDevice?.DeepCopy();
         _rightDevice = rightDevice?.DeepCopy();
      }

      /// <summary>
      /// Validate the platform configuration
      /// </summary>
      public void Validate( int maxDAQPlateNo )
      {
         // The left device is required; its channel must lie in 1..maxDAQPlateNo.
         if( LeftDevice == null || LeftDevice.ForcePlateIdx < 0 )
         {
            throw new InvalidOperationException( "Left platform assignment required - for a single platform set the left plate only" );
         }
         if( LeftDevice.DAQPlateNo < 1 )
         {
            throw new InvalidOperationException( "Left force plate channel is invalid" );
         }
         else if( LeftDevice.DAQPlateNo > maxDAQPlateNo )
         {
            throw new InvalidOperationException( "Left force plate channel is not supported by the selected DAQ" );
         }

         // A right device with a negative ForcePlateIdx is treated as absent and its channel is
         // not checked.
         if( RightDevice != null && RightDevice.ForcePlateIdx >= 0 )
         {
            if( RightDevice.DAQPlateNo < 1 )
            {
               throw new InvalidOperationException( "Right force plate channel is invalid" );
            }
            else if( RightDevice.DAQPlateNo > maxDAQPlateNo )
            {
               throw new InvalidOperationException( "Right force plate channel is not supported by the selected DAQ" );
            }
         }
      }

      /// <summary>
      /// Deep Copy methods
      /// </summary>
      public KistlerPlatformConfig DeepCopy()
      {
         var copy = new KistlerPlatformConfig( _name, _leftDevice, _rightDevice );
         return copy;
      }

   }

   /// <summary>
   /// Defines the DAQ plate to force plate assignment mapping
   /// </summary>
   public class KistlerDeviceConfig : BindableBase, IDeepCopyable<KistlerDeviceConfig>
   {
      /// <summary>
      /// Both values start at -1, meaning unassigned; IsSet needs ForcePlateIdx &gt;= 0 and
      /// DAQPlateNo &gt; 0.
      /// </summary>
      int _forcePlateIdx = -1;
      int _daqPlateNo = -1;

      // The index into the ForcePlates collection
      public int ForcePlateIdx
      {
         get => _forcePlateIdx;
         set => SetPropertyWithDependants( ref _forcePlateIdx, value, nameof( IsSet ), nameof( ForcePlateIdx ) );
      }

      // The DAQ plate number to which the sensor is attached
      public int DAQPlateNo
      {
         get => _daqPlateNo;
         set => SetPropertyWithDependants( ref _daqPlateNo, value, nameof( IsSet ), nameof( DAQPlateNo ) );
      }

      [Newtonsoft.Json.JsonIgnore]
      public bool IsSet => ForcePlateIdx >= 0 && DAQPlateNo > 0;

      public KistlerDeviceConfig DeepCopy()
      {
         return new KistlerDeviceConfig { ForcePlateIdx = ForcePlateIdx, DAQPlateNo = DAQPlateNo };
      }

   }

}
