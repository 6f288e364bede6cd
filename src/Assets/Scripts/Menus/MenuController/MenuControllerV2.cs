// Named only by a `using static` in MenuControllerCriticalCrew.cs; nothing is used through it.
public static class MenuControllerV2
{
}
