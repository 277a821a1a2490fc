/*
 * Flat record pairing one registration discount row with the fields of its discount type, plus a
 * nullable UserDiscountRel_ID that stays null when not set.
 */
using System;

namespace Solmedex.Model.Views
{
    public class RegistrationDiscount
    {
        public long RegistrationDiscount_ID { get; set; }
        public long RegistrationDiscount_Registration_Ref { get; set; }
        public long RegistrationDiscount_DiscountType_Ref { get; set; }
        public decimal RegistrationDiscount_Value { get; set; }
        public string RegistrationDiscount_Desc { get; set; }
        public long DiscountType_ID { get; set; }
        public long DiscountType_Branch_Ref { get; set; }
        public string DiscountType_Name { get; set; }
        public int DiscountType_Type { get; set; }
        /// <summary>
        /// Declared float, unlike the decimal RegistrationDiscount_Value, so arithmetic that mixes
        /// the two needs an explicit conversion.
        /// </summary>
        public float DiscountType_Amount { get; set; }
        public string DiscountType_Description { get; set; }
        public string DiscountType_Code { get; set; }
        public Nullable<long> UserDiscountRel_ID { get; set; }
    }
}
