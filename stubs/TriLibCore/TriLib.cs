// Stand-in for TriLib 2 (TriLibCore): AssetLoader, AssetLoaderFilePicker, AssetLoaderContext, AssetLoaderOptions, IContextualizedError. No model importer exists here: a model file
// loads as a root object named after it with one blank mesh child; a missing file reports an error through the callback. The file picker is a focused path field.
using System;
using System.IO;
using UnityEngine;

namespace TriLibCore
{
    public interface IContextualizedError { object GetContext(); Exception GetInnerException(); }

    public class ContextualizedError : Exception, IContextualizedError
    {
        readonly AssetLoaderContext context;
        public ContextualizedError(Exception inner, AssetLoaderContext context) : base(inner.Message, inner) => this.context = context;
        public object GetContext() => context;
        public Exception GetInnerException() => InnerException;
    }

    public class AssetLoaderOptions { }

    public class AssetLoaderContext
    {
        public GameObject RootGameObject;
        public string Filename, BasePath;
        public AssetLoaderOptions Options;
    }

    public static class AssetLoader
    {
        /// <summary>
        /// The flag is ignored and the options carry no settings, unlike TriLib's defaults.
        /// </summary>
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets = false) => new AssetLoaderOptions();
        /// <summary>
        /// customContextData is ignored, since this context keeps no custom data as TriLib's does.
        /// </summary>
        public static AssetLoaderContext LoadModelFromFileNoThread(string path, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null)
        {
            var context = new AssetLoaderContext { Filename = path, BasePath = Path.GetDirectoryName(path), Options = assetLoaderOptions };
            if (!File.Exists(path)) { onError?.Invoke(new ContextualizedError(new FileNotFoundException("Model file not found", path), context)); return context; }
            context.RootGameObject = new GameObject(Path.GetFileNameWithoutExtension(path));
            var mesh = new GameObject("Mesh", typeof(MeshFilter), typeof(MeshRenderer));
            mesh.transform.SetParent(context.RootGameObject.transform, false);
            mesh.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = Path.GetFileName(path) };
            mesh.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")) { name = Path.GetFileNameWithoutExtension(path) } };
            if (wrapperGameObject != null) context.RootGameObject.transform.SetParent(wrapperGameObject.transform, false);
            return context;
        }
    }

    public class AssetLoaderFilePicker
    {
        public static AssetLoaderFilePicker Create() => new AssetLoaderFilePicker();
        // The file dialog: a path field with the focus; Return loads the typed file, Escape closes it with nothing selected.
        public void LoadModelFromFilePickerAsync(string title, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad, Action<AssetLoaderContext, float> onProgress,
            Action<bool> onBeginLoad, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions, object customContextData = null)
        {
            var dialog = new GameObject(title, typeof(RectTransform), typeof(UnityEngine.UI.InputField), typeof(FilePickerDialog)).GetComponent<FilePickerDialog>();
            dialog.close = path =>
            {
                onBeginLoad?.Invoke(path != null);
                if (path == null) return;
                var context = AssetLoader.LoadModelFromFileNoThread(path, onError, wrapperGameObject, assetLoaderOptions, customContextData);
                if (context.RootGameObject == null) return;
                onLoad?.Invoke(context);
                // Progress arrives once, at 1, after onLoad, whereas TriLib reports it while
                // loading and fires onMaterialsLoad only when textures and materials are done.
                onProgress?.Invoke(context, 1);
                onMaterialsLoad?.Invoke(context);
            };
            dialog.GetComponent<UnityEngine.UI.InputField>().ActivateInputField();
        }
    }

    public class FilePickerDialog : MonoBehaviour
    {
        internal Action<string> close;
        void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.Escape)) return;
            var path = Input.GetKeyDown(KeyCode.Return) ? GetComponent<UnityEngine.UI.InputField>().text : null;
            Destroy(gameObject);
            close(path);
        }
    }
}

namespace TriLibCore.Samples
{
    public class LoadModelFromFileSample : MonoBehaviour { }
}
