/*
 * Declares a single Clear operation for cookies that returns nothing.
 */
namespace NORTALIX.Crosses
{
    public interface ICookiesManager
    {
        void Clear();
    }
}
