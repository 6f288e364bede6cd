// Named only by a `using static` in ObjectPlacement.cs; nothing is used through it.
public static class GlassPane
{
}
