/*
 * A button that shows the hand cursor while the pointer is over it.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Controls;

namespace BelveDex.Win.Views;

public sealed class HandButton : Button
{
    public HandButton()
    {
        ProtectedCursor = InputSystemCursor.Create(InputSystemCursorShape.Hand);
    }
}
