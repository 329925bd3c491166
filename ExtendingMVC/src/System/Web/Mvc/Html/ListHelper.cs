/*
 * Renders the collection picked out by a lambda from the view's model as an HTML unordered list,
 * HTML-encoding each item.
 */
namespace System.Web.Mvc.Html {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Web.Mvc;

	public static class ListHelper {

		public static IHtmlString UnorderedList<Model, Property>(
		   this HtmlHelper<Model> html,
		   Expression<Func<Model, Property>> expr
		) {
			var md = ModelMetadata.FromLambdaExpression(expr, html.ViewData);
			if (md == null || md.Model == null)
				return new HtmlString("");

			// Covariance lets only sequences of reference types pass this cast, so a List<int>
			// gives an empty string, as a null model does.
			var collection = md.Model as IEnumerable<object>;
			if (collection == null)
				return new HtmlString("");

			var sb = new StringBuilder();
			sb.Append("<ul>\n");
			foreach (var item in collection) {
				// Markup inside an item shows as text, not tags.
				sb.AppendFormat(
					"   <li>{0}</li>\n",
					html.Encode(item)
				);
			}
			sb.Append("</ul>\n");
			return new HtmlString(sb.ToString());
		}
	}
}
