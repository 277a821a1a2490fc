/*
 * Flat record linking a customer to a tag, with a text date, a description and the tag name; isNew
 * is left out of JSON.
 */
using Newtonsoft.Json;

namespace Solmedex.Model.Views
{
  public class CustomerTag
  {
    
    public long CustomerTagRel_ID { get; set; }
   
    public long CustomerTagRel_Customer_Ref { get; set; }
    public long CustomerTagRel_Tag_Ref { get; set; }
    public string CustomerTagRel_Date { get; set; }
    public string CustomerTagRel_Description { get; set; }

    public string Tag_Name { get; set; }

    [JsonIgnore]
    public bool isNew { get; set; }
  }
}
