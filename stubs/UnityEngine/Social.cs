// Stand-in for the Unity engine's Social API: the active platform's local user, signed out until a
// platform signs in.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new NoPlatform();
        public static ILocalUser localUser => Active.localUser;

        internal class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public string userName => "";
        }
    }
}
