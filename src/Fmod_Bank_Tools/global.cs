namespace Fmod_Bank_Tools
{
    class Global
    {
        // Main Var's (declared as public so programs do not have to restate var)

        // Version for the Fmod Bank Tools
        private static string _version = string.Empty;
        /// <summary>
        /// Shared static settings are seen by every form, so a change made in one place applies
        /// everywhere.
        /// </summary>
        public static string version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        // Current working directory for Fmod Bank Tools
        private static string _currentPath = string.Empty;
        public static string currentPath
        {
            get
            {
                return _currentPath;
            }
            set
            {
                _currentPath = value;
            }
        }

        // Format for Wav Converter
        private static string _format = "Vorbis";
        /// <summary>
        /// Defaults to "Vorbis"; quality below is only used with this format.
        /// </summary>
        public static string format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        // Quality for Vorbis when using Wav Converter
        private static int _quality = 82;
        /// <summary>
        /// Defaults to 82 and is stored unchecked, so any range limit must come from the caller.
        /// </summary>
        public static int quality
        {
            get
            {
                return _quality;
            }
            set
            {
                _quality = value;
            }
        }
    }
}
