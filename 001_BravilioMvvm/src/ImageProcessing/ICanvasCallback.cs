/*
 * Declares mouse down, up and move handlers, each receiving the raising CanvasViewModel, the WPF
 * event arguments and a pointer position.
 */
using System.Windows;
using System.Windows.Input;

using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.ImageProcessing;

public interface ICanvasCallback
{
    void OnMouseDown(CanvasViewModel sender, MouseButtonEventArgs e, Point position);
    void OnMouseUp(CanvasViewModel sender, MouseButtonEventArgs e, Point position);
    void OnMouseMove(CanvasViewModel sender, MouseEventArgs e, Point position);
}
