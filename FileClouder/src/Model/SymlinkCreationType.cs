/*
 * Selects whether ActivateSymlink moves local data to the cloud before linking.
 */
namespace FileClouder.Model
{
    public enum SymlinkCreationType
    {
        LocalToCloud,

        CloudToLocal
    }
}
