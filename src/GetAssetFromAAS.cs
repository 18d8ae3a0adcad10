/*
 * Wraps Addressables calls in callback-style static methods. Init sets up the system and reports
 * success as a bool. GetObject and GetInstantiateObj load assets by address or label. OpenScene
 * loads a scene. DownloadObj is a coroutine that reports download progress each frame.
 * GetDownloadSize reports how many bytes a key still needs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

/// <summary>
/// 从AAS资源包加载资源
/// </summary>
public static class GetAssetFromAAS
{
    /// <summary>
    /// 资源初始化
    /// 执行其他资源加载前必须初始化
    /// </summary>
    /// <param name="callback"></param>
    public static void Init(System.Action<bool> callback = null)
    {
        Addressables.InitializeAsync().Completed += data =>
        {
            // Reports true only if the operation is done with Succeeded status; any other outcome
            // passes false.
            bool init = false;
            if (data.IsDone && data.Status == AsyncOperationStatus.Succeeded)
            {
                init = true;
            }
            callback?.Invoke(init);
        };
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key">资源的address或label</param>
    /// <param name="callback">资源回调</param>
    public static void GetObject<T>(string key, System.Action<T> callback) where T : Object
    {
        // LoadAssetsAsync calls the per-object callback once for each loaded asset. A label that
        // matches several assets therefore invokes callback several times.
        Addressables.LoadAssetsAsync<T>(key, obj =>
        {
            callback?.Invoke(obj);
        });
    }

    /// <summary>
    /// 获取物体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key"></param>
    /// <param name="callback"></param>
    public static void GetInstantiateObj<T>(string key, System.Action<T> callback) where T : Object
    {
        GetObject(key, (T obj) =>
        {
            // Each loaded asset is cloned, and the callback receives the clone, not the loaded
            // original.
            T ins = Object.Instantiate(obj);
            callback?.Invoke(ins);
        });
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="key"></param>
    /// <param name="loadSceneMode"></param>
    public static void OpenScene(string key, LoadSceneMode loadSceneMode = LoadSceneMode.Single, System.Action callback = null)
    {
        Addressables.LoadSceneAsync(key, loadSceneMode).Completed += data =>
        {
            // The callback runs on completion whether or not the scene loaded.
            callback?.Invoke();
        };
    }


    /// <summary>
    /// 下载
    /// </summary>
    /// <param name="key"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IEnumerator DownloadObj(string key, System.Action callback, System.Action<float> percentCallback = null, System.Action failCallback = null)
    {
        // Has to be run with StartCoroutine. Each frame it checks for success first, then failure;
        // otherwise it reports PercentComplete and waits one frame.
        AsyncOperationHandle handle = Addressables.DownloadDependenciesAsync(key);
        while (true)
        {
            if (handle.IsDone && handle.Status == AsyncOperationStatus.Succeeded)
            {
                // On success, callback runs before the progress callback gets its final value of
                // 1.
                callback?.Invoke();
                percentCallback?.Invoke(1f);
                break;
            }
            if (handle.Status == AsyncOperationStatus.Failed)
            {
                Debug.LogError("文件下载失败,key: " + key);
                failCallback?.Invoke();
                break;
            }
            percentCallback?.Invoke(handle.PercentComplete);
            yield return 0;
        }
        // The handle is released after either exit from the loop.
        Addressables.Release(handle);
    }


    /// <summary>
    /// 获取资源下载大小
    /// </summary>
    /// <param name="key">资源的address或label</param>
    /// <returns></returns>
    public static void GetDownloadSize(string key, System.Action<long> callback)
    {
        Addressables.GetDownloadSizeAsync(key).Completed += data =>
        {
            // The result is a size in bytes, which is 0 when everything for the key is already
            // cached. The handle is released after the callback runs.
            callback?.Invoke(data.Result);
            Addressables.Release(data);
        };
    }

}
