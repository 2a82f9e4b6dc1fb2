/*
 * Subclasses Entry and adds no behaviour; its constructor is empty.
 */
using Xamarin.Forms;

namespace NORTALIX.Crosses
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
