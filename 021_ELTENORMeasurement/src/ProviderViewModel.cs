/*
 * Builds the provider lists that a selection UI binds to, and keeps the shared provider enablers
 * in step with the chosen provider. UpdateProviders wraps each platform provider in a ProviderItem
 * paired with its enabler, offers the activated ones after an ANY entry, and restores the
 * requested selection. Changing SelectedProviderId then rewrites IsProviderEnabled on the enablers
 * through UpdateSelected. Config edit failures from an item's command come back to the view model
 * and leave it as the EditFailed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Measurement.Properties;

namespace ELTENOR.Measurement
{
	public class ProviderChoiceItem
	{
		public string ProviderId { get; }

		public string ProviderName { get; }

		public string ProviderTitle { get; }

		/// <summary>
		/// Null arguments become empty strings, so ToString and id comparisons never see null.
		/// </summary>
		public ProviderChoiceItem( string id, string name, string title )
		{
			ProviderId = id ?? string.Empty;
			ProviderName = name ?? string.Empty;
			ProviderTitle = title ?? string.Empty;
		}

		public override string ToString()
		{
			return $"{(ProviderId.IsEmptyOrWhiteSpace() ? "<NOID>" : ProviderId)} - {(ProviderName.IsEmptyOrWhiteSpace() ? "<ANY>" : ProviderName)} - {ProviderTitle}";
		}
	}

	public class ProviderItem : ProviderChoiceItem
	{
		public ProviderViewModel Parent { get; }

		public IPlatformProvider Provider { get; }

		public bool IsEditConfig { get; }

		public ProviderEnabler ProviderEnabler { get; }

		public ProviderItem( ProviderViewModel parent, string id, IPlatformProvider provider, ProviderEnabler enabler ) :
			base( id, provider.ProviderName, provider.ProviderTitle )
		{
			Parent = parent ?? throw new ArgumentNullException( nameof( parent ) );
			Provider = provider ?? throw new ArgumentNullException( nameof( provider ) );
			IsEditConfig = Platform.HasProviderConfigUI( provider );
			ProviderEnabler = enabler;
		}

		public override string ToString()
		{
			// Configurable is appended only when the provider has a config UI and its enabler is
			// enabled.
			return $"{base.ToString()} - {ProviderEnabler}{(IsEditConfig && ProviderEnabler.IsProviderEnabled ? " - Configurable" : "")}";
		}

		public ICommand EditConfigCommand
		{
			get
			{
				// Created on first read and then cached. The command parameter is passed to
				// EditProviderConfig as its parent, and any exception is reported through the
				// owning view model's EditFailed instead of leaving the command.
				return _editConfigCommand ?? (_editConfigCommand = new RelayCommand<object>(
					parent =>
					{
						try
						{
							Platform.EditProviderConfig(Provider, parent);
						}
						catch (Exception e)
						{
							Parent.InvokeEditFailed(this, e);
						}
					}));
			}
		}
		private ICommand _editConfigCommand;
	}

	public class EditFailedEventArgs: EventArgs
	{
		public ProviderItem ProviderItem { get; set; }
		public Exception Exception { get; set; }
	}

	public class ProviderViewModel : BindableBase, IDisposable
	{
		public bool IsMultiSelect { get; }

		#region Event EditFailed

		public event EventHandler<EditFailedEventArgs> EditFailed;

		#endregion

		// IMPORTANT: Do not hold any references to GUI stuff here !!
		// (!) This is a reusable/sharable GUI Viewmodel. 

		#region _ProviderEnablers

		public ProviderEnablerCollection ProviderEnablers
		{
			get { return _ProviderEnablers; }
			set { SetProperty( ref _ProviderEnablers, value ); }
		}
		private ProviderEnablerCollection _ProviderEnablers;

		#endregion

		#region _Providers

		public List<ProviderItem> Providers
		{
			get { return _Providers; }
			// Replacing the list also raises a change for SelectedProvider, whose lookup reads it.
			private set { SetPropertyWithDependants( ref _Providers, value, nameof( SelectedProvider ), nameof( Providers ) ); }
		}
		private List<ProviderItem> _Providers;

		#endregion

		#region _ProviderChoices

		public List<ProviderChoiceItem> ProviderChoices
		{
			get { return _ProviderChoices; }
			private set { SetProperty( ref _ProviderChoices, value ); }
		}
		private List<ProviderChoiceItem> _ProviderChoices;

		#endregion

		#region _SelectedProviderId

		public string SelectedProviderId
		{
			get
			{
				return _SelectedProviderId ?? string.Empty;
			}
			set
			{
				// When the set reports no change, the enablers are left as they are.
				if( !SetPropertyWithDependants( ref _SelectedProviderId, value, nameof( IsSelectAll ) + "," + nameof( SelectedProvider ), nameof( SelectedProviderId ) ) )
				{
					return;
				}

				UpdateSelected();
			}
		}
		private string _SelectedProviderId;

		#endregion

		public bool IsSelectAll
		{
			// An empty or whitespace id stands for the ANY choice.
			get { return SelectedProviderId.IsEmptyOrWhiteSpace(); }
		}

		#region _SelectedProvider

		public ProviderItem SelectedProvider
		{
			get
			{
				return (SelectedProviderId.IsEmptyOrWhiteSpace() ?
					null :
					Providers.Find( p => p.ProviderId == SelectedProviderId ));
			}
		}

		#endregion

		public ProviderViewModel( bool isMultiSelect )
		{
			IsMultiSelect = isMultiSelect;
		}

		public void UpdateProviders( ProviderEnablerCollection providerEnablers, ushort activationFlags, string selectedProviderId )
		{
			//
			// Active Platforms
			//

			ProviderEnablers = providerEnablers;

			Providers = Platform.GetProviders().Select(
				p =>
				{
					// A provider counts as activated only when all of its flag bits are set in
					// activationFlags. For example, flags 0b0101 with activationFlags 0b0111 give
					// 0b0101, which is equal, so true; with 0b0100 they give 0b0100, which is not
					// equal, so false. The enabler is found or created by provider type, and the
					// returned tuple also supplies the item id.
					var enablerTuple = ProviderEnablers.GetCreateEnabler( p.GetType(), ( p.ProviderFlags & activationFlags ) == p.ProviderFlags );
					return new ProviderItem( parent: this, id: enablerTuple.Item1, provider: p, enabler: enablerTuple.Item2 );
				}).ToList();

			// The ANY entry ends up with an empty id, so it matches a requested empty id.
			// Providers that are not activated are not offered.
			ProviderChoices = new List<ProviderChoiceItem>()
				{
					new ProviderChoiceItem( null, "ANY", Resources.ANY_PLATFORM_PROVIDER )
				}.Concat(
					Providers.Where( p => p.ProviderEnabler.IsProviderActivated )
				).ToList();

			// A requested id that is not among the choices, null included, leaves nothing
			// selected.
			SelectedProviderId = ProviderChoices.Find( c => c.ProviderId == selectedProviderId )?.ProviderId;

			// Called again because the setter skips UpdateSelected when the id is unchanged, even
			// though Providers and enablers may be new.
			UpdateSelected();
		}

		private void UpdateSelected()
		{
			var selectedProvider = SelectedProvider;
			if( selectedProvider == null )
			{
				// With nothing selected, multi-select keeps each enabler as it is, while
				// single-select enables them all.
				if( IsMultiSelect )
				{
					return;
				}

				foreach( var provider in Providers )
				{
					provider.ProviderEnabler.IsProviderEnabled = true;
				}
			}
			else
			{
				foreach( var provider in Providers )
				{
					provider.ProviderEnabler.IsProviderEnabled = (provider == selectedProvider);
				}
			}
		}

		public virtual void InvokeEditFailed( ProviderItem item, Exception ex )
		{
			EditFailed?.Invoke( this, new EditFailedEventArgs { ProviderItem = item, Exception = ex } );
		}

		/// <summary>
		/// Clearing the selected id here does not run UpdateSelected, so the shared enablers keep
		/// the state the user gave them.
		/// </summary>
		public void Dispose()
		{
			ProviderChoices = null;
			// Goes through the backing field rather than the setter. Clearing the id before
			// Providers is nulled lets SelectedProvider return null, instead of calling Find on a
			// null list, when its change is raised.
			SetPropertyWithDependants( ref _SelectedProviderId, null, nameof( IsSelectAll ) + "," + nameof( SelectedProvider ), nameof( SelectedProviderId ) );
			Providers = null;
			ProviderEnablers = null;
		}
	}
}
