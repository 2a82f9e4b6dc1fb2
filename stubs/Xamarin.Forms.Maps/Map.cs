// Stands in for Xamarin.Forms.Maps.Map of the Xamarin.Forms.Maps package: the map view. It
// keeps its pins and the region it shows; nothing draws it.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public IList<Pin> Pins
        {
            get { return pins; }
        }

        /// <summary>The region shown, as last set by MoveToRegion; null before.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
