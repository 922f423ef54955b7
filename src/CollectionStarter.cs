using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class CollectionStarter : MonoBehaviour
{
    public void Start()
    {
        StartCoroutine(CollectionStartRoutine());
    }

    IEnumerator CollectionStartRoutine()
    {
        // Only one popup branch runs. Item progress and the find-mivilin popup need a main mission
        // in progress, and the find-mivilin popup shows only after all items were just collected.
        if (GetMainMissionIsInProgress())
        {
            if (GetItemsWereJustCollected())
            {
                yield return StartCoroutine(ShowItemMissionProgress());

                if (GetAllItemsWereJustCollected())
                {
                    yield return StartCoroutine(ShowFindMivilinPopup());
                }
            }
        }
        else
        {
            yield return StartCoroutine(ShowNewMainMissionPopup());
        }
    }
}
