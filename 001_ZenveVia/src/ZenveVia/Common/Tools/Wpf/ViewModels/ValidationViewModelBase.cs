using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZenveVia.Common.Tools.Wpf.ViewModels
{
    /// <summary>
    /// View model base class that implements <see cref="IDataErrorInfo"/> interface for working with Wpf <see cref="Binding"/>'s.
    /// </summary>
    public class ValidationViewModelBase : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Maps each property of a two-property rule to its partner, so a change or focus loss on
        /// one also refreshes the other's error.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<string>> linksMap = new Dictionary<string, IEnumerable<string>>();
        /// <summary>
        /// Rules per property name, in the order they were added; a property may carry several.
        /// </summary>
        private readonly Dictionary<string, List<Binder>> ruleMap = new Dictionary<string, List<Binder>>();

        /// <summary>
        /// Values are bit flags, so both triggers together give 3.
        /// </summary>
        [Flags]
        public enum ValidationTrigger
        {
            OnLostFocus = 1,
            OnChange = 2
        }

        /// <summary>
        /// Gets all error messages from all related <see cref="Binder"/>'s as a <see cref="string"/>
        /// </summary>
        /// <value>The error.</value>
        public string Error
        {
            get
            {
                var errors = (from kvp in ruleMap
                                     where kvp.Value.Any(binder => binder.HasError)
                                     select kvp)
                                    .SelectMany(kvp => kvp.Value.Where(binder => binder.HasError).Select(binder => binder.Error));
                return string.Join("\n", errors);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get
            {
                // Reading this property re-runs every rule whose trigger state allows it, so it
                // changes each binder's cached error.
                foreach (var binders in ruleMap.Values)
                {
                    binders.ForEach(binder => binder.Update());
                }

                return ruleMap.Values.Any(binders => binders.Any(b => b.HasError));
            }
        }

        /// <summary>
        /// Returns a string for the given columnName.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public string this[string columnName]
        {
            get
            {
                // Read by WPF for each bound property; a property without rules reports no error
                // (null).
                if (ruleMap.ContainsKey(columnName))
                {
                    ruleMap[columnName].ForEach(binder => binder.Update());
                    // Only the first failing rule's message is shown, in the order the rules were
                    // added.
                    return ruleMap[columnName].FirstOrDefault(x => x.HasError)?.Error;
                }

                return null;
            }
        }

        /// <summary>
        /// Adds a rule for a certain property, if the rule is violated it gives you an error message.
        /// </summary>
        /// <typeparam name="T">type of the property to make a rule for</typeparam>
        /// <param name="expression">A path pointing the property</param>
        /// <param name="ruleDelegate">A delegate containing your rule logic.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="validationTriggers">A <see cref="ValidationTrigger"/>, default is onLostFocus and onChange</param>
        public void AddRule<T>(Expression<Func<T>> expression, Func<T, bool> ruleDelegate, string errorMessage,
                               ValidationTrigger validationTriggers = ValidationTrigger.OnLostFocus | ValidationTrigger.OnChange)
        {
            // The expression must point to a property; its name is the key used by the indexer and
            // by OnLostFocus.
            var name = GetPropertyName(expression);
            // The value is read again on each evaluation, so the rule always sees the current
            // property value.
            var binder = new Binder(() =>
            {
                var value = Get(expression);
                return ruleDelegate(value);
            }, errorMessage, validationTriggers);

            AddOrUpdateBinder(name, binder);
        }

        /// <summary>
        /// Adds a rule for two properties, if the rule is violated it gives you an error message per property.
        /// </summary>
        /// <typeparam name="T1">type of the first property to make a rule for</typeparam>
        /// <typeparam name="T2">type of the second property to make a rule for</typeparam>
        /// <param name="expression1">A path pointing the first property</param>
        /// <param name="expression2">A path pointing the seconds property</param>
        /// <param name="ruleDelegate">A delegate containing your rule logic.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="validationTriggers">A <see cref="ValidationTrigger"/>, default is onLostFocus and onChange</param>
        public void AddRuleForTwo<T1, T2>(Expression<Func<T1>> expression1,
                                          Expression<Func<T2>> expression2, Func<T1, T2, bool> ruleDelegate, string errorMessage,
                                          ValidationTrigger validationTriggers = ValidationTrigger.OnLostFocus | ValidationTrigger.OnChange)
        {
            // Each property gets its own binder running the same rule, so both fields can show the
            // message.
            var name1 = GetPropertyName(expression1);
            var binder1 = new Binder(() =>
            {
                var value1 = Get(expression1);
                var value2 = Get(expression2);
                return ruleDelegate(value1, value2);
            }, errorMessage, validationTriggers);

            var name2 = GetPropertyName(expression2);
            var binder2 = new Binder(() =>
            {
                var value1 = Get(expression1);
                var value2 = Get(expression2);
                return ruleDelegate(value1, value2);
            }, errorMessage, validationTriggers);

            AddOrUpdateBinder(name1, binder1);
            AddOrUpdateBinder(name2, binder2);

            // Dictionary.Add throws if either property already belongs to a two-property rule, so
            // each property can take part in only one.
            linksMap.Add(name1, new[] { name2 });
            linksMap.Add(name2, new[] { name1 });
        }

        /// <summary>
        /// Method that need to be called in the lostfocus handler for validation on lostfocus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Only a TextBox Text binding is looked at; other controls are ignored.
            if (e.Source is DependencyObject source)
            {
                var binding = BindingOperations.GetBinding(source, TextBox.TextProperty);
                if (binding != null)
                {
                    // The binding path must equal the property name exactly; a nested path finds
                    // no rules.
                    var name = binding.Path.Path;
                    if (ruleMap.TryGetValue(name, out var binders))
                    {
                        // Touched is set before Update so rules with the OnLostFocus trigger
                        // evaluate now.
                        binders.ForEach(x => x.Touched = true);
                        binders.ForEach(x => x.Update());

                        // Raising the change makes WPF re-read the indexer and show the new
                        // result.
                        NotifyPropertyChanged(name);


                        if (linksMap.TryGetValue(name, out var names))
                        {
                            foreach (var linkedName in names)
                            {
                                NotifyPropertyChanged(linkedName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates all binders
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            foreach (var kvp in ruleMap)
            {
                // Setting both flags makes every rule run regardless of its trigger.
                kvp.Value.ForEach(x => x.Dirty = true);
                kvp.Value.ForEach(x => x.Touched = true);

                // An empty name tells WPF that all properties changed, so every field re-reads its
                // error.
                NotifyPropertyChanged("");
            }

            return !HasErrors;
        }

        protected override void Set<T>(Expression<Func<T>> path, T value, bool forceUpdate)
        {
            var name = GetPropertyName(path);
            if (ruleMap.TryGetValue(name, out var binders))
            {
                // Marked dirty before storing, so the next indexer read re-runs rules with the
                // OnChange trigger.
                binders.ForEach(x => x.Dirty = true);
            }

            base.Set(path, value, forceUpdate);

            // Partners are notified after the value is stored, so their rule sees the new value.
            if (linksMap.TryGetValue(name, out var names))
            {
                foreach (string linkedName in names)
                {
                    NotifyPropertyChanged(linkedName);
                }
            }
        }

        protected override void Set<T>(Expression<Func<T>> path, T value)
        {
            Set(path, value, false);
        }

        private void AddOrUpdateBinder(string name, Binder binder)
        {
            if (ruleMap.ContainsKey(name))
            {
                ruleMap[name].Add(binder);
            }
            else
            {
                ruleMap.Add(name, new List<Binder> { binder });
            }
        }

        /// <summary>
        /// Holds one rule for one property and caches its last result. Neither Dirty nor Touched is
        /// ever cleared in this class, so once set, the rule runs on every read.
        /// </summary>
        private class Binder
        {
            private readonly string _message;
            private readonly Func<bool> _ruleDelegate;
            private readonly ValidationTrigger _validationTriggers;

            internal Binder(Func<bool> ruleDelegate, string message, ValidationTrigger validationTriggers)
            {
                _ruleDelegate = ruleDelegate;
                _message = message;
                _validationTriggers = validationTriggers;
            }

            internal bool Dirty { get; set; }
            internal string Error { get; set; }
            internal bool HasError { get; set; }
            internal bool Touched { get; set; }

            internal void Update()
            {
                // If neither trigger applies, the previous result is kept; a new binder reports no
                // error until its field is changed or left.
                if ((Dirty && _validationTriggers.HasFlag(ValidationTrigger.OnChange)) ||
                    (Touched && _validationTriggers.HasFlag(ValidationTrigger.OnLostFocus)))
                {
                    // Reset first so a passing rule removes an earlier message.
                    Error = null;
                    HasError = false;

                    // A rule that throws counts as failed, with the exception message as its
                    // error.
                    try
                    {
                        if (!_ruleDelegate())
                        {
                            Error = _message;
                            HasError = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catch exception that may have thrown by the rule expression
                        Error = ex.Message;
                        HasError = true;
                    }
                }
            }
        }
    }
}
