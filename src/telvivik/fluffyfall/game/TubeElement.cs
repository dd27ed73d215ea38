/*
 * Base for tube parts; OnPop and OnDepop do nothing unless overridden.
 */
using UnityEngine;

namespace telvivik.fluffyfall.game
{
    public class TubeElement : MonoBehaviour
    {
        public virtual void OnPop()
        {

        }

        public virtual void OnDepop()
        {

        }
    }
}
