/*
 * Subclasses AxHost only to expose its protected static GetIPictureDispFromPicture, returning the
 * stdole IPictureDisp that CommandBarButton.Picture and Mask accept; the conversion needs no
 * instance.
 */
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Drawing;

namespace MessageLock.Classes.GUI
{
    /// <summary>
    /// MyPictureHost, is used to provide a way to get hold of an IPictureDisp that is GDI compatible
    /// since .NET 2 leaves the Picture.GetHBitmap which makes images look BLACK.
    /// </summary>
    public class MyPictureHost : AxHost
    {
        public MyPictureHost()
            : base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
        {
        }
        public static stdole.IPictureDisp GetIPictureDispFromPicture(Image image)
        {
            return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }
    }
}
