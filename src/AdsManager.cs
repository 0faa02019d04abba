using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Rewarded video: one is requested at start and after each showing; a granted skip reward lets
/// the level continue. Exposed as Instance for the scene.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;

    public enum rewardType { skip }

    public string rewardedAdUnitId;

    private RewardBasedVideoAd rewardBasedVideo;
    private rewardType currentReward;

    private void Awake()
    {
        Instance = this;
        rewardBasedVideo = RewardBasedVideoAd.Instance;
    }

    void Start()
    {
        rewardBasedVideo.OnAdRewarded += HandleRewarded;
        rewardBasedVideo.OnAdFailedToLoad += HandleFailedToLoad;
        RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedAdUnitId);
    }

    /// <summary>
    /// Shows the video when one is loaded; index is not used.
    /// </summary>
    public void ShowRewardBasedVideo(rewardType type, int index)
    {
        if (!rewardBasedVideo.IsLoaded())
            return;

        currentReward = type;
        rewardBasedVideo.Show();
        RequestRewardBasedVideo();
    }

    private void HandleRewarded(object sender, Reward args)
    {
        if (currentReward == rewardType.skip)
            LevelController.Instance.Continue();
    }

    private void HandleFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Rewarded video failed to load: " + args.Message);
    }

    void OnDestroy()
    {
        // The plug-in outlives the scene, so this scene's handlers leave with it.
        rewardBasedVideo.OnAdRewarded -= HandleRewarded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleFailedToLoad;
    }
}
