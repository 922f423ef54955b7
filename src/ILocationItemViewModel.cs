/// <summary>
/// What one location entry shows, plus the action that goes to it.
/// </summary>
public interface ILocationItemViewModel
{
    string LocationNameLocalizationId { get; }

    bool LocationIsLocked { get; }

    bool IsCurrentLocation { get; }

    string ThumbnailFilename { get; }

    bool IsLocationSeen { get; }

    int UnlockLevelNumber { get; }

    bool IsComingSoon { get; }

    void GoToLocation();
}
