/*
 * Walks a WPF element and its visual descendants, reruns every validation rule on each single
 * Binding set locally on them, and marks failures on the element with Validation.MarkInvalid.
 * Rules get a null culture, which several of the dirty-tracking rules treat as a forced check.
 * Bindings without rules fail the walk when they already carry validation errors. The result is
 * true only if nothing failed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DriverDistributor.Common.Rules
{
    public static class Validator
    {
        public static bool IsValid(DependencyObject parent)
        {
            bool validationWasSuccessful = true;

            LocalValueEnumerator lve = parent.GetLocalValueEnumerator();
            while (lve.MoveNext())
            {
                LocalValueEntry entry = lve.Current;
                if (BindingOperations.IsDataBound(parent, entry.Property))
                {
                    Binding binding = BindingOperations.GetBinding(parent, entry.Property);
                    // A multi-binding or priority binding has no single Binding with rules to run.
                    if (binding == null)
                    {
                        continue;
                    }
                    foreach (ValidationRule rule in binding.ValidationRules)
                    {
                        ValidationResult result = rule.Validate(parent.GetValue(entry.Property), null);

                        // The rule has already run, but an element that is not Visible makes this
                        // whole call return true at once, so its remaining bindings and its
                        // children are neither checked nor marked.
                        if ((parent as FrameworkElement).Visibility != Visibility.Visible)
                        {
                            return true;
                        }

                        if (!result.IsValid)
                        {
                            BindingExpression expression = BindingOperations.GetBindingExpression(parent, entry.Property);
                            Validation.MarkInvalid(expression, new ValidationError(rule, expression, result.ErrorContent, null));
                            validationWasSuccessful = false;
                        }
                    }

                    if (binding.ValidationRules.Count == 0)
                    {
                        // For a plain Binding, the local value is its BindingExpression; returning
                        // false here ends the walk of this element without checking its children.
                        BindingExpression expression = entry.Value as BindingExpression;
                        if (expression.ValidationErrors != null && expression.ValidationErrors.Count > 0)
                        {
                            return false;
                        }
                    }
                }
            }

            // A failing child does not stop the loop, so each remaining child subtree is still
            // checked and marked.
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                if (!IsValid(VisualTreeHelper.GetChild(parent, i)))
                {
                    validationWasSuccessful = false;
                }
            }

            return validationWasSuccessful;
        }
    }
}
