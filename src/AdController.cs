using Ads;
using UnityEngine;

/// <summary>
/// Loads the interstitial and rewarded placements and shows the interstitial.
/// </summary>
public class AdController : MonoBehaviour
{
    public string interstitialPlacement = "Interstitial_Android";
    public string rewardedPlacement = "Rewarded_Android";

    public void ReloadInter()
    {
        Advertisement.Load(interstitialPlacement);
    }

    public void ReloadRewarded()
    {
        Advertisement.Load(rewardedPlacement);
    }

    public void PlayIntersticial()
    {
        Advertisement.Show(interstitialPlacement);
    }
}
