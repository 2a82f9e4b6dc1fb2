/*
 * Declares reporting a damage case for a delivery note, returning a bool.
 */
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IDamageService
    {
        bool DamageCase(DeliveryNoteModel Damage);
    }
}
