/*
 * Turns an integer difficulty level from 1 to 4 into display text by asking the core localization
 * manager for a resource key per level.
 */
using Torrarex.Win10.Core.Localization;

namespace Torrarex.Win10.StarClub.Helpers
{
    internal static class DifficultyTranslator
    {
        /// <summary>
        /// The default level is the same value as MediumDifficulty, so code that falls back to
        /// DefaultDifficulty shows the Medium text.
        /// </summary>
        public const int DefaultDifficulty = 2;
        public const int EasyDifficulty = 1;
        public const int MediumDifficulty = 2;
        public const int HardDifficulty = 3;
        public const int ExpertDifficulty = 4;

        public static string TranslateDifficulty(int difficulty)
        {
            switch (difficulty)
            {
                case EasyDifficulty:
                    return CoreLocalizationManager.Instance.GetLocalizedString("EasyText");

                case MediumDifficulty:
                    return CoreLocalizationManager.Instance.GetLocalizedString("MediumText");

                case HardDifficulty:
                    return CoreLocalizationManager.Instance.GetLocalizedString("HardText");

                case ExpertDifficulty:
                    return CoreLocalizationManager.Instance.GetLocalizedString("ExpertText");

                // Any value outside 1 to 4 lands here and gets the Medium text. For example, 0 or
                // 5 both return the "MediumText" string, the same result as passing 2.
                default:
                    return CoreLocalizationManager.Instance.GetLocalizedString("MediumText");
            }
        }
    }
}
