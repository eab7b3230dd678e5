// Stand-in for the ads manager's AdMob and LeadBolt calls: no ad is shown; each call writes one Debug.Log line.
using UnityEngine;

public class AdPlacementSample : MonoBehaviour
{
    public void RequestBanner()
    {
        Debug.Log("AdMob: request banner");
    }

    public void RequestInterstitial()
    {
        Debug.Log("AdMob: request interstitial");
    }

    public void ShowAdmobIntertitial()
    {
        Debug.Log("AdMob: show interstitial");
    }

    public void RequestLeadBoltInterstitial()
    {
        Debug.Log("LeadBolt: request interstitial");
    }

    public void ShowLeadBoltInterstitial()
    {
        Debug.Log("LeadBolt: show interstitial");
    }
}
