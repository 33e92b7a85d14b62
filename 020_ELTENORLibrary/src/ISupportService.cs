/*
 * Contract for writing a support file to a given path.
 */
namespace ELTENOR.Library
{
    public interface ISupportService
    {
        void SaveSupportFile(string filePath);
    }
}
