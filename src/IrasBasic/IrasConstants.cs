/*
 * Holds a PDF download timeout, set from II.C(4329) when the class is first initialized.
 */
namespace IrasBasic {
	public class IrasConstants {
		public static int PdfDownloadTimeout = A.II.C(4329);

		public IrasConstants(){

		}
	}
}
