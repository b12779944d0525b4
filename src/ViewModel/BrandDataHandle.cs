/*
 * Stores brand rows in the brand_data table, inserting a row only when no row with the same brand,
 * variant, sku and objectid exists. AddBrandData holds a static lock across the existence check
 * and the insert. Each runs on its own connection from the ConnectionString app setting, and
 * AddBrandData returns whether a row was written.
 */
using SAP_API.Models;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace SAP_API.ViewModel
{
    public class BrandDataHandle
    {
        // One row at a time is checked and inserted, so two posts of the same row insert it once.
        private static readonly object _obj_brand_lock = new object();

        public string connection()
        {
            // Throws NullReferenceException if the ConnectionString key is missing from app
            // settings.
            string _str_ConnectionStr = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();

            return _str_ConnectionStr;
        }
        public bool AddBrandData(GetBrandData BrandDetails)
        {
            int iReportAdd = 0;
            string _str_con1 = connection();
            Log.logmessage("AddBrndadata");
            // The lock object is static, so it serialises every instance in this process, but not
            // other processes writing the same table.
            lock (_obj_brand_lock)
            using (SqlConnection con = new SqlConnection(_str_con1))
            {
                Log.logmessage("Before Checking Brand Method");
                // True means no matching row was found, so the insert should go ahead.
                bool chkext = CheckExistingBrand(BrandDetails);
                Log.logmessage("After Checking Brand Method");
                Log.logmessage("Checkextsting Count" + chkext.ToString());
                if (chkext)
                {                    
                    string _str_insert_sql = "insert into brand_data (brand,variant,sku,objectid,added_date) values ( @brand,@variant,@sku,@objectid,@added_date)";
                    Log.logmessage("Insert Sql Query" + _str_insert_sql);
                    SqlCommand insertCommand = new SqlCommand(_str_insert_sql, con);
                    // Null fields are stored as empty strings, the same substitution the check
                    // uses, so a null value and an empty value count as the same row.
                    insertCommand.Parameters.AddWithValue("@brand", BrandDetails.Brand ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@variant", BrandDetails.Variant ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@sku", BrandDetails.Sku ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@objectid", BrandDetails.Objectid ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@added_date", DateTime.Now);

                    con.Open();
                    iReportAdd = insertCommand.ExecuteNonQuery();
                    con.Close();
                }
                Log.logmessage("Insert Affected Rows" + iReportAdd);
                // Example: when brand A with sku 1 is posted twice, the first call counts 0,
                // inserts 1 row and returns true. The second counts 1, skips the insert and
                // returns false.
                if(iReportAdd == 0)
                {
                    return false;
                }
                return true;
            }
        }



        private bool CheckExistingBrand(GetBrandData BrandData)
        {
            string _str_con1 = connection();
            Log.logmessage("CheckExistingBrand");
            using (SqlConnection con1 = new SqlConnection(_str_con1))
            {
                string _str_Select_Sql = "select count(brand) from brand_data with(nolock) where brand =@brand and variant = @variant and sku =@sku and objectid = @objectid";
                Log.logmessage("Dev_Select_Str_sql" + _str_Select_Sql);
                SqlCommand cmd = new SqlCommand(_str_Select_Sql, con1);
                cmd.Parameters.AddWithValue("@brand", BrandData.Brand ?? string.Empty);
                cmd.Parameters.AddWithValue("@variant", BrandData.Variant ?? string.Empty);
                cmd.Parameters.AddWithValue("@sku", BrandData.Sku ?? string.Empty);
                cmd.Parameters.AddWithValue("@objectid", BrandData.Objectid ?? string.Empty);
                con1.Open();
                // count() comes back as int, so the cast holds; any non-zero count means the row
                // exists.
                int ivalue = (int)cmd.ExecuteScalar();
                con1.Close();
                if (ivalue != 0)
                {
                    return false;
                }
                return true;
            }
           
        }
        
    }
}
