// Stand-in for the AlienFX lighting SDK and its managed wrapper (AlienFXManagedWrapper), with one plain device. Not the real library.
namespace AlienFXManagedWrapper
{
    public enum LFX_Result { LFX_Success, LFX_Error_NoInit }

    public enum LFX_Position : uint { LFX_All = 0x07FFFFFF }

    public static class AlienFXWrapperMap
    {
        // Host side: the colour (ARGB) set and not yet committed; the colour the device shows since the
        // last LFX_Update.
        public static uint Pending, Committed;
        public static bool Initialized;
        static AlienFXWrapperMap() => UnityEngine.Host.OnReset += () => { Pending = Committed = 0; Initialized = false; };

        public static LFX_Result LFX_Initialize()
        {
            Initialized = true;
            return LFX_Result.LFX_Success;
        }

        public static LFX_Result LFX_Light(LFX_Position position, uint color)
        {
            if (!Initialized) return LFX_Result.LFX_Error_NoInit;
            Pending = color;
            return LFX_Result.LFX_Success;
        }

        public static LFX_Result LFX_Update()
        {
            if (!Initialized) return LFX_Result.LFX_Error_NoInit;
            Committed = Pending;
            return LFX_Result.LFX_Success;
        }

        public static LFX_Result LFX_Release()
        {
            Initialized = false;
            return LFX_Result.LFX_Success;
        }
    }
}
