/*
 * Groups one tier's activation requirement with its constant effects, primary attacks and ambient
 * effects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ThreatTier
{
    public ThreatTierRequirement threatTierRequirement;
    public List<ThreatConstantEffect> ThreatEffects;
    public List<ThreatPrimaryAttack> ThreatAttacks;
    public List<ThreatAmbientEffect> ThreatAmbients;
}
