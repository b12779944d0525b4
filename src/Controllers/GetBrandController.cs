/*
 * Takes a posted list of brand rows and stores each one through BrandDataHandle, behind the Basic
 * credential filter; the other actions return fixed values or nothing.
 */
using SAP_API.Models;
using SAP_API.ViewModel;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace SAP_API.Controllers
{
    [BasicAuthentication]
    public class GetBrandController : ApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/<controller>/5
        public string Get(int id)
        {
            return "value";
        }

        // POST api/<controller>
        [HttpPost]
        public HttpResponseMessage Post([FromBody]GetBrandList BrandDetails)
        {
            // A missing body, or a body without BrandList, gets 400 before any database work.
            if (BrandDetails == null || BrandDetails.BrandList == null)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest);
            }
            List<GetBrandData> ModelLst = BrandDetails.BrandList;
            BrandDataHandle ModelHandle = new BrandDataHandle();
            // Rows go in list order, each with its own duplicate check; an empty list stores
            // nothing yet still gets 201.
            for (int i = 0; i < ModelLst.Count; i++) 
            {
                GetBrandData Model = ModelLst[i];
                ModelHandle.AddBrandData(Model);
            }
            
            
            // The 201 reply echoes the posted body, whichever rows were skipped as duplicates.
            var response = Request.CreateResponse(HttpStatusCode.Created, BrandDetails);
            return response;
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
}
