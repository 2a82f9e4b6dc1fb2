/*
 * Declares creating a case from an AbnormalModel, returning a string asynchronously.
 */
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IAbnormalService
    {
        Task<string> CreateCase(AbnormalModel CaseStore);
    }
}
