// Stand-in of the Elvaren backend's operation routes: an operation (a reported event) by id, the operation of an
// event type prepared for an element or a transaction, and its submission, which starts or advances the transaction.
// An event type's fields are the "dataPropertyTypes" of its entry in data.json; the values given are kept on the event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ElvarenServer
{
    public partial class Api
    {
        private void MapOperations(WebApplication app)
        {
            app.MapGet("/api/operations/prepare", (HttpContext c) => Call(c, false, caller => Prepare(caller, c.Request.Query)));
            app.MapGet("/api/operations/{id}", (HttpContext c, string id) => Call(c, false, caller => Operation(caller, id)));
            app.MapPost("/api/operations", (Func<HttpContext, Task<IResult>>)Submit);
        }

        /// <summary>
        /// The event with its field values; data null when the tenant has no such operation.
        /// </summary>
        private IResult Operation(Caller caller, string id)
        {
            var (transaction, e) = _store.Data.Transactions.Where(t => t.Tenant == caller.Tenant)
                .SelectMany(t => t.Events.Select(e => (t, e)))
                .FirstOrDefault(x => x.e["operationId"]?.ToString() == id);
            if (e == null)
            {
                return Ok(null);
            }

            var o = Store.Obj(new { Id = id, Title = e["title"]?.ToString() });
            o["dataObjectType"] = new JsonObject { ["name"] = e["title"]?.DeepClone() };
            var values = (e["values"] as JsonObject)?.ToDictionary(p => p.Key, p => p.Value) ?? new();
            _store.AddFieldValues(o, Fields(_store.TransactionType(caller.Tenant, transaction.TransactionTypeId), e["eventTypeId"]?.ToString()), values);
            return Ok(o);
        }

        private IResult Prepare(Caller caller, IQueryCollection q)
        {
            var transaction = _store.Data.Transactions.FirstOrDefault(t => t.Tenant == caller.Tenant && t.Id == q["transactionId"]);
            var type = _store.TransactionType(caller.Tenant, transaction?.TransactionTypeId ?? q["transactionTypeId"]);
            var eventType = EventType(type, q["eventTypeId"]);
            if (eventType == null)
            {
                return Error(404, $"Event type '{q["eventTypeId"]}' not found.");
            }

            var o = Store.Obj(new { TransactionTypeId = type.Id, EventTypeId = eventType["id"]?.ToString(), ElementId = transaction?.ElementId ?? q["elementId"], TransactionId = transaction?.Id, Title = eventType["name"]?.ToString() });
            o["dataObjectType"] = new JsonObject
            {
                ["id"] = o["eventTypeId"]?.DeepClone(),
                ["name"] = o["title"]?.DeepClone(),
                ["submitLabel"] = type.Model["submitLabel"]?.DeepClone(),
                ["dataPropertyTypes"] = JsonSerializer.SerializeToNode(Fields(type, eventType["id"]?.ToString()), Store.Json)
            };
            return Ok(o);
        }

        /// <summary>
        /// Reports an operation from the multipart part "apiRequest": {"Data": OperationModel, "Files": […]}. A Start
        /// event starts a transaction on the element (not a second started one where the type does not support
        /// simultaneous ones); any other advances the given transaction while it is started, else the element's
        /// started one of the type. Complete and Cancel end it.
        /// </summary>
        private async Task<IResult> Submit(HttpContext c)
        {
            var (request, error) = await ApiRequest(c);
            if (error != null)
            {
                return error;
            }

            return Call(c, false, caller =>
            {
                var data = request == null ? null : Store.Prop(request, "Data") as JsonObject;
                string Text(string name) => data == null ? null : Store.Prop(data, name)?.ToString();
                var type = _store.TransactionType(caller.Tenant, Text("TransactionTypeId"));
                var eventType = EventType(type, Text("EventTypeId"));
                if (eventType == null)
                {
                    return Error(400, "Unknown event type.");
                }

                var mode = eventType["mode"]?.ToString();
                var started = _store.Data.Transactions.LastOrDefault(t => t.Tenant == caller.Tenant && t.TransactionTypeId == type.Id && t.ElementId == Text("ElementId") && t.Status == "Started");
                var transaction = mode == "Start" ? null
                    : _store.Data.Transactions.FirstOrDefault(t => t.Tenant == caller.Tenant && t.Id == Text("TransactionId")) ?? started;
                if (mode == "Start")
                {
                    if (_store.Element(caller.Tenant, Text("ElementId")) == null)
                    {
                        return Error(400, "Unknown element.");
                    }
                    if (started != null && !Store.IsTrue(type.Model["supportsSimultaneousTransactions"]))
                    {
                        return Error(400, "The object already has a started transaction of this kind.");
                    }
                    transaction = new Transaction
                    {
                        Id = "tr-" + Guid.NewGuid().ToString("N")[..8], Tenant = caller.Tenant, TransactionTypeId = type.Id,
                        ElementId = Text("ElementId"), OwnerId = caller.UserId, UseTransactionTypeTitle = true, Status = "Started"
                    };
                    _store.Data.Transactions.Add(transaction);
                }
                else if (transaction == null || transaction.Status != "Started")
                {
                    return Error(400, "There is no started transaction to report this on.");
                }

                var values = new JsonObject();
                foreach (var property in (Store.Prop(data, "DataProperties") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var key = Store.Prop(property, "DataPropertyTypeId")?.ToString();
                    var value = Store.Prop(property, "Value");
                    if (key != null && value != null && value.ToString() != string.Empty)
                    {
                        values[key] = value.DeepClone();
                    }
                }
                foreach (var file in (Store.Prop(request, "Files") as JsonArray ?? new JsonArray()).OfType<JsonObject>().Where(f => Store.Prop(f, "DataPropertyTypeId") != null))
                {
                    values[Store.Prop(file, "DataPropertyTypeId").ToString()] = _store.AddFile(Store.Prop(file, "FileName")?.ToString(), Store.Prop(file, "FileBase64")?.ToString());
                }
                foreach (var value in values)
                {
                    transaction.Values[value.Key] = value.Value.DeepClone();
                }

                transaction.Events.Add(new JsonObject
                {
                    ["operationId"] = "op-" + Guid.NewGuid().ToString("N")[..12],
                    ["operationMode"] = mode,
                    ["title"] = eventType["name"]?.DeepClone(),
                    ["executedAt"] = DateTime.Now.ToString("s"),
                    ["eventTypeId"] = eventType["id"]?.DeepClone(),
                    ["values"] = values
                });
                transaction.Status = mode == "Complete" ? "Completed" : mode == "Cancel" ? "Cancelled" : transaction.Status;
                transaction.IsLocked = transaction.Status != "Started";
                return Ok(_store.TransactionModel(transaction, true));
            });
        }

        private static IEnumerable<JsonObject> EventTypes(ObjectType type) => type == null ? Enumerable.Empty<JsonObject>()
            : new[] { "primaryEventTypes", "secondaryEventTypes", "startEventTypes" }.SelectMany(k => (type.Model[k] as JsonArray ?? new JsonArray()).OfType<JsonObject>());

        private static JsonObject EventType(ObjectType type, string id) => EventTypes(type).FirstOrDefault(e => e["id"]?.ToString() == id);

        /// <summary>
        /// The fields of an event type, from whichever of its entries lists them.
        /// </summary>
        private static List<PropertyType> Fields(ObjectType type, string eventTypeId) =>
            EventTypes(type).Where(e => e["id"]?.ToString() == eventTypeId && e["dataPropertyTypes"] != null)
                .Select(e => e["dataPropertyTypes"].Deserialize<List<PropertyType>>(Store.Json)).FirstOrDefault() ?? new();
    }
}
