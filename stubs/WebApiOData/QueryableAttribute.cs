// Stand-in for Web API OData's [Queryable] (not served here): applies the query options of the
// request URL to an action's IQueryable result, in this order: $filter (comparisons eq, ne, gt,
// ge, lt, le of a property with a number or a 'text', joined by "and"), $orderby (properties,
// each with an optional "desc"), $skip and $top. A query option that cannot be applied answers 400.
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;

namespace System.Web.Http
{
    /// <summary>
    /// This stub has no settings such as PageSize, MaxTop or AllowedQueryOptions, which Web API
    /// OData's attribute offers, so no page size or limit is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false)]
    public class QueryableAttribute : ActionFilterAttribute
    {
        private static readonly Dictionary<string, ExpressionType> operators = new Dictionary<string, ExpressionType>
        {
            { "eq", ExpressionType.Equal }, { "ne", ExpressionType.NotEqual },
            { "gt", ExpressionType.GreaterThan }, { "ge", ExpressionType.GreaterThanOrEqual },
            { "lt", ExpressionType.LessThan }, { "le", ExpressionType.LessThanOrEqual }
        };

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            var content = actionExecutedContext.Response?.Content as ObjectContent;
            var query = content?.Value as IQueryable;
            // Results that are not IQueryable pass through untouched here, whereas Web API OData
            // also queries IEnumerable results.
            if (query == null)
            {
                return;
            }

            var options = new Dictionary<string, string>();
            foreach (var pair in actionExecutedContext.Request.GetQueryNameValuePairs())
            {
                options[pair.Key] = pair.Value;
            }

            try
            {
                string value;
                if (options.TryGetValue("$filter", out value))
                {
                    query = Filter(query, value);
                }
                if (options.TryGetValue("$orderby", out value))
                {
                    query = OrderBy(query, value);
                }
                if (options.TryGetValue("$skip", out value))
                {
                    query = Apply(query, "Skip", Expression.Constant(int.Parse(value)));
                }
                if (options.TryGetValue("$top", out value))
                {
                    query = Apply(query, "Take", Expression.Constant(int.Parse(value)));
                }
                content.Value = query;
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentException
                || exception is KeyNotFoundException || exception is InvalidOperationException || exception is IndexOutOfRangeException)
            {
                actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, exception.Message);
            }
        }

        private static IQueryable Filter(IQueryable query, string filter)
        {
            var item = Expression.Parameter(query.ElementType, "item");
            Expression condition = null;
            foreach (var clause in filter.Split(new[] { " and " }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = clause.Trim().Split(new[] { ' ' }, 3);
                var property = Expression.Property(item, parts[0]);
                var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                var literal = parts[2].StartsWith("'") ? parts[2].Trim('\'') : Convert.ChangeType(parts[2], type, Globalization.CultureInfo.InvariantCulture);
                var comparison = Expression.MakeBinary(operators[parts[1]], property, Expression.Constant(literal, property.Type));
                condition = condition == null ? comparison : Expression.AndAlso(condition, comparison);
            }
            return Apply(query, "Where", Expression.Quote(Expression.Lambda(condition, item)));
        }

        private static IQueryable OrderBy(IQueryable query, string orderBy)
        {
            var first = true;
            foreach (var key in orderBy.Split(','))
            {
                var parts = key.Trim().Split(' ');
                var item = Expression.Parameter(query.ElementType, "item");
                var property = Expression.Property(item, parts[0]);
                var descending = parts.Length > 1 && parts[1] == "desc";
                var method = (first ? "OrderBy" : "ThenBy") + (descending ? "Descending" : "");
                query = Apply(query, method, Expression.Quote(Expression.Lambda(property, item)), property.Type);
                first = false;
            }
            return query;
        }

        private static IQueryable Apply(IQueryable query, string method, Expression argument, params Type[] keyTypes)
        {
            var types = new[] { query.ElementType }.Concat(keyTypes).ToArray();
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, types, query.Expression, argument));
        }
    }
}
