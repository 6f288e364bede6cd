/*
 * Keeps the live list of points of interest, places a viewing camera and the player's unit over
 * one of them, and saves or restores the list by unique ID. Removing an entry from the observable
 * list fires PoiListChanged, which unsubscribes that point's tag functions, so Initialise must run
 * before any removal for that cleanup to happen. RemovePointOfInterest also drops the point from
 * the sonar-tower and exploration-manager lists. LoadData rebuilds the list from IDs through the
 * prefab manager.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections;
using UnityEngine;

public class PointOfInterestController : MonoBehaviour, ISaveable, IInitialise
{
    public ObservableCollection<PointOfInterest> pointsOfInterest = new ObservableCollection<PointOfInterest>();

    
    [SerializeField]
    private GameObject cameraObject;

    public event System.EventHandler<PointOfInterest> OnDiscoverPointOfInterest;

    [SerializeField]
    AudioSource explosionAudioSource;

    public void Initialise(bool isLoaded)
    {
        pointsOfInterest.CollectionChanged += PoiListChanged;
    }

    public void ActivatePointOfInterestCamera(PointOfInterest pointOfInterest, GameObject pointOfInterestGameObject, ControllableUnit controllableUnit)
    {
        cameraObject.SetActive(true);

        // Places the camera 30 units above the point and 18 units back on z; a point at (10, 5,
        // 20) puts the camera at (10, 35, 2).
        cameraObject.transform.position = new Vector3(pointOfInterestGameObject.transform.position.x, pointOfInterestGameObject.transform.position.y + 30f, pointOfInterestGameObject.transform.position.z - 18f);

        //Use this code if want the submarine to always be in camera

        controllableUnit.transform.position = cameraObject.transform.position;
        explosionAudioSource.transform.position = cameraObject.transform.position;

        // Translate works in the unit's own space here, so the offset of 6 up and 4 back follows
        // the unit's rotation, not the world axes.
        controllableUnit.transform.Translate(0f, 6f, -4f);

        controllableUnit.explorationSubmarineModule.PointSpotLightAtTarget(pointOfInterest.pointOfInterestLookAtTransform);

        cameraObject.transform.LookAt(pointOfInterest.pointOfInterestLookAtTransform);
    }

    public void PlayExplosionAudio()
    {
        explosionAudioSource.Play();
    }

    public void RemovePointOfInterest(PointOfInterest pointOfInterest)
    {
        // Tags are cleared before the membership check, so a point that is not in the list still
        // loses its status tags.
        pointOfInterest.RemoveAllStatusTags();

        if (!pointsOfInterest.Contains(pointOfInterest))
        {
            return;
        }

        pointsOfInterest.Remove(pointOfInterest);

        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Remove(pointOfInterest);


        SceneReferenceController.SR.explorationManager.expeditionObjects.Remove(pointOfInterest.gameObject.GetComponent<ExpeditionObject>());
    }

    public List<PointOfInterest> GetAllLitPointsOfInterest()
    {
        return pointsOfInterest.Where(x => x.Lit).ToList();
    }

    void PoiListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        // Only changes that remove or replace items carry OldItems; additions leave it null and
        // are ignored here.
        System.Collections.IList oldItems = args.OldItems;

        if (oldItems != null)
        {
            for (int i = 0; i < oldItems.Count; i++)
            {
                PointOfInterest prefabRequest = (PointOfInterest)oldItems[i];

                prefabRequest.UnsubscribeTagFunctions();
            }
        }
    }

    [System.Serializable]
    public struct SaveEntityData
    {
        public List<string> pointsOfInterest;
        public List<string> visitedPointsOfInterest;
    }

    public object SaveData()
    {
        List<string> pointsIDs = new List<string>();


        for (int i = 0; i < pointsOfInterest.Count; i++)
        {
            // Null entries are skipped rather than saved.
            if (pointsOfInterest[i] != null)
            {
                pointsIDs.Add(pointsOfInterest[i].savableEntity.uniqueID);
            }
        }

        SaveEntityData saveEntityData = new SaveEntityData
        {
            pointsOfInterest = pointsIDs,
        };

        return saveEntityData;
    }

    public void LoadData(object loadData)
    {
        SaveEntityData saveEntityData = (SaveEntityData)loadData;

        for (int i = 0; i < saveEntityData.pointsOfInterest.Count; i++)
        {
            // IDs the prefab manager cannot resolve come back null and are dropped; a Trench point
            // is also handed to the lens controller, and the last one loaded wins.
            PointOfInterest pointOfInterest = SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(saveEntityData.pointsOfInterest[i]);

            if (pointOfInterest != null)
            {
                pointsOfInterest.Add(pointOfInterest);

                if(pointOfInterest.pointOfInterestType == PointOfInterestTypes.Trench)
                {
                    SceneReferenceController.SR.lensController.trench = pointOfInterest;
                }
            }
        }
    }
}
