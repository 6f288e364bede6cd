/*
 * Pairs an activation condition with the biome it is set up with.
 */
using System;

[Serializable]
public class ThreatTierRequirement
{
    public ThreatTierActivationRequirement Condition;
    public BiomeTypes RequiredBiome;
}
