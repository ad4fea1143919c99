/*
 * Bit flags for MHTML body creation; cdoSuppressAll, 31, is the union of the other five.
 */
namespace ManagedOffice
{
	public enum CdoMHTMLFlags
	{
		cdoSuppressNone = 0,
		cdoSuppressImages = 1,
		cdoSuppressBGSounds = 2,
		cdoSuppressFrames = 4,
		cdoSuppressObjects = 8,
		cdoSuppressStyleSheets = 16,
		cdoSuppressAll = 31
	}
}
