/*
 * Managed view of the object created from the CDO.Message ProgId, able to build an MHTML body from
 * a URL and return its stream.
 */
using System;

namespace ManagedOffice
{
	[ComProgId("CDO.Message")]
	public interface Message : IDisposable
	{
		bool MimeFormatted { get; set; }

		void CreateMHTMLBody(string URL, CdoMHTMLFlags Flags, string UserName, string Password);

		Stream GetStream();
	}
}
