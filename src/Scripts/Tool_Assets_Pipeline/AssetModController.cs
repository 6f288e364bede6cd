/*
 * Holds scene references to a mod viewer, a mod editor menu controller and a text asset generator.
 */
using UnityEngine;

public class AssetModController : MonoBehaviour
{
    public ObjectModViewer modViewer;

    public ModEditorMenuController menuControllerModEditor;
    public TextAssetGenerator textAssetGenerator;

}
