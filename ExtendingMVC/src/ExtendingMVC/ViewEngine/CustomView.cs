/*
 * Renders the model as plain text, writing one "Name: value" line for each public property, found
 * by reflection.
 */
using System.IO;
using System.Reflection;
using System.Web.Mvc;

namespace ExtendingMVC.ViewEngine {
    public class CustomView : IView {
        public void Render(ViewContext viewContext, TextWriter writer) {

            var response = viewContext.HttpContext.Response;
            response.ContentType = "text/plain";

            object model = viewContext.ViewData.Model;
            foreach (PropertyInfo prop in

model.GetType().GetProperties()) {
                // Each value is formatted with its ToString, and a null value leaves nothing after
                // the colon.
                writer.WriteLine("{0}: {1}", prop.Name,
          prop.GetValue(model, null));
            }
        }
    }
}
