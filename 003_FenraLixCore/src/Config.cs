namespace FenraLix.Core
{
    public static class Config
    {
        // NB Can't set the env with #if $env == alpha, etc in C#
        // So manually switch environments here.

        // Alpha = Testing, Beta = Test/UAT, Live = Prod
        public const EnvType Env = EnvType.Live;

        // For use with MSAL
        public const string MsalDataPath = "/<signature-hash>";

        /// <summary>
        /// Set once when the type initialises. The setter lets the settings be swapped later, but
        /// the auth client keeps what it read at init.
        /// </summary>
        public static Settings Settings { get; set; } = GetSettingsByEnv(Env);

        private static Settings GetSettingsByEnv(EnvType env)
        {
            switch (env)
            {
                case EnvType.Alpha:
                    return new AlphaSettings();
                case EnvType.Beta:
                    return new BetaSettings();
                case EnvType.Live:
                // Any unlisted enum value falls back to Live.
                default:
                    return new LiveSettings();
            }
        }

        public enum EnvType
        {
            Alpha,
            Beta,
            Live,
        }
    }
}
