/// <summary>
/// Reward collector whose collectable rewards are replaced by the FTUE rewards after the base wake.
/// </summary>
public class FTUERewardCollectorController : RewardCollectorController {
    protected override void Awake() {
        base.Awake();
        collectableRewards = RewardManager.FtueRewards;
    }
}
