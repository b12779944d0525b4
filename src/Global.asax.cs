/*
 * Starts the ASP.NET Web API application by passing WebApiConfig.Register to the global
 * configuration once, at startup.
 */
using System.Web;
using System.Web.Http;
using System.Web.Security;
using System.Web.SessionState;
namespace SAP_API
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
