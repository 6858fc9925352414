using IAStorUtil;

namespace IAStorUI.Pages.Dialogs
{
    public partial class SimpleCreateConfirm
    {
        /// <summary>Proposes a volume of this level made of the disks in no array, for the user to confirm.</summary>
        public SimpleCreateConfirm(RaidType raidType) : this()
        {
            RaidType = raidType;
        }

        /// <summary>The level of the volume proposed.</summary>
        public RaidType RaidType { get; private set; }
    }
}
