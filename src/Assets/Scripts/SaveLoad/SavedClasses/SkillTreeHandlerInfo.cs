using System.Collections.Generic;

/// <summary>Saved skill tree: the IDs of the skills taken.</summary>
[System.Serializable]
public class SkillTreeHandlerInfo
{
    public List<int> unlockedSkillIDs;

    public SkillTreeHandlerInfo(List<int> pUnlockedSkillIDs)
    {
        unlockedSkillIDs = pUnlockedSkillIDs ?? new List<int>();
    }
}
