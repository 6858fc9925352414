// Stand-in for the storage stack's common library: only what the console uses of it.
namespace StorageCommon
{
    /// <summary>The kind of disks that a controller drives.</summary>
    public enum DiskTypeDomain
    {
        None,
        Sata,
        Nvme
    }
}
