/*
 * Reports the requirement met when at least one building module in the scene has a brig module.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BrigRequirement : DecisionRequirements
{
	public override bool CheckRequirement()
	{
		List<BuildingModule> source = SceneReferenceController.SR.buildingManager.buildingModules.Where((BuildingModule x) => x.brigmodule != null).ToList();
		if (source.Count() > 0)
		{
			return true;
		}
		return false;
	}
}
