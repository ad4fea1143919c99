/*
 * Archive builder: Compress packs the listed source files into one output file and reports whether
 * it succeeded.
 */
namespace MessageLock.Conveyor
{
    public interface CompressEngine : CompressBaseEngine
    {
        bool Compress(string[] src_files, string compress_file);

        string DefaultCompressFileExtension { get; }

        CompressEncryptMethod EncryptMethod { set; }

        CompressQuality CompressQuality { set; }

        bool AsSFX { set; }
    }
}
