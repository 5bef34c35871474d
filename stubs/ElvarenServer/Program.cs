// Stand-in of the Elvaren backend REST API (under /api) and its sign-in server (under /identity), answering
// from data.json. Start: dotnet run --project stubs/ElvarenServer [--urls http://127.0.0.1:5080]
// [--signin-user admin|user|<user id>] [--data path]; env ELVAREN_SIGNIN_USER chooses the user too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace ElvarenServer
{
    public class Program
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>
        /// Builds the server (tests call this with --urls http://127.0.0.1:0 and StartAsync it).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(Arg("--urls") ?? "http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            var store = new Store(Arg("--data") ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            var signInUser = Arg("--signin-user");
            var identity = new Identity(store, () => signInUser ?? Environment.GetEnvironmentVariable("ELVAREN_SIGNIN_USER") ?? "admin");

            app.Use((context, next) =>
            {
                context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value ?? "/", "/{2,}", "/"));
                return next(context);
            });
            app.UseRouting();

            identity.Map(app);
            new Api(store, identity).Map(app);
            new Feed(store.Data.News).Map(app);
            return app;
        }
    }

    /// <summary>
    /// The REST API. Every answer is {"data": …, "errors": […]}; an error is a non-2xx status.
    /// </summary>
    public partial class Api
    {
        private readonly Store _store;
        private readonly Identity _identity;

        private record Caller(string Tenant, string UserId, bool IsAdmin);

        public Api(Store store, Identity identity)
        {
            _store = store;
            _identity = identity;
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/privacy", () => Results.Text("Elvaren privacy policy: personal data is used only to run the service."));
            app.MapGet("/files/{id}", (HttpContext c, string id) => Read(c, () =>
            {
                var file = _store.Data.Files.FirstOrDefault(f => f.Id == id);
                return file == null
                    ? Error(404, "File not found.")
                    : Results.File(Convert.FromBase64String(file.Base64), file.ContentType, file.FileName);
            }));

            // Tenants
            app.MapGet("/api/open/tenants/{key}", (HttpContext c, string key) => Read(c, () =>
            {
                var tenant = _store.Tenant(key);
                return tenant == null ? Error(404, $"Tenant '{key}' not found.") : Ok(_store.TenantModel(tenant, c.Request.Query["includeConfig"]));
            }));
            app.MapGet("/api/tenants/{key}", (HttpContext c, string key) => Call(c, false, caller =>
                !string.Equals(caller.Tenant, key, StringComparison.OrdinalIgnoreCase)
                    ? Error(403, $"No access to tenant '{key}'.")
                    : Ok(_store.TenantModel(_store.Tenant(key), c.Request.Query["includeConfig"]))));

            // Elements and element types
            app.MapGet("/api/open/code", (HttpContext c) => Call(c, true, caller =>
                _store.Tenant(caller.Tenant)?.AllowAnonymousRequests != true
                    ? Error(403, "This tenant does not allow anonymous requests.")
                    : ByCode(caller, c.Request.Query["code"])));
            app.MapGet("/api/code", (HttpContext c) => Call(c, false, caller => ByCode(caller, c.Request.Query["code"])));
            app.MapGet("/api/list", (HttpContext c) => Call(c, false, caller =>
            {
                var q = c.Request.Query;
                var elements = _store.Data.Elements.Where(e => e.Tenant == caller.Tenant).OrderBy(e => e.Title);
                var page = _store.Page(elements, Int(q["skip"]), q.ContainsKey("limit") ? Int(q["limit"]) : 20);
                return Ok(new JsonArray(page.Items.Select(e => (JsonNode)_store.ElementModel(e, false)).ToArray()));
            }));
            app.MapGet("/api/all", (HttpContext c) => Call(c, false, caller =>
                Ok(new JsonArray(_store.Data.ElementTypes.Where(t => t.Tenant == caller.Tenant).Select(t => (JsonNode)_store.TypeModel(t)).ToArray()))));
            app.MapGet("/api/typed", (HttpContext c) => Call(c, false, caller => Typed(caller, c.Request.Query, null)));
            app.MapGet("/api/{typeId}/typed", (HttpContext c, string typeId) => Call(c, false, caller => Typed(caller, c.Request.Query, typeId)));
            app.MapPost("/api/create", (Func<HttpContext, Task<IResult>>)(c => Save(c, null)));
            app.MapPatch("/api/{id}/update", (HttpContext c, string id) => Save(c, id));
            app.MapGet("/api/{id}", (HttpContext c, string id) => Call(c, false, caller => ById(caller, id, false)));
            app.MapGet("/api/{id}/full", (HttpContext c, string id) => Call(c, false, caller => ById(caller, id, true)));

            // Transactions and transaction types
            app.MapGet("/api/transactions/list", (HttpContext c) => Call(c, false, caller =>
            {
                var q = c.Request.Query;
                var list = Transactions(caller, q["transactionTypeId"], q["elementId"], q["ownerId"]);
                return Ok(new JsonArray(_store.Page(list, Int(q["skip"]), Int(q["limit"])).Items.Select(t => (JsonNode)_store.TransactionModel(t, false)).ToArray()));
            }));
            app.MapGet("/api/transactions/{id}", (HttpContext c, string id) => Call(c, Limited(c), caller =>
            {
                var t = _store.Data.Transactions.FirstOrDefault(x => x.Tenant == caller.Tenant && x.Id == id);
                return t == null ? Error(404, $"Transaction '{id}' not found.") : Ok(_store.TransactionModel(t, Bool(c.Request.Query["includeType"])));
            }));
            app.MapGet("/api/transactions", (HttpContext c) => Call(c, Limited(c), caller => TransactionPage(caller, c.Request.Query)));
            app.MapGet("/api/transactiontypes/{id}", (HttpContext c, string id) => Call(c, Limited(c), caller =>
            {
                var type = _store.TransactionType(caller.Tenant, id);
                return type == null ? Error(404, $"Transaction type '{id}' not found.") : Ok(_store.TypeModel(type));
            }));
            app.MapGet("/api/transactiontypes", (HttpContext c) => Call(c, Limited(c), caller =>
            {
                string elementTypeId = c.Request.Query["elementTypeId"];
                var types = _store.Data.TransactionTypes.Where(t => t.Tenant == caller.Tenant
                    && (string.IsNullOrEmpty(elementTypeId) || t.ElementTypeIds.Count == 0 || t.ElementTypeIds.Contains(elementTypeId)));
                return Ok(new JsonArray(types.Select(t => (JsonNode)_store.TypeModel(t)).ToArray()));
            }));
            MapOperations(app);
        }

        #region Handlers

        private IResult ByCode(Caller caller, string code)
        {
            var element = _store.Data.Elements.FirstOrDefault(e => e.Tenant == caller.Tenant && string.Equals(e.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
            return Ok(element == null ? null : _store.ElementModel(element, false));
        }

        private IResult ById(Caller caller, string id, bool full)
        {
            var element = _store.Element(caller.Tenant, id);
            if (element != null)
            {
                return Ok(_store.ElementModel(element, full));
            }
            var type = _store.ElementType(caller.Tenant, id);
            return type == null ? Error(404, $"'{id}' not found.") : Ok(_store.TypeModel(type));
        }

        private IResult Typed(Caller caller, IQueryCollection q, string typeId)
        {
            typeId = string.IsNullOrEmpty(typeId) ? q["TypeId"].ToString() : typeId;
            var filters = Filters(q);
            string from = q["ReservatedFrom"], to = q["ReservatedTo"];
            var reservated = Bool(q["IsReservated"]);
            var matches = _store.Data.Elements
                .Where(e => e.Tenant == caller.Tenant && (string.IsNullOrEmpty(typeId) || e.ElementTypeId == typeId))
                .Where(e => MatchesFilters(_store.ElementType(e.Tenant, e.ElementTypeId), e.Values, filters))
                .Where(e => string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) || e.Reservations.Any(r => Store.Overlaps(r, from, to)) == reservated)
                .OrderBy(e => e.Title)
                .Select(e => _store.ElementModel(e, false))
                .Where(m => _store.MatchesSearch(m, q["SearchCriteria"]));
            return Ok(PageModel(matches, q));
        }

        private IResult TransactionPage(Caller caller, IQueryCollection q)
        {
            var typeId = string.IsNullOrEmpty(q["transactionTypeId"]) ? q["TypeId"].ToString() : q["transactionTypeId"].ToString();
            var filters = Filters(q);
            var matches = Transactions(caller, typeId, q["elementId"], q["OwnerId"])
                .Where(t => filters.All(f => f.Column != "Status") || filters.Any(f => f.Column == "Status" && string.Equals(t.Status, f.Value?.ToString(), StringComparison.OrdinalIgnoreCase)))
                .Where(t => MatchesFilters(_store.TransactionType(t.Tenant, t.TransactionTypeId), t.Values, filters))
                .Select(t => _store.TransactionModel(t, false))
                .Where(m => _store.MatchesSearch(m, q["SearchCriteria"]));
            return Ok(PageModel(matches, q));
        }

        private IEnumerable<Transaction> Transactions(Caller caller, string typeId, string elementId, string ownerId) =>
            _store.Data.Transactions
                .Where(t => t.Tenant == caller.Tenant
                    && (string.IsNullOrEmpty(typeId) || t.TransactionTypeId == typeId)
                    && (string.IsNullOrEmpty(elementId) || t.ElementId == elementId)
                    && (string.IsNullOrEmpty(ownerId) || t.OwnerId == ownerId))
                .OrderByDescending(t => t.Events.Select(e => e["executedAt"]?.ToString()).Max());

        /// <summary>
        /// Whether the values pass every filter on a field of the type (its groups' fields included); a filter on
        /// any other column passes.
        /// </summary>
        private bool MatchesFilters(ObjectType type, Dictionary<string, JsonNode> values, List<Filter> filters)
        {
            var properties = type?.DataPropertyTypes.SelectMany(d => d.Flatten()).ToList() ?? new();
            return filters.All(f => properties.FirstOrDefault(d => d.Id == f.Column) is not PropertyType d || _store.MatchesFilter(d, values, f.Value));
        }

        private JsonObject PageModel(IEnumerable<JsonObject> matches, IQueryCollection q)
        {
            var page = _store.Page(matches, Int(q["Skip"]), q.ContainsKey("Limit") ? Int(q["Limit"]) : 20);
            var o = new JsonObject { ["items"] = new JsonArray(page.Items.Select(i => (JsonNode)i).ToArray()) };
            if (!Bool(q["SkipCount"]))
            {
                o["filteredCount"] = page.Count;
            }
            return o;
        }

        /// <summary>
        /// Creates (id null) or updates an element from the multipart part "apiRequest":
        /// {"Data": ElementModel, "Files": [{"DataPropertyTypeId", "FileName", "FileBase64"}]}.
        /// </summary>
        private async Task<IResult> Save(HttpContext c, string id)
        {
            var (request, error) = await ApiRequest(c);
            if (error != null)
            {
                return error;
            }

            return Call(c, false, caller =>
            {
                if (!caller.IsAdmin)
                {
                    return Error(403, "Only administrators may save elements.");
                }
                if (request == null || Store.Prop(request, "Data") is not JsonObject data)
                {
                    return Error(400, "The request has no element.");
                }

                var element = id == null ? new Element { Id = "el-" + Guid.NewGuid().ToString("N")[..8], Tenant = caller.Tenant } : _store.Element(caller.Tenant, id);
                if (element == null)
                {
                    return Error(404, $"Element '{id}' not found.");
                }
                var type = _store.ElementType(caller.Tenant, Store.Prop(data, "ElementTypeId")?.ToString() ?? element.ElementTypeId);
                if (type == null)
                {
                    return Error(400, "Unknown element type.");
                }

                var values = new Dictionary<string, JsonNode>(element.ElementTypeId == type.Id ? element.Values : new());
                foreach (var property in (Store.Prop(data, "DataProperties") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var key = Store.Prop(property, "DataPropertyTypeId")?.ToString();
                    var value = Store.Prop(property, "Value");
                    if (key == null)
                    {
                        continue;
                    }
                    if (value == null || value.ToString() == string.Empty)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        values[key] = Relative(value.DeepClone());
                    }
                }
                var files = (Store.Prop(request, "Files") as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .Where(f => Store.Prop(f, "DataPropertyTypeId") != null && !string.IsNullOrEmpty(Store.Prop(f, "FileBase64")?.ToString())).ToList();

                var code = Store.Prop(data, "Code")?.ToString();
                code = string.IsNullOrWhiteSpace(code) ? element.Code : code.Trim();
                var errors = type.DataPropertyTypes.SelectMany(d => d.Flatten())
                    .Where(d => d.Required && !values.ContainsKey(d.Id) && !files.Any(f => Store.Prop(f, "DataPropertyTypeId").ToString() == d.Id))
                    .Select(d => $"'{d.Name}' is required.").ToList();
                if (errors.Any())
                {
                    return Error(400, errors.ToArray());
                }
                if (!string.IsNullOrEmpty(code) && _store.Data.Elements.Any(e => e.Tenant == caller.Tenant && e.Id != element.Id && string.Equals(e.Code, code, StringComparison.OrdinalIgnoreCase)))
                {
                    return Error(400, $"The code '{code}' is already in use.");
                }

                foreach (var file in files)
                {
                    values[Store.Prop(file, "DataPropertyTypeId").ToString()] = _store.AddFile(Store.Prop(file, "FileName")?.ToString(), Store.Prop(file, "FileBase64").ToString());
                }
                element.ElementTypeId = type.Id;
                element.Code = code;
                element.Values = values;
                element.Title = Store.Prop(data, "Title")?.ToString() is { Length: > 0 } title ? title : element.Title ?? code ?? type.Model["name"]?.ToString();
                if (Store.Prop(data, "Privileges") is JsonArray privileges)
                {
                    element.PrivilegeIds = privileges.OfType<JsonObject>().Where(p => Store.IsTrue(Store.Prop(p, "IsSelected"))).Select(p => Store.Prop(p, "Id")?.ToString()).ToList();
                }
                if (id == null)
                {
                    _store.Data.Elements.Add(element);
                }
                return Ok(_store.ElementModel(element, true));
            });
        }

        #endregion

        #region Access

        /// <summary>
        /// Runs a handler for the caller of the request, under the store's lock. Without a (valid) token
        /// the caller's tenant is the X-Tenant header, and only anonymous calls are let through.
        /// </summary>
        private IResult Call(HttpContext c, bool anonymous, Func<Caller, IResult> handler)
        {
            ClaimsPrincipal principal;
            try
            {
                principal = _identity.Validate(c.Request);
            }
            catch (SecurityTokenException e)
            {
                if (!anonymous)
                {
                    return Error(401, "The access token is not valid: " + e.Message);
                }
                principal = null;
            }

            Caller caller;
            if (principal != null)
            {
                caller = new Caller(principal.FindFirst("tenant")?.Value, principal.FindFirst("sub")?.Value, principal.FindFirst("system_role")?.Value == "Admin");
            }
            else if (anonymous)
            {
                var key = c.Request.Headers["X-Tenant"].ToString();
                caller = new Caller(_store.Tenant(string.IsNullOrEmpty(key) ? "demo" : key)?.Key, null, false);
                if (caller.Tenant == null)
                {
                    return Error(404, $"Tenant '{key}' not found.");
                }
            }
            else
            {
                return Error(401, "Sign in to use this service.");
            }

            return Read(c, () => handler(caller));
        }

        /// <summary>
        /// A limited call (isLimited=True) may come without a token when the tenant allows anonymous
        /// requests.
        /// </summary>
        private bool Limited(HttpContext c)
        {
            var q = c.Request.Query;
            var key = c.Request.Headers["X-Tenant"].ToString();
            return Bool(q["isLimited"]) && _store.Locked(() => _store.Tenant(string.IsNullOrEmpty(key) ? "demo" : key)?.AllowAnonymousRequests == true);
        }

        private IResult Read(HttpContext c, Func<IResult> handler) => _store.Locked(() =>
        {
            _store.BaseUrl = $"{c.Request.Scheme}://{c.Request.Host}";
            return handler();
        });

        #endregion

        #region Helpers

        private static IResult Ok(JsonNode data) => Results.Content(new JsonObject { ["data"] = data, ["errors"] = new JsonArray() }.ToJsonString(), "application/json");

        private static IResult Error(int status, params string[] errors) =>
            Results.Content(new JsonObject { ["errors"] = new JsonArray(errors.Select(e => (JsonNode)e).ToArray()) }.ToJsonString(), "application/json", null, status);

        private record Filter(string Column, JsonNode Value);

        /// <summary>
        /// Repeated "Filters" query parameters, each {"Column": …, "Value": …}.
        /// </summary>
        private static List<Filter> Filters(IQueryCollection q) => q["Filters"]
            .Where(f => !string.IsNullOrWhiteSpace(f))
            .Select(f =>
            {
                try
                {
                    return JsonNode.Parse(f) as JsonObject;
                }
                catch (JsonException)
                {
                    return null;
                }
            })
            .Where(f => f != null)
            .Select(f => new Filter(Store.Prop(f, "Column")?.ToString(), Store.Prop(f, "Value")?.DeepClone()))
            .ToList();

        /// <summary>
        /// The multipart part "apiRequest" as a JSON object (null when it is no object); error is the 400 answer when
        /// the form or the part cannot be read.
        /// </summary>
        private static async Task<(JsonObject Request, IResult Error)> ApiRequest(HttpContext c)
        {
            try
            {
                var form = await c.Request.ReadFormAsync();
                return (JsonNode.Parse(form["apiRequest"].ToString()) as JsonObject, null);
            }
            catch (Exception e) when (e is InvalidOperationException or IOException or JsonException)
            {
                return (null, Error(400, "The request has no valid 'apiRequest' part."));
            }
        }

        private JsonNode Relative(JsonNode value) =>
            value is JsonValue v && v.TryGetValue(out string s) && s.StartsWith(_store.BaseUrl + "/files/") ? s[_store.BaseUrl.Length..] : value;

        private static int Int(string s) => int.TryParse(s, out var n) ? n : 0;

        private static bool Bool(string s) => bool.TryParse(s, out var b) && b;

        #endregion
    }
}
