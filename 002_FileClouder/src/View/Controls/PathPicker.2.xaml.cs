/*
 * Two path-picker modes with fixed values: Folder is 0, File is 1.
 */
namespace FileClouder.View.Controls
{
    public enum PathPickerMode
    {
        Folder = 0,
        File = 1
    }
}
