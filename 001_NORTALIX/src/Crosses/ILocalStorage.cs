/*
 * Maps a file name to a storage file path string.
 */
namespace NORTALIX.Crosses
{
    public interface ILocalStorage
    {
        string GetFilePath( string FileName );
    }
}
