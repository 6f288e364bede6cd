using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

// Pooled UI and world pieces: notifications, mission rewards, lens markers, toggle buttons and the tunnel segments.
public static partial class GameData
{
    public static GameObject NotificationPrefab, MissionRewardPrefab, TunnelConnectionMarkerPrefab, ToggleButtonPrefab;
    public static readonly string[] TunnelSegments = { "180", "90", "90B", "45", "45B", "-45", "-45B" };
    public static GameObject[] TunnelSegmentPrefabs;
    public static GameObject TunnelSplinePrefab, PowerSplinePrefab;

    static GameObject Prefab(string name, Action<GameObject> fill, params Type[] types) => Engine.Asset(() =>
    {
        var go = Obj(name, null, types);
        fill?.Invoke(go);
        Scenes.FinishPrefab(go);
        return go;
    });

    static void BuildUIPrefabs()
    {
        int panels = Enum.GetNames(typeof(OutcomePanels)).Length;
        NotificationPrefab = Prefab("Notification", go => go.GetComponent<NotificationUIItem>().Items(panels, "outcomePanels", "outcomePanelInventories").Items(4, "notificationPanelImages", "notificationPanelTexts"),
            typeof(RectTransform), typeof(NotificationUIItem));
        MissionRewardPrefab = Prefab("MissionReward", go => RewardPanels(go.GetComponent<MissionRewardUiItem>().Items(4, "outcomesGameObjects", "outcomeInventoryItem")), typeof(RectTransform), typeof(MissionRewardUiItem));
        TunnelConnectionMarkerPrefab = Prefab("TCMarker", go => Renderer(go.transform, "Marker"));
        ToggleButtonPrefab = Prefab("ToggleButton", null, typeof(RectTransform), typeof(Toggle), typeof(SharedButtonBehaviour));
    }

    /// <summary>Sets up a pooler with one pool per (tag, prefab), as its scene object lists them.</summary>
    public static void Pools(SimpleObjectPooler pooler, int amount, params (string tag, GameObject prefab)[] pools)
    {
        if (pooler == null) return;
        pooler.itemsToPool = pools.Select(p => new SimpleObjectPooler.Pool { tag = p.tag, objectToPool = p.prefab, amountToPool = amount, shouldExpand = true }).ToList();
    }
}
