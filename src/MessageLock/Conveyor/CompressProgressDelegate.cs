/*
 * Progress callback that gives the current file name, the overall percent and that file's own
 * percent.
 */
namespace MessageLock.Conveyor
{
    public delegate void CompressProgressDelegate(string file_name, int total_percent, int file_percent);
}
