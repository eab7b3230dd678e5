/*
 * On scene start, outside the Windows editor, requests a LeadBolt interstitial from AdsManager and
 * immediately asks to show it.
 */
using UnityEngine;

public class MenuAds : MonoBehaviour {

    AdPlacementSample ads;

	void Start () {

        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            ads = GameObject.Find("AdsManager").GetComponent<AdPlacementSample>();
            ads.RequestLeadBoltInterstitial();

            ads.ShowLeadBoltInterstitial();
        }

        
    }
	

}
