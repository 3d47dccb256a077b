/*
 * Shows a file or checks for it, given its name, bytes and directory.
 */
namespace elleDor.Interfaces
{
	public interface IFileViewer
	{
		void ShowFile(string Filename, byte[] FileData, string directory);
        string FileExists(string Filename, byte[] FileData, string directory);
    }
}
