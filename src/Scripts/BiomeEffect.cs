/*
 * Asset holding a biome effect's type, integer strength, and whether it always degrades integrity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Create Biome Effect", menuName = "ScriptableObjects/Biome Effect")]
public class BiomeEffect : ScriptableObject
{
	public BiomeEffectType biomeEffectType;

	public int biomeEffectStrength;
	public bool alwaysDegradeIntegrity;
}
