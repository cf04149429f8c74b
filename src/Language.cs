/*
 * Maps a server language code to two things: a localized display name taken from LocaleLanguage
 * resources, and a .NET culture name. Both switches fall back to English when a value matches none
 * of the six named members.
 */
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    public class Language
    {
        /// <summary>
        /// The code sp becomes the Spanish culture es-ES in toCulture; no culture named sp is used.
        /// </summary>
        public enum ServerId { en, fr, de, it, sp, pt };

        public ServerId Id { get; set; }

        public Language(ServerId _id)
        {
            Id = _id;
        }

        public override string ToString()
        {
            switch (Id)
            {
                case ServerId.en:
                    return LocaleLanguage.ENGLISH;
                case ServerId.fr:
                    return LocaleLanguage.FRENCH;
                case ServerId.de:
                    return LocaleLanguage.GERMAN;
                case ServerId.it:
                    return LocaleLanguage.ITALIAN;
                case ServerId.sp:
                    return LocaleLanguage.SPANISH;
                case ServerId.pt:
                    return LocaleLanguage.PORTUGUESE;
                default:
                    // Reached only by a ServerId cast from an integer that names no member.
                    return LocaleLanguage.ENGLISH;
            }
        }
        public string toCulture()
        {
            switch (Id)
            {
                case ServerId.en:
                    return "en-US";
                case ServerId.fr:
                    return "fr-FR";
                case ServerId.de:
                    return "de-DE";
                case ServerId.it:
                    return "it-IT";
                case ServerId.sp:
                    return "es-ES";
                case ServerId.pt:
                    return "pt-PT";
                default:
                    return "en-US";
            }
        }
    }
}
