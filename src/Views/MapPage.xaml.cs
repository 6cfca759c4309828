/*
 * Shows a map centered on a garden area with seven labelled place pins, and opens HelpMapsPopup
 * from HelpMap_Clicked. The constructor sets the region and adds the pins once, looking up each
 * label by key in LocalizationResourceManager.Instance.
 */
using PeldeLio.Translation;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Controls.Maps;
using Map = Microsoft.Maui.Controls.Maps.Map;
using PeldeLio.Popups;
using CommunityToolkit.Maui.Views;

namespace PeldeLio.Views;

public partial class MapPage : ContentPage
{
	public MapPage()
	{
		InitializeComponent();

		// This point is both the view center and the garden pin's location; the span below covers
		// 0.0025 degrees of latitude and longitude around it.
		var location = new Location(45.70496118914696, 9.383663078804641);

		// Definisci la dimensione dell'area visualizzata nella mappa (in gradi)
		var mapSpan = new MapSpan(location, 0.0025, 0.0025);
		// Aggiorna la mappa per visualizzare l'area definita
		myMap.MoveToRegion(mapSpan);

			// Labels are plain strings read once through ToString rather than bindings, so they
			// keep the text that was current at construction.
			var pinOrto = new Pin
		{
			Label = LocalizationResourceManager.Instance["Orto"].ToString(),
			Location = new Location(45.70504071371524, 9.383435329825861),
			Type = PinType.Place
		};

			var pinIngresso = new Pin
		{
			Label = LocalizationResourceManager.Instance["Ingresso"].ToString(),
			Location = new Location(45.70504734075713, 9.382913405097815 ),
			Type = PinType.Place
		};

			var pinGiardino = new Pin
		{
			Label = LocalizationResourceManager.Instance["Giardino"].ToString(),
			Location = location,
			Type = PinType.Place
		};


			var pinCV = new Pin
		{
			Label = LocalizationResourceManager.Instance["CentroVisite"].ToString(),
			Location = new Location(45.704639776198526, 9.38396437171231),
			Type = PinType.Place
		};

			var pinBird = new Pin
		{
			Label = LocalizationResourceManager.Instance["Uccelli"].ToString(),
			Location = new Location(45.705462655319195, 9.384451882997489),
			Type = PinType.Place
		};

		var pinToll = new Pin
		{
			Label = LocalizationResourceManager.Instance["Toll"].ToString(),
			Location = new Location(45.70515243631421, 9.382970944458036),
			Type = PinType.Place
		};

		var pinFree = new Pin
		{
			Label = LocalizationResourceManager.Instance["Free"].ToString(),
			Location = new Location(45.70583623464955, 9.383199023628597),
			Type = PinType.Place
		};
		
			// All seven pins go into myMap.Pins in this order.
			myMap.Pins.Add(pinIngresso); 
			myMap.Pins.Add(pinOrto);
			myMap.Pins.Add(pinGiardino);
			myMap.Pins.Add(pinCV);
			myMap.Pins.Add(pinBird);
			myMap.Pins.Add(pinToll);
			myMap.Pins.Add(pinFree);
	}

	private void HelpMap_Clicked(object sender, EventArgs e)
	{
		ShowPopup();
	}

	private void ShowPopup()
	{
		// With an argument, this call resolves to the CommunityToolkit ShowPopup extension method
		// rather than this parameterless private method, so it does not recurse.
		this.ShowPopup(new HelpMapsPopup());
	}

}
