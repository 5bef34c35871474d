// Stand-in of the Elvaren backend's data: data.json loaded into memory (saves stay in memory), and what the
// backend computes from it (display values of elements and transactions, filtering, paging).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ElvarenServer
{
    public class Data
    {
        public List<Client> Clients { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<Tenant> Tenants { get; set; } = new();
        public List<ObjectType> ElementTypes { get; set; } = new();
        public List<Element> Elements { get; set; } = new();
        public List<ObjectType> TransactionTypes { get; set; } = new();
        public List<Transaction> Transactions { get; set; } = new();
        public List<StoredFile> Files { get; set; } = new();
        public List<Feed.NewsItem> News { get; set; } = new();
    }

    public class Client
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public List<string> RedirectUris { get; set; } = new();
    }

    public class User
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Tenant { get; set; }
        public string SystemRole { get; set; }
    }

    /// <summary>
    /// The app's TenantModel plus the privileges its elements can be given.
    /// </summary>
    public class Tenant
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public List<JsonObject> Sites { get; set; } = new();
        public bool AllowAnonymousRequests { get; set; }
        public bool HasActiveTransactionsButton { get; set; }
        public bool HasElementListButton { get; set; }
        public bool IsShortFlowEnabled { get; set; }
        public bool IsManualCodeEntryHidden { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string PolicyUrl { get; set; }
        public JsonObject GlobalResources { get; set; }
        public JsonObject ClientResources { get; set; }
        public List<JsonObject> Privileges { get; set; } = new();
    }

    /// <summary>
    /// An element type or a transaction type: the app's model properties are kept as they are in
    /// Model; the data property types are read for computing display values.
    /// </summary>
    public class ObjectType
    {
        public string Id { get; set; }
        public string Tenant { get; set; }
        public List<string> ElementTypeIds { get; set; } = new();
        public List<PropertyType> DataPropertyTypes { get; set; } = new();

        [System.Text.Json.Serialization.JsonExtensionData]
        public JsonObject Model { get; set; } = new();
    }

    public class PropertyType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FieldType { get; set; }
        public bool Required { get; set; }
        public bool IsFilterable { get; set; }
        public bool IsListed { get; set; }
        public bool IsPresentable { get; set; }
        public bool IsRestricted { get; set; }
        public List<string> Tags { get; set; } = new();
        public List<JsonObject> Options { get; set; }
        public List<PropertyType> DataPropertyTypes { get; set; } = new();

        public IEnumerable<PropertyType> Flatten() => FieldType == "Group" ? DataPropertyTypes.SelectMany(d => d.Flatten()) : new[] { this };

        public string Kind => FieldType switch
        {
            "File" or "Image" or "Signature" or "Position" => FieldType,
            "LinkedImage" => "Image",
            _ => "Text"
        };
    }

    public class Element
    {
        public string Id { get; set; }
        public string Tenant { get; set; }
        public string ElementTypeId { get; set; }
        public string Title { get; set; }
        public string Code { get; set; }
        public List<string> PrivilegeIds { get; set; } = new();
        public Dictionary<string, JsonNode> Values { get; set; } = new();
        public List<Reservation> Reservations { get; set; } = new();
    }

    public class Reservation
    {
        public string From { get; set; }
        public string To { get; set; }
    }

    public class Transaction
    {
        public string Id { get; set; }
        public string Tenant { get; set; }
        public string TransactionTypeId { get; set; }
        public string ElementId { get; set; }
        public string OwnerId { get; set; }
        public string Title { get; set; }
        public bool UseTransactionTypeTitle { get; set; }
        public string Status { get; set; }
        public bool IsLocked { get; set; }
        public Dictionary<string, JsonNode> Values { get; set; } = new();
        public List<JsonObject> Events { get; set; } = new();
    }

    public class StoredFile
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public string Base64 { get; set; }
    }

    public class Store
    {
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        private readonly object _lock = new();

        public Store(string path)
        {
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), Json);
        }

        public Data Data { get; }

        /// <summary>
        /// Absolute base of this server for the current request (file URLs are made absolute with it).
        /// </summary>
        public string BaseUrl { get; set; }

        public T Locked<T>(Func<T> read)
        {
            lock (_lock)
            {
                return read();
            }
        }

        public Tenant Tenant(string key) => Data.Tenants.FirstOrDefault(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase));

        public ObjectType ElementType(string tenant, string id) => Data.ElementTypes.FirstOrDefault(t => t.Tenant == tenant && t.Id == id);

        public ObjectType TransactionType(string tenant, string id) => Data.TransactionTypes.FirstOrDefault(t => t.Tenant == tenant && t.Id == id);

        public Element Element(string tenant, string id) => Data.Elements.FirstOrDefault(e => e.Tenant == tenant && e.Id == id);

        #region Output

        public JsonObject TenantModel(Tenant t, string includeConfig)
        {
            var sections = (includeConfig ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var o = Obj(new
            {
                t.Key, t.Name, t.AllowAnonymousRequests, t.HasActiveTransactionsButton, t.HasElementListButton, t.IsShortFlowEnabled,
                t.IsManualCodeEntryHidden, t.PhoneNo, t.Email, PolicyUrl = t.PolicyUrl == null ? null : Absolute(t.PolicyUrl)
            });
            o["sites"] = Copy(t.Sites);
            o["resourceConfiguration"] = new JsonObject
            {
                ["globalResources"] = sections.Contains("global", StringComparer.OrdinalIgnoreCase) ? AbsoluteUrls(t.GlobalResources) : null,
                ["clientResources"] = sections.Contains("client", StringComparer.OrdinalIgnoreCase) ? AbsoluteUrls(t.ClientResources) : null
            };
            return o;
        }

        public JsonObject TypeModel(ObjectType type, bool withProperties = true)
        {
            var o = (JsonObject)type.Model.DeepClone();
            o["id"] = type.Id;
            if (withProperties)
            {
                o["dataPropertyTypes"] = JsonSerializer.SerializeToNode(type.DataPropertyTypes, Json);
            }
            return o;
        }

        public JsonObject ElementModel(Element e, bool full)
        {
            var type = ElementType(e.Tenant, e.ElementTypeId);
            var o = Obj(new { e.Id, e.ElementTypeId, e.Title, e.Code });
            o["dataObjectType"] = type == null ? null : TypeModel(type, full);
            AddFieldValues(o, type?.DataPropertyTypes, e.Values);
            if (full)
            {
                o["dataProperties"] = new JsonArray(e.Values.Select(v => (JsonNode)new JsonObject { ["dataPropertyTypeId"] = v.Key, ["value"] = AbsoluteValue(v.Value) }).ToArray());
                o["privileges"] = new JsonArray(Tenant(e.Tenant).Privileges.Select(p =>
                {
                    var c = (JsonObject)p.DeepClone();
                    c["isSelected"] = e.PrivilegeIds.Contains(p["id"]?.GetValue<string>());
                    return (JsonNode)c;
                }).ToArray());
            }
            return o;
        }

        public JsonObject TransactionModel(Transaction t, bool includeType)
        {
            var type = TransactionType(t.Tenant, t.TransactionTypeId);
            var o = Obj(new
            {
                t.Id, t.TransactionTypeId, t.ElementId, t.OwnerId, t.UseTransactionTypeTitle, t.Status, t.IsLocked,
                Title = t.UseTransactionTypeTitle ? type?.Model["name"]?.GetValue<string>() : t.Title,
                ElementTitle = Element(t.Tenant, t.ElementId)?.Title
            });
            o["events"] = Copy(t.Events);
            if (includeType && type != null)
            {
                o["transactionType"] = TypeModel(type);
            }
            AddFieldValues(o, type?.DataPropertyTypes, t.Values);
            return o;
        }

        /// <summary>
        /// displayFieldValues (listed values), groupedFieldValues (all values, grouped by how they are
        /// shown) and groupedPresentableFieldValues (the values of the collapsed card).
        /// </summary>
        public void AddFieldValues(JsonObject o, List<PropertyType> types, Dictionary<string, JsonNode> values)
        {
            types ??= new();
            var all = types.SelectMany(d => d.Flatten()).ToList();
            o["displayFieldValues"] = new JsonArray(all.Where(d => d.IsListed && d.Kind == "Text").Select(d => FieldValue(d, values)).Where(f => f != null).ToArray());
            o["groupedFieldValues"] = Groups(types, values, _ => true);
            o["groupedPresentableFieldValues"] = Groups(types, values, d => d.IsPresentable);
        }

        private JsonArray Groups(List<PropertyType> types, Dictionary<string, JsonNode> values, Func<PropertyType, bool> include)
        {
            var groups = new JsonArray();
            JsonObject current = null;
            foreach (var top in types)
            {
                foreach (var d in top.Flatten().Where(include))
                {
                    var name = top.FieldType == "Group" ? top.Name : null;
                    var field = FieldValue(d, values);
                    if (field == null)
                    {
                        continue;
                    }
                    if (current == null || current["fieldType"].GetValue<string>() != d.Kind || current["name"]?.GetValue<string>() != name)
                    {
                        current = new JsonObject { ["name"] = name, ["fieldType"] = d.Kind, ["fieldValues"] = new JsonArray() };
                        groups.Add(current);
                    }
                    ((JsonArray)current["fieldValues"]).Add(field);
                }
            }
            return groups;
        }

        private JsonObject FieldValue(PropertyType d, Dictionary<string, JsonNode> values)
        {
            if (!values.TryGetValue(d.Id, out var node) || node == null || node.ToString() == string.Empty)
            {
                return null;
            }

            string text = node.ToString();
            string native = null;
            string display = null;
            switch (d.FieldType)
            {
                case "Checkbox":
                case "Switch":
                    text = IsTrue(node) ? "Yes" : "No";
                    break;
                case "Select":
                case "Radio":
                case "MultiSelect":
                case "Segmented":
                    var chosen = node is JsonArray a ? a.Select(n => n.ToString()) : new[] { text };
                    text = string.Join(", ", chosen.Select(c => d.Options?.FirstOrDefault(op => op["value"]?.ToString() == c)?["name"]?.ToString() ?? c));
                    break;
                case "Date":
                    text = Date(text)?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? text;
                    break;
                case "DateTime":
                    text = Date(text)?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) ?? text;
                    break;
                case "Position":
                    if (node is JsonObject location)
                    {
                        text = FormattableString.Invariant($"{Prop(location, "latitude")},{Prop(location, "longitude")}");
                    }
                    var parts = text.Split(',');
                    native = text;
                    text = parts.Length == 2 ? FormattableString.Invariant($"{Number(parts[0]):0.00000}, {Number(parts[1]):0.00000}") : text;
                    break;
                case "File":
                case "Image":
                case "Signature":
                case "LinkedImage":
                    text = Absolute(text);
                    display = d.FieldType == "File" ? FileName(text) : d.Name;
                    break;
            }

            return Obj(new { d.Id, d.Name, FieldType = d.FieldType, Value = text, NativeValue = native ?? (node is JsonArray list ? string.Join(",", list) : node.ToString()), DisplayText = display, Restricted = d.IsRestricted });
        }

        #endregion

        #region Queries

        public (List<T> Items, int Count) Page<T>(IEnumerable<T> items, int skip, int limit)
        {
            var list = items.ToList();
            return (list.Skip(Math.Max(skip, 0)).Take(limit > 0 ? limit : int.MaxValue).ToList(), list.Count);
        }

        public bool MatchesSearch(JsonObject model, string search)
        {
            if (string.IsNullOrWhiteSpace(search))
            {
                return true;
            }
            var texts = new[] { model["title"], model["code"], model["elementTitle"] }.Select(n => n?.ToString())
                .Concat(((JsonArray)model["groupedFieldValues"]).SelectMany(g => (JsonArray)g["fieldValues"]).Select(f => f["value"]?.ToString()));
            return texts.Any(t => t != null && t.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// One filter of a "Filters" query parameter ({"Column":…,"Value":…}) applied to stored values:
        /// a range ({min,max}) on numbers, dates and times, "occurs" on files, equality on options and
        /// switches, "contains" on texts.
        /// </summary>
        public bool MatchesFilter(PropertyType d, Dictionary<string, JsonNode> values, JsonNode filterValue)
        {
            values.TryGetValue(d.Id, out var node);
            var stored = node?.ToString();
            if (filterValue is JsonValue v && v.TryGetValue(out string s) && s.TrimStart().StartsWith("{"))
            {
                filterValue = JsonNode.Parse(s);
            }

            if (filterValue is JsonObject range)
            {
                var min = Prop(range, "min")?.ToString();
                var max = Prop(range, "max")?.ToString();
                if (string.IsNullOrEmpty(stored))
                {
                    return false;
                }
                if (d.FieldType is "Integer" or "Decimal")
                {
                    var n = Number(stored);
                    return (string.IsNullOrEmpty(min) || n >= Number(min)) && (string.IsNullOrEmpty(max) || n <= Number(max));
                }
                var width = d.FieldType == "Time" ? 5 : d.FieldType == "DateTime" ? 16 : 10;
                string Norm(string x) => d.FieldType == "Time" ? x.PadLeft(5, '0')[..5] : (Date(x)?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) ?? x.PadRight(16))[..width];
                return (string.IsNullOrEmpty(min) || string.CompareOrdinal(Norm(stored), Norm(min)) >= 0)
                    && (string.IsNullOrEmpty(max) || string.CompareOrdinal(Norm(stored), Norm(max)) <= 0);
            }

            var wanted = filterValue?.ToString() ?? string.Empty;
            if (d.FieldType is "File" or "Image" or "Signature")
            {
                return bool.TryParse(wanted, out var occurs) && occurs == !string.IsNullOrEmpty(stored);
            }
            if (d.FieldType is "Checkbox" or "Switch")
            {
                return bool.TryParse(wanted, out var b) && b == (node != null && IsTrue(node));
            }
            if (node is JsonArray many)
            {
                return many.Any(n => string.Equals(n.ToString(), wanted, StringComparison.OrdinalIgnoreCase));
            }
            if (d.Options != null)
            {
                return string.Equals(stored, wanted, StringComparison.OrdinalIgnoreCase);
            }
            return stored != null && stored.Contains(wanted, StringComparison.OrdinalIgnoreCase);
        }

        public static bool Overlaps(Reservation r, string from, string to) =>
            string.CompareOrdinal(r.From, to) <= 0 && string.CompareOrdinal(r.To, from) >= 0;

        #endregion

        #region Files

        public string AddFile(string fileName, string base64)
        {
            var file = new StoredFile
            {
                Id = "f-" + Guid.NewGuid().ToString("N")[..12],
                FileName = Path.GetFileName(fileName ?? "file"),
                ContentType = ContentType(fileName),
                Base64 = base64
            };
            Data.Files.Add(file);
            return "/files/" + file.Id;
        }

        public static string ContentType(string fileName) => Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".txt" => "text/plain",
            _ => "application/octet-stream"
        };

        private string FileName(string url) => Data.Files.FirstOrDefault(f => url.EndsWith("/files/" + f.Id))?.FileName ?? Path.GetFileName(url);

        private string Absolute(string value) => value.StartsWith("/") ? BaseUrl + value : value;

        private JsonNode AbsoluteValue(JsonNode node) => node is JsonValue v && v.TryGetValue(out string s) ? Absolute(s) : node?.DeepClone();

        private JsonObject AbsoluteUrls(JsonObject o)
        {
            if (o == null)
            {
                return null;
            }
            var c = (JsonObject)o.DeepClone();
            foreach (var key in c.Select(p => p.Key).ToList())
            {
                c[key] = AbsoluteValue(c[key]);
            }
            return c;
        }

        #endregion

        #region Helpers

        public static JsonObject Obj(object o) => (JsonObject)JsonSerializer.SerializeToNode(o, Json);

        private static JsonArray Copy(IEnumerable<JsonObject> items) => new(items.Select(i => (JsonNode)i.DeepClone()).ToArray());

        public static JsonNode Prop(JsonObject o, string name) => o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        public static bool IsTrue(JsonNode n) => n is JsonValue v && (v.TryGetValue(out bool b) ? b : string.Equals(n.ToString(), "true", StringComparison.OrdinalIgnoreCase));

        private static double Number(string s) => double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.NaN;

        private static DateTime? Date(string s) => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        #endregion
    }
}
