using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Checks the text length only; formula syntax is checked by the parser in the view model.
   /// </summary>
   public class FormulaTextBoxValidationRule : ValidationRule
   {
      #region Properties
      
      /// <summary>
      /// Gets or sets the minimum length of text in the FormulaTextBox.
      /// </summary>
      /// <value>
      ///   <c>MinimumLength</c> of the FormulaTextBox.
      /// </value>
      public int MinimumLength { get; set; } = -1;

      /// <summary>
      /// Gets or sets the maximum length of text in the FormulaTextBox.
      /// </summary>
      /// <value>
      ///   <c>MaximumLength</c> of the FormulaTextBox.
      /// </value>
      public int MaximumLength { get; set; } = -1;
      
      /// <summary>
      /// Gets or sets the error message when the formula does not meet all requirements.
      /// </summary>
      /// <value>
      /// The error message, which is: Length of "<c>Content</c>"
      /// is not between <see cref="MinimumLength"/> and <see cref="MaximumLength"/>.
      /// </value>
      public string ErrorMessage { get; set; }

      #endregion

      /// <summary>
      /// Validates the specified value for the FormulaTextBox.
      /// </summary>
      /// <param name="value">The value to validate.</param>
      /// <param name="cultureInfo">The culture to use.</param>
      /// <returns>
      /// A <see cref="ValidationResult"/> that defines the validity of the specified value.
      /// </returns>
      public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
      {
         var result = new ValidationResult(true, null);

         // Null counts as empty text, so it passes only when MinimumLength is 0 or less.
         var inputValue = (value ?? string.Empty).ToString();

         // A value of -1 or any non-positive maximum turns off the upper bound; the -1 default
         // minimum never fails.
         if ((inputValue.Length < MinimumLength) ||
             ((MaximumLength > 0) && (inputValue.Length > MaximumLength)))
         {
            return new ValidationResult(false, ErrorMessage);
         }

         return result;
      }
   }
   
}
