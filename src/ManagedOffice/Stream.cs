/*
 * Stream returned by Message.GetStream, which can be saved to a file and closed.
 */
using System;

namespace ManagedOffice
{
	public interface Stream : IDisposable
	{
		void Close();

		void SaveToFile(string FileName, SaveOptionsEnum Options);
	}
}
