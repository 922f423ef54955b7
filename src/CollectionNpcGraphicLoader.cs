/*
 * Instantiates an NPC graphic prefab for an npcId and hands it to a callback, running coroutines
 * on a MonoBehaviour from the constructor. The lookup goes through a CollectionNpcGraphicDatabase
 * loaded from Resources once and held in static fields. Every loader instance shares it, and
 * requests made during the load wait on that load instead of starting another. Once the database
 * is ready, the entry for npcId supplies a Resources path and an idle animation id. The prefab is
 * loaded asynchronously, instantiated, optionally under a parent, and given that idle animation
 * before the callback. Failures are logged and reported through the callback as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.ServerService;
using QuameVio.Lannodex;
using UnityEngine;

using Object = UnityEngine.Object;
public class CollectionNpcGraphicLoader
{

    /// <summary>
    /// Shared by all instances and never cleared, so after the first successful load later requests
    /// go straight to the lookup.
    /// </summary>
    private static CollectionNpcGraphicDatabase _graphicDatabase;
    private const string graphicDatabaseResourcePath = "CollectionAnims/CollectionNpcGraphicDatabase";
    /// <summary>
    /// Non-null only while a database load is in flight; other requests check it so they do not
    /// start a second load.
    /// </summary>
    private static ResourceRequest loadingGraphicDatabaseRequest = null;


    #region CONSTRUCTOR_PUBLIC_FUNC

    /// <summary>
    /// A null runner is logged but kept, so GetGraphicInstance later answers every call with null.
    /// </summary>
    public CollectionNpcGraphicLoader(MonoBehaviour parentCoroutineRunner)
    {
        if (parentCoroutineRunner == null)
            LogIt.Error("CollectionNpcGraphicLoader", "null parentCoroutineRunner");
        coroutineRunner = parentCoroutineRunner;
    }

    #endregion // CONSTRUCTOR_PUBLIC_FUNC


    #region PUBLIC_FUNCTIONS
    /// <summary>
    /// Assumes the animData is local and perfromance as such.
    /// </summary>
    /// <param name="npcId"></param>
    /// <param name="loadedCallback"></param>
    /// <param name="parent"></param>
    public void GetGraphicInstance(string npcId, Action<CollectNpcGraphicController> loadedCallback, Transform parent = null)
    {
        if (loadedCallback == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "null loadedCallback");
            return;
        }

        if (coroutineRunner == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "null coroutineRunner");
            loadedCallback.Invoke(null);
            return;
        }

        if (string.IsNullOrEmpty(npcId))
        {
            LogIt.Error("CollectionNpcGraphicLoader", "null or empty npcId");
            loadedCallback.Invoke(null);
            return;
        }
        // Argument failures call back before this returns; a successful load calls back on a later
        // frame, after the asynchronous loads.
        coroutineRunner.StartCoroutine(LoadInstantiatedNpcGraphic(npcId, loadedCallback, parent));
    }

    /// <summary>
    /// Wraps this loader and npcId in a GraphicResourceRequest without starting any loading here.
    /// </summary>
    public GraphicResourceRequest GetGraphicInstanceAsync(string npcId)
    {
        return new GraphicResourceRequest(this, npcId);
    }

    public GraphicResourceRequest GetGraphicInstanceAsync(string npcId, Transform parent)
    {
        return new GraphicResourceRequest(this, npcId, parent);
    }

    #endregion // PUBLIC_FUNCTIONS


    #region PRIVATE_FUNCTIONS

    private IEnumerator LoadInstantiatedNpcGraphic(string npcId, Action<CollectNpcGraphicController> loadedCallback, Transform parent = null)
    {
        if (loadedCallback == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "LoadNpcAnimRoutine got a null loadedCallback");
            yield break;
        }

        if (string.IsNullOrEmpty(npcId))
        {
            LogIt.Error("CollectionNpcGraphicLoader", "LoadNpcAnimRoutine got a null or empty npcId");
            loadedCallback.Invoke(null);
            yield break;
        }

        float startTime = Time.realtimeSinceStartup;
        bool reportedTimeout = false;

        // The shared load starts only when nothing is cached and nothing is in flight; otherwise
        // this request drops into the polling loop below and waits on whichever request started
        // the load.
        if (_graphicDatabase == null && loadingGraphicDatabaseRequest == null)
        {
            yield return coroutineRunner.StartCoroutine(LoadGraphicDatabaseRoutine());
        }
        
        // If the Resources asset is missing, _graphicDatabase stays null and this loop
        // never ends, so the callback never fires.
        while(_graphicDatabase == null)
        {
            if(reportedTimeout == false)
            {
                float totalLoadTime = Time.realtimeSinceStartup - startTime;
                // Passing 15 seconds only produces a single error log; reportedTimeout stops it
                // repeating, and the loop keeps waiting.
                if(totalLoadTime > 15f)
                {
                    LogIt.Error("CollectionNpcGraphicLoader", "timeout");
                    reportedTimeout = true;
                }
            }
            yield return null;
        }

        if(_graphicDatabase == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "Failed to load animDatabase");
            loadedCallback.Invoke(null);
            yield break;
        }
        CollectionNpcGraphicData? graphicData = _graphicDatabase.GetGraphicData(npcId);
        if(graphicData == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "Could not find npcAnimData for " + npcId);
            loadedCallback.Invoke(null);
            yield break;
        }
        // graphicData is a nullable struct, so Value copies the entry out, and the path and idle
        // animation are read from copies.
        CollectionNpcGraphicData localGraphicData = graphicData.Value;
        string path = localGraphicData.graphicResourcePath;
        if (string.IsNullOrEmpty(path))
        {
            LogIt.Error("CollectionNpcGraphicLoader", "null or empty path");
            loadedCallback.Invoke(null);
            yield break;
        }

        // Yielding suspends until the asynchronous load completes; an empty asset or a prefab
        // lacking CollectNpcGraphicController yields null, which the cast check reports.
        ResourceRequest loadAnimRequest = Resources.LoadAsync<CollectNpcGraphicController>(path);
        yield return loadAnimRequest;

        CollectNpcGraphicController loadedPrefab = loadAnimRequest.asset as CollectNpcGraphicController;
        if (loadedPrefab == null)
        {
            LogIt.Error("CollectionNpcGraphicLoader", "null loadedPrefab");
            loadedCallback.Invoke(null);
            yield break;
        }

        CollectNpcGraphicController graphicInstance = null;
        if (parent == null)
        {
            graphicInstance = Object.Instantiate<CollectNpcGraphicController>(loadedPrefab);
        }
        else
        {
            graphicInstance = Object.Instantiate<CollectNpcGraphicController>(loadedPrefab, parent);
        }

        if (graphicInstance == null)
        {
            LogIt.Error("CollectionNpcAnimationLoader", "null animInstance");
            loadedCallback.Invoke(null);
            yield break;
        }

        // The idle animation from the database entry is set before the caller ever sees the
        // instance.
        graphicInstance.NpcIdleAnim = graphicData.Value.npcAnimIdToPlay;

        loadedCallback.Invoke(graphicInstance);
        yield break;

    }

    /// <summary>
    /// Loads _graphicDatabase at most once at a time across all loaders. It returns at once if the
    /// database is already cached and waits if another load is in flight; otherwise it starts the
    /// load itself.
    /// </summary>
    private IEnumerator LoadGraphicDatabaseRoutine()
    {
        // Another one loaded it already
        if (_graphicDatabase != null)
        {
            yield break;
        }
        // Another one has already requested it
        if (loadingGraphicDatabaseRequest != null)
        {
            while (_graphicDatabase == null)
            {
                yield return null;
            }
            yield break;
        }
        // And now it should be safe for me to request it
        loadingGraphicDatabaseRequest = Resources.LoadAsync<CollectionNpcGraphicDatabase>(graphicDatabaseResourcePath);
        yield return loadingGraphicDatabaseRequest;
        // If the asset is missing or of another type, the cast leaves _graphicDatabase null, but
        // the in-flight marker is still cleared, so a later request reaching the check above
        // starts a fresh load.
        _graphicDatabase = loadingGraphicDatabaseRequest.asset as CollectionNpcGraphicDatabase;
        loadingGraphicDatabaseRequest = null;
        yield break;
    }

    #endregion // PRIVATE_FUNCTIONS


    #region MEMBER_VARIABLES

    private readonly MonoBehaviour coroutineRunner;

    #endregion // MEMBER_VARIABLES
}
