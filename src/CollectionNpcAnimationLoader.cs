/*
 * Loads an NPC animation and hands the result to a callback exactly once, with null on every
 * failure, using coroutines run on a MonoBehaviour supplied at construction. GetAnimInstance
 * checks its arguments first, so early failures call back before it returns, and then runs
 * LoadInstantiatedNpcAnim on that runner. The coroutine takes one of two routes depending on
 * UsePrefab. The file route checks the downloaded atlas and texture paths. The prefab route loads
 * a CollectNpcAnimController from Resources, instantiates it hidden, configures it and shows it a
 * frame later. The GetAnimInstanceAsync overloads only wrap this loader and their arguments in an
 * AnimationResourceRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuameVio.ServerService;
using QuameVio.Lannodex;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// A helper class that exists to reduce some of the callback hell in the CollectionWorldMapController.
/// </summary>
public class CollectionNpcAnimationLoader
{

    #region CONSTRUCTOR_PUBLIC_FUNC

    /// <summary>
    /// A null runner is only logged; the loader is still built, and every later GetAnimInstance
    /// call then reports null through its callback.
    /// </summary>
    public CollectionNpcAnimationLoader(MonoBehaviour parentCoroutineRunner)
    {
        if (parentCoroutineRunner == null)
            LogIt.Error("CollectionNpcAnimationLoader", "null parentCoroutineRunner");
        coroutineRunner = parentCoroutineRunner;
    }

    #endregion // CONSTRUCTOR_PUBLIC_FUNC


    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Assumes the animData is local and perfromance as such.
    /// </summary>
    /// <param name="npcId"></param>
    /// <param name="npcAnimationData"></param>
    /// <param name="loadedCallback"></param>
    /// <param name="parent"></param>
    public void GetAnimInstance(string npcId, CollectionNpcAnimationData npcAnimationData, Action<CollectNpcAnimController> loadedCallback, Transform parent = null)
    {
        // Without a callback there is nowhere to report a result, so this is the one failure that
        // returns without invoking anything.
        if (loadedCallback == null)
        {
            LogIt.Error("CollecitonNpcAnimationLoader", "null loadedCallback");
            return;
        }

        if (coroutineRunner == null)
        {
            LogIt.Error("CollectionNpcAnimationLoader", "null coroutineRunner");
            loadedCallback.Invoke(null);
            return;
        }

        if (string.IsNullOrEmpty(npcId))
        {
            LogIt.Error("CollectionNpcAnimationLoader", "null or empty npcId");
            loadedCallback.Invoke(null);
            return;
        }
        // StartCoroutine runs the routine at once up to its first yield, so the coroutine's own
        // failures and the file route still call back before this returns; the prefab route calls
        // back on a later frame.
        coroutineRunner.StartCoroutine(LoadInstantiatedNpcAnim(npcId, npcAnimationData, loadedCallback, parent));
    }

    /// <summary>
    /// Only builds a request object around this loader and the arguments, with no parent; nothing
    /// is loaded in this method itself.
    /// </summary>
    public AnimationResourceRequest GetAnimInstanceAsync(string npcId, CollectionNpcAnimationData npcAnimationData)
    {
        return new AnimationResourceRequest(this, npcId, npcAnimationData);
    }

    public AnimationResourceRequest GetAnimInstanceAsync(string npcId, CollectionNpcAnimationData npcAnimationData, Transform parent)
    {
        return new AnimationResourceRequest(this, npcId, npcAnimationData, parent);
    }

    #endregion // PUBLIC_FUNCTIONS


    #region PRIVATE_FUNCTIONS

    /// <summary>
    /// Every path that has a callback invokes it once, with null on failure.
    /// </summary>
    private IEnumerator LoadInstantiatedNpcAnim(string npcId, CollectionNpcAnimationData npcAnimationData, Action<CollectNpcAnimController> loadedCallback, Transform parent = null)
    {
        if (loadedCallback == null)
        {
            LogIt.Error("CollectionNpcAnimationLoader", "LoadNpcAnimRoutine got a null loadedCallback");
            yield break;
        }

        if (string.IsNullOrEmpty(npcId))
        {
            LogIt.Error("CollectionNpcAnimationLoader", "LoadNpcAnimRoutine got a null or empty npcId");
            loadedCallback.Invoke(null);
            yield break;
        }

        // Only the prefab route below produces an instance; this branch either reports missing
        // files or reads them and still returns null.
        if (!npcAnimationData.UsePrefab)
        {
            // Collection Npc Animations should only ever be local
            bool missingAtLeastOneFile = false;
            // A null or empty local path marks a file that has not been downloaded; each such case
            // sets the same flag so one error covers them all.
            string animJsonLocalPath = DownloadManager.Instance.GetLocalPath(npcAnimationData.AtlasFilename);
            if (string.IsNullOrEmpty(animJsonLocalPath))
            {
                missingAtLeastOneFile = true;
            }
            string animAtlasLocalPath = DownloadManager.Instance.GetLocalPath(npcAnimationData.AtlasFilename);
            if (string.IsNullOrEmpty(animAtlasLocalPath))
            {
                missingAtLeastOneFile = true;
            }
            string[] animTextureLocalPaths = new string[npcAnimationData.TextureFilenames.Length];
            // The scan stops at the first texture without a local path, leaving later entries
            // null; they are never read once the flag is set.
            for (int iter = 0; iter < npcAnimationData.TextureFilenames.Length; ++iter)
            {
                animTextureLocalPaths[iter] = DownloadManager.Instance.GetLocalPath(npcAnimationData.TextureFilenames[iter]);
                if (string.IsNullOrEmpty(animTextureLocalPaths[iter]))
                {
                    missingAtLeastOneFile = true;
                    break;
                }
            }

            if(missingAtLeastOneFile)
            {
                LogIt.Error(this, "missingAtLeastOneFile");
                loadedCallback.Invoke(null);
                yield break;
            }

            string animJson = File.ReadAllText(animJsonLocalPath);
            byte[] animAtlasBytes = File.ReadAllBytes(animAtlasLocalPath);
            // No animation is built from the files here, so the caller gets null.
            loadedCallback.Invoke(null);
            yield break;
        }

        // Reached only when UsePrefab is true, since the branch above always ends the routine.
        if (npcAnimationData.UsePrefab)
        {
            string path = npcAnimationData.animResourcePath;
            if (string.IsNullOrEmpty(path))
            {
                LogIt.Error("CollectionNpcAnimationLoader", "null or empty path for npcId " + npcId);
                loadedCallback.Invoke(null);
                yield break;
            }

            ResourceRequest loadAnimRequest = Resources.LoadAsync<CollectNpcAnimController>(path);
            // Yielding the ResourceRequest suspends the coroutine until Unity finishes the
            // asynchronous load; a missing asset or one without the component comes back null and
            // is reported below.
            yield return loadAnimRequest;

            CollectNpcAnimController loadedPrefab = loadAnimRequest.asset as CollectNpcAnimController;
            if (loadedPrefab == null)
            {
                LogIt.Error("CollectionNpcAnimationLoader", "null loadedPrefab");
                loadedCallback.Invoke(null);
                yield break;
            }

            CollectNpcAnimController animInstance = null;
            // The parented overload places the copy under parent in local space; with no parent it
            // lands at the scene root.
            if (parent == null)
            {
                animInstance = Object.Instantiate<CollectNpcAnimController>(loadedPrefab);
            }
            else
            {
                animInstance = Object.Instantiate<CollectNpcAnimController>(loadedPrefab, parent);
            }

            if (animInstance == null)
            {
                LogIt.Error("CollectionNpcAnimationLoader", "null animInstance");
                loadedCallback.Invoke(null);
                yield break;
            }

            // Set alpha to 0 until everything is initialized properly
            animInstance.SetAlpha(0f);
            // The animator type comes from the data passed in, while the sorting layer is fixed to
            // "Default" for every instance.
            animInstance.SetAnimatorNpcType(npcAnimationData.animatorNpcType);
            animInstance.SetSortingLayer("Default");

            // And wait for at least one frame to pass to be able to set the alpha to 1.
            // If we don't wait, the model will still lay for a frame in it's T-pose first.
            yield return new WaitForEndOfFrame();
            animInstance.SetAlpha(1f);

            // The callback receives a configured, visible instance; the loader keeps no reference
            // to it.
            loadedCallback.Invoke(animInstance);
            yield break;
        }

    }

    #endregion // PRIVATE_FUNCTIONS


    #region MEMBER_VARIABLES

    private readonly MonoBehaviour coroutineRunner;

    #endregion // MEMBER_VARIABLES
}
