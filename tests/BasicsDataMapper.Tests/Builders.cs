/*
 * Shared factories for the mapper tests: the English and French cultures, an empty reference-data
 * context, a MapperConfiguration built from a language code and that context, and a two-language
 * Translation row.
 */
using System.Collections.Generic;
using System.Globalization;
using Arcade.DataEntities;
using Basics.Customer.Business;
using Basics.DataMapper.EntitiesToDataSet;
using Basics.Entities;

namespace BasicsDataMapper.Tests
{
    public static class Builders
    {
        public static readonly CultureInfo En = new CultureInfo("en-US");
        public static readonly CultureInfo Fr = new CultureInfo("fr-FR");

        /// <summary>
        /// Every list starts empty and none is null, so each test adds only the rows its case
        /// depends on.
        /// </summary>
        public static RefDataContext RefData()
        {
            return new RefDataContext
            {
                LstTranslations = new List<Translation>(),
                LstContainerMaterials = new List<ContainerMaterial>(),
                LstElectrolyteTypes = new List<ElectrolyteType>(),
                LstChargeStates = new List<ChargeState>(),
                LstPackedTypes = new List<PackedType>(),
                LstLanguages = new List<Language>(),
                LstTcoStandardOperationDetails = new List<TcoStandardOperationDetail>(),
                LstParameters = new List<Parameter>(),
                LstCellRangeCompetitors = new List<CellRange>()
            };
        }

        /// <summary>
        /// The language code is passed through a Preference; many tests pass null reference data to
        /// check how the mapper behaves without lookups.
        /// </summary>
        public static MapperConfiguration Mapper(RefDataContext refData, string languageDbCode = "")
        {
            return new MapperConfiguration(new Preference { LanguageDbCode = languageDbCode }, refData);
        }

        /// <summary>
        /// L1 holds the English text and L2 the French, which is how the culture-based tests read
        /// them.
        /// </summary>
        public static Translation Translation(string reference, string english, string french)
        {
            return new Translation { TranslationReference = reference, TranslationValueL1 = english, TranslationValueL2 = french };
        }
    }
}
