/*
 * Holds service-module pricing as a price, discount and discounted price per item, plus one
 * ServiceModuleItem label holder per item. Hardware, service package and assessment figures are
 * plain decimals that read 0 when unset. Installation, onsite support and training figures are
 * nullable.
 */
namespace Basics.Entities
{
    public class ServiceModule
    {
        public string SMCurrencyUnit { get; set; }
        public bool DisplayPriceDetails { get; set; }
        /// <summary>
        /// No code here derives a DiscountedPrice from Price and Discount. Each of the three is
        /// stored as given, and this class does not fix whether Discount is an amount or a rate.
        /// </summary>
        public decimal HardwarePrice { get; set; }
        public decimal HardwareDiscount { get; set; }
        public decimal HardwareDiscountedPrice { get; set; }
        public decimal ServicePackagePrice { get; set; }
        public decimal ServicePackageDiscount { get; set; }
        public decimal ServicePackageDiscountedPrice { get; set; }
        public decimal AssessmentPrice { get; set; }
        public decimal AssessmentDiscount { get; set; }
        public decimal AssessmentDiscountedPrice { get; set; }
        public decimal? InstallationPrice { get; set; }
        public decimal? InstallationDiscount { get; set; }
        public decimal? InstallationDiscountedPrice { get; set; }
        public decimal? OnsiteSupportPrice { get; set; }
        public decimal? OnsiteSupportDiscount { get; set; }
        public decimal? OnsiteSupportDiscountedPrice { get; set; }
        public decimal? TrainingPrice { get; set; }
        public decimal? TrainingDiscount { get; set; }
        public decimal? TrainingDiscountedPrice { get; set; }
        /// <summary>
        /// Each item reference starts null, so read Label only after a null check.
        /// </summary>
        public ServiceModuleItem BMD { get; set; }
        public ServiceModuleItem LicenseServicePackage { get; set; }
        public ServiceModuleItem Assessment { get; set; }
        public ServiceModuleItem InstallationService { get; set; }
        public ServiceModuleItem OnSiteSupportService { get; set; }
        public ServiceModuleItem TrainingService { get; set; }
    }

    public class ServiceModuleItem
    {
        public string Label { get; set; }
    }
}
