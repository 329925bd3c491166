/*
 * Checks that a street value has the form 'name number' by splitting it on spaces, and optionally
 * that the name part meets a minimum length read from the metadata's AdditionalValues. Each
 * failure becomes a ModelValidationResult tagged with the property name, and an empty list means
 * the value passed.
 */
using ExtWebApi.Models;
using System;
using System.Collections.Generic;
using System.Web.Http.Metadata;
using System.Web.Http.Validation;

namespace ExtWebApi.Validation
{
    public class AnschriftValidator : ModelValidator
    {
        public AnschriftValidator(IEnumerable<ModelValidatorProvider> validatorProviders)
            : base(validatorProviders)
        {
        }

        public override IEnumerable<ModelValidationResult> Validate(ModelMetadata metadata, object container)
        {
            List<ModelValidationResult> result = new List<ModelValidationResult>();

            // metadata.Model holds the property value; a null value is checked as an empty one.
            string addr = Convert.ToString(metadata.Model); // entspricht dem property wert !

            // For example, "Main Street 5" gives three parts, but only the first two are checked,
            // so parts[0] is "Main"; a leading or double space yields an empty part and fails.
            var parts = addr.Split(' ');

            if ((parts.Length >= 2) && (!string.IsNullOrEmpty(parts[0])) && (!string.IsNullOrEmpty(parts[1])))
            {
                CheckMinLengthWithoutNumber(metadata, result, parts);
            }
            else
            {
                ModelValidationResult r = new ModelValidationResult();
                r.MemberName = metadata.PropertyName;
                r.Message = "Keine gültige Adresse im Format 'strassenname hausnummer'";
                result.Add(r);
            }

            return result;
        }

        private static void CheckMinLengthWithoutNumber(ModelMetadata metadata, List<ModelValidationResult> result, string[] parts)
        {
            // The length check runs only if a minLengthWithoutNumber entry exists; with a value of
            // 5, "Ring 3" fails because "Ring" has four characters.
            if (metadata.AdditionalValues.ContainsKey("minLengthWithoutNumber"))
            {
                var minLengthWithoutNumber = Convert.ToInt32(metadata.AdditionalValues["minLengthWithoutNumber"]);

                if (parts[0].Length < minLengthWithoutNumber)
                {
                    ModelValidationResult r = new ModelValidationResult();
                    r.MemberName = metadata.PropertyName;
                    r.Message = "Der Name der Strasse muss aus min. " + minLengthWithoutNumber + " Zeichen bestehen.";
                    result.Add(r);
                }
            }
        }
    }
}
