/*
 * Tests drive the launch wizard's view models and the app services through TestHost, whose Restart
 * returns the settings object that each test sets up or reads back. An action expected to publish
 * a message runs inside TestHost.WaitFor, which returns the message of the given type.
 * TestHost.Collect gathers messages of a type during an action and a 300 window, so an empty list
 * shows none arrived. Saving is checked by calling Restart again and reading the values back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.UserProfile;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.UI.Controls.LaunchWizard.EULA;
using SELREFEN.Win7.UI.Controls.LaunchWizard.UserProfile;
using Xunit;

namespace SELREFEN.Win7.Tests
{
    public class WizardTests
    {
        [Fact]
        public void EulaAcceptanceIsSavedAndTheWizardMovesOn()
        {
            // Clearing the flag before Load ensures that a true value later can only come from the
            // page's own command.
            TestHost.Restart().IsEULAAccepted = false;
            // Without a metrics address the acceptance beacon throws.
            AppServices.Settings.ServerSettings.MetricConfig = "http://metrics.example/config.xml";
            var vm = new EULAViewModel();
            vm.Load();
            Assert.False(vm.IsEULAAccepted);

            vm.IsEULAAccepted = true;
            // The command runs inside WaitFor so that the page change it publishes is captured and
            // returned.
            var change = TestHost.WaitFor<FTLWizardPageChange>(() => vm.LoadNextPage.Execute(null));

            Assert.True(change.CanGoToNextPage);
            // A second Restart reads the settings back, so this passes only if the acceptance was
            // saved and not just held by the view model.
            Assert.True(TestHost.Restart().IsEULAAccepted);
        }

        [Fact]
        public async Task TheProfilePageAddsTheFoundPlaceAsViewingLocationAndSavesTheProfile()
        {
            TestHost.Restart();
            AppServices.Settings.ServerSettings.DS2ServerAddress = "http://ds2.example/";
            // The canned reply is keyed on the search text, the API key and the two-letter UI
            // language.
            TestHost.Serve("http://ds2.example/locsearch/Atlanta.xml?key=" + AppServices.Settings.ServerSettings.DS2ApiKey + "&locale=" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                "<locations><location key=\"USGA0028\" type=\"1\" countryCode=\"US\"><city>Atlanta</city><state>GA</state></location></locations>");
            var vm = new ProfileEntryViewModel {SearchText = "Atlanta", Gender = Gender.Female, YearOfBirth = "1980"};

            await vm.SearchLocations();
            // Single fails unless the search produced exactly the one location in the served XML.
            vm.SelectedLocation = vm.SearchResults.Single();
            var change = TestHost.WaitFor<FTLWizardPageChange>(() => vm.LoadNextPage.Execute(null));

            Assert.True(change.CanGoToNextPage);
            Assert.Equal("USGA0028", AppServices.Locations.CurrentViewLocation.Key);
            var profile = TestHost.Restart().UserProfile;
            Assert.Equal(Gender.Female, profile.UserGender);
            // The year entered as the string "1980" must be stored as the number 1980.
            Assert.Equal(1980, profile.YearOfBirth);
        }

        [Fact]
        public void TheProfilePageWithoutPlaceOrYearShowsErrorsAndStays()
        {
            TestHost.Restart();
            // "19x0" is not a number and no place is selected, which should produce the two errors
            // asserted below.
            var vm = new ProfileEntryViewModel {YearOfBirth = "19x0"};
            List<FTLWizardPageChange> changes = null;

            // Collect runs inside WaitFor, so both the errors and the absence of a page change
            // come from the same Execute.
            var errors = TestHost.WaitFor<FTLWizardErrorMessages>(() =>
                changes = TestHost.Collect<FTLWizardPageChange>(() => vm.LoadNextPage.Execute(null), 300));

            Assert.Equal(2, errors.Messages.Count);
            Assert.Empty(changes);
        }

        /// <summary>
        /// What the wizard's last step saves decides whether the next start opens the wizard again.
        /// </summary>
        [Fact]
        public void TheWizardOpensAtStartUntilItsCompletionIsSaved()
        {
            // The saved state says the wizard is unfinished and gives a saved view location.
            TestHost.Restart().IsFTLWizardCompleted = false;
            AppServices.Settings.SaveLocalSettings();
            AppServices.Locations.CurrentViewLocation = new Location {Key = "USNY0996", City = "New York", State = "NY", CountryCode = "US"};
            AppServices.Locations.SaveToDisk();
            TestHost.OnUi(AppServices.Locations.Start);
            try
            {
                // A restart with the flag still false must raise FirstTimeLaunch.
                TestHost.WaitFor<FirstTimeLaunch>(() => TestHost.Restart());

                AppServices.Settings.LocalSettings.IsFTLWizardCompleted = true;
                AppServices.Settings.SaveLocalSettings();
                // Waiting for LocationsInitialized confirms that startup ran, so an empty Collect
                // means no wizard launch was raised.
                var launches = TestHost.Collect<FirstTimeLaunch>(() => TestHost.WaitFor<LocationsInitialized>(() => TestHost.Restart()), 300);

                Assert.Empty(launches);
            }
            finally
            {
                // Stops the service started above even when an assertion fails.
                TestHost.OnUi(AppServices.Locations.Stop);
            }
        }
    }
}
