/*
 * Holds a service reply; it starts as a failure, Status "E" with empty Message, and Success holds
 * only for Status exactly "S".
 */
namespace NORTALIX.Models
{
    public class ResponseModel
    {
        public string Status { get; set; }
        public string Message { get; set; }

        public string DocumentNo { get; set; }

        public bool Success
        {
            get
            {
                return this.Status == "S";
            }
        }

        public ResponseModel()
        {
            Status = "E"; Message = "";
        }
    }
}
