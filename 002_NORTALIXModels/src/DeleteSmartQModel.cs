/*
 * Carries the token and reserved number for a SmartQ delete request.
 */
namespace NORTALIX.Models
{
    public class DeleteSmartQModel
    {
        public string token { get; set; }
        public string reservedNo { get; set; }
    }
}
