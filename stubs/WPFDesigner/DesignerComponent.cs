// Stand-in for the designer-surface library (namespace WPFDesigner) that the report pages use; the
// original can't be had. Only what the program uses is here.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace WPFDesigner
{
    /// <summary>
    /// Wraps one element on a Designer. It takes its place from the element's Canvas.Left/Top and
    /// writes a move back to both, and a resize to the element's Width/Height, so code that reads
    /// the element sees where the user put it. When selected it shows a frame to drag (CanMove) and
    /// a grip at the lower right corner (CanHResize/CanVResize).
    /// </summary>
    public class DesignerComponent : ContentControl
    {
        private const string ChromeXaml =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='ContentControl'>" +
            "<Grid><ContentPresenter/>" +
            "<Thumb x:Name='PART_Move' Margin='-6' Cursor='SizeAll' Visibility='Collapsed'><Thumb.Template><ControlTemplate TargetType='Thumb'>" +
            "<Border BorderBrush='#802A7FFF' BorderThickness='6'/></ControlTemplate></Thumb.Template></Thumb>" +
            "<Thumb x:Name='PART_Resize' Width='10' Height='10' Margin='0,0,-8,-8' HorizontalAlignment='Right' VerticalAlignment='Bottom' Visibility='Collapsed'>" +
            "<Thumb.Template><ControlTemplate TargetType='Thumb'><Border Background='#FF2A7FFF'/></ControlTemplate></Thumb.Template></Thumb>" +
            "</Grid></ControlTemplate>";

        private Thumb moveThumb;
        private Thumb resizeThumb;
        private bool canMove, canHResize, canVResize, isSelected;

        public DesignerComponent(FrameworkElement content)
        {
            Content = content;
            Canvas.SetLeft(this, Canvas.GetLeft(content));
            Canvas.SetTop(this, Canvas.GetTop(content));
            Focusable = false;
            Template = (ControlTemplate)XamlReader.Parse(ChromeXaml);
        }

        public bool CanMove { get { return canMove; } set { canMove = value; UpdateChrome(); } }
        public bool CanHResize { get { return canHResize; } set { canHResize = value; UpdateChrome(); } }
        public bool CanVResize { get { return canVResize; } set { canVResize = value; UpdateChrome(); } }

        internal bool IsSelected { get { return isSelected; } set { isSelected = value; UpdateChrome(); } }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            moveThumb = GetTemplateChild("PART_Move") as Thumb;
            resizeThumb = GetTemplateChild("PART_Resize") as Thumb;
            moveThumb.DragDelta += MoveThumb_DragDelta;
            resizeThumb.DragDelta += ResizeThumb_DragDelta;
            UpdateChrome();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Designer designer = Parent as Designer;
            if (designer != null)
                designer.Select(this);
        }

        private void UpdateChrome()
        {
            if (moveThumb == null)
                return;
            moveThumb.Visibility = isSelected && canMove ? Visibility.Visible : Visibility.Collapsed;
            resizeThumb.Visibility = isSelected && (canHResize || canVResize) ? Visibility.Visible : Visibility.Collapsed;
            resizeThumb.Cursor = canHResize && canVResize ? Cursors.SizeNWSE : canHResize ? Cursors.SizeWE : Cursors.SizeNS;
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double left = Canvas.GetLeft(this), top = Canvas.GetTop(this);
            left = Math.Max(0, (double.IsNaN(left) ? 0 : left) + e.HorizontalChange);
            top = Math.Max(0, (double.IsNaN(top) ? 0 : top) + e.VerticalChange);
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
            UIElement element = Content as UIElement;
            if (element != null)
            {
                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);
            }
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement element = Content as FrameworkElement;
            if (element == null)
                return;
            if (canHResize)
                element.Width = Math.Max(10, element.ActualWidth + e.HorizontalChange);
            if (canVResize)
                element.Height = Math.Max(10, element.ActualHeight + e.VerticalChange);
        }
    }
}
