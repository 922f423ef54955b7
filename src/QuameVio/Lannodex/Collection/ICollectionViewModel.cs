using System;

namespace QuameVio.Lannodex.Collection
{
    public interface ICollectionViewModel
    {
        /// <summary>
        /// The new location id and the callback to call once its background is shown.
        /// </summary>
        event Action<string, Action> NewBackgroundAction;

        event Action<Action> FadeToBlackRequested;

        event Action<Action> FadeFromBlackRequested;
    }
}
