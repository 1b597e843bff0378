// Stand-in for SideLoader, the Outward modding library: only the event that the plug-in hooks.
using System;

namespace SideLoader
{
    public static class SL
    {
        // the host invokes it once a save has loaded and play resumes
        public static Action OnGameplayResumedAfterLoading;
    }
}
