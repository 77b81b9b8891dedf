// Stand-in for the designer-surface library (namespace WPFDesigner) that the report pages use; the
// original can't be had. Only what the program uses is here.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFDesigner
{
    /// <summary>
    /// A canvas that holds DesignerComponents; the user selects one by clicking it and moves or
    /// resizes it through its frame as the component allows.
    /// </summary>
    public class Designer : Canvas
    {
        public Designer()
        {
            // Transparent background so a click on an empty spot reaches the canvas and clears the selection.
            Background = Brushes.Transparent;
        }

        public void Add(DesignerComponent component)
        {
            Children.Add(component);
        }

        /// <summary>
        /// Takes the component off the canvas and releases its element, so the same element can be
        /// wrapped in a new component later.
        /// </summary>
        public bool Remove(DesignerComponent component)
        {
            if (!Children.Contains(component))
                return false;
            Children.Remove(component);
            component.Content = null;
            return true;
        }

        public void Clear()
        {
            foreach (DesignerComponent c in Children.OfType<DesignerComponent>().ToList())
                c.Content = null;
            Children.Clear();
        }

        /// <summary>
        /// Enumerates a snapshot, so callers may remove the current component.
        /// </summary>
        public IEnumerator<DesignerComponent> GetEnumerator()
        {
            return Children.OfType<DesignerComponent>().ToList().GetEnumerator();
        }

        internal void Select(DesignerComponent component)
        {
            foreach (DesignerComponent c in Children.OfType<DesignerComponent>())
                c.IsSelected = c == component;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Source == this)
                Select(null);
        }
    }
}
