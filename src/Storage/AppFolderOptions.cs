/*
 * Folder paths for image and font files, bound from configuration.
 */
namespace Zaltavan.School.Storage;

public class AppFolderOptions
{
    public string ImagesFolder { get; set; }
    public string FontsFolder { get; set; }
}
