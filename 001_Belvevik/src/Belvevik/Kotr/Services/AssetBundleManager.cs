/*
 * Loads a bundle catalogue from a text resource, fetches a remote version manifest to mark which
 * bundles changed, downloads bundles through Unity's versioned cache, and serves assets from the
 * loaded bundles by a FOLDER/ASSETNAME identifier. The expected order is: construct with a
 * MonoBehaviour that hosts the coroutines, call InitGetVersion, wait for VersionFetched, then call
 * DynamicLoadBundle per bundle (for example, those in DirtyBundles) and set AllDownloadsStarted.
 * DynamicLoadBundle uses the version and CRC that GetVersion stored on each spec, so it should
 * follow a successful fetch. Outcomes are reported through the static Events.Startup events rather
 * than return values, and Reset raises a flag that running downloads check before exiting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Bundle catalogue: a map from logical bundle name to its default variant and optional
    /// high-quality variant, plus the cache size limit handed to Unity's Caching.
    /// </summary>
    public class BundlesDescriptor
    {
        /// <summary>
        /// Per-variant state. name is a format string whose {0} receives a platform name; version
        /// and crc are filled from the remote manifest; dirty stays true until a download of this
        /// variant succeeds.
        /// </summary>
        public class BundleSpec
        {
            public string name;
            public int version;
            public uint crc;
            public bool dirty;
            public int attemptCount = 0;
        };

        public class Bundle
        {
            public BundleSpec defaultQuality = new BundleSpec();
            /// <summary>
            /// highQuality.name stays null when the JSON has no high entry, and GetVersion checks
            /// for that before trying to match it.
            /// </summary>
            public BundleSpec highQuality = new BundleSpec();
        }

        /// <summary>
        /// Private, so instances come only from FromJson.
        /// </summary>
        private BundlesDescriptor(Dictionary<string, Bundle> bundles, long maxCacheSize)
        {
            Bundles = bundles;
            MaxCacheSize = maxCacheSize;
        }

        public long MaxCacheSize { get; protected set; }
        public Dictionary<string, Bundle> Bundles { get; set; }

        /// <summary>
        /// Expects a bundles object whose values each have a default string and optionally a high
        /// string, plus a numeric max_cache_size. For example, bundles { ui: { default: "ui_{0}" }
        /// } yields one entry, ui, with a default name of ui_{0} and no high name.
        /// </summary>
        public static BundlesDescriptor FromJson(JsonNode json)
        {
            var bundles = new Dictionary<string, Bundle>();

            foreach (string name in json["bundles"].keys)
            {
                var b = new Bundle();
                b.defaultQuality.name = json["bundles"].GetField(name).GetField("default").str;
                if (json["bundles"].GetField(name).HasField("high"))
                {
                    b.highQuality.name = json["bundles"].GetField(name).GetField("high").str;
                }
                // Dictionary.Add throws if the same name comes up twice in keys.
                bundles.Add(name, b);
            }

            // Read as a long, because the constructor assigns it to Unity's
            // Caching.maximumAvailableDiskSpace, which is a byte limit.
            var cache = json["max_cache_size"].l;

            return new BundlesDescriptor(bundles, cache);
        }
    }

    public class AssetBundleManager
    {

        /// <summary>
        /// Used only to host coroutines, so the downloads stop if it is destroyed or its GameObject
        /// is deactivated.
        /// </summary>
        private MonoBehaviour _coroutineStarter = null;

        BundlesDescriptor _bundleDescriptor;

        /// <summary>
        /// Maps each bundle name to its running download coroutine. It is null until the first
        /// DynamicLoadBundle after construction or Reset, and an entry is removed whenever a
        /// download ends. Null versus empty drives PercentageComplete, RequestsOngoing and IsDone.
        /// </summary>
        private Dictionary<string, Coroutine> _inProgressDict = null;

        /// <summary>
        /// Cancellation flag: Reset sets it, InitGetVersion clears it, and DynamicLoadBundle and
        /// every step of a download loop poll it.
        /// </summary>
        private bool _exitDynamicLoadCoroutines = false;

        /// <summary>
        /// Running sum of progress increases across all downloads; each download can add at most 1.
        /// </summary>
        private float _progressTotal = 0;

        private readonly string _editorAssetPrefix = "Assets/AssetBundleResources";

        /// <summary>
        /// Maps bundle name to loaded AssetBundle. Downloading the same name again unloads the old
        /// entry first.
        /// </summary>
        private Dictionary<string, AssetBundle> _dynamicAssets = new Dictionary<string, AssetBundle>();

        public AssetBundleManager(MonoBehaviour mb)
        {
            BundleUrl = "https://assets.staging.game.example";

            // The catalogue comes from a text asset named bundles in a Resources folder and is
            // parsed once, here.
            var txt = (TextAsset)Resources.Load("bundles", typeof(TextAsset));
            var jsonText = txt.text;
            var json = new JsonNode(jsonText);

            _bundleDescriptor = BundlesDescriptor.FromJson(json);
            _coroutineStarter = mb;
            // Caps Unity's on-disk bundle cache at the catalogue's max_cache_size before any
            // download starts.
            Caching.maximumAvailableDiskSpace = _bundleDescriptor.MaxCacheSize;
        }

        public string BundleUrl { get; set; }

        public string UrlCacheVersion
        {
            // Appended to every request URL: client version V gives ?version=V, so each client
            // version requests distinct URLs.
            get { return string.Format("?version={0}", KotrContext.Instance.ClientVersion); }
        }

        public float PercentageComplete
        {
            get
            {
                // Reports a fixed 0.02 before any download has started.
                if (_inProgressDict == null)
                    return 0.02f;
                // Averages over every catalogue entry, not only the started ones. With 4 bundles
                // and three downloads at 1, 1 and 0.5, the result is 2.5 / 4 = 0.625.
                return _progressTotal / _bundleDescriptor.Bundles.Count;
            }
        }
        public int RequestsOngoing
        {
            // -1 means no download has started since construction or Reset; 0 means every started
            // download has finished.
            get { return _inProgressDict != null ? _inProgressDict.Count : -1; }
        }

        public bool VersionFetched { get; set; }

        public bool AllDownloadsStarted { get; set; }
        /// <summary>
        /// Needs all four conditions. After three DynamicLoadBundle calls and AllDownloadsStarted =
        /// true, it turns true only once all three coroutines have removed their entries. Callers
        /// set AllDownloadsStarted themselves.
        /// </summary>
        public bool IsDone { get { return VersionFetched && _inProgressDict != null && AllDownloadsStarted && _inProgressDict.Count == 0; } }

        public Dictionary<string, BundlesDescriptor.BundleSpec> DirtyBundles
        {
            get
            {
                var dirtyBundles = new Dictionary<string, BundlesDescriptor.BundleSpec>();

                // Returns null rather than an empty map until GetVersion has compared versions,
                // because the dirty flags are only filled in then.
                if (!VersionFetched) return null;

                foreach (var kvp in _bundleDescriptor.Bundles)
                {
                    // Keys are the catalogue names that DynamicLoadBundle takes, each paired with
                    // the variant spec to download.
                    if (kvp.Value.defaultQuality.dirty)
                        dirtyBundles.Add(kvp.Key, kvp.Value.defaultQuality);
                    if (kvp.Value.highQuality.dirty)
                        dirtyBundles.Add(kvp.Key, kvp.Value.highQuality);
                }

                return dirtyBundles;
            }
        }

        /// <summary>
        /// Returns PercentageComplete, RequestsOngoing and IsDone to their not-started values.
        /// Running coroutines see the flag at their next step and end without touching the dropped
        /// map, because RemoveBundleFromInProgress ignores null. DynamicLoadBundle ignores calls
        /// until InitGetVersion clears the flag.
        /// </summary>
        public void Reset()
        {
            VersionFetched = false;
            _exitDynamicLoadCoroutines = true;
            _inProgressDict = null;
        }

        /// <summary>
        /// Diagnostic that writes each loaded bundle's name, the bundle and its hash code at error
        /// level.
        /// </summary>
        public void ListLoadedBundles()
        {
            if (_dynamicAssets != null)
            {
                Debug.LogError("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
                foreach (var kvp in _dynamicAssets)
                {
                    Debug.LogError(string.Format("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^{0} -- {1} ({2})", kvp.Key, kvp.Value, kvp.Value == null ? 0 : kvp.Value.GetHashCode()));
                }
                Debug.LogError("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
            }
            else
            {
                Debug.LogError("&^^^^^^^^^^^^^^^^^^^^^^^^ dynamicAssets are null");
            }
        }

        /// <summary>
        /// Start of the startup flow: clears both flags, then runs GetVersion as a coroutine.
        /// Completion is signalled through DownloadErrorInfo, not a return value.
        /// </summary>
        public void InitGetVersion()
        {
            VersionFetched = false;
            _exitDynamicLoadCoroutines = false;
            _coroutineStarter.StartCoroutine(GetVersion());
        }

        private IEnumerator GetVersion()
        {
            if (BundleUrl == null)
            {
                throw new NullReferenceException(string.Format("(1) AssetBundleManager::GetVersion() The Bundle URL has not been set"));
            }
            // The manifest URL is BundleUrl/assetManifest.json plus the version query. The using
            // block disposes the request whichever way the coroutine leaves.
            using (var www = new WWW(BundleUrl + "/assetManifest.json" + UrlCacheVersion))
            {
                yield return www;
                // CheckErrors has already raised offline or unknown, so the coroutine just stops
                // with VersionFetched still false.
                if (CheckErrors(www.error))
                    yield break;

                var bundlesUpdated = false;
                try
                {
                    // The manifest is a JSON object keyed by platform-formatted bundle names, each
                    // with Version and CRC fields. Its list and keys are walked in parallel by
                    // index.
                    var bundleVersions = new JsonNode(www.text);

                    // For each catalogue bundle, scans the manifest and stops at the first entry
                    // that matches either variant, so only the variant whose entry comes first
                    // gets updated in this pass.
                    foreach (BundlesDescriptor.Bundle bundle in _bundleDescriptor.Bundles.Values)
                    {
                        var found = false;

                        
                        for (var i = 0; i < bundleVersions.list.Count; i++)
                        {
                            JsonNode childJson = (JsonNode) bundleVersions.list[i];
                            var name = (string) bundleVersions.keys[i];
                            BundlesDescriptor.BundleSpec spec = null;
                            // Names are compared after platform substitution: on Android, ui_{0}
                            // is matched against ui_Android.
                            if (name == addPlatformToBundleName(bundle.defaultQuality.name))
                            {
                                spec = bundle.defaultQuality;
                            }
                            else if (!string.IsNullOrEmpty(bundle.highQuality.name) && name == addPlatformToBundleName(bundle.highQuality.name))
                            {
                                spec = bundle.highQuality;
                            }
                            
                            found = spec != null;

                            if (found)
                            {
                                if (childJson.HasField("Version") && childJson.HasField("CRC"))
                                {
                                    // dirty becomes true if the CRC or version changed, or if it
                                    // was already dirty, so a bundle stays dirty until a download
                                    // clears it. A stored version of 3 against a manifest version
                                    // of 4 marks it dirty even when the CRCs match.
                                    var isDirty = false;
                                    var crc = childJson.GetField("CRC").u;
                                    isDirty |= (spec.crc != crc);
                                    spec.crc = crc;
                                    var version = childJson.GetField("Version").i;
                                    isDirty |= (spec.version != version);
                                    isDirty |= (spec.dirty);
                                    spec.version = version;
                                    spec.dirty = isDirty;
                                    bundlesUpdated |= isDirty;
                                }
                                else
                                {
#region ::ERROR:: -- Version or CRC fields missing in bundle info

                                    // A matching entry that lacks Version or CRC aborts the whole
                                    // fetch, and specs updated earlier in the loop keep their new
                                    // values.
                                    Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.version_incomplete);
                                    yield break;

#endregion
                                }
                                break;
                            }
                        }




                        // A single catalogue bundle missing from the manifest fails the whole
                        // fetch.
                        if (!found)
                        {
#region ::ERROR:: -- No info in json for bundle

                            Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.bundle_version_not_found);
                            yield break;

#endregion
                        }
                    }

                }
                catch (Exception e)
                {
#region ::ERROR:: -- variety of exceptions thrown for invalid data

                    // Parse errors and unexpected field types in the manifest land here and are
                    // reported as bundle_version_json_failed.
                    Debug.LogError("exception::" + e.ToString());
                    Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.bundle_version_json_failed);
                    yield break;

#endregion
                }
            }
            // Reached only when every catalogue bundle found a complete manifest entry.
            VersionFetched = true;
            Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.no_error);
        }

        /// <summary>
        /// Starts at most one download per bundle name at a time; a call for a name already in the
        /// in-progress map is ignored. The URL is BundleUrl, a slash, the platform-formatted spec
        /// name and the version query.
        /// </summary>
        public void DynamicLoadBundle(string bundleName, BundlesDescriptor.BundleSpec spec)
        {
            if (_exitDynamicLoadCoroutines)
            {
                return;
            }

            // Creating the map here is what lets RequestsOngoing and IsDone start counting.
            if (_inProgressDict == null)
                _inProgressDict = new Dictionary<string, Coroutine>();

            if (!_inProgressDict.ContainsKey(bundleName))
                _inProgressDict.Add(bundleName, _coroutineStarter.StartCoroutine(DynamicLoadCoroutine(bundleName, BundleUrl + "/" + addPlatformToBundleName(spec.name) + UrlCacheVersion, spec.version, spec.crc, spec)));
        }

        /// <summary>
        /// Downloads one bundle, adds its progress to _progressTotal, and on success registers the
        /// bundle, clears spec.dirty and raises BundleDownloadComplete. Each yield break and the
        /// success path remove name from the in-progress map, which is how IsDone learns that the
        /// download has ended.
        /// </summary>
        private IEnumerator DynamicLoadCoroutine(string name, string url, int version, uint crc, BundlesDescriptor.BundleSpec spec)
        {
            // Unload(true) also destroys objects already loaded from the old bundle, so any
            // references to them stop working.
            if (_dynamicAssets.ContainsKey(name))
            {
                if (_dynamicAssets[name] != null)
                    _dynamicAssets[name].Unload(true);
                _dynamicAssets[name] = null;
                _dynamicAssets.Remove(name);
            }

            if (_exitDynamicLoadCoroutines)
            {
                RemoveBundleFromInProgress(name);
                Logger.LogUi(LogLevel.INFO, "AssetBundleManager::DynamicLoadCoroutine() exitDynamicLoadCoroutines");
                yield break;
            }

            // Waits for the cache to be ready, through the context's WWWFactory, before asking it
            // for the bundle.
            yield return KotrContext.Instance.WWWFactory.WaitUntilCacheReady();

            // Unity uses a cached copy when this url and version are cached; otherwise it
            // downloads the bundle and checks it against crc.
            using (var www = WWW.LoadFromCacheOrDownload (url, version, crc))
            {
                Logger.LogUi(LogLevel.DEBUG, "AssetBundleManager::DynamicLoadCoroutine: starting download:" + name + " --- " + url);
                var lastValue = 0f;
                // Polls once per frame until done, adding only the increase since the last frame:
                // progress of 0.3 and then 0.8 adds 0.3 and then 0.5.
                while (!www.isDone || www.progress < 1)
                {
                    if (CheckErrors(www.error))
                    {
                        Logger.LogUi(LogLevel.ERROR, string.Format("AssetBundleManager::DynamicLoadCoroutine() url: {0} -> {1}", www.url, www.error));
                        RemoveBundleFromInProgress(name);
                        yield break;
                    }
                    _progressTotal += www.progress - lastValue;
                    lastValue = www.progress;

                    if (_exitDynamicLoadCoroutines)
                    {
                        RemoveBundleFromInProgress(name);
                        yield break;
                    }
                    yield return null;
                }

                // Checked again because the flag may have been set during the last frame's yield.
                if (_exitDynamicLoadCoroutines)
                {
                    RemoveBundleFromInProgress(name);
                    yield break;
                }

                if (CheckErrors(www.error))
                {
                    Logger.LogUi(LogLevel.ERROR, string.Format("AssetBundleManager::DynamicLoadCoroutine() url: {0} -> {1}", www.url, www.error));
                    RemoveBundleFromInProgress(name);
                    yield break;
                }

                // Null when the downloaded data does not yield a usable bundle.
                var bundle = www.assetBundle;

                RemoveBundleFromInProgress(name);

                if (bundle != null)
                {
                    // The name was removed before downloading, so finding it here means something
                    // else registered the same name in the meantime, and that is reported as
                    // asset_failed.
                    if (!_dynamicAssets.ContainsKey(name))
                    {
                        _inProgressDict.Remove(name);
                        PushAssetBundle(name, bundle);
                        spec.dirty = false;
                        Events.Startup.TriggerBundleDownloadComplete();
                    }
                    else
                    {
                        RemoveBundleFromInProgress(name);

                        Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.asset_failed);
                        yield break;
                    }
                }
                else
                {
                    Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.asset_failed);
                    RemoveBundleFromInProgress(name);
                    yield break;
                }
            }
        }
        /// <summary>
        /// Public, so other code can register an already loaded bundle; Dictionary.Add throws if
        /// the name is already present.
        /// </summary>
        public void PushAssetBundle (string bundleName, AssetBundle bundle)
        {
            _dynamicAssets.Add (bundleName, bundle);
        }
        /// <summary>
        /// Tolerates a null map, which is the state after Reset.
        /// </summary>
        private void RemoveBundleFromInProgress(string name)
        {
            if (_inProgressDict != null)
                _inProgressDict.Remove(name);
        }
        /// <summary>
        /// Returns true for any non-empty error after raising DownloadErrorInfo: offline if the
        /// text contains "offline" in any letter case, otherwise unknown. Callers only need to stop
        /// when it returns true.
        /// </summary>
        private bool CheckErrors(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                if (error.ToLower().Contains("offline"))
                {
                    Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.offline);
                }
                else
                {
                    Events.Startup.TriggerDownloadErrorInfo(Events.Startup.DownloadIssueType.unknown);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Treats the name as a format string and fills {0} with a platform name: editors and web
        /// players get Default and iOS gets iPad. A name without {0} comes back unchanged.
        /// </summary>
        private string addPlatformToBundleName(string url)
        {
            string rval;
            switch (Application.platform)
            {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                rval = string.Format(url, "Default");
                break;
            case RuntimePlatform.FlashPlayer:
                rval = string.Format(url, "Flash");
                break;
            case RuntimePlatform.Android:
                rval = string.Format(url, "Android");
                break;
            case RuntimePlatform.IPhonePlayer:
                rval = string.Format(url, "iPad");
                break;
            default:
                rval = string.Format(url, "Default");
                break;
            }
            return rval;
        }

        public void SubscribeToBundleChange(string par1)
        {

        }

        //LOAD ASSET
        public UnityEngine.Object LoadAsset(string name)
        {
            // The first segment names a loaded bundle and the second the asset in it, and any
            // further segments are ignored: ui/icons/star loads icons from bundle ui.
            var nameParts = name.Split('/');
            if (nameParts.Length < 2)
            {
                Logger.LogUi(LogLevel.WARN, string.Format("Asset identifier {0} not in correct format. Supply a FOLDER/ASSETNAME style identifier", name));
                return null;
            }

            if (_dynamicAssets != null)
            {
                var dynamicBundle = nameParts[0];
                var dynamicAsset = nameParts[1];
                if (_dynamicAssets.ContainsKey(dynamicBundle))
                {
                    // Loading by name without a type returns the first asset of that name. When
                    // the bundle lacks the asset, null is logged and returned.
                    var loadedAsset = _dynamicAssets[dynamicBundle].Load(dynamicAsset);
                    if (loadedAsset == null)
                    {
                        Logger.LogUi(LogLevel.WARN, string.Format("Dynamic Asset Load fail for {0}", name));
                    }
                    return loadedAsset;
                }
                Logger.LogUi(LogLevel.WARN, string.Format("Dynamic Asset Load fail for {0}", name));
                return null;

            }
            Logger.LogUi(LogLevel.WARN, string.Format("Dynamic Asset Load fail for {0}", name));
            // Reached only when the bundle map is null. It then loads the full identifier from the
            // editor asset folder.
            return Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name, typeof(UnityEngine.Object));
        }

        /// <summary>
        /// Typed variant. Against loaded bundles, the type filters the lookup. On the editor path,
        /// the type picks the file extension: .png; .wav, then .mp3, then .ogg; .txt; .asset; or
        /// .prefab. Any other type yields null.
        /// </summary>
        public UnityEngine.Object LoadAsset(string name, Type systemTypeInstance)
        {
            UnityEngine.Object rval = null;
            var nameParts = name.Split('/');
            if (nameParts.Length < 2)
            {
                Logger.LogUi(LogLevel.WARN, string.Format("Asset identifier {0} not in correct format. Supply a FOLDER/ASSETNAME style identifier", name));
                return rval;
            }

            if (_dynamicAssets != null)
            {
                var dynamicBundle = nameParts[0];
                var dynamicAsset = nameParts[1];     
                Logger.LogUi(LogLevel.DEBUG, string.Format("Loading asset {1} from bundle {0}", dynamicBundle, dynamicAsset));
                // UIAtlas is requested as GameObject, matching the .prefab file the editor path
                // uses for it.
                if (systemTypeInstance == typeof(UIAtlas)) systemTypeInstance = typeof(GameObject);

                if (_dynamicAssets.ContainsKey(dynamicBundle))
                {
                    rval = _dynamicAssets[dynamicBundle].Load(dynamicAsset, systemTypeInstance);
                }
                else
                {
                    Debug.LogError("Unable to find '" + dynamicBundle + "' in loaded bundles");
                    rval = null;
                }
            }
            else if (systemTypeInstance == typeof(Texture2D))
            {
                rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".png", systemTypeInstance);
            }
            else if (systemTypeInstance == typeof(AudioClip))
            {
                rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".wav", systemTypeInstance);
                // !rval uses Unity's object truthiness, which here amounts to the null check
                // below.
                if (!rval)
                {
                    rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".mp3", systemTypeInstance);
                    if (rval == null)
                    {

                        rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".ogg", systemTypeInstance);
                    }
                }

            }
            else if (systemTypeInstance == typeof(TextAsset))
            {
                rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".txt", systemTypeInstance);
            }
            else if (systemTypeInstance == typeof(Mesh))
            {
                rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".asset", systemTypeInstance);
            }
            else if (systemTypeInstance == typeof(UIAtlas))
            {
                systemTypeInstance = typeof(GameObject);
                rval = Resources.LoadAssetAtPath(_editorAssetPrefix + "/" + name + ".prefab", systemTypeInstance);
            }

            // Logged for every null result, including a well-formed identifier whose bundle or
            // asset was not found.
            if (rval == null)
            {
                Logger.LogUi(LogLevel.WARN, string.Format("Asset identifier {0} not in correct format. Supply a FOLDER/ASSETNAME style identifier", name));
            }

            return rval;
        }

        /// <summary>
        /// Thin wrappers over Resources.Load, which searches Resources folders by path with no
        /// FOLDER/ASSETNAME bundle split.
        /// </summary>
        public UnityEngine.Object ResourcesLoad(string name, Type systemTypeInstance)
        {
            return Resources.Load(name, systemTypeInstance);
        }

        public UnityEngine.Object ResourcesLoad(string name)
        {
            return Resources.Load(name);
        }

        /// <summary>
        /// Starts an asynchronous load from a loaded bundle and returns Unity's request for the
        /// caller to yield on. It returns null, with no editor fallback, when the identifier is
        /// malformed or the bundle is not loaded.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type systemTypeInstance)
        { 
            AssetBundleRequest rval = null;
            var nameParts = name.Split('/');
            if (nameParts.Length < 2)
            {
                Logger.LogUi(LogLevel.WARN, string.Format("Asset identifier {0} not in correct format. Supply a FOLDER/ASSETNAME style identifier", name));
                return rval;
            }

            if (_dynamicAssets != null)
            {
                var dynamicBundle = nameParts[0];
                var dynamicAsset = nameParts[1];     
                Logger.LogUi(LogLevel.DEBUG, string.Format("Loading asset {1} from bundle {0}", dynamicBundle, dynamicAsset));
                if (_dynamicAssets.ContainsKey(dynamicBundle))
                {
                    rval = _dynamicAssets[dynamicBundle].LoadAsync(dynamicAsset, systemTypeInstance);
                }
            }

            if (rval == null)
            {
                Logger.LogUi(LogLevel.DEBUG, "LoadAssetAsync: Asset not found: " + name);
            }
            return rval;
        }
    }
}
