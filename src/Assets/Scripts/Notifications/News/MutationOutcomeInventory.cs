/*
 * Fills a mutation outcome display with four fixed trait icons. Each call first resets all four to
 * inactive. It then revives only the traits in the list whose chance is above zero, rounding the
 * chance to a whole number for display.
 */
using System.Collections.Generic;
using UnityEngine;

public class MutationOutcomeInventory : MonoBehaviour
{
    public GameObject mutationIconPrefab;

    [SerializeField] private TraitIcon unstableTrait;
    [SerializeField] private TraitIcon aggressiveTrait;
    [SerializeField] private TraitIcon sicklyTrait;
    [SerializeField] private TraitIcon gluttonousTrait;

    [SerializeField] private ToolTipModule unstableTraitTooltip;
    [SerializeField] private ToolTipModule aggressiveTraitTooltip;
    [SerializeField] private ToolTipModule sicklyTraitTooltip;
    [SerializeField] private ToolTipModule gluttonousTraitTooltip;

    public void SetTraitOutcomes(List<TraitEffect> possibleTraits)
    {
        //turn off unrevealed traits
        unstableTrait.SetInactive(ECATrait.Unstable);
        aggressiveTrait.SetInactive(ECATrait.Aggressive);
        sicklyTrait.SetInactive(ECATrait.Sickly);
        gluttonousTrait.SetInactive(ECATrait.Gluttonous);

        foreach (TraitEffect traitEffect in possibleTraits)
        {
            // A chance of zero or below leaves that trait inactive. A chance of 0.4 passes this
            // check but is displayed as 0 after rounding.
            if(traitEffect.traitChance <= 0) continue;

            int displayValue = Mathf.RoundToInt(traitEffect.traitChance);

            // Trait types other than these four are ignored. If a trait appears twice, the later
            // entry overwrites the earlier value.
            switch(traitEffect.traitType)
            {
                case ECATrait.Unstable:
                    unstableTrait.SetValue(displayValue);
                    unstableTrait.SetTrait(ECATrait.Unstable);
                    break;
                case ECATrait.Aggressive:
                    aggressiveTrait.SetValue(displayValue);
                    aggressiveTrait.SetTrait(ECATrait.Aggressive);
                    break;
                case ECATrait.Sickly:
                    sicklyTrait.SetValue(displayValue);
                    sicklyTrait.SetTrait(ECATrait.Sickly);
                    break;
                case ECATrait.Gluttonous:
                    gluttonousTrait.SetValue(displayValue);
                    gluttonousTrait.SetTrait(ECATrait.Gluttonous);
                    break;
            }
        }
    }
}
