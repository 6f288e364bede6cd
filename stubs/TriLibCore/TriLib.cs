// Stand-in for TriLib 2 (TriLibCore): AssetLoader, AssetLoaderFilePicker, AssetLoaderContext, AssetLoaderOptions, IContextualizedError. No model importer exists here: every load reports an error through the callback.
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
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets = false) => new AssetLoaderOptions();
        public static AssetLoaderContext LoadModelFromFileNoThread(string path, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null)
        {
            var context = new AssetLoaderContext { Filename = path, BasePath = Path.GetDirectoryName(path), Options = assetLoaderOptions };
            Exception e = File.Exists(path) ? new NotSupportedException($"Model import is not available in this build: {path}") : new FileNotFoundException("Model file not found", path);
            onError?.Invoke(new ContextualizedError(e, context));
            return context;
        }
    }

    public class AssetLoaderFilePicker
    {
        public static AssetLoaderFilePicker Create() => new AssetLoaderFilePicker();
        // No file dialog here: nothing is selected, and the error callback says so.
        public void LoadModelFromFilePickerAsync(string title, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad, Action<AssetLoaderContext, float> onProgress,
            Action<bool> onBeginLoad, Action<IContextualizedError> onError, GameObject wrapperGameObject, AssetLoaderOptions assetLoaderOptions, object customContextData = null)
        {
            onBeginLoad?.Invoke(false);
            onError?.Invoke(new ContextualizedError(new NotSupportedException("No file picker is available in this build"), new AssetLoaderContext { Options = assetLoaderOptions }));
        }
    }
}

namespace TriLibCore.Samples
{
    public class LoadModelFromFileSample : MonoBehaviour { }
}
