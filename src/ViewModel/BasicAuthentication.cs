/*
 * Checks each request for Basic credentials that match the ApiUsername and ApiPassword app
 * settings. When they are absent, malformed or wrong, it answers 401 without running the action.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace SAP_API.ViewModel
{
    public class BasicAuthentication : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (actionContext.Request.Headers.Authorization == null)
            {
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
            }
            else
            {
                // Only the header parameter is read; the scheme word before it is not compared.
                string authenticationToken = actionContext.Request.Headers.Authorization.Parameter;
                try
                {
                    string decodedAuthenticationToken = Encoding.UTF8.GetString(Convert.FromBase64String(authenticationToken));
                    // Splitting into at most two parts keeps any colon inside the password, so
                    // "u:p:q" gives user "u" and password "p:q".
                    string[] usernamePasswordArray = decodedAuthenticationToken.Split(new[] { ':' }, 2);
                    string username = usernamePasswordArray[0];
                    string password = usernamePasswordArray[1];
                    if (username != ConfigurationManager.AppSettings["ApiUsername"] || password != ConfigurationManager.AppSettings["ApiPassword"])
                    {
                        actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
                    }
                }
                catch (Exception ex) when (ex is ArgumentNullException || ex is FormatException || ex is IndexOutOfRangeException)
                {
                    // A null parameter, bad Base64 or a token with no colon (one array element, so
                    // index 1 fails) ends here as 401 rather than a server error.
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
                }
            }
        }
    }
}
