/*
 * Keeps one persistent ad controller alive across scenes and drives Heyzap banner, interstitial,
 * video and rewarded ads. Start brings up the SDK only when an app ID is set, installs the
 * rewarded-ad listener and prefetches a rewarded ad. LateUpdate then runs once, after InAppManager
 * exists, to settle the no-ads purchase and show the banners. Callers ask for a rewarded ad
 * through showReward, which stores the promised reward in currReward. The listener reads that
 * field when the ad reports its result, pays out or cancels, and clears it. Banner and
 * interstitial calls return early when the no-ads purchase is set.
 */
using System;
using System.Collections;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first instance to wake; any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static AdManager instance = null;

    /// <summary>
    /// Reward promised for the rewarded ad in progress. None means no ad is pending, and showReward
    /// refuses to start another until the listener resets this field.
    /// </summary>
    public RewardAdReward currReward;

    /// 
    /// Control Banner Ads
    /// 

    public bool triggerBanner;

    /// <summary>
    /// This and the two flags below are set by the show methods even when nothing was displayed,
    /// and only Start sets them back to false.
    /// </summary>
    public bool hasRequestedBanner = false;

    public bool hasRequestedInterstitial = false;

    public bool hasRequestedReward = false;

    /// 
    /// VAR: Check ads Init.
    /// 

    private bool initAds;

    public bool testBannerAds = true;

    public bool testInterStitialAds = true;

    public bool testRewardAds = true;

    /////////////////////
    /// TEST DEVICE
    /// 

    public string testDeviceID_Quararel = "YOUR_TEST_DEVICE_ID_1";

    public string testDeviceID_Fentenia = "YOUR_TEST_DEVICE_ID_2";

    public Text debugText;

    /// <summary>
    /// Private/Public vars in case you need to modify them from other script
    /// </summary>
    [SerializeField]
    private string Android_App_ID = string.Empty;
    [SerializeField]
    private string IOS_App_ID = string.Empty;
    [Header("Ad Serials")]
    [SerializeField]
    private string Android_BANNER_ID = "YOUR_ANDROID_BANNER_ID";
    [SerializeField]
    private string Android_INTERSTITIAL_ID = "YOUR_ANDROID_INTERSTITIAL_ID";
    [SerializeField]
    private string Android_REWARD_ID = "YOUR_ANDROID_REWARD_ID";
    [SerializeField]
    private string IOS_BANNER_ID = "Nyckel1";
    [SerializeField]
    private string IOS_INTERSTITIAL_ID = "Nyckel2";
    [SerializeField]
    private string IOS_REWARD_ID = "Nyckel3";

    /// <summary>
    /// Test Serials
    /// </summary>
    [Header("Test Ad Serials")]
    [SerializeField]
    private string Android_Test_BANNER_ID = "ca-app-pub-3940256099942544/6300978111";
    [SerializeField]
    private string Android_Test_INTERSTITIAL_ID = "ca-app-pub-3940256099942544/1033173712";
    [SerializeField]
    private string Android_Test_REWARD_ID = "ca-app-pub-3940256099942544/5224354917";
    [SerializeField]
    private string IOS_Test_BANNER_ID = "ca-app-pub-3940256099942544/2934735716";
    [SerializeField]
    private string IOS_Test_INTERSTITIAL_ID = "ca-app-pub-3940256099942544/4411468910";
    [SerializeField]
    private string IOS_Test_REWARD_ID = "ca-app-pub-3940256099942544/1712485313";

    /// <summary>
    /// Interstitial rules
    /// 
    /// </summary>
    public int PLAY_INTERSTITIAL_EVERY_PLAYS = 3;

    /// <summary>
    /// Guards LateUpdate so its no-ads check and banner setup run only once, on the first frame
    /// that InAppManager.instance exists.
    /// </summary>
    public bool InitinatingAds;

    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        this.initAds = false;
        this.InitinatingAds = false;
        // The surviving instance is kept when scenes change.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        this.currReward = RewardAdReward.None;
        this.hasRequestedBanner = false;
        this.hasRequestedInterstitial = false;
        this.hasRequestedReward = false;
        // Only the Android app ID decides whether ads start at all; an empty ID leaves initAds
        // false and skips SDK start, listener setup and the prefetch.
        var GameID = Android_App_ID; //should  be same
        if (!GameID.Equals(string.Empty))
        {
            this.initAds = true;
            // Initialize HeyzapAds
            HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
            // The listener is installed right after the SDK starts and before the first rewarded
            // ad is fetched, so any ad shown later reports to it.
            rewardListener();
            HZIncentivizedAd.Fetch();
        }
    }

    void LateUpdate()
    {
        // InAppManager may not exist in the first frames, so this waits until it does and then
        // locks itself with InitinatingAds.
        if (!this.InitinatingAds && InAppManager.instance != null)
        {
            this.InitinatingAds = true;
            if (!InAppManager.instance.hasBoughtNoAds)
            {

                // The saved purchase from PlayerDataManager can only turn the no-ads flag on,
                // never off.
                bool hasBoughtNOADs = PlayerDataManager.instance.hasBoughtNoAds();
                if (hasBoughtNOADs) InAppManager.instance.hasBoughtNoAds = hasBoughtNOADs;

                if (!InAppManager.instance.hasBoughtNoAds)
                {
                    // Prefetches a video so showInterstitial can choose it, then shows the bottom
                    // banner and turns on the side banner.
                    HZVideoAd.Fetch();
                    this.showBanner();
                    UI.instance.activateSideAdBanner(true);
                }
            }
            else
            {
                // The side banner is turned off when InAppManager already reports the purchase.
                UI.instance.activateSideAdBanner(false);
            }
        }
       
    }

    public void ShowTestSuite()
    {
        HeyzapAds.ShowMediationTestSuite();
    }

    public IEnumerator AdController()
    {
        yield return null;
    }

    public void showBanner()
    {
        if (InAppManager.instance.hasBoughtNoAds) return;
        HZBannerAd.ShowWithOptions(new HZBannerShowOptions{Position = HZBannerShowOptions.POSITION_BOTTOM});
        this.hasRequestedBanner = true;
    }

    public void showInterstitial()
    {
        if (InAppManager.instance.hasBoughtNoAds) return;
        // Draws a value between 0 and 1 from a normal distribution. A draw of 0.4 takes the video
        // path and falls back to a plain interstitial if no video is loaded. A draw of 0.7 shows
        // an interstitial only if one is loaded, otherwise nothing.
        var num = RandomFromDistribution.RandomRangeNormalDistribution(0.0f, 1f, RandomFromDistribution.ConfidenceLevel_e._90);
        if (num <= 0.55)
        {
            Debug.LogError("Show Video");
            if (HZVideoAd.IsAvailable())
            {
                HZVideoAd.Show();
            }
            else
            {
                HZInterstitialAd.Show();
            }
        }
        else
        {
            Debug.LogError("Show Interstitial");
            if (HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Show();
            }
        }

        // Set whether or not an ad was actually shown.
        this.hasRequestedInterstitial = true;
    }

    public void showReward(RewardAdReward reward)
    {
        // Nothing is shown, and currReward stays as it is, when no rewarded ad is loaded or one is
        // already pending; hasRequestedReward is set either way.
        if (HZIncentivizedAd.IsAvailable())
        {
            if (currReward.Equals(RewardAdReward.None))
            {
                Debug.LogError("Showing Reward ad with reward: " + reward.ToString());
                currReward = reward;
                HZIncentivizedAd.Show();
            }
        }

        this.hasRequestedReward = true;
    }

    /// <summary>
    /// Builds one listener for all rewarded-ad events and hands it to HZIncentivizedAd. It reads
    /// currReward at event time, so the reward stored by the latest successful showReward call is
    /// the one handled.
    /// </summary>
    public void rewardListener()
    {
        // Callback for user reward
        HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
        {
            // A complete view pays the stored reward: 20, 150 or 500 currency, or a continue of
            // the current run.
            if (adState.Equals("incentivized_result_complete"))
            {
                // The user has watched the entire video and should be given a reward.
                switch (currReward)
                {
                    case RewardAdReward.None:
                        Debug.LogError("Reward error: No Reward specified!");
                        break;
                    case RewardAdReward.Diamond20:
                        //give reward
                        PlayerDataManager.instance.addCurrency(20);
                        break;
                    case RewardAdReward.Diamond150:
                        PlayerDataManager.instance.addCurrency(150);
                        break;
                    case RewardAdReward.Diamond500:
                        PlayerDataManager.instance.addCurrency(500);
                        break;
                    case RewardAdReward.ContinuePlaying:
                        UI.instance.continuePlaying_success();
                        break;
                    default:
                        break;
                }

                // Clearing currReward lets showReward start the next rewarded ad.
                this.currReward = RewardAdReward.None;

            }

            // An incomplete view pays nothing, and for a continue request it takes the decline
            // path of the game-over screen. Event states other than these two result strings pass
            // both checks untouched and leave currReward set.
            if (adState.Equals("incentivized_result_incomplete"))
            {
                switch (currReward)
                {
                    case RewardAdReward.None:
                        Debug.LogError("Reward error: No Reward specified!");
                        break;
                    case RewardAdReward.Diamond20:
                        //closed ad from not beign able to play. No reward.
                        break;
                    case RewardAdReward.Diamond150:
                        break;
                    case RewardAdReward.Diamond500:
                        break;
                    case RewardAdReward.ContinuePlaying:
                        UI.instance.btn_NoThanksGameOver();
                        break;
                    default:
                        break;
                }
                this.currReward = RewardAdReward.None;
            }

        };

        // Set the listener for incentivized ad events.
        HZIncentivizedAd.SetDisplayListener(listener);
    }

    public void DestroyBanner()
    {
        HZBannerAd.Destroy();
    }

    public void HideBanner()
    {
        HZBannerAd.Hide();
    }
}
