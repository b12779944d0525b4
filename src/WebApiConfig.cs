/*
 * Sets up Web API at startup: JSON output settings and routes.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace SAP_API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services
            var settings = config.Formatters.JsonFormatter.SerializerSettings;
            settings.Formatting = Newtonsoft.Json.Formatting.Indented;
            // Adding text/html lets browser requests that ask for HTML get the JSON formatter's
            // output.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new System.Net.Http.Headers.MediaTypeHeaderValue("text/html"));
            // The default resolver keeps property names exactly as declared in C#.
            settings.ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver();

            // Web API routes
            config.MapHttpAttributeRoutes();

            // As the conventional fallback, api/GetBrand maps to GetBrandController, with id
            // optional.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
