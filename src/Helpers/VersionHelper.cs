using System;

namespace Common.Helpers
{
    public class VersionHelper
    {
        /// <summary>
        /// Compares the version number to the reference for at least the specified amount.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when one of the two versions being compared is null.</exception>
        public static bool VersionAllowed(Version version, Version reference, CompareType compare)
        {
            // The version is allowed by default
            bool ret = true;

            if (version == null || reference == null)
            {
                throw new ArgumentNullException("Version being compared cannot be null.");
            }

            switch (compare)
            {
                case CompareType.Major:
                    if (version.Major != reference.Major)
                    {
                        ret = false;
                    }
                    break;

                case CompareType.Minor:
                    if (version.Major != reference.Major)
                    {
                        ret = false;
                    }
                    if (version.Minor < reference.Minor)
                    {
                        ret = false;
                    }
                    break;

                // Revision is checked at this level and Build only at the strictest one. A field
                // counts only while the ones before it are equal: Minor, then (at Build) Build,
                // then Revision. Unset Build or Revision is -1, so a two-part version with the
                // reference's Minor fails against a reference that sets them.
                case CompareType.Revision:
                    if (version.Major != reference.Major)
                    {
                        ret = false;
                    }
                    if (version.Minor < reference.Minor)
                    {
                        ret = false;
                    }
                    if (version.Minor == reference.Minor && version.Revision < reference.Revision)
                    {
                        ret = false;
                    }
                    break;

                case CompareType.Build:
                    if (version.Major != reference.Major)
                    {
                        ret = false;
                    }
                    if (version.Minor < reference.Minor)
                    {
                        ret = false;
                    }
                    if (version.Minor == reference.Minor && version.Build == reference.Build && version.Revision < reference.Revision)
                    {
                        ret = false;
                    }
                    if (version.Minor == reference.Minor && version.Build < reference.Build)
                    {
                        ret = false;
                    }
                    break;
            }

            // A CompareType value outside the enum skips every check and returns true.
            return ret;
        }

        /// <summary>
        /// How strict to make the version compare checking.
        /// </summary>
        public enum CompareType
        {
            /// <summary>
            /// Major version compare
            /// </summary>
            Major = 0,

            /// <summary>
            /// Minor version compare
            /// </summary>
            Minor = 1,

            /// <summary>
            /// Revision compare
            /// </summary>
            Revision = 2,

            /// <summary>
            /// Build version compare
            /// </summary>
            Build = 3
        }
    }
}
