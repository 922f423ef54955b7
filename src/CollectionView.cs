/*
 * Shows the collection screen's background image and a full-screen black overlay, both driven by
 * requests from a bound view model. BindToView hooks three view model events to handlers that each
 * start a coroutine: one swaps the background texture for a location, the other two fade the
 * overlay in or out over m_blackoutFadeSeconds. Every routine ends by dispatching the callback it
 * was given, including on its early error exits, so the requester can go on with its own sequence.
 * CurrentBackgroundTexture holds the texture last loaded, so the next change can release it before
 * loading another.
 */
using System.Collections;
using QuameVio.Lannodex.Collection;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

public class CollectionView : BaseView<ICollectionViewModel>
{

    [SerializeField]
    private CollectionViewModel m_viewModel;

    [SerializeField]
    RawImage m_backgroundRawImage;

    /// <summary>
    /// The texture last loaded by BackgroundChangeRoutine. It is set to null before unused assets
    /// are unloaded, so the old background can be freed.
    /// </summary>
    Texture2D CurrentBackgroundTexture;

    [SerializeField]
    Image m_blackoutImage;

    /// <summary>
    /// Duration of each fade loop in seconds. The final alpha is set after the loop, so a value of
    /// zero skips the loop and jumps to the end state.
    /// </summary>
    [SerializeField]
    float m_blackoutFadeSeconds = 0.25f;
    // Use this for initialization
    void Start()
    {
        ViewModel = m_viewModel;

        // The overlay starts disabled and fully transparent, and stays that way until a fade
        // enables it.
        m_blackoutImage.enabled = false;
        m_blackoutImage.color = new Color(0f, 0f, 0f, 0f);
    }

    protected override void RefreshView()
    {
        LogIt.Garth(this, "Does nothing so far.");
    }

    protected override void RefreshProperty(string key)
    {
        LogIt.Garth(this, "Does nothing so far.");
    }

    protected override void BindToView(ICollectionViewModel viewModel)
    {
        base.BindToView(viewModel);

        if (viewModel != null)
        {
            // Each handler is removed before it is added, so binding the same view model twice
            // leaves one subscription, not two.
            viewModel.NewBackgroundAction -= HandleNewBackgroundRequest;
            viewModel.NewBackgroundAction += HandleNewBackgroundRequest;

            viewModel.FadeToBlackRequested -= HandleFadeToBlackRequested;
            viewModel.FadeToBlackRequested += HandleFadeToBlackRequested;

            viewModel.FadeFromBlackRequested -= HandleFadeFromBlackRequested;
            viewModel.FadeFromBlackRequested += HandleFadeFromBlackRequested;
        }
    }

    private void HandleFadeFromBlackRequested(System.Action finishedCallback)
    {
        StartCoroutine(FadeFromBlack(finishedCallback));
    }

    private void HandleFadeToBlackRequested(System.Action finishedCallback)
    {
        StartCoroutine(FadeToBlack(finishedCallback));
    }

    protected override void UnbindFromView(ICollectionViewModel viewModel)
    {
        if (viewModel != null)
        {
            viewModel.NewBackgroundAction -= HandleNewBackgroundRequest;
            viewModel.FadeToBlackRequested -= HandleFadeToBlackRequested;
            viewModel.FadeFromBlackRequested -= HandleFadeFromBlackRequested;
        }
    }

    private void HandleNewBackgroundRequest(string newLocationId, System.Action finishedCallback)
    {
        StartCoroutine(BackgroundChangeRoutine(newLocationId, finishedCallback));
    }

    IEnumerator BackgroundChangeRoutine(string newLocationId, System.Action finishedCallback)
    {
        // Every early exit still dispatches finishedCallback, so whoever requested the change is
        // not left waiting.
        if (m_backgroundRawImage == null)
        {
            LogIt.Error(this, "null m_backgroundRawImage");
            finishedCallback.Dispatch();
            yield break;
        }

        // Check for valid data first, before we discard the last texture
        // If there is no new location, then we keep the background the same
        var locationData = CollectionLocationDatabase.Instance.GetLocationData(newLocationId);
        if (!locationData.HasValue)
        {
            LogIt.Error(this, "Cannot find CollectionLocationData for newLocationId " + newLocationId);
            finishedCallback.Dispatch();
            yield break;
        }
        var lData = locationData.Value;

        // The old texture is released only when both references are set; on the first change there
        // is nothing to unload.
        if (CurrentBackgroundTexture != null &&
            m_backgroundRawImage.texture != null)
        {
            if (m_backgroundRawImage.texture != CurrentBackgroundTexture)
            {
                LogIt.Error(this, "How are we showing a background texture that isn't CurrentBackgroundTexture?");
            }

            // Clear reference before unloading
            m_backgroundRawImage.texture = null;

            // Remove current background from memory
            LogIt.Garth(this, "Destroying CurrentBackgroundTexture. Did this unload memory?");
            CurrentBackgroundTexture = null;

            // The image reference was cleared above, so this unload can treat the old texture as
            // unreferenced. The routine waits for the unload to finish before it loads the next
            // texture.
            AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
            yield return unloadOperation;
        }

        // By this point any previous texture has already been released, so an error exit here
        // leaves the image with no background.
        string textureFilename = lData.TextureFilename;
        if (string.IsNullOrEmpty(textureFilename))
        {
            LogIt.Error(this, "null or empty textureFilename");
            finishedCallback.Dispatch();
            yield break;
        }

        // Textures load from a CollectionBackgrounds folder under Resources. A TextureFilename of
        // forest would load CollectionBackgrounds/forest.
        ResourceRequest textureRequest = Resources.LoadAsync<Texture2D>("CollectionBackgrounds/" + textureFilename);
        yield return textureRequest;

        CurrentBackgroundTexture = textureRequest.asset as Texture2D;
        // A failed load leaves CurrentBackgroundTexture null and the image empty, but the callback
        // is still dispatched below.
        if (CurrentBackgroundTexture == null)
        {
            LogIt.Error(this, "null CurrentBackgroundTexture");
        }
        else
        {
            // Set new background
            m_backgroundRawImage.texture = CurrentBackgroundTexture;
        }

        finishedCallback.Dispatch();
    }

    public IEnumerator FadeToBlack(System.Action finishedCallback)
    {
        // The overlay starts transparent and enabled, then the routine waits one frame before the
        // timed fade begins.
        float alpha = 0f;
        m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);
        m_blackoutImage.enabled = true;
        yield return null;

        float startTime = Time.time;
        while (Time.time < startTime + m_blackoutFadeSeconds)
        {
            float elapsedTime = (Time.time - startTime);
            // Alpha is eased from 0 toward 1, measured from startTime. With 0.25 seconds, an
            // elapsed time of 0.125 gives about halfway, since the sine curve is symmetric.
            alpha = Interpolate.EaseInOutSine(0f, 1f, elapsedTime, m_blackoutFadeSeconds);
            m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);

            yield return null;
        }
        // The loop can stop short of full opacity, so alpha is pinned to 1 and held for one more
        // frame before the callback fires.
        alpha = 1f;
        m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);
        yield return null;

        finishedCallback.Dispatch();
    }

    public IEnumerator FadeFromBlack(System.Action finishedCallback)
    {
        float alpha = 1f;
        m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);
        m_blackoutImage.enabled = true;
        yield return null;

        float startTime = Time.time;
        while (Time.time < startTime + m_blackoutFadeSeconds)
        {
            float elapsedTime = (Time.time - startTime);
            // The arguments 1 and -1 mirror the 0 and 1 used in FadeToBlack, running alpha from
            // opaque down toward clear.
            alpha = Interpolate.EaseInOutSine(1f, -1f, elapsedTime, m_blackoutFadeSeconds);
            m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);
            yield return null;
        }

        alpha = 0f;
        m_blackoutImage.color = new Color(0f, 0f, 0f, alpha);
        // Once alpha reaches zero the overlay is disabled again, which returns it to the state
        // Start sets up.
        m_blackoutImage.enabled = false;

        yield return null;
        finishedCallback.Dispatch();
    }
}
