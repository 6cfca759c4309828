// Stand-in for Microsoft.Maui.Controls.Maps, which NuGet does not serve here. Map tiles are a
// renderer: the map keeps its region and pins, and the phone stand-in prints them.
using Microsoft.Maui.Maps;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.Maui.Controls.Maps")]

namespace Microsoft.Maui.Maps
{
    public enum MapType { Satellite }

    public class MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
    {
        public Location Center { get; } = center;
        public double LatitudeDegrees { get; } = latitudeDegrees;
        public double LongitudeDegrees { get; } = longitudeDegrees;
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType { Place }

    public class Pin
    {
        public string Label { get; set; } = "";
        public Location Location { get; set; } = new();
        public PinType Type { get; set; }
    }

    public class Map : View
    {
        public MapType MapType { get; set; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapSpan? VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
