// Stand-in for EmbedIO's Web API module: routes a request to the controller method whose Route
// matches its verb and path, binds query fields by name and writes the result as JSON with
// Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using EmbedIO.Routing;
using Newtonsoft.Json;

namespace EmbedIO.Routing
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(HttpVerbs verb, string route)
        {
            Verb = verb;
            Route = route;
        }

        public HttpVerbs Verb { get; }
        public string Route { get; }
    }
}

namespace EmbedIO.WebApi
{
    /// <summary>
    /// This stub's controller has no members. EmbedIO's WebApiController exposes the current
    /// HttpContext, Request and Response.
    /// </summary>
    public abstract class WebApiController { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class QueryFieldAttribute : Attribute { }

    public class WebApiModule : WebModuleBase
    {
        private readonly Dictionary<string, MethodInfo> routes = new Dictionary<string, MethodInfo>();

        public WebApiModule(string baseRoute) : base(baseRoute) { }

        public WebApiModule WithController<TController>() where TController : WebApiController, new()
        {
            foreach (MethodInfo method in typeof(TController).GetMethods())
                foreach (RouteAttribute route in method.GetCustomAttributes<RouteAttribute>())
                    routes[route.Verb + " " + route.Route] = method;
            return this;
        }

        internal override async Task<bool> HandleAsync(HttpContext context, string path)
        {
            HttpVerbs verb;
            MethodInfo method;
            if (!Enum.TryParse(context.Verb, true, out verb) || !routes.TryGetValue(verb + " " + path, out method))
                return false;
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                string value = context.Query[parameters[i].Name];
                try
                {
                    args[i] = value != null ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture)
                        : type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                catch (Exception)
                {
                    context.StatusCode = 400;
                    return true;
                }
            }
            object result = method.Invoke(Activator.CreateInstance(method.DeclaringType), args);
            if (result is Task task)
            {
                await task;
                result = task.GetType().GetProperty("Result")?.GetValue(task);
            }
            context.ResponseHeaders["Content-Type"] = "application/json";
            context.ResponseBody = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
            return true;
        }
    }
}
