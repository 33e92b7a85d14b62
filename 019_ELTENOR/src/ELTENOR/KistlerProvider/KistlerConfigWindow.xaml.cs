/*
 * Dialog that edits a Kistler configuration held in Config, which is the passed config's DeepCopy
 * or a new one. The constructor turns each platform's device indexes into PlatformEditItems that
 * hold plate objects, and the window sets itself as DataContext. Adding and removing plates
 * changes Config.ForcePlates at once, while platform edits stay in Platforms until OK. OK rebuilds
 * Config.Platforms from the edit items, turning plates back into indexes, then validates and sets
 * DialogResult true only when validation passes.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// Edits a copy of the Kistler configuration: the DAQ board, the force plate definitions and
   /// the platforms, each a left and an optional right plate on its DAQ plate number.
   /// </summary>
   public partial class KistlerConfigWindow : Window
   {
      public KistlerConfigWindow( KistlerConfig config )
      {
         // Platforms are read from the passed config, but their plates are looked up in the copy.
         // The edit items therefore hold the same KistlerForcePlate objects as Config.ForcePlates,
         // which OnRemovePlateClick compares by reference.
         Config = config?.DeepCopy() ?? new KistlerConfig();
         foreach( var platform in config?.Platforms ?? Enumerable.Empty<KistlerPlatformConfig>() )
         {
            // A missing device becomes a null plate with DAQ plate number 0.
            Platforms.Add( new PlatformEditItem
            {
               Name = platform.Name,
               LeftPlate = _Plate( platform.LeftDevice ),
               LeftDAQPlateNo = platform.LeftDevice?.DAQPlateNo ?? 0,
               RightPlate = _Plate( platform.RightDevice ),
               RightDAQPlateNo = platform.RightDevice?.DAQPlateNo ?? 0,
            } );
         }
         DataContext = this;
         InitializeComponent();
      }

      /// <summary>
      /// Gets the edited configuration; it holds the edited platforms once OK is clicked.
      /// </summary>
      public KistlerConfig Config { get; }

      public ObservableCollection<PlatformEditItem> Platforms { get; } = new ObservableCollection<PlatformEditItem>();

      public List<DataItem> BoardTypes { get; } = EnumUtils.GetEnumDataItems( typeof( KistlerBoardType ) );

      public List<DataItem> RangeTypes { get; } = EnumUtils.GetEnumDataItems( typeof( KistlerRangeType ) );

      private KistlerForcePlate _Plate( KistlerDeviceConfig device )
      {
         // A missing device or an index outside Config.ForcePlates gives null; for example, index
         // 3 with two plates gives no plate.
         return device != null && device.ForcePlateIdx >= 0 && device.ForcePlateIdx < Config.ForcePlates.Count ? Config.ForcePlates[device.ForcePlateIdx] : null;
      }

      private KistlerDeviceConfig _Device( KistlerForcePlate plate, int daqPlateNo )
      {
         // IndexOf uses the plate's current position, so indexes renumber after removals: with
         // plates A, B and C, removing A makes C index 1.
         return plate == null ? null : new KistlerDeviceConfig { ForcePlateIdx = Config.ForcePlates.IndexOf( plate ), DAQPlateNo = daqPlateNo };
      }

      private void OnAddPlateClick( object sender, RoutedEventArgs e )
      {
         Config.AddForcePlate();
      }

      private void OnRemovePlateClick( object sender, RoutedEventArgs e )
      {
         if( !(PlateGrid.SelectedItem is KistlerForcePlate plate) )
         {
            return;
         }
         // A plate used by any platform, left or right, is kept, so no platform loses its plate.
         if( Platforms.Any( p => p.LeftPlate == plate || p.RightPlate == plate ) )
         {
            MessageBox.Show( "Force plate is used by one or more defined platforms" );
            return;
         }
         Config.ForcePlates.Remove( plate );
      }

      private void OnAddPlatformClick( object sender, RoutedEventArgs e )
      {
         // The name counts from the current number of platforms plus one, so after removals a name
         // can repeat. The left DAQ number starts at MIN_PLATE_NO and no right plate is set.
         Platforms.Add( new PlatformEditItem { Name = $"Kistler-{Platforms.Count + 1}", LeftDAQPlateNo = KistlerConfig.MIN_PLATE_NO } );
      }

      private void OnRemovePlatformClick( object sender, RoutedEventArgs e )
      {
         if( PlatformList.SelectedItem is PlatformEditItem platform )
         {
            Platforms.Remove( platform );
         }
      }

      private void OnOkClick( object sender, RoutedEventArgs e )
      {
         // The copy's platforms are replaced as a whole on each OK, so after a failed validation
         // they hold the rejected list until the next try.
         Config.Platforms.Clear();
         foreach( var platform in Platforms )
         {
            Config.Platforms.Add( new KistlerPlatformConfig( platform.Name, _Device( platform.LeftPlate, platform.LeftDAQPlateNo ),
                                                             _Device( platform.RightPlate, platform.RightDAQPlateNo ) ) );
         }
         try
         {
            // Any failure shows its message and keeps the dialog open; only a configuration that
            // passes goes on.
            Config.Validate();
         }
         catch( Exception ex )
         {
            MessageBox.Show( ex.Message, "Kistler" );
            return;
         }
         // Setting DialogResult closes a window shown with ShowDialog and reports acceptance to
         // the caller.
         DialogResult = true;
      }
   }
}
