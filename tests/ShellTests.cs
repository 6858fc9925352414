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

        public ShellTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(ServiceFixture.Protected);
            f.Sync();
        }

        [Fact]
        public void U1_TheConsoleStartsOnTheServiceAndRefusesWithoutIt()
        {
            f.OnUi(() => UIHelper.Init() && SystemDataViewModel.Init(null));
            Assert.Equal("Data", f.OnUi(() => UIHelper.TheHelper.Arrays.Single().ArrayVolumes.Single().Volume.VolumeName));
            Assert.Equal("Data", f.OnUi(() => SystemDataViewModel.SystemDataVMInstance.Controllers.Single().Arrays.Single().ArrayVolumes.Single().Volume.VolumeName));
            Assert.Equal(new[] { 0 }, f.OnUi(() => UIHelper.TheHelper.AvailableDisks.Select(d => d.Id).ToArray()));
            f.Run("server on");
            f.Sync();
            Assert.True(ServiceConnection.DataModel.ServerPlatform);

            f.Server.Stop();
            try
            {
                Assert.True(ServiceFixture.WaitFor(() => ServiceConnection.DataModel == null));
                Assert.False(f.OnUi(() => UIHelper.Init()));
                Assert.False(f.OnUi(() => SystemDataViewModel.Init(null)));
            }
            finally
            {
                f.Server.Start();
            }
            Assert.True(ServiceFixture.WaitFor(() => ServiceConnection.DataModel != null, 15000));
        }

        [Fact]
        public void U2_RescanReachesTheServiceAndTheMenuFollowsTheSystem()
        {
            var status = new StatusPageViewModel();
            string asked = null;
            status.PropertyChanged += (s, e) => asked = e.PropertyName;
            status.RescanCommand.Execute(null);
            Assert.Equal("SystemRescan", asked);
            status.ChangePage("Manage");
            Assert.Equal("ChangePage", asked);
            Assert.Equal("Manage", status.ProposedPage);

            Assert.True(ActionHelper.ApplyRescanAction());
            Assert.False(ActionHelper.ActionInProgress);

            // the Create entry shows while a volume can be made: two more disks make one possible
            var create = f.OnUi(() => new MenuRelayCommand(p => { }, p => SystemDataViewModel.SystemDataVMInstance.CanCreateVolume));
            int asks = 0;
            create.CanExecuteChanged += (s, e) => asks++;
            Assert.False(f.OnUi(() => create.CanExecute(null)));
            f.Run("disk 0 1000");
            f.Run("disk 0 1000");
            f.Sync();
            Assert.True(asks > 0);
            Assert.True(f.OnUi(() => create.CanExecute(null)));
        }

        [Fact]
        public void U9_EveryHelpTopicTheConsoleOpensIsInTheHelp()
        {
            string help = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "001_IAStorUI", "src");
            // the strings that name a help topic; the bare page keys and the gen3 files' control names are not topics
            var pageKeys = new[] { "Accelerate", "Create", "Manage", "Preferences", "ManageDriveSelectCheckBox", "ManageDriveShowDetails" };
            var topics = Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                                  .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"((?:Troubleshoot|Create|Manage|Accelerate|Notification|Preferences)[A-Za-z]*)\"")
                                                           .Cast<Match>().Select(m => m.Groups[1].Value))
                                  .Except(pageKeys).Distinct().ToList();
            Assert.NotEmpty(topics);
            Assert.All(topics, t => Assert.Contains("id=\"" + t + "\"", help));
            Assert.EndsWith("index.html#TroubleshootDisks", HelpMediator.GetTopicUri("TroubleshootDisks"));
            Assert.EndsWith("index.html", HelpMediator.GetTopicUri(null));
        }
    }
}
