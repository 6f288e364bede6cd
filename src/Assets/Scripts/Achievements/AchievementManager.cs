using System.Collections.Generic;
using UnityEngine;

namespace Achievements
{
    // The numbers are the achievements' ids (Id19, Id23 and Id24 are not used by the game's code).
    public enum Achievement
    {
        Id01_FirstSteps = 1, Id02_ScientificBreakthrough = 2, Id03_YeahScience = 3, Id04_TechnicalExpertise = 4, Id05_Trailblazer = 5,
        Id06_Longevity = 6, Id07_Undying = 7, Id08_PerfectSpecimen = 8, Id09_GeneticMastery = 9, Id10_EngineeringMarvel = 10,
        Id11_SustainableGrowth = 11, Id12_AngerManagement = 12, Id13_RareFind = 13, Id14_LegendaryCatch = 14, Id15_Outpost = 15,
        Id16_WhosAfraidOfTheDark = 16, Id17_HeatingUp = 17, Id18_TheFinalFrontier = 18, Id20_Anomaly = 20, Id21_DistressSignal = 21,
        Id22_Delve = 22, Id25_Automated = 25, Id26_BlackGold = 26, Id27_CompleteTheGame = 27
    }

    public enum StatTypes
    {
        TechTreeUnlocks,
        ExploredPointsOfInterest
    }

    // Records unlocks and stats as the game reports them (no platform backend here).
    public static class AchievementManager
    {
        public static readonly HashSet<Achievement> UnlockedAchievements = new HashSet<Achievement>();
        public static readonly Dictionary<StatTypes, int> Stats = new Dictionary<StatTypes, int>();

        public static void UnlockAchievement(Achievement achievement)
        {
            if (UnlockedAchievements.Add(achievement)) Debug.Log("Achievement unlocked: " + achievement);
        }

        public static void UpdateStat(StatTypes stat, int value) => Stats[stat] = value;
    }
}
