using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Marks the collection scene's controller object, which holds the collection FSM.
    /// </summary>
    public class CollectionController : MonoBehaviour
    {
    }
}
