/*
 * Runs the in-game clock and day counter. Update moves currentTime24Clock forward by 24 hours for
 * every lengthOfDayInSeconds of scaled time and sets the daily resource and science flags from the
 * hour of the day. The UpdateDayOfTheWeek coroutine, started by Initialise, separately advances
 * the weekday index and day number once per timed wait. Changing the day number raises
 * OnDayChange, and each step also calls CheckCrewLifespan on the crew manager. SaveData and
 * LoadData copy the state through SavableEntityData, and LoadData must run before Initialise(true)
 * so that the coroutine's first step reads the loaded clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DayCycleController : MonoBehaviour, ISaveable, IInitialise
{
	[Header("General References")]
    public CrewManager crewManager;
    public MenuController menuContorller;
    public ResourceController resourceController;

    [Header("Day Properties")]
    private int currentNumberedDay;
    public int currentDayOfTheWeekIndex;
    public DayOfTheWeek dayOfTheWeek;
    public float lengthOfDayInSeconds;
    public double currentTimeDouble;
    public double currentTime24Clock;
    public TimeSpan timespan;
    public string currentTimeString;
    public int workStartTime;
    public int workEndTime;
    public bool isWorkingHours;
    public bool isDayNightCycle;

    [Header("Resource Consumption")]
    [SerializeField] private bool hasConsumedDailyResources;
    [SerializeField] private int resourceConsumptionTime;
    [SerializeField] private bool hasGeneratedDailyScience;
    [SerializeField] private int scienceGenerationTime;
    /// <summary>
    /// Raised only by the CurrentNumberedDay setter, with the new day number; writes straight to
    /// the field in Initialise and LoadData do not raise it.
    /// </summary>
    public event EventHandler<int> OnDayChange;

    /// <summary>
    /// Initialise fills this Monday to Sunday, so index 0 is Monday's key.
    /// </summary>
    public List<string> daysOfTheWeekLocalisationKeys = new List<string>();

    /// <summary>
    /// The wait the coroutine yields each loop; it is rebuilt on every step so a changed
    /// lengthOfDayInSeconds takes effect.
    /// </summary>
    private WaitForSeconds updateTimeDelay;
    public int CurrentNumberedDay
    {
        get
        {
            return currentNumberedDay;
        }

        set
        {
            // Setting the same value does nothing, so subscribers are not told twice about the
            // same day.
            if (currentNumberedDay == value)
            {
                return;
            }

            currentNumberedDay = value;

            if (OnDayChange != null)
                OnDayChange(this, currentNumberedDay);
        }
    }

    public void Initialise(bool isLoaded)
    {
        updateTimeDelay = new WaitForSeconds((float)lengthOfDayInSeconds);

        //Localisation Keys
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekMonday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekTuesday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekWednesday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekThursday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekFriday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekSaturday");
        daysOfTheWeekLocalisationKeys.Add("_DayOfWeekSunday");

        // On a new game the day starts at 0 and the weekday at 6, so the coroutine's first step
        // wraps the index to 0 and makes this day 1.
        currentNumberedDay = (isLoaded) ? currentNumberedDay : 0;
        currentDayOfTheWeekIndex = (isLoaded) ? currentDayOfTheWeekIndex : 6;
        dayOfTheWeek = (DayOfTheWeek)currentDayOfTheWeekIndex;
        // The coroutine runs at once up to its first yield, so day 1 begins during this call.
        StartCoroutine(UpdateDayOfTheWeek(isLoaded));
    }

    void Update()
    {
        // Time.deltaTime is scaled by Time.timeScale, so game speed changes the clock rate; with a
        // 240 s day this adds 0.1 hours per scaled second.
        currentTime24Clock += 24.0 / lengthOfDayInSeconds * Time.deltaTime;

        timespan = TimeSpan.FromHours(currentTime24Clock);
        currentTimeString = timespan.ToString(@"hh\:mm");

        // Hours is only the hour part of the day, so a cumulative clock of 30.5 gives 1 day 06:30,
        // Hours 6 and the string "06:30".
        if (timespan.Hours >= 23)
        {
            ActivateNewDay();
        }
        // During hours 0 to 22 this keeps calling a method that acts only once, while its flag is
        // false.
        if (timespan.Hours >= resourceConsumptionTime && timespan.Hours < 23)
        {
            ConsumeDailyResources();
        }
        if (timespan.Hours >= scienceGenerationTime && timespan.Hours < 23)
        {
            GenerateDailyScience();
        }
    }

    /// <summary>
    /// When loaded, the first pass advances nothing and only waits until the next midnight, then
    /// clears isLoaded so that later passes advance the day as normal.
    /// </summary>
    public IEnumerator UpdateDayOfTheWeek(bool isLoaded)
    {
        for (; ; )
        {
            if (isLoaded == false)
            {
                currentDayOfTheWeekIndex++;
                CurrentNumberedDay++;
                if (currentDayOfTheWeekIndex > 6)
                    currentDayOfTheWeekIndex = 0;
                updateTimeDelay = new WaitForSeconds((float)lengthOfDayInSeconds);
            }
            else
            {
                // This removes whole days and keeps the time of day: a clock of 30.5 gives a
                // startTime of 6.5 hours.
                TimeSpan startTime = TimeSpan.FromHours(currentTime24Clock) - TimeSpan.FromDays(TimeSpan.FromHours(currentTime24Clock).Days);
                TimeSpan midNight = TimeSpan.FromHours(24);

                var difference = midNight - startTime;

                // This is the real seconds left until midnight: with a 240 s day, 17.5 hours
                // remain, which gives 10 × 17.5 = 175 s.
                var newDelay = (lengthOfDayInSeconds / 24) * difference.TotalHours;

                updateTimeDelay = new WaitForSeconds((float)newDelay);
                isLoaded = false;

            }

            dayOfTheWeek = (DayOfTheWeek)currentDayOfTheWeekIndex;

            SceneReferenceController.SR.crewManager.CheckCrewLifespan();

            yield return updateTimeDelay;
        }
    }

    /// <summary>
    /// Both flags are cleared only when resources were consumed that day, which opens them again
    /// for the next day's hours.
    /// </summary>
    public void ActivateNewDay()
    {
        if (hasConsumedDailyResources == true)
        {
            hasConsumedDailyResources = false;
            hasGeneratedDailyScience = false;
        }
    }

    public void ConsumeDailyResources()
    {
        if (hasConsumedDailyResources == false)
        {
            hasConsumedDailyResources = true;
        }
    }

    /// <summary>
    /// The tech tree is called at most once per day, until ActivateNewDay clears the flag.
    /// </summary>
    public void GenerateDailyScience()
    {
        if (hasGeneratedDailyScience == false)
        {
            hasGeneratedDailyScience = true;
            SceneReferenceController.SR.techTreeController.GenerateDailyScience();
        }
    }

    /// <summary>
    /// The plain field currentNumberedDay is saved, not the property.
    /// </summary>
    public object SaveData()
    {
        var saveData = new SavableEntityData()
        {
            currentNumberedDay = currentNumberedDay,
            currentDayOfTheWeekIndex = currentDayOfTheWeekIndex,
            dayOfTheWeek = dayOfTheWeek,
            currentTimeDouble = currentTimeDouble,
            currentTime24Clock = currentTime24Clock,
            isWorkingHours = isWorkingHours,
            isDayNightCycle = isDayNightCycle,
            hasConsumedDailyResources = hasConsumedDailyResources,
            hasGeneratedDailyScience = hasGeneratedDailyScience
        };
        return saveData;
    }

    /// <summary>
    /// The object must be a boxed SavableEntityData, or the cast throws. These are field writes, so
    /// OnDayChange is not raised.
    /// </summary>
    public void LoadData(object loadData)
    {
        SavableEntityData savableEntityData = (SavableEntityData)loadData;
        currentNumberedDay = savableEntityData.currentNumberedDay;
        currentDayOfTheWeekIndex = savableEntityData.currentDayOfTheWeekIndex;
        dayOfTheWeek = savableEntityData.dayOfTheWeek;
        currentTimeDouble = savableEntityData.currentTimeDouble;
        currentTime24Clock = savableEntityData.currentTime24Clock;
        isWorkingHours = savableEntityData.isWorkingHours;
        isDayNightCycle = savableEntityData.isDayNightCycle;
        hasConsumedDailyResources = savableEntityData.hasConsumedDailyResources;
        hasGeneratedDailyScience = savableEntityData.hasGeneratedDailyScience;
    }

    /// <summary>
    /// A flat, serializable copy of the state that is saved, laid out to match the fields set in
    /// SaveData and LoadData.
    /// </summary>
    [Serializable]
    public struct SavableEntityData
    {
        public int currentNumberedDay;
        public int currentDayOfTheWeekIndex;
        public DayOfTheWeek dayOfTheWeek;
        public double currentTimeDouble;
        public double currentTime24Clock;
        public bool isWorkingHours;
        public bool isDayNightCycle;
        public bool hasConsumedDailyResources;
        public bool hasGeneratedDailyScience;
    }
}
