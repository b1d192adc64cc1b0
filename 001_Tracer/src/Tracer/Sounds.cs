namespace Tracer
{
    /// <summary>
    /// Event names in the mod's own sound banks, Tracer.bnk and blinkR.bnk, which
    /// Assets.PopulateAssets hands to SoundAPI.
    /// </summary>
    public static class Sounds
    {
        public const string SingleShot0 = "Tracer_SingleShot0";
        public const string Reload = "Tracer_Reload";
        public const string BombAttach = "Tracer_BombAttach";
        public const string Blink = "Tracer_Blink";
        public const string Recall = "Tracer_Recall";
        public const string blinkR1 = "Tracer_blinkR1";
        public const string blinkR2 = "Tracer_blinkR2";
        public const string blinkR3 = "Tracer_blinkR3";
    }
}
