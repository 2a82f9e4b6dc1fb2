/*
 * Joins the bundled-assets URL prefix and a file name into a path that a WebView can load.
 */
using NORTALIX.Crosses;
using NORTALIX.Droid.Natives;
using System.IO;

namespace NORTALIX.Droid.Natives
{
    public class LocalStorage : ILocalStorage
    {
        static string BASE_PATH = "file:///android_asset/";

        public string GetFilePath(string FileName)
        {
            return Path.Combine(BASE_PATH, FileName);
        }
    }
}
