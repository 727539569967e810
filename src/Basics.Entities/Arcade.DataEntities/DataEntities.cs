/*
 * Plain reference-data records with no behaviour. Translation carries L1 and L2 values, so
 * ObjectData.GetMultilanguePropertyValue with base name TranslationValue resolves codes L1 and L2.
 * Language has a base designation and an L2 one.
 */
namespace Arcade.DataEntities
{
    public class Translation
    {
        public string TranslationReference { get; set; }
        public string TranslationValueL1 { get; set; }
        public string TranslationValueL2 { get; set; }
    }

    public class Language
    {
        public string LanguageReference { get; set; }
        public string LanguageDesignation { get; set; }
        public string LanguageDesignationL2 { get; set; }
    }

    public class Parameter
    {
        public string ParCode { get; set; }
        public string ParValue { get; set; }
    }
}
