/// <summary>
/// The game's rewarded-video ads. No ad network is linked into this build, so no video ever becomes
/// ready and each call reports through SponsorPay's warning (which names the calling method).
/// </summary>
public class AdsController : Singleton<AdsController>
{
	public bool rewardedVideosReady;

	public void initSponsorPay()
	{
		SponsorPay.SPUtils.printWarningMessage();
	}

	public void RequestRewardedSponsorPayWithDelay(float delay)
	{
		SponsorPay.SPUtils.printWarningMessage();
	}

	public void callVideo()
	{
		SponsorPay.SPUtils.printWarningMessage();
	}
}
