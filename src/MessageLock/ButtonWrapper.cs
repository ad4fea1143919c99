/*
 * Holds one command-bar button, its icon set and its on/off flag; Update pushes the flag to the
 * icons, and DeleteButtonAndIcons releases the COM button, then disposes the icons.
 */
using Microsoft.Office.Core;

namespace MessageLock
{
	public class ButtonWrapper : System.IDisposable
	{
		public delegate void ClickHandler();

		public ButtonIcons icons;
		public CommandBarButton button;
		public bool state = false;
		public void Dispose()
		{
		}

		public void DeleteButtonAndIcons()
		{
			if (button != null)
			{
                ManagedOffice.COMWrapper.Release(button);
				button = null;
				if (icons != null)
				{
					icons.Dispose();
					icons = null;
				}
			}
		}
		public void Update()
		{
			if (icons != null)
			{
				icons.Update(state);
			}
		}

	}
}
