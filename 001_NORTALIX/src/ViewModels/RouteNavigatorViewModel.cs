using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The route map of one point of a shipment.
    /// </summary>
    public class RouteNavigatorViewModel : BaseViewModel
    {
        public CheckedPointModel CheckPoint { get; }

        public RouteNavigatorViewModel(CheckedPointModel checkPoint)
        {
            CheckPoint = checkPoint;
        }
    }
}
