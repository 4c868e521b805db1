/*
 * Derives from AxHost only to reach its protected static GetIPictureFromPicture, which turns a
 * drawing Image into the OLE picture the icon setter takes.
 */
using System.Windows.Forms;

namespace gdSollaRio {
	/// <summary>
	/// Description résumée de ImageConverter.
	/// </summary>
	public class ImageConverter : AxHost {
		public ImageConverter() : base ("59EE46BA-677D-4d20-BF10-8D8067CB8B33") {
		}

		public static stdole.IPicture ImageToIpicture(System.Drawing.Image image) {
			return (stdole.IPicture) AxHost.GetIPictureFromPicture(image);
		}
	}
}
