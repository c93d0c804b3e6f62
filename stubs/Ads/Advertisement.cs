// Stand-in for the ad network: a placement is loaded, then shown once. Nothing is fetched or shown
// on a screen; what happens is printed.
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public static class Advertisement
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        public static readonly List<string> Shown = new List<string>();

        public static void Load(string placementId)
        {
            loaded.Add(placementId);
            Debug.Log("[ads] loaded " + placementId);
        }

        public static void Show(string placementId)
        {
            if (!loaded.Remove(placementId))
            {
                Debug.Log("[ads] " + placementId + " is not loaded");
                return;
            }
            Shown.Add(placementId);
            Debug.Log("[ads] showing " + placementId);
        }
    }
}
