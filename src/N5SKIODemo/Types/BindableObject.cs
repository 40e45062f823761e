/*
 * Provides change notification with derived-property propagation. Set stores a new value and
 * raises PropertyChanged only when the value differs. A nested manager, once registered against
 * the object, listens to that same event and re-raises it for every property whose DependsOn
 * attribute names the property that changed. The dependency map is built by reflection once, at
 * registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace N5SKIODemo.Types
{
    public class BindableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the reverse dependency map: each key is a source property name, and its value
        /// lists the public properties that declared DependsOn on it. For example, a Total property
        /// marked DependsOn("Price", "Qty") yields Price → [Total] and Qty → [Total].
        /// </summary>
        private class PropertyDependencyManager
        {
            BindableObject notifyTarget;
            Type targetType;
            Dictionary<string, List<string>> dependencyGraph;

            /// <summary>
            /// Throws on a second call, so each object's map is built and its handler attached only
            /// once. Attributes inherited from base properties are included.
            /// </summary>
            internal void Register(BindableObject target)
            {
                if (notifyTarget != null)
                    throw new InvalidOperationException("Register can only be called once");
                notifyTarget = target;
                targetType = target.GetType();
                notifyTarget.PropertyChanged += NotifyPropertyChanged;
                dependencyGraph = new Dictionary<string, List<string>>();

                var properties = targetType.GetProperties();
                foreach (var property in properties)
                {
                    var dependsAttributes = (DependsOnAttribute[])property.GetCustomAttributes(typeof(DependsOnAttribute), true);
                    foreach (var attribute in dependsAttributes)
                    {
                        foreach (var dependsName in attribute.Properties)
                        {
                            if (!dependencyGraph.ContainsKey(dependsName)){
                                dependencyGraph.Add(dependsName, new List<string>());
                            }
                            dependencyGraph[dependsName].Add(property.Name);
                        }
                    }
                }
            }

            /// <summary>
            /// Each re-raised name goes back through PropertyChanged into this handler, so chains
            /// of dependencies propagate transitively. For that reason, dependencies must not form
            /// a loop.
            /// </summary>
            private void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (dependencyGraph.ContainsKey(e.PropertyName))
                {
                    foreach (var name in dependencyGraph[e.PropertyName])
                    {
                        notifyTarget.OnPropertyChanged(name);
                    }
                }
            }
        }
        readonly PropertyDependencyManager propDependencyHandler = new PropertyDependencyManager();
        
        protected void RegisterDependencies(BindableObject notifyTarget)
        {
            propDependencyHandler.Register(notifyTarget);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            // Equal values return early, so assigning the current value raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate so that a handler removed on another thread between the null
            // check and the call cannot cause a null invocation.
            var tmp = PropertyChanged;
            if (tmp != null)
            {
                tmp(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
