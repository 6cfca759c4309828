/*
 * Builds the MAUI app around App and registers the one Quattrocento font file under the two
 * aliases QuattrocentoRegular and QuattrocentoBold for use in layouts.
 */
namespace PeldeLio;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("Quattrocento-Regular.otf", "QuattrocentoRegular");
                fonts.AddFont("Quattrocento-Regular.otf", "QuattrocentoBold");
            });
        return builder.Build();
    }
}
