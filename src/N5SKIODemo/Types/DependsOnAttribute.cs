/*
 * Marks a property as derived from the named properties, so that BindableObject re-raises its
 * change whenever any of them changes.
 */
using System;

namespace N5SKIODemo.Types
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class DependsOnAttribute : Attribute
    {
        public string[] Properties { get; private set; }
        public DependsOnAttribute(params string[] properties)
        {
            this.Properties = properties;
        }
    }
}
