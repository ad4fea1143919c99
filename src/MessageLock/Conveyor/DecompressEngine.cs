/*
 * Extracts an archive into a target directory, using the password and callbacks from the shared
 * base.
 */
namespace MessageLock.Conveyor
{
    public interface DecompressEngine : CompressBaseEngine
    {
        bool Decompress(string compress_file, string target_directory);
    }
}
