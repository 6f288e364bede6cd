using System.Collections.Generic;
using System.Linq;
using Scripts.Developer.DeveloperConsole;
using UnityEngine;
using UnityEngine.Rendering;
using static Kit;

// The developer console's canvas and photo mode's camera rig, as the persistent controller prefab and the main scene hold them.
public static partial class GameData
{
    /// <summary>The console's canvas holds its input line and the list of earlier lines, each line an instance of the item prefab.</summary>
    public static void DeveloperConsole(DeveloperConsoleBehaviour console)
    {
        console.inputField.transform.SetParent(console.uiCanvas.transform, false);
        console.previousCommandParent.SetParent(console.uiCanvas.transform, false);
        console.previousCommandPrefab = Engine.Asset(() => Obj("PreviousConsoleCommand", null, typeof(RectTransform), typeof(PreviousConsoleCommandBehviour)).GetComponent<PreviousConsoleCommandBehviour>());
    }

    /// <summary>Photo mode leaves the player's camera rig for its free camera, which sits under the parent its drift moves; depth of field is the scene's global volume.</summary>
    public static void PhotoModeRig(List<GameObject> roots, GameObject rig, GameObject cam)
    {
        var photo = roots.Select(r => r.GetComponentInChildren<PhotoModeController2>(true)).First(c => c != null);
        photo.gameCameraParent = rig; photo.gameCamera = cam;
        photo.photomodeCameraParent = photo.autoMoveAndRotate.gameObject;
        photo.photoModeCamera.transform.SetParent(photo.photomodeCameraParent.transform, false);
        photo.globalVolume = roots.Select(r => r.GetComponent<Volume>()).First(v => v != null);
    }
}
