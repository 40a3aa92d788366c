/*
 * WPF validation rule that accepts a value only when its string form parses as an int greater than
 * zero.
 */
namespace Photooptimizer.wizard.classes
{
    class PosIntegerValidator : System.Windows.Controls.ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string str = "";
            // Null stays as the empty string, which fails to parse and is rejected.
            if (value != null)
                str = value.ToString();
            int ret;
            if (int.TryParse(str, out ret))
            {
                // Zero or negative values such as "0" or "-5" fail here, while non-numeric or
                // overflowing text fails at the parse.
                if (ret > 0)
                {
                    return new System.Windows.Controls.ValidationResult(true, "");
                }
                else
                {
                    return new System.Windows.Controls.ValidationResult(false, "Validation failed");
                }
            }
            else
                return new System.Windows.Controls.ValidationResult(false, "Validation failed");
        }
    }
}
