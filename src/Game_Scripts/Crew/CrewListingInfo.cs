/*
 * Wraps a Crew as a listing entry. The implicit conversion lets ConvertCrewList map crews
 * directly, so each entry starts with isKeyCrew false and isAccessable true.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrewListingInfo
{
    public Crew crew;
    public bool isKeyCrew;
    public bool isAccessable = true;

    public static List<CrewListingInfo> ConvertCrewList(List<Crew> crewList)
    {
        return crewList.ConvertAll<CrewListingInfo>(x => x);
    }

    public static implicit operator CrewListingInfo(Crew crew) => new CrewListingInfo(crew);


    public CrewListingInfo()
    {
        
    }

    public CrewListingInfo(Crew crew)
    {
        this.crew = crew;
        this.isKeyCrew = false;
    }
}
