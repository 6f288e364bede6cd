// Named only by a `using static` in AnimalDefinition.cs; nothing is used through it.
public static class SpecialistCrewData
{
}
