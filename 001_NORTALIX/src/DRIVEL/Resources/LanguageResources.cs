using System.Reflection;
using System.Resources;

namespace DRIVEL.Resources
{
    public class LanguageResources
    {
        protected ResourceManager resxManager;

        public string this[string key] => resxManager.GetString(key);

        public LanguageResources(string resxSource)
        {
            resxManager = new ResourceManager(resxSource, Assembly.GetExecutingAssembly());
        }
    }
}
