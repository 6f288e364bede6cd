// Named only by a `using static` in ResourceController.cs; nothing is used through it.
public static class GamePricesController
{
}
