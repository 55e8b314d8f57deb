using UnityEngine;

namespace EvnoVia
{
    /// <summary>
    /// CustomYieldInstruction that allows a coroutine to yield until every XP reward in flight has
    /// reached the bar.
    /// </summary>
    public class WaitForXpReward : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get { return Singleton<XpRewardFactory>.Instance.ActiveRewards.Count > 0; }
        }
    }
}
