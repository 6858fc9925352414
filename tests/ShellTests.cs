/*
 * Drives the console's helper and view-model layers against the running service and checks what
 * the console does: starting and refusing to start without the service, rescan and page-change
 * requests, the rules behind the Create and Accelerate entries, and the help topics the console
 * names. The fixture outlives each test, so every test first reloads the protected system and
 * syncs before reading anything. Console-side objects are always read through OnUi. A test that
 * stops the server restarts it in a finally block, so later tests still find it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IAStorUIHelper;
using IAStorUtil.Remoting;
using IAStorViewModel;
using IAStorViewModel.PageViewModels;
using IAStorViewModel.StorageActionHelper;
using IntelVisualDesign;
using Xunit;

namespace Tests
{
    /// <summary>The console's start, navigation, rescan and help (U1, U2, U9), through its libraries.</summary>
    [Collection("service")]
    public class ShellTests
    {
        private readonly ServiceFixture f;

        /// <summary>
        /// xUnit builds a new instance for every test, so this load resets whatever the previous
        /// test left in the fixture.
        /// </summary>
        public ShellTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(ServiceFixture.Protected);
            f.Sync();
        }

        [Fact]
        public void U1_TheConsoleStartsOnTheServiceAndRefusesWithoutIt()
        {
            // The && short-circuits: if UIHelper.Init fails, the view model is never initialised.
            // The singletons read below exist only after both calls have run.
            f.OnUi(() => UIHelper.Init() && SystemDataViewModel.Init(null));
            Assert.Equal("Data", f.OnUi(() => UIHelper.TheHelper.Arrays.Single().ArrayVolumes.Single().Volume.VolumeName));
            Assert.Equal("Data", f.OnUi(() => SystemDataViewModel.SystemDataVMInstance.Controllers.Single().Arrays.Single().ArrayVolumes.Single().Volume.VolumeName));
            // In the protected system, disk 0 is the only disk left available for a new volume.
            Assert.Equal(new[] { 0 }, f.OnUi(() => UIHelper.TheHelper.AvailableDisks.Select(d => d.Id).ToArray()));
            // The server-platform flag reaches the connection's data model only after the sync.
            f.Run("server on");
            f.Sync();
            Assert.True(ServiceConnection.DataModel.ServerPlatform);

            // Once the server is down, the connection drops its data model, and both Init calls
            // report false rather than producing an empty console.
            f.Server.Stop();
            try
            {
                Assert.True(ServiceFixture.WaitFor(() => ServiceConnection.DataModel == null));
                Assert.False(f.OnUi(() => UIHelper.Init()));
                Assert.False(f.OnUi(() => SystemDataViewModel.Init(null)));
            }
            finally
            {
                // Restarting in finally keeps the service up for the rest of the collection even
                // when an assertion above fails.
                f.Server.Start();
            }
            // Reconnecting gets a longer 15000 timeout, since the client must notice the restarted
            // server.
            Assert.True(ServiceFixture.WaitFor(() => ServiceConnection.DataModel != null, 15000));
        }

        [Fact]
        public void U2_RescanReachesTheServiceAndTheMenuFollowsTheSystem()
        {
            // The page signals its requests only through PropertyChanged names. asked keeps just
            // the last name raised, so each assertion checks the most recent request.
            var status = new StatusPageViewModel();
            string asked = null;
            status.PropertyChanged += (s, e) => asked = e.PropertyName;
            status.RescanCommand.Execute(null);
            Assert.Equal("SystemRescan", asked);
            status.ChangePage("Manage");
            Assert.Equal("ChangePage", asked);
            Assert.Equal("Manage", status.ProposedPage);

            // Once the rescan has returned, it must not leave the action flag set, or further
            // actions would stay blocked.
            Assert.True(ActionHelper.ApplyRescanAction());
            Assert.False(ActionHelper.ActionInProgress);

            // what the Create entry follows: whether a volume can be made; two more disks make one possible
            Assert.False(f.OnUi(() => SystemDataViewModel.SystemDataVMInstance.CanCreateVolume));
            f.Run("disk 0 1000");
            f.Run("disk 0 1000");
            f.Sync();
            Assert.True(f.OnUi(() => SystemDataViewModel.SystemDataVMInstance.CanCreateVolume));
        }

        [Fact]
        public void U2_TheAccelerateEntryFollowsEitherCacheAndIsCurrentWhenTheCachePageHearsOfIt()
        {
            // The protected system has no cache device. 'nvm 3' adds one, and that alone turns the
            // entry on.
            Assert.False(f.OnUi(() => UIHelper.TheHelper.CanAccelerate));
            f.Run("nvm 3");
            f.Sync();
            Assert.True(f.OnUi(() => UIHelper.TheHelper.CanAccelerate));
            f.Run("nvcache on");
            f.Sync();

            // both caches go at once: when the solid-state disk's is told, the entry's rule already says hidden
            bool? shown = null;
            // The handler samples CanAccelerate at the moment CanSupportNVCaching changes. The
            // test therefore checks the order of updates, not only the final value.
            System.ComponentModel.PropertyChangedEventHandler told = (s, e) =>
            {
                if (e.PropertyName == "CanSupportNVCaching")
                {
                    shown = UIHelper.TheHelper.CanAccelerate;
                }
            };
            // Subscribing on the UI thread returns 0 only because OnUi takes a function.
            f.OnUi(() => { UIHelper.TheHelper.PropertyChanged += told; return 0; });
            try
            {
                // Reloading the protected system removes both caches in one change.
                f.Load(ServiceFixture.Protected);
                f.Sync();
            }
            finally
            {
                f.OnUi(() => { UIHelper.TheHelper.PropertyChanged -= told; return 0; });
            }
            // If the event never fired, shown stays null, and xUnit's Assert.False on a null bool?
            // fails too.
            Assert.False(shown);
        }

        [Fact]
        public void U9_EveryHelpTopicTheConsoleOpensIsInTheHelp()
        {
            string help = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html"));
            // The console's source tree is reached by going three folders up from the test
            // binaries.
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "001_IAStorUI", "src");
            // the strings that name a help topic; the bare page keys and the gen3 files' control names are not topics
            var pageKeys = new[] { "Accelerate", "Create", "Manage", "Preferences", "ManageDriveSelectCheckBox", "ManageDriveShowDetails" };
            // The regex captures every quoted word that starts with one of six prefixes, such as
            // "TroubleshootDisks". The page keys are removed, and Distinct leaves each topic once.
            var topics = Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                                  .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"((?:Troubleshoot|Create|Manage|Accelerate|Notification|Preferences)[A-Za-z]*)\"")
                                                           .Cast<Match>().Select(m => m.Groups[1].Value))
                                  .Except(pageKeys).Distinct().ToList();
            Assert.NotEmpty(topics);
            // Each topic must appear as an id attribute in the help page, which is what a #topic
            // link lands on.
            Assert.All(topics, t => Assert.Contains("id=\"" + t + "\"", help));
            // GetTopicUri appends '#' and the topic to the index page. A null topic gives the bare
            // page.
            Assert.EndsWith("index.html#TroubleshootDisks", HelpMediator.GetTopicUri("TroubleshootDisks"));
            Assert.EndsWith("index.html", HelpMediator.GetTopicUri(null));
        }
    }
}
