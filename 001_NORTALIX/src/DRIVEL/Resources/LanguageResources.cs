using System.Reflection;
using System.Resources;

namespace DRIVEL.Resources
{
    public class LanguageResources
    {
        protected ResourceManager resxManager;

        /// <summary>
        /// Returns null for a name the resx does not hold; a missing key raises no exception here.
        /// </summary>
        public string this[string key] => resxManager.GetString(key);

        public LanguageResources(string resxSource)
        {
            resxManager = new ResourceManager(resxSource, Assembly.GetExecutingAssembly());
            // A resx holds no two names that differ only in case, so a status such as "CONFIRM"
            // reads the text of "Confirm".
            resxManager.IgnoreCase = true;
        }
    }
}
