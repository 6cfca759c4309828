// Stand-in for SkiaSharp.Extended.UI.Maui, which NuGet does not serve here. Nothing renders
// animations on this machine: a plain view that keeps its source.
namespace SkiaSharp.Extended.UI.Controls;

public class SKLottieView : View
{
    public string? Source { get; set; }
    public int RepeatCount { get; set; }
}
