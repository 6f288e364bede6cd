using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Kit;

// "UIScene" (loaded additively by GameController) and scene 4, the building-mod editor.
public static partial class Scenes
{
    static void BuildUIScene()
    {
        var canvas = Obj("UICanvas", null, typeof(Canvas));
        var roots = new List<GameObject> { canvas };
        var fields = typeof(MenuController).GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(MenuController).Assembly).ToList();
        var made = new Dictionary<string, Component>();
        // One object per menu controller MenuController holds (the two notification panels are two objects).
        foreach (var f in fields) made[f.Name] = Obj(f.Name, canvas.transform, f.FieldType).GetComponent(f.FieldType);
        // Last, so that every menu controller has woken when MenuController.Awake starts the game.
        var menu = Obj("MenuController", canvas.transform, typeof(MenuController)).GetComponent<MenuController>();
        foreach (var f in fields) f.SetValue(menu, made[f.Name]);
        menu.UICanvasesMainCamera = new[] { canvas.GetComponent<Canvas>() };
        menu.UICanvasesIntroCamera = new Canvas[0];
        Wire(roots, GameData.All);
        Dump("UIScene", roots);
    }

    static void BuildModEditor()
    {
        var root = Obj("ModEditor", null, typeof(ModSceneController), typeof(ModSceneInputController), typeof(ModEditorSceneReferenceController));
        root.GetComponent<ModSceneController>().persistantControllerPrefab = PersistentControllerPrefab;
        Obj("AssetModController", root.transform, typeof(AssetModController), typeof(TextAssetGenerator), typeof(MeshCombiner));
        Obj("ObjectModViewer", root.transform, typeof(ObjectModViewer), typeof(ModelLoader));
        Obj("ModEditorMenuController", root.transform, typeof(ModEditorMenuController));
        var inv = Obj("ModSceneInventory", root.transform, typeof(ModSceneInventory), typeof(InventoryBase));
        inv.GetComponent<InventoryBase>().specificInventoryObject = GameData.ModInventoryItemPrefab;
        Obj("Main Camera", root.transform, typeof(Camera)).tag = "MainCamera";
        Wire(new[] { root }, GameData.All);
        Dump("ModEditor", new[] { root });
    }
}
