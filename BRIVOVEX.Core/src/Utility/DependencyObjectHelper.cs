using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;



namespace BRIVOVEX.Core.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// Helper methods for DependencyObjects
    /// </summary>
    public static class DependencyObjectHelper
    {
        /// <summary>
        /// Gets the binding objects.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>List of the bindings on this element</returns>
        public static List<BindingBase> GetBindingObjects(object element)
        {
            // Collects the binding set on each property the markup writer reports for the element.
            // Properties it does not report are not checked.
            var bindingObjects = new List<BindingBase>();

            var list = new List<DependencyProperty>();
            list.AddRange(GetDependencyProperties(element));
            list.AddRange(GetAttachedProperties(element));
            foreach (var dependencyProperty in list)
            {
                var bindingBase = BindingOperations.GetBindingBase(element as DependencyObject, dependencyProperty);
                if (bindingBase != null)
                {
                    bindingObjects.Add(bindingBase);
                }
            }

            return bindingObjects;
        }

        /// <summary>
        /// Gets the dependency properties.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns> List of dependency properties of an element? </returns>
        public static List<DependencyProperty> GetDependencyProperties(object element)
        {
            var result = new List<DependencyProperty>();

            // MarkupWriter lists the properties it would serialize for the element. This covers
            // properties that carry a value on the element rather than every property its type
            // defines.
            var markupObject = MarkupWriter.GetMarkupObjectFor(element);

            if (markupObject != null)
            {
                foreach (MarkupProperty markupProperty in markupObject.Properties)
                {
                    // Plain CLR properties have no DependencyProperty and are skipped. Attached
                    // properties also pass this check.
                    if (markupProperty.DependencyProperty != null)
                    {
                        result.Add(markupProperty.DependencyProperty);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the attached properties.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns> List of dependency properties of an element</returns>
        public static List<DependencyProperty> GetAttachedProperties(object element)
        {
            var result = new List<DependencyProperty>();

            var markupObject = MarkupWriter.GetMarkupObjectFor(element);

            if (markupObject != null)
            {
                foreach (MarkupProperty markupProperty in markupObject.Properties)
                {
                    // Only properties set through an attached owner, such as Grid.Row, are
                    // returned.
                    if (markupProperty.IsAttached)
                    {
                        result.Add(markupProperty.DependencyProperty);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Check if this object is bound to a specific object
        /// </summary>
        /// <param name="boundToObject">The object to check for possible binding.</param>
        /// <param name="root">Search root bindings?</param>
        /// <returns></returns>
        private static bool IsBoundToOjbect(object boundToObject, DependencyObject root)
        {
            //we can only check on elements, so anything else get out
            if (!(root is FrameworkElement))
                return false;

            //ok first get the binding context object
            //and deal with it
            Object bindContext = ((FrameworkElement)root).DataContext;
            // A CollectionViewSource used as DataContext is compared through its view's current
            // item, so only the selected record counts.
            if (bindContext is CollectionViewSource)
                bindContext = ((CollectionViewSource)bindContext).View.CurrentItem;

            // Objects are compared by reference. When the context is a DataRowView, its underlying
            // DataRow is compared too, so callers may pass the DataRow itself.
            if (bindContext == boundToObject)
                return true;
            //If the source is a dataview then this data contex will be the datarow not the dataview
            else if (bindContext is System.Data.DataRowView)
                if (((System.Data.DataRowView)bindContext).Row == boundToObject)
                    return true;


            return false;
        }

       /// <summary>
        /// This function recursively gets all the child elements
        /// that may be bound to a representation of their data
        /// and do not already exist in the list
        /// </summary>
        /// <param name="boundToObject">Object elements are bound to</param>
        /// <param name="propertyName">property name of the object that elements are bound to</param>
        /// <param name="root">Element hierarchy root</param>
        /// <param name="sources">possible list of elements</param>
        public static void GetBindingSourcesRecursive(object boundToObject, string propertyName, DependencyObject root, List<object> sources)
        {            
            var targetBindingObjects = GetBindingObjects(root);


            //function to verify is a binding is the one binding to the object specified
            Predicate<Binding> VerifyBinding = delegate(Binding b)
            {
                // The path must equal propertyName exactly, so a nested path such as Customer.Name
                // does not match Name. The Contains check keeps an element from being added twice
                // when several of its bindings match.
                return b.Path != null && b.Path.Path == propertyName && !sources.Contains(root);
            };


            //Check to see if the element is bound to a representation on the bound object
            foreach (var bindingObject in targetBindingObjects)
            {
                if (bindingObject is Binding)
                {
                    if (VerifyBinding(bindingObject as Binding))
                       if (IsBoundToOjbect(boundToObject, root))
                            sources.Add(root);
                }
                else if (bindingObject is MultiBinding)
                {
                    var mb = bindingObject as MultiBinding;
                    foreach (var b in mb.Bindings)
                    {
                        // MultiBinding and PriorityBinding are checked through their inner Binding
                        // entries; other binding kinds inside them are ignored.
                        if (b is Binding && VerifyBinding((Binding)b))
                            if (IsBoundToOjbect(boundToObject, root))
                                sources.Add(root);
                    }
                }
                else if (bindingObject is PriorityBinding)
                {
                    PriorityBinding pb = bindingObject as PriorityBinding;
                    foreach (var b in pb.Bindings)
                    {
                        if (b is Binding && VerifyBinding((Binding)b))
                            if (IsBoundToOjbect(boundToObject, root))
                                sources.Add(root);
                    }
                }
                
            }


            //Now Call function recursively
            int n = VisualTreeHelper.GetChildrenCount(root);
            // Recursion follows the visual tree, so elements that are not realized there, such as
            // the content of unapplied templates, are not searched.
            if (n > 0)
            {
                for (int i = 0; i < n; ++i)
                {
                    var child = VisualTreeHelper.GetChild(root, i);
                    GetBindingSourcesRecursive(boundToObject, propertyName, child, sources);
                }
            }


        }

        /// <summary>
        /// Calls updatesource on all the properties of 
        /// an element (and recursively call itself on all child elements)
        /// </summary>
        /// <param name="root">Element to start processing from</param>
        public static void UpdateSourcesRecursive(DependencyObject root)
        {
            // get the property bindings on the element
            var targetBindingObjects = GetBindingObjects(root);

            var bindingObjects = GetDependencyProperties(root);
            foreach (var bindingObject in bindingObjects)
            {
                // UpdateSource writes the current target value back to the source. This commits
                // values from bindings whose trigger is Explicit or LostFocus before they would
                // otherwise be written.
                var bindingExpression = BindingOperations.GetBindingExpressionBase(root, bindingObject);

                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
            }



            //Now Call function recursively
            int n = VisualTreeHelper.GetChildrenCount(root);
            if (n > 0)
            {
                for (int i = 0; i < n; ++i)
                {
                    var child = VisualTreeHelper.GetChild(root, i);
                    UpdateSourcesRecursive(child);
                }
            }
        }

        /// <summary>
        /// Calls updatetarget on all the properties of 
        /// an element (and recursively call itself on all child elements)
        /// </summary>
        /// <param name="root">Element to start processing from</param>
        public static void UpdateTargetsRecursive(DependencyObject root)
        {
            // get the property bindings on the element
            var targetBindingObjects = GetBindingObjects(root);


            var bindingObjects = GetDependencyProperties(root);
            foreach (var bindingObject in bindingObjects)
            {
                // UpdateTarget rereads each bound source value into the element, e.g. after the
                // source changed without raising a change notification.
                var bindingExpression = BindingOperations.GetBindingExpressionBase (root, bindingObject);

                if (bindingExpression != null)
                    bindingExpression.UpdateTarget();
            }


            //Now Call function recursively
            int n = VisualTreeHelper.GetChildrenCount(root);
            if (n > 0)
            {
                for (int i = 0; i < n; ++i)
                {
                    var child = VisualTreeHelper.GetChild(root, i);
                    UpdateTargetsRecursive(child);
                }
            }
        }
    }
}
