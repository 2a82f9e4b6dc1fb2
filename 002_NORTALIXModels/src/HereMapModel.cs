/*
 * Gives the nested shape of a reply from the HERE map service, Response, View, Result, Location
 * and Address, ending in address labels and parts. Each level's constructor creates the next, but
 * the lists start empty, so a fresh HereMapResponseModel holds no address.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{   
    public class HereMapResponseModel
    {
        public ResponesModel Response { get; set; }
        public HereMapResponseModel()
        {
            Response = new ResponesModel();
        }
    }

    public class ResponesModel
    {
        /// <summary>
        /// View and Result start as empty lists, so reading View[0].Result[0] needs a count check
        /// first, or it throws on an empty reply.
        /// </summary>
        public List<ViewHereMapModel> View { get; set; }
        public ResponesModel()
        {
            View = new List<ViewHereMapModel>();
        }
    }

    public class ViewHereMapModel
    {
        public List<ResultModel> Result { get; set; }
        public ViewHereMapModel()
        {
            Result = new List<ResultModel>();
        }
    }

    public class ResultModel
    {
        /// <summary>
        /// A new ResultModel already holds a LocationsModel with an AddressModel whose strings are
        /// null.
        /// </summary>
        public LocationsModel Location { get; set; }
        public ResultModel()
        {
            Location = new LocationsModel();
        }
    }

    public class LocationsModel
    {
        public AddressModel Address { get; set; }
        public LocationsModel()
        {
            Address = new AddressModel();
        }
    }

    public class AddressModel
    {
        public string Label { get; set; }
        public string County { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Subdistrict { get; set; }
        public string PostalCode { get; set; }
    }
}
