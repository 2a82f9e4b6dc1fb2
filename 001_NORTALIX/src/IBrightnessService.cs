/*
 * Declares setting and reading brightness as a float factor.
 */
namespace NORTALIX
{
    public interface IBrightnessService
    {
        void SetBrightness( float factor );

        float GetBrightness();
    }
}
