/*
 * Holds brand records made of brand, variant, SKU and object id strings, grouped in a list wrapper
 * that starts empty rather than null.
 */
using System.Collections.Generic;
using System.Web;

namespace SAP_API.Models
{
    public class GetBrandData
    {
        public string Brand { get; set; }

        public string Variant { get; set; }

        public string Sku { get; set; }

        public string Objectid { get; set; }

    }

    public class GetBrandList
    {
        public List<GetBrandData> BrandList { get; set; }

        public GetBrandList()
        {
            // Starting with an empty list lets callers Add entries without a null check.
            BrandList = new List<GetBrandData>();
        }
    }
}
