/*
 * Holds a CDAS reply as strings: message, status, distance, coordinates, card number, queue and
 * UDID.
 */
namespace NORTALIX.Models
{
    public class CDASResultModel
    {
        public string Message { get; set; }
        public string Distance { get; set; }
        public string Status { get; set; }
        public string latitude { get; set; }
        public string longtitude { get; set; }
        public string CARDNO { get; set; }
        public string SYSTEMQUEUE { get; set; }
        public string UDID { get; set; }
    }
}
