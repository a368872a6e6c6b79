// Stand-ins for plug-ins that run only inside Unity, with only the members that the project calls:
// the Spine animation runtime (Spine, Spine.Unity, Spine.Unity.Modules), Google Play Games (GooglePlayGames,
// answered through the Social stand-in), Google Analytics (GoogleAnalyticsV4, prints each screen) and
// Unity IAP billing (UnityEngine.Purchasing, answers every purchase unpaid).
using System.Collections;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Spine
{
    public class RegionAttachment
    {
        public Sprite sprite;
        public float scaleX = 1, scaleY = 1, rotation;
        public void UpdateOffset() { }
    }

    public class Skeleton
    {
        internal Dictionary<string, RegionAttachment> slots = new Dictionary<string, RegionAttachment>();
    }

    public class TrackEntry
    {
        public string animationName;
    }

    public class AnimationState
    {
        internal MonoBehaviour owner;
        internal Skeleton skeleton;
        public event Action<TrackEntry> Complete;

        // Prints what plays; Complete is raised when the animation has run (one second).
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { animationName = animationName };
            Debug.Log($"{owner.name} plays {animationName}: " + string.Join(", ", skeleton.slots.Select(s => $"{s.Key} {s.Value.sprite.name} x{s.Value.scaleX}")));
            owner.StartCoroutine(Play(entry));
            return entry;
        }

        IEnumerator Play(TrackEntry entry)
        {
            yield return new WaitForSeconds(1);
            Complete?.Invoke(entry);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
        public AnimationState state;
        public SkeletonAnimation() => state = new AnimationState { owner = this, skeleton = skeleton };
    }
}

namespace Spine.Unity.Modules
{
    public static class AttachmentTools
    {
        public static RegionAttachment AttachUnitySprite(this Skeleton skeleton, string slotName, Sprite sprite) =>
            skeleton.slots[slotName] = new RegionAttachment { sprite = sprite };
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() => Instance;

        public void Authenticate(Action<bool> callback) => Social.localUser.Authenticate(callback);

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Social.progress[achievementID] = Social.progress.GetValueOrDefault(achievementID) + steps;
            callback(true);
        }
    }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession() { }
    public void LogScreen(string title) => Debug.Log("Analytics screen: " + title);
}

namespace UnityEngine.Purchasing
{
    public static class StoreController
    {
        static bool pays;

        // For a test's own call only: the next purchase is paid.
        public static void PayNextPurchase() => pays = true;

        // Answers unpaid (false) unless a test made it pay.
        public static void InitiatePurchase(string productId, Action<bool> done)
        {
            var paid = pays;
            pays = false;
            done(paid);
        }
    }
}
