// Named only by a `using static` in GenomeData.cs; nothing is used through it.
public static class GameSettings
{
}
