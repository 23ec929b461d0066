/*
 * Copies the TreeView's own selection into TreeViewHelper.SelectedItemProperty when the user
 * clicks an item with the left button or moves with an arrow key. A binding on that attached
 * property therefore sees selections the user makes. It does this by wrapping the item container
 * style in a derived style that carries event setters, and Detach unwraps it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.ActiveReports.Framework.Behaviors;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
    public class MapTreeSelectedItem : Behavior<TreeView>
    {
        protected override void Attach(TreeView host)
        {
            // The new style is based on the current one, so its existing setters still apply, and
            // Detach can recover it through BasedOn. The host must already have an
            // ItemContainerStyle, or this line throws.
            var style = new Style(host.ItemContainerStyle.TargetType, host.ItemContainerStyle);
            style.Setters.Add(new EventSetter(UIElement.MouseLeftButtonUpEvent,
                new MouseButtonEventHandler(ItemOnMouseLeftButtonUp)));

            style.Setters.Add(new EventSetter(UIElement.KeyUpEvent, new KeyEventHandler(ItemOnKeyUp)));
            host.ItemContainerStyle = style;
        }

        protected override void Detach(TreeView host)
        {
            // This restores the wrapped style only if the container style has not been replaced
            // since Attach.
            host.ItemContainerStyle = host.ItemContainerStyle.BasedOn;
        }

        private void ItemOnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            var selectedItem = HostObject.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            // Writing the attached property runs TreeViewHelper's change callback, which selects
            // the matching container. Writing an unchanged value raises no callback.
            HostObject.SetValue(TreeViewHelper.SelectedItemProperty, selectedItem);
        }

        private void ItemOnKeyUp(object sender, KeyEventArgs args)
        {
            // Only the four arrow keys change the selection, so Enter, typing and other keys are
            // ignored.
            if (args.Key != Key.Up && args.Key != Key.Down && args.Key != Key.Left && args.Key != Key.Right)
            {
                return;
            }

            var selectedItem = HostObject.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            HostObject.SetValue(TreeViewHelper.SelectedItemProperty, selectedItem);
        }
    }
}
