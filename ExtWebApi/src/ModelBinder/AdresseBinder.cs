using ExtWebApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;
using System.Web.Http.ModelBinding;
using System.Web.Http.ValueProviders;
using System.Web.Http.Validation;

namespace ExtWebApi.ModelBinder
{
    /// <summary>
    /// Binds a raw "strasse,plz" string into an Adresse and records validation errors in the model
    /// state under the binding key.
    /// </summary>
    public class AdresseBinder : IModelBinder
    {
        public bool BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            // Informationen über das angeforderte Model auslesen
            var key = bindingContext.ModelName; // 'Adresse'
            var valueProvider = bindingContext.ValueProvider;
            var modelMetadata = bindingContext.ModelMetadata; // Informationen über das Model

            // Lesen der über URI, Header... gelisteten, übergebenen Werte (RAW)
            ValueProviderResult paramAdresse = valueProvider.GetValue(key); // werte aus URI, HEADER (RAW)

            // No value under this key means the binder declines, so the parameter stays unbound.
            if (paramAdresse == null)
                return false;

            // The raw value is stored before parsing so the attempted value is available even when
            // binding fails.
            ModelState modelState = new ModelState() { Value = paramAdresse };
            bindingContext.ModelState.Add(key, modelState); // RAW werte hinterlegen...

            // versuche ein wert von type 'Adresse' zu setzen
            string rawAdresse = (string)paramAdresse.ConvertTo(typeof(string));
            // Only the first two comma parts are used; "Main 1,12345,x" binds street "Main 1" and
            // postcode "12345" and ignores the rest.
            var valueParts = rawAdresse.Split(',');

            Adresse adresse = new Adresse();

            // A value without a comma makes valueParts[1] throw IndexOutOfRangeException, which
            // lands in the catch below as an invalid value.
            try
            {
                // RAW 'Adresse' wert von der Form 'strasse,plz' auf das Model mappen
                adresse.Strasse = valueParts[0];
                adresse.Plz = valueParts[1];
                bindingContext.Model = adresse;

                ModelMetadata metaStrasse = modelMetadata.Properties.Where(m => m.PropertyName == "Strasse").FirstOrDefault();
                ModelMetadata metaPlz = modelMetadata.Properties.Where(m => m.PropertyName == "Plz").FirstOrDefault();

                // Bindung erfolgreich, also Validieren
                Validate(actionContext, metaStrasse, modelState, adresse.Strasse);
                // Validation errors are added to modelState, but the method still returns true, so
                // callers must check ModelState.IsValid.
                Validate(actionContext, metaPlz, modelState, adresse.Plz);

                return true;
            }
            catch
            {
                // The raw attempted value is put on the metadata so error output shows what the
                // client sent.
                modelMetadata.Model = paramAdresse.AttemptedValue;
                modelState.Errors.Add("Ungültiger Wert");
                return false;
            }
        }

        /// <summary>
        /// Validierung mit Hilfe der eigenen Validierungsklasse durchführen...
        /// </summary>
        private static void Validate(HttpActionContext actionContext, ModelMetadata metaData, ModelState modelState, string element)
        {
            // Validatoren aus dem DIContainer beziehen...
            var validatorProviders = actionContext.ControllerContext.Configuration.Services.GetServices(typeof(ModelValidatorProvider));

            // Validatoren hinzufügen
            var modelValidatorProviders = new List<ModelValidatorProvider>();
            // Only providers registered in the configuration's services are consulted;
            // unregistered ones never run here.
            validatorProviders.ToList().ForEach((v) => modelValidatorProviders.Add((ModelValidatorProvider)v));

            // die eigenen Validierungsprovider vorher über das MetaData GetValidators tauschen...
            var validators = metaData.GetValidators(modelValidatorProviders);

            // Each validator receives the property string itself as container, not the Adresse
            // instance.
            foreach (var v in validators)
            {
                // Validierung mit unseren Validatoren starten!
                IEnumerable<ModelValidationResult> results = v.Validate(metaData, element);

                // Fehler in dem modelstate dokumentieren
                foreach (var r in results)
                    modelState.Errors.Add(r.Message);
            }
        }
    }
}
