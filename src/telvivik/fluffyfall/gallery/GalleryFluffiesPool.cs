/*
 * Keeps a fixed set of gallery fluffies created up front and lends them out. Generate builds
 * bufferSize hidden instances under this transform and makes them all available. GetFluffy hands
 * out the first available instance, or null when none remain, and ReleaseFluffy reparents an
 * instance here and appends it to the available list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.gallery {
    public class GalleryFluffiesPool : MonoBehaviour {

        [SerializeField]
        private int bufferSize;
        [SerializeField]
        private List<FluffyGalleryController> fluffies, availableFluffies;
        [SerializeField]
        private FluffyGalleryController template;

        public void ResetPool () {
            // Marks every generated instance available again, including any that are currently
            // lent out.
            availableFluffies = new List<FluffyGalleryController> (fluffies);
        }

        public void Generate () {
            fluffies = new List<FluffyGalleryController> ();
            for(int i = 0; i < bufferSize; i++) {
                FluffyGalleryController fluffy = Instantiate (template, transform, false);
                fluffy.Init ();
                fluffy.Hide ();
                fluffies.Add (fluffy);
            }

            ResetPool ();
        }

        public FluffyGalleryController GetFluffy () {
            if(availableFluffies.Count > 0) {
                FluffyGalleryController fluffy = availableFluffies[0];
                availableFluffies.RemoveAt (0);

                return fluffy;
            }
            return null;
        }

        public void ReleaseFluffy (FluffyGalleryController fluffy) {
            fluffy.transform.SetParent (transform, false);
            availableFluffies.Add (fluffy);
        }
    }
}
