/*
 * Supplies an AnschriftValidator only for the string property Strasse of Adresse; for any other
 * metadata it returns an empty list and adds no validators.
 */
using ExtWebApi.Models;
using System;
using System.Collections.Generic;
using System.Web.Http.Metadata;
using System.Web.Http.Validation;

namespace ExtWebApi.Validation
{
    public class CustomModelValidatorProvider : ModelValidatorProvider
    {
        public override IEnumerable<ModelValidator> GetValidators(ModelMetadata metadata, IEnumerable<ModelValidatorProvider> validatorProviders)
        {
            List<ModelValidator> result = new List<ModelValidator>();

            // Container type, model type and property name must all match.
            if ((metadata.ContainerType == typeof(Adresse)) &&
              (metadata.ModelType == typeof(System.String)) &&
              (metadata.PropertyName == "Strasse"))
            {
                result.Add(new AnschriftValidator(validatorProviders));
            }

            return result;
        }
    }
}
