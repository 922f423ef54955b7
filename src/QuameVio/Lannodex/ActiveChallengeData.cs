using System;
using GameServer;

namespace QuameVio.Lannodex
{
    public class ChallengeData
    {
        /// <summary>
        /// Localization id of the challenge's objective.
        /// </summary>
        public string blurbId;
    }

    /// <summary>
    /// The timed challenge as the challenge server reports it now.
    /// </summary>
    public class ActiveChallengeData
    {
        public static ChallengeData challengeData
        {
            get { return ChallengeServer.ActiveBlurbId == null ? null : new ChallengeData { blurbId = ChallengeServer.ActiveBlurbId }; }
        }

        public static TimeSpan? timeRemaining
        {
            get { return ChallengeServer.TimeRemaining; }
        }

        /// <summary>
        /// "hh:mm:ss" from an hour up, else "mm:ss".
        /// </summary>
        public string TimeRemainingText()
        {
            TimeSpan left = timeRemaining ?? TimeSpan.Zero;
            if (left < TimeSpan.Zero)
            {
                left = TimeSpan.Zero;
            }
            return left.TotalHours >= 1
                ? string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds)
                : string.Format("{0:00}:{1:00}", left.Minutes, left.Seconds);
        }
    }

    public static class ChallengeManager
    {
        /// <summary>
        /// True once the challenge has ended and the player has a score in it.
        /// </summary>
        public static bool ShouldRewardPlayerIfChallengeComplete()
        {
            return ChallengeServer.RewardDue(LannodexSaveService.Instance.userId);
        }
    }
}
