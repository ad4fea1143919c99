/*
 * Save modes for Stream.SaveToFile: create only when missing, or overwrite.
 */
namespace ManagedOffice
{
	public enum SaveOptionsEnum
	{
		adSaveCreateNotExist = 1,
		adSaveCreateOverWrite = 2
	}
}
