using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Services.Messaging;


namespace SELREFEN.Win7.Services.Locations
{
	///<summary>
	/// The service that handles location management (GPS and saved locations).
	/// It also notifies other services of location related logical changes (Locations Initialized).
	///</summary>
	public class LocationService : IAppService
	{


		#region Fields

		private Location currentViewLocation;
		private GeoCoordinateWatcher geolocator;
	

		#endregion


		
		#region Properties

		/// <summary>
		/// Gets the current GPS location of the user.
		/// </summary>
		public Location CurrentGPSLocation { get; private set; }

		/// <summary>
		/// Gets or sets the collection of saved locations.
		/// </summary>
		public LocationCollection SavedLocations { get; set; }

		/// <summary>
		/// Gets or sets the current viewing location.
		/// </summary>
		public Location CurrentViewLocation {
			get { return this.currentViewLocation; }
			set
			{
				this.currentViewLocation = value;
				// Every assignment, including setting the same location again, sends
				// ViewLocationUpdated, and this service's own handler then writes the viewing
				// location to disk.
				Messenger.Send(new ViewLocationUpdated() { CurrentViewLocation = currentViewLocation });
			}
		}

		#endregion


		#region Constructors

		///<summary>
		/// Initializes an instance of the <see cref="LocationService" /> class.
		///</summary>
		public LocationService()
		{
			this.SavedLocations = new LocationCollection();
		}

		#endregion


		public void Start()
		{
			Messenger.Register<SettingsInitialized>(OnSettingsInit);
			Messenger.Register<PreviousLocation>(OnPreviousLocation);
			Messenger.Register<NextLocation>(OnNextLocation);
			Messenger.Register<ViewLocationUpdated>(OnViewLocationUpdated);
			Messenger.Register<UpdateAlertLocations>(OnUpdateAlertLocations);
		}


		public void Stop()
		{
			Messenger.UnRegister<SettingsInitialized>(OnSettingsInit);
			Messenger.UnRegister<PreviousLocation>(OnPreviousLocation);
			Messenger.UnRegister<NextLocation>(OnNextLocation);
			Messenger.UnRegister<ViewLocationUpdated>(OnViewLocationUpdated);
			Messenger.UnRegister<UpdateAlertLocations>(OnUpdateAlertLocations);

			if (geolocator != null)
			{
				this.geolocator.PositionChanged -= OnPositionChanged;
			}
		}

		private void OnViewLocationUpdated(ViewLocationUpdated msg)
		{
			 LocationProvider provider = new LocationProvider();
			 provider.StoreViewingLocation(this.CurrentViewLocation);
		}

		/// <summary>
		/// Switches the alerts of the listed locations on or off, matching saved alert locations by
		/// FormattedName without case, and saves the settings.
		/// </summary>
		private void OnUpdateAlertLocations(UpdateAlertLocations msg)
		{
			SetActiveAlert(msg.AddLocations, true);
			SetActiveAlert(msg.RemoveLocations, false);
			AppServices.Settings.SaveLocalSettings();
		}

		private static void SetActiveAlert(IEnumerable<Location> locations, bool isActive)
		{
			foreach (var loc in locations)
			{
				foreach (var item in AppServices.Settings.LocalSettings.AlertLocations.Where(i => i.Location.FormattedName.ToLower() == loc.FormattedName.ToLower()))
				{
					item.IsActiveAlert = isActive;
				}
			}
		}

		private void OnNextLocation(NextLocation msg)
		{
			if (this.SavedLocations.Count <= 1)
				return;

			int currIdx = this.SavedLocations.IndexOf(this.CurrentViewLocation);
			// Wraps around to the first location after the last one. If the current location is
			// not in the list, IndexOf gives -1, so this picks index 0.
			int nextIdx = currIdx + 1 == this.SavedLocations.Count ? 0 : currIdx + 1;
			this.CurrentViewLocation = this.SavedLocations[nextIdx];
		}

		private void OnPreviousLocation(PreviousLocation msg)
		{
			if (this.SavedLocations.Count <= 1)
				return;

			int currIdx = this.SavedLocations.IndexOf(this.CurrentViewLocation);
			// Wraps to the last location when the current one is first. If the current location is
			// not in the list, -1 gives -2 here, which is out of range for the indexer.
			int prevIdx = currIdx - 1 < 0 ? this.SavedLocations.Count - 1 : currIdx - 1;
			this.CurrentViewLocation = this.SavedLocations[prevIdx];
		}

		private async void OnSettingsInit(SettingsInitialized msg)
		{
			// ConfigureAwait(false) means the checks below may run on a pool thread. Send posts
			// its callbacks through the dispatcher, so listeners still run on the UI thread.
			await LoadFromDisk().ConfigureAwait(false);

			// If it's our first launch, we must send the completed message so the wizard will load.
			if (this.CurrentViewLocation == null || string.IsNullOrEmpty(this.CurrentViewLocation.Key) || !AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
				Messenger.Send(new FirstTimeLaunch());
	
			// This does not run in an else branch. When the wizard is completed but the viewing
			// location is null or has an empty key, both FirstTimeLaunch and LocationsInitialized
			// are sent.
			if (AppServices.Settings.LocalSettings.IsFTLWizardCompleted)
				Messenger.Send(new LocationsInitialized());
		}

		private async void OnPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
		{
			var locationProvider = new LocationProvider();
			var watch = sender as GeoCoordinateWatcher;

			if(watch == null || watch.Status != GeoPositionStatus.Ready)
				return;
			
			// Get current zip data based on geolocation.
			Location location = await locationProvider.GetLocation(watch.Position.Location.Latitude, watch.Position.Location.Longitude).ConfigureAwait(false);

			if (location == null)
				return;
			
			// If we've recieved good data, update the current location.
			this.CurrentGPSLocation = location;
			
			// The provider's result is overwritten with the watcher's exact coordinates. It is
			// also read from watch.Position a second time, which can differ from the position used
			// for the lookup.
			this.CurrentGPSLocation.Latitude = watch.Position.Location.Latitude;
			this.CurrentGPSLocation.Longitude = watch.Position.Location.Longitude;
		}

		public async Task LoadFromDisk()
		{
			// LoadLocations runs on a pool thread, so SavedLocations is replaced off the UI
			// thread. Setting CurrentViewLocation there also sends ViewLocationUpdated, which
			// writes the just-loaded value back to disk.
			Task loadLocationTask = new Task(LoadLocations);
			loadLocationTask.Start();
			await loadLocationTask.ConfigureAwait(false);
		}


		public void SaveToDisk()
		{
			LocationProvider provider = new LocationProvider();
			provider.StoreSavedLocations(this.SavedLocations);
			provider.StoreViewingLocation(this.CurrentViewLocation);
		}


		public void AddLocation(Location location)
		{
			// If the location is null, nothing to do.
			if (location == null)
				return;

			// Duplicates are matched by Key, not by reference. For an existing key, the passed
			// instance becomes the viewing location even though it is not the one stored in
			// SavedLocations.
			int count = this.SavedLocations.Count(o => o.Key == location.Key);

			// If the location is already saved, change to viewing the location, and get out of here.
			if (count > 0)
			{
				this.CurrentViewLocation = location;
				return;
			}
			
			// Add the new location to the saved locations collection.
			this.SavedLocations.Add(location);

			// Set the added location to view.
			this.CurrentViewLocation = location;

			// Create a new alert location instance and add it to the collection.
			AppServices.Settings.LocalSettings.AlertLocations.Add(new AlertLocation() { LastPrecipAlert = DateTime.Now.AddDays(-1), LastSevereAlert = DateTime.Now.AddDays(-1), Location = location, IsActiveAlert = true });

			// Save locations to disk.
			this.SaveToDisk();

			// Notoify the system that we just added a new location.
			Messenger.Send(new LocationAdded() { NewLocation = location });
		}


		public void RemoveLocation(Location loc)
		{
			// If there is only one location, let the user know and bail.
			if(this.SavedLocations.Count == 1)
			{
				MessageBox.Show("Can not delete the last location.");
				return;
			}

			// If we've got a location, remove it from the collection.
			if (this.SavedLocations.Contains(loc))
			{
				// Remove it from locations collection.
				this.SavedLocations.Remove(loc);

				// Remove alerts associated with the loaction.
				AlertLocation item = AppServices.Settings.LocalSettings.AlertLocations.FirstOrDefault(o => o.Location.Key == loc.Key);
				
				if (item != null)
				{
					// The purge call receives the location itself, while only the Key match above
					// decides whether it runs.
					AppServices.Settings.LocalSettings.AlertLocations.PurgeNotificationItems(loc);
					AppServices.Settings.SaveLocalSettings();
				}
	
				// Since we just deleted the current viewing location, move to viewing the first location in the collection.
				if (object.Equals(this.CurrentViewLocation, loc))
				{
					// Index 0 always exists here, because the count was at least 2 before the
					// removal.
					this.CurrentViewLocation = this.SavedLocations[0];
				}
			}

			// Save the saved locations data to disk.
			this.SaveToDisk();

			// Notify the system that we just removed a location.
			Messenger.Send(new LocationDeleted() { Loc = loc });
		}

		public async void RemoveAllLocations()
		{
			// Clear the collection fo locations.
			this.SavedLocations.Clear();

			// Remove the alerts of the removed locations.
			AppServices.Settings.LocalSettings.AlertLocations.Clear();
			AppServices.Settings.SaveLocalSettings();

			// Save the saved locations data to disk.
			this.SaveToDisk();

		}

		public bool CanDeleteHomeLocation()
		{
			bool isSamePosition = IsSamePosition(CurrentViewLocation, CurrentGPSLocation);
			bool hasSavedLocations = SavedLocations.Count > 1;

			// && binds tighter than ||. Deletion is allowed with more than one saved location, or
			// when a GPS location exists that does not match the current view.
			return hasSavedLocations || CurrentGPSLocation != null && !isSamePosition;
		}

		private static bool IsSamePosition(Location locA, Location locB)
		{
			if (locA == null || locB == null)
				return false;

			// A key is also compared against the other location's ZipCode, in both directions, so
			// a location keyed by zip code matches one carrying that zip.
			return locA.Key == locB.Key || locA.ZipCode == locB.Key || locB.ZipCode == locA.Key;
		}

		private void LoadLocations()
		{
			LocationProvider provider = new LocationProvider();
			this.SavedLocations = provider.GetSavedLocations();
			this.CurrentViewLocation = provider.GetViewingLocation();
		}

	}
}
