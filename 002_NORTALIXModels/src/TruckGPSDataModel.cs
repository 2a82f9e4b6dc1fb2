/*
 * Holds a truck's GPS points as a list of longitude and latitude pairs kept as text; the list
 * stays null until assigned.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class TruckGPSDataModel
    {
        public List<GPSdataModel> GPSdata { get; set; }

        public TruckGPSDataModel()
        {
        }

        public class GPSdataModel
        {
            public string VLon { get; set; }
            public string VLat { get; set; }

            public GPSdataModel()
            {
            }
        }
    }
}
