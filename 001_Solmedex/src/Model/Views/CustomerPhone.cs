/*
 * Flat record pairing a customer's phone entry, its SMS flag and the phone type name; isNew is
 * left out of Newtonsoft.Json output and input.
 */
using Newtonsoft.Json;

namespace Solmedex.Model.Views
{
  public class CustomerPhone
  {
    public long CustomerPhoneRel_ID { get; set; }
    public long CustomerPhoneRel_Customer_Ref { get; set; }
    public long CustomerPhoneRel_PhoneType_Ref { get; set; }
    public string CustomerPhoneRel_PhoneCaption { get; set; }
    public string CustomerPhoneRel_Phone { get; set; }
    public bool CustomerPhoneRel_Sms { get; set; }

    public string PhoneType_Name { get; set; }

    [JsonIgnore]
    public bool isNew { get; set; }

  }
}
