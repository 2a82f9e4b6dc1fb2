/*
 * Declares creating a booking from an EBookingModel, returning a string asynchronously.
 */
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IEBookingService
    {
        Task<string> CreateBooking( EBookingModel Booking );
    }
}
