/*
 * Event arguments that keep their own ToString text in a private field.
 */
namespace Bravilio.Mvvm.Domain;

public class TappedRoutedEventArgs : System.EventArgs
{
	private string message = string.Empty;

	public TappedRoutedEventArgs()
	{
		this.message = this.ToString();
	}
}
