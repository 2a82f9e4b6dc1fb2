/*
 * Declares an empty model with no members, so it carries no data.
 */
namespace NORTALIX.Models
{
    public class ServiceMessageModel
    {
    }
}
