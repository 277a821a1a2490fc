/*
 * Plain record pairing ClassDiscountRel_ values, with a float amount, with a discount type's name,
 * type, code and branch. UserDiscountRel_ID is nullable and may be null.
 */
namespace Solmedex.Model.Views
{
    public class ClassDiscount
    {
        public long ClassDiscountRel_ID { get; set; }
        public long ClassDiscountRel_Class_Ref { get; set; }
        public long ClassDiscountRel_DiscountType_Ref { get; set; }
        public float ClassDiscountRel_Amount { get; set; }

        public string DiscountType_Name { get; set; }
        public int DiscountType_Type { get; set; }
        public string DiscountType_Code { get; set; }
        public long DiscountType_Branch_Ref { get; set; }

        public long? UserDiscountRel_ID { get; set; }
    }
}
